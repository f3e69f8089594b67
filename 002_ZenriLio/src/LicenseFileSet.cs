/*
 * Keeps the license files of a store folder in memory, keyed by serial number, and records the
 * time of each change. Build clears the set and reloads it from the *.lcx files in a folder. The
 * other members look up, filter, add, replace or remove entries and can delete files from disk.
 * Each change to the set updates _modified.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using System.Diagnostics;


namespace ZenriLio
{
    public class LicenseFileSet
    {
        /// <summary>
        /// Keyed by serial number: Build uses each file's m_product.m_serialNum, and the other
        /// methods use the serial they are given; a serial can appear only once.
        /// </summary>
        private Dictionary<string, LicFile> Licenses = new Dictionary<string,LicFile>();

        /// <summary>
        /// Set by Build and by each method that changes the dictionary.
        /// </summary>
        private DateTime _modified;

        private DateTime Modified 
        {
            get { return _modified; }
        }

        public void Build(string path, string hwfp)
        {
            InternalLog.Log(TraceEventType.Verbose, "LicenseFileSet.Build enter");
            InternalLog.Log(TraceEventType.Verbose, "LicenseFileSet.Build path: " + path + " hwfp: " + hwfp);

            Licenses.Clear();
            // Returning here leaves the set empty and skips the timestamp at the end of Build.
            if (false == Directory.Exists(path))
            {
                InternalLog.Log(TraceEventType.Warning, "Store folder does not exist.");
                return;
            }

            // Only the top level of the folder is searched.
            string[] licFiles = Directory.GetFiles(path, "*.lcx");
            InternalLog.Log(TraceEventType.Verbose, "LicenseFileSet.Build Number of files : " + licFiles.Length);

            if (licFiles.Length == 0)
            {
                InternalLog.Log(TraceEventType.Warning, "The license store '{0}' contains no LCX files.", path);
            }
            else
            {
                foreach (string licFile in licFiles)
                {
                    InternalLog.Log(TraceEventType.Verbose, "LicenseFileSet.Build processing file: " + licFile);

                    LicFile lf = new LicFile();
                    // The path is kept on the object so that RemoveLicenseFile can delete the file
                    // later.
                    lf.m_filePath = licFile;

                    try
                    {
                        if (lf.LoadLicFile(licFile, LicFile.LOADTYPE.PATH))
                        {
                            if (lf.ExtractInfo())
                            {
                                // The entry is added before the signature and activation checks,
                                // so files that fail them stay in the set and the checks only log
                                // and skip ahead. Add throws on a duplicate serial, and the catch
                                // below logs it, so the first file loaded with that serial is the
                                // one kept.
                                Licenses.Add(lf.m_product.m_serialNum, lf);
                                // Check Signature
                                if (!lf.IsSignatureValid())
                                {
                                    InternalLog.Log(
                                        TraceEventType.Warning,
                                        "The signature in file '{0}' is not valid.",
                                        licFile);
                                    continue;
                                }
                                // Check Processor
                                if (lf.IsNonOEM() && lf.IsActivated())
                                {
                                    // Only activated non-OEM licenses are compared with hwfp; all
                                    // other licenses skip this check.
                                    if (!lf.IsCorrectlyActivated(hwfp))
                                    {
                                        InternalLog.Log(
                                            TraceEventType.Warning,
                                            "The file '{0}' is not correctly activated.",
                                            licFile);
                                        continue;
                                    }
                                }

                                InternalLog.Log(
                                    TraceEventType.Warning,
                                    "The file '{0}' is correctly activated.",
                                    licFile);
                            }
                            else
                                InternalLog.Log(
                                    TraceEventType.Warning,
                                    "The file '{0}' is not a valid license file.", licFile);
                        }
                        else
                            InternalLog.Log(
                                TraceEventType.Warning,
                                "The file '{0}' could not be loaded.", licFile);
                    }
                    catch (Exception ex)
                    {
                        // A failing file is logged and skipped, and any entry it added before the
                        // exception stays in the set.
                        string m = ex.Message;
                        InternalLog.Log(TraceEventType.Error, "LicenseFileSet.Build: {0}", m);
                        continue;
                    }
                }
            }

            this._modified = DateTime.Now;
            InternalLog.Log(TraceEventType.Verbose, "LicenseFileSet.Build leave");
        }

        public string[] GetSerials()
        {
            // Returns a new array, so later changes to the set do not show up in it.
            return Licenses.Keys.ToArray<string>();
        }

        public LicFile this[string serial]
        {
            get
            {
                // An unknown serial gives null instead of an exception.
                return Licenses.Keys.Contains(serial) ? Licenses[serial] : null;
            }
        }

        /// <summary>
        /// Delete errors are logged, not thrown; the second existence check catches a file that is
        /// still on disk after Delete.
        /// </summary>
        private static void RemoveLicenseFile(LicFile lf)
        {
            if (false == File.Exists(lf.m_filePath))
            {
                InternalLog.Log(TraceEventType.Warning, "File delete error: '{0}' does not exists.", lf.m_filePath);
                return;
            }

            try
            {
                File.Delete(lf.m_filePath);
            }
            catch
            {
                InternalLog.Log(TraceEventType.Warning, "File delete error: Error happened while deleting '{0}'.", lf.m_filePath);
            }

            if (File.Exists(lf.m_filePath))
            {
                InternalLog.Log(TraceEventType.Warning, "File delete error: '{0}' was not deleted.", lf.m_filePath);
            }
        }

        /// <summary>
        /// Returns false only for an unknown serial. The entry is removed from the dictionary even
        /// when the file could not be deleted.
        /// </summary>
        private bool RemoveLic(string serial, bool removeFile)
        {
            LicFile lf = this[serial];
            if (lf == null)
            {
                InternalLog.Log(TraceEventType.Warning, "[Remove] Serial does not exists in LicenseFileSet: {0}.", serial);
                return false;
            }

            if (removeFile)
                RemoveLicenseFile(lf);

                Licenses.Remove(serial);

            return true;
        }

        /// <summary>
        /// Returns false when the serial was removed and true when it was not found; the timestamp
        /// changes only on removal.
        /// </summary>
        public bool Remove(string serial, bool removeFile)
        {
            if (RemoveLic(serial, removeFile))
            {
                _modified = DateTime.Now;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The flags are combined with OR, so one successful removal is enough to update the
        /// timestamp once; unknown serials are logged and skipped.
        /// </summary>
        public void Remove(List<string> serials, bool removeFiles)
        {
            bool removed = false;

            foreach (string serial in serials)
            {
                removed |= RemoveLic(serial, removeFiles);
            }

            if (removed)
                _modified = DateTime.Now;
        }

        public List<KeyValuePair<string, LicFile>> LicensesForProduct(string productDisplayName, int mainVersion)
        {
            // The display name is matched without regard to case, and MainVersion must match
            // exactly.
            List<KeyValuePair<string, LicFile>> myList = Licenses.Where(x => string.Compare(x.Value.m_product.m_displayName, productDisplayName, true) == 0
                                        && x.Value.m_product.MainVersion == mainVersion).ToList();
            return myList;
        }

        public List<string> LicensesToCheck()
        {
            // A license is kept in this list when it has no feature list or when its features do
            // not contain "DontCall".
            List<string> serialsToCheck = Licenses.Keys.Where(x => Licenses[x].m_product.m_features == null || !Licenses[x].m_product.m_features.Contains("DontCall")).ToList();

            // All or nothing: with 3 licenses, one of which has "DontCall", 2 does not equal 3 and
            // the result is empty.
            if (serialsToCheck.Count == Licenses.Count)
                return serialsToCheck;
            else
                return new List<string>();
        }

        public void SetLicense(string serial, LicFile lf)
        {
            // The object's own serial must equal the key, and only an existing entry can be
            // replaced; either failure throws ArgumentException.
            if (lf.m_product.m_serialNum != serial)
                throw new System.ArgumentException("Invalid serial.");

            if (false == Licenses.ContainsKey(serial))
            {
                InternalLog.Log(TraceEventType.Error, "[AddLicense]: serial is unknown: {0}", serial);
                throw new System.ArgumentException("serial is unknown");
            }

            Licenses[serial] = lf;
            _modified = DateTime.Now;
        }

        public void AddLicense(string serial, LicFile lf)
        {
            // An existing serial is silently ignored and keeps its old entry.
            if (Licenses.ContainsKey(serial))
                return;

            // Overwrites the serial on the object that was passed in, so the key and the object's
            // serial always match.
            lf.m_product.m_serialNum = serial;
            Licenses.Add(serial, lf);
            _modified = DateTime.Now;
        }
    }
}
