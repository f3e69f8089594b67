/*
 * Holds the failover server settings as three public fields, which default to off, a null address
 * and port 0.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using ZenriLio;

namespace ZenriLio
{
    /// <summary>Storage for failover information.</summary>
    public class FailoverInformation
    {
        /// <summary>
        /// FailoverRegistryStorage returns this default object when its registry key is missing.
        /// </summary>
        public FailoverInformation()
        {
        }

        #region Public Properties

        /// <summary>True if the failover solution used.</summary>
        public Boolean UseFailoverServer;

        /// <summary>The address of the failover license server.</summary>
        public String FailoverAddress;

        /// <summary>The listening port of the failover license server.</summary>
        public Int32 FailoverPort;

        #endregion
    }
}
