/*
 * Reads and writes FailoverInformation under one fixed key in HKEY_LOCAL_MACHINE. Each get opens
 * the key and builds a new object, and each set creates the key if needed and writes three values.
 * Any failure inside the try of either accessor becomes an ErrorCodeException with a fixed
 * message. The key is closed in finally on every path past the null check.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using ZenriLio;

namespace ZenriLio
{
    /// <summary>Failover settings registry storage.</summary>
    public static class FailoverRegistryStorage
    {
        /// <summary>An encapsulated FailoverInformation registry storage object.</summary>
        public static FailoverInformation Storage
        {
            get
            {
                // Opened read-only; a missing key is not an error.
                RegistryKey FailoverSubKey = Registry.LocalMachine.OpenSubKey(
                    "SOFTWARE\\Normenex\\Licensing\\Failover");
                if (FailoverSubKey == null)
                {
                    // An absent key means no failover is configured, so default settings are
                    // returned.
                    return new FailoverInformation();
                }
                try
                {
                    // The int casts need DWORD values; a value stored as another kind throws
                    // InvalidCastException, which the catch turns into
                    // CouldntReadFailoverSettings. An absent UseFailoverServer or Port reads as 0,
                    // and an absent Address as null.
                    var ret = new FailoverInformation
                    {
                        UseFailoverServer = ((int)FailoverSubKey.GetValue("UseFailoverServer", 0)) != 0,
                        FailoverAddress = FailoverSubKey.GetValue("Address") as string,
                        FailoverPort = (int)FailoverSubKey.GetValue("Port", 0)
                    };
                    // Rejects ports above 65535. This exception is itself caught below and
                    // replaced by an equivalent one.
                    if (ret.FailoverPort > ushort.MaxValue)
                    {
                        throw new ErrorCodeException(ErrorCode.CouldntReadFailoverSettings,
                            "Couldn't read failover settings from the registry. Try to set them again.");
                    }
                    return ret;
                }
                catch
                {
                    throw new ErrorCodeException(ErrorCode.CouldntReadFailoverSettings,
                        "Couldn't read failover settings from the registry. Try to set them again.");
                }
                finally
                {
                    // Runs after both return and throw, so the handle is released either way.
                    FailoverSubKey.Close();
                }
            }
            set
            {
                // Needs write access to HKEY_LOCAL_MACHINE.
                RegistryKey FailoverSubKey = Registry.LocalMachine.CreateSubKey(
                    "SOFTWARE\\Normenex\\Licensing\\Failover");
                if (FailoverSubKey == null)
                {
                    throw new ErrorCodeException(ErrorCode.CouldntSaveFailoverSettings,
                        "Couldn't save failover settings to the registry. Probably the licensing service has no administrator rights.");
                }
                try
                {
                    // value must not be null; a null value throws at this line and is reported as
                    // CouldntSaveFailoverSettings.
                    if (value.FailoverPort > ushort.MaxValue)
                    {
                        throw new ErrorCodeException(ErrorCode.CouldntSaveFailoverSettings,
                            "Couldn't save failover settings to the registry. Probably the licensing service has no administrator rights.");
                    }
                    // Values are written in this order. If a later SetValue fails, for example on
                    // a null FailoverAddress, which SetValue rejects, the values already written
                    // stay in the registry.
                    FailoverSubKey.SetValue("UseFailoverServer", value.UseFailoverServer ? 1 : 0, RegistryValueKind.DWord);
                    FailoverSubKey.SetValue("Address", value.FailoverAddress, RegistryValueKind.String);
                    FailoverSubKey.SetValue("Port", value.FailoverPort, RegistryValueKind.DWord);
                }
                catch
                {
                    // Every failure, including the range check above, ends with the same code and
                    // message whatever its cause.
                    throw new ErrorCodeException(ErrorCode.CouldntSaveFailoverSettings,
                        "Couldn't save failover settings to the registry. Probably the licensing service has no administrator rights.");
                }
                finally
                {
                    FailoverSubKey.Close();
                }
            }
        }
    }
}
