/*
 * Holds one license entry of a package description: its serial, a used-page count and a list of
 * previous hardware fingerprints, read from and written back to a single pipe-separated LICENSE
 * line.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace ZenriLio
{
    public class LicenseDescription
    {
        public string serial;
        public List<string> previousHWFPList;
        public long UsedPages;
        public LicenseDescription()
        {
            serial = "";
            previousHWFPList = new List<string>();
            UsedPages = 0;
        }
        /// <summary>
        /// Expects the tokens of a line already split on spaces and pipes, with the tag at index 0,
        /// so "LICENSE: ABC|12|fp1" gives serial ABC, UsedPages 12 and one fingerprint. If the
        /// count fails to parse, the exception is swallowed and UsedPages stays 0 with an empty
        /// list.
        /// </summary>
        public LicenseDescription(string[] segments)
            : this()
        {
            serial = segments[1];
            try
            {
                if (segments.Length > 2)
                {
                    UsedPages = Convert.ToInt64(segments[2]);
                    for (int i = 3; i < segments.Length; i++)
                        previousHWFPList.Add(segments[i]);
                }
            }
            catch (Exception)
            {
            }
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("LICENSE: ");
            sb.Append(serial);
            sb.Append("|" + UsedPages.ToString());
            foreach (string s in previousHWFPList)
            {
                sb.Append("|" + s );
            }
            return sb.ToString();
        }

        /// <summary>
        /// Yields "|fp1|fp2" with a leading pipe, or an empty string when the list is empty.
        /// </summary>
        public string HWFPListToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string s in previousHWFPList)
            {
                sb.Append("|" + s);
            }
            return sb.ToString();
        }

    }
}
