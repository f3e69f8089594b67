using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;


namespace ZenriLio
{

    /// <summary>
    /// Class that will hold serializable license data.
    /// This is the data that needs to be preserved between service restarts.
    /// A file set is not stored here due to the how the file set is build
    /// and maintained - it can not be reconstructed at a later time so it is 
    /// left to be build outside the class and managed externally.
    /// </summary>
    public class NLic
    {

        private bool _corrupted;

        private static NLic _instance;

        private LicenseFileSet _licenseFileSet = new LicenseFileSet();

        /// <summary>
        /// The last raw (full) check date.
        /// </summary>
        private DateTime _blackListLastCheckDate;
        public DateTime BLLastCheckDate
        {
            get { return _blackListLastCheckDate; }
            set { _blackListLastCheckDate = value; }
        }       

        private NLic()
        {
            
        }

        /// <summary>
        /// Check if the current execution is right after the install
        /// Do not expect this check to return 100% accurate information all the time - there is no other info available to
        /// do this. Value will count as true if there is no SOFTWARE\Licensing registry entry under the user running the process.
        /// </summary>
        /// <returns></returns>
        private static bool RightAfterInstall()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Normenex\\Licensing");
                // There is no Licensing key found under the user account
                if (key == null)
                    return true;
                key.Close();
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Load register entries.
        /// </summary>
        private static NLic Load()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Normenex\\Licensing");
                // No Licensing key found under the user account
                if (key == null)
                    return null;
                try
                {
                    string lastCheckText = key.GetValue("LastCheck") as string;
                    InternalLog.Log(TraceEventType.Verbose, "(NLic.Load) LastCheck value: {0} ", lastCheckText);
                    if (lastCheckText == null)
                    {
                        lastCheckText = DateTime.Now.ToString();
                        key.SetValue("LastCheck", lastCheckText);
                        InternalLog.Log(TraceEventType.Verbose, "(NLic.Load) LastCheck new value: {0} ", lastCheckText);
                    }
                    DateTime lastCheck = DateTime.Parse(lastCheckText);
                    return new NLic {BLLastCheckDate = lastCheck};
                }
				finally
				{
				    key.Close();
				}
            }
            catch (Exception e)
            {
                if (e.InnerException == null)
                {
                    InternalLog.Log(TraceEventType.Error, "(NLic.Load) Exception occurred: {0} ", e.Message);
                }
                else
                {
                    InternalLog.Log(TraceEventType.Error, "(NLic.Load) Exception occurred: {0} {1}", e.Message, e.InnerException.Message);
                }
                return null;

            }
        }

        /// <summary>
        /// Save register entries.
        /// </summary>
        public void Save()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Normenex\\Licensing");
                if (key == null)
                    return;

                try
                {
                    key.SetValue("LastCheck", BLLastCheckDate.ToString());
                }
				finally
				{
				    key.Close();
				}
            }
            catch (Exception e)
            {
                if (e.InnerException == null)
                {
                    InternalLog.Log(TraceEventType.Error, "(NLic.Save) Exception occurred: {0} ", e.Message);
                }
                else
                {
                    InternalLog.Log(TraceEventType.Error, "(NLic.Save) Exception occurred: {0} {1}", e.Message, e.InnerException.Message);
                }
            }
        }

        private static object _synchronization = new object();

        /// <summary>
        /// License data instance.
        /// </summary>
        public static NLic Instance
        {
            get
            {
                lock(_synchronization)
                {
                    if (_instance == null)
                    {
                        // Initialize state to settings created at install time, so when we are right after the
                        // install, Load() will not fail since there is no data in the registry.
                        if (RightAfterInstall())
                        {
                            InternalLog.Log(TraceEventType.Error, "(NLic Instance) Right after install");
                            CreateInitState();
                        }

                        // Load saved registry settings.
                        _instance = Load();
                        if (_instance == null)
                        {
                            // Cannot load due to registry corruption...start anyway.
                            InternalLog.Log(TraceEventType.Error, "(NLic Instance) Instance corrupted");

                            _instance = new NLic();
                            _instance._corrupted = true;
                        }

                        // Build License file set - the file set is not preserved between service restarts
                        // because of the way the file set is build. Do the build every time the service is 
                        // started.
                        string licensepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                            @"Normenex\License Manager");
                        _instance._licenseFileSet.Build(licensepath, HWFP.GetHWFP(2, 0)); // Make sure this one is called outside of Load() - we don't want to serialize ever HWFP in the registry,
                    }
                    return _instance;
                }
            }
        }

        public LicenseFileSet LicenseFileSet
        {
            get { return _licenseFileSet; }
        }

        /// <summary>
        /// Returns true if license data instance has been corrupted.
        /// Could happened due to unable to access the instance stored in
        /// the registry to load the instance state during the service
        /// restart.
        /// </summary>
        public bool Corrupted
        {
            get { return _corrupted; }
        }

        /// <summary>
        /// Difference in days since last check.
        /// </summary>
        public int OfflineDays
        {
            get { return (int)(DateTime.Now.Date - BLLastCheckDate.Date).TotalDays; }
        }

        /// <summary>
        /// Create initial settings for a service running for the first time right after the install.
        /// Assume license manager is running right after the install (not guaranteed to be true all the time)
        /// </summary>
        public static void CreateInitState()
        {
            NLic instance = new NLic();
            instance.BLLastCheckDate = DateTime.Now;
            instance.Save();
        }
    }
}
