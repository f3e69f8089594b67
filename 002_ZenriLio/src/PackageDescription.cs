/*
 * Parses and writes the line-based package description text: a TYPE line, an optional HWFP line,
 * LICENSE lines handled by LicenseDescription, and SN lines. PackageContents uses it to decide
 * which licenses to export and sign.
 */
using System.Text;
using System.Collections.Generic;
using System.IO;
using System;

namespace ZenriLio
{
    public class PackageDescription
    {
        public PackageType Type;
        public List<LicenseDescription> Licenses;
        public List<string> SerialNumbers;
        public string HWFP;
        public PackageDescription()
        {
            this.Type = PackageType.UNDEFINED;
            this.Licenses = new List<LicenseDescription>();
            this.SerialNumbers = new List<string>();
            this.HWFP = string.Empty;
        }
        /// <summary>
        /// Each line is split on both spaces and pipes, so serials, fingerprints and serial numbers
        /// cannot contain either. Lines with an unknown first token, including empty ones, are
        /// ignored.
        /// </summary>
        public PackageDescription(string pd)
            : this()
        {
            MemoryStream ms = new MemoryStream();
            StreamWriter sw = new StreamWriter(ms);
            sw.Write(pd);
            sw.Flush();
            ms.Position = 0;
            StreamReader sr = new StreamReader(ms);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                string[] segments = line.Split(' ', '|');
                // An unknown type name makes Enum.Parse throw out of the constructor.
                if (segments[0] == "TYPE:")
                    this.Type = (PackageType)Enum.Parse(typeof(PackageType), segments[1]);
                else if (segments[0] == "LICENSE:")
                {
                    Licenses.Add(new LicenseDescription(segments));
                }
                else if (segments[0] == "SN:")
                    this.SerialNumbers.Add(segments[1]);
                else if (segments[0] == "HWFP:")
                    this.HWFP = segments[1];
            }
            ms.Close();
            sw.Close();
            sr.Close();
        }
        /// <summary>
        /// Writes the tags in a fixed order, TYPE first, and omits an empty HWFP, so parsing the
        /// output gives back the same fields.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("TYPE: " + this.Type.ToString());
            if (this.HWFP.CompareTo(string.Empty) != 0)
            {
                sb.AppendLine("HWFP: " + this.HWFP);
            }
            foreach (LicenseDescription serial in Licenses)
            {
                sb.AppendLine(serial.ToString());
            }
            foreach (string sn in SerialNumbers)
                sb.AppendLine("SN: " + sn);
            return sb.ToString();
        }

    }
}
