/*
 * Holds the contents of a license package and moves them between a stream and memory. Import first
 * accepts a bare XML license document. Otherwise it opens the stream as an Open Packaging
 * Conventions package and picks up the Description, Signature and HWFP text parts, the .lcx
 * license parts and the .ui usage parts, keyed by serial. Export rebuilds a package from Licenses
 * and UsageInformation in the order the Description text lists them. CreateSignature hashes that
 * same selection so ValidSignature can compare it with the imported Signature.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.IO.Packaging;
using System.IO.IsolatedStorage;

namespace ZenriLio
{
    public class PackageContents
    {
        public PackageContentType ContentType;
        public string Description;
        public string Signature;
        public string HWFP;
        /// <summary>
        /// Keys are serials taken from part names; values are the license XML text.
        /// </summary>
        public Dictionary<string, string> Licenses;
        public Dictionary<string, byte[]> UsageInformation;

        public PackageContents()
        {
            Description = "";
            Signature = "";
            HWFP = "";
            Licenses = new Dictionary<string, string>();
            UsageInformation = new Dictionary<string, byte[]>();
        }
		//Imports PackageContents. Returns false when processing a package with
		//incorrect version of UI files
        public bool Import(MemoryStream ms)
        {
            //first try LCX - no HWFP, no UI files
            try
            {
                // Rewinds before each attempt because XmlDocument.Load leaves the stream at its
                // end and the package path must read from the start.
                ms.Position = 0;
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(ms);
                ms.Position = 0;
                ContentType = PackageContentType.LCX;

                string Content;
                // Disposing this reader also closes ms, so after an LCX import the caller's stream
                // can no longer be used.
                using (StreamReader r = new StreamReader(ms))
                {
                    Content = r.ReadToEnd();
                    // A bare document has no serial, so it is stored under the Guid.Empty string.
                    // If that key already exists, Add throws and the catch sends the stream on to
                    // the package path.
                    Licenses.Add(Guid.Empty.ToString(), Content);
                }
                return true;
            }
            catch (Exception)
            {
            }
            //then try LCXZ - no HWFP, possibly UI files
            ms.Position = 0;
            // Exceptions from Package.Open are not caught here, so a stream that is neither XML
            // nor a package fails the whole call.
            ContentType = PackageContentType.LCXZ;
            using (Package package = Package.Open(ms, FileMode.Open, FileAccess.Read))
            {
                foreach (PackagePart part in package.GetParts())
                {
                    // For a part "/Description.txt" the extension is ".txt" and the name
                    // "Description"; names and extensions are matched without regard to case.
                    String uri = part.Uri.OriginalString;
                    String extension = Path.GetExtension(uri);
                    String file = Path.GetFileNameWithoutExtension(uri);

                    //check for Description.txt
                    if (extension.ToLower().CompareTo(".txt") == 0)
                    {
                        if (file.ToLower().CompareTo("description") == 0)
                        {
                            StreamReader r = new StreamReader(part.GetStream());
                            string Content = r.ReadToEnd();
                            r.Close();
                            if (Content.Length > 0)
                            {
                                // Only a non-empty description marks the package as LCXP; an HWFP
                                // part alone leaves it LCXZ.
                                Description = Content;
                                ContentType = PackageContentType.LCXP;
                            }
                            else
                                Description = string.Empty;
                        }
                        if (file.ToLower().CompareTo("signature") == 0)
                        {
                            StreamReader r = new StreamReader(part.GetStream());
                            string Content = r.ReadToEnd();
                            r.Close();
                            if (Content.Length > 0)
                                Signature = Content;
                            else
                                Signature = string.Empty;
                        }
                        if (file.ToLower().CompareTo("hwfp") == 0)
                        {
                            StreamReader r = new StreamReader(part.GetStream());
                            string Content = r.ReadToEnd();
                            r.Close();
                            if (Content.Length > 0)
                                HWFP = Content;
                        }
                    }
                    //check for LCX files
                    if (extension.ToLower().CompareTo(".lcx") == 0)
                    {
                        if (file != string.Empty)
                        {
                            // Strips one more extension from the name, so "/ABC.lcx" gives serial
                            // "ABC" and "/ABC.x.lcx" also gives "ABC".
                            String serial = Path.GetFileNameWithoutExtension(file);
                            StreamReader r = new StreamReader(part.GetStream());
                            string Content = r.ReadToEnd();
                            r.Close();
                            if (Content.Length > 0)
                            {
                                // Empty license parts are skipped, and a second part with the same
                                // serial makes Add throw out of Import.
                                Licenses.Add(serial, Content);
                            }
                        }
                    }
                    if (extension.ToLower().CompareTo(".ui") == 0)
                    {
                        if (file != string.Empty)
                        {
                            String serial = Path.GetFileNameWithoutExtension(file);

                            Stream streamReader = part.GetStream();
                            BinaryReader reader = new BinaryReader(streamReader);

                            int length = (int)streamReader.Length;
                            byte[] fileContent = reader.ReadBytes(length);
                            // A usage part without the expected version header ends the import
                            // with false at once. Whatever earlier parts already added stays in
                            // the dictionaries.
                            if (!CheckedVersion(fileContent))
                            {
                                return false;
                            }

                            UsageInformation.Add(serial, fileContent);
                        }
                    }
                }
            }
            return true;
        }

        private bool CheckedVersion(byte[] fileContents)
        {
            // Decodes the bytes as ASCII and accepts only content that starts with the fixed
            // version header.
            var fileSource = Encoding.ASCII.GetString(fileContents);
            return fileSource.StartsWith("ZenriLio Service UI v20.0");
        }
		
        public MemoryStream Export()
        {
            MemoryStream ms = new MemoryStream();
            using (Package package = Package.Open(ms, FileMode.Create, FileAccess.ReadWrite))
            {
                // The Description text decides what is exported: every serial it lists must have
                // an entry in Licenses or the indexer throws, and licenses it doesn't list are
                // left out.
                PackageDescription pd = new PackageDescription(Description);
                //write LCX files
                foreach (LicenseDescription serial in pd.Licenses)
                {
                    string filename = serial.serial + ".lcx";
                    Uri partUriXml = PackUriHelper.CreatePartUri(new Uri(filename, UriKind.Relative));
                    using (StreamWriter partWriter = new StreamWriter(package.CreatePart(partUriXml, "text/xml", System.IO.Packaging.CompressionOption.NotCompressed).GetStream()))
                    {
                        partWriter.Write(Licenses[serial.serial]);
                    }
                    if (UsageInformation.ContainsKey(serial.serial))
                    {
                        // The usage part sits beside its license, so "ABC.lcx" becomes "ABC.ui",
                        // the pairing Import reads back by serial.
                        string filenameUI = System.IO.Path.ChangeExtension(filename, "ui");
                        Uri partUriUI = PackUriHelper.CreatePartUri(new Uri(filenameUI, UriKind.Relative));
                        using (Stream partStream = package.CreatePart(partUriUI, "application/octet-stream", System.IO.Packaging.CompressionOption.NotCompressed).GetStream())
                        {
                            byte[] content = UsageInformation[serial.serial];
                            partStream.Write(content, 0, content.Length);
                        }
                    }

                }
                //write Description
                Uri partUriDescription = PackUriHelper.CreatePartUri(new Uri(@"Description.txt", UriKind.Relative));
                using (StreamWriter partWriter = new StreamWriter(package.CreatePart(partUriDescription, "text/plain", System.IO.Packaging.CompressionOption.NotCompressed).GetStream()))
                {
                    // Writes the re-serialised description rather than the raw Description text,
                    // so lines PackageDescription doesn't recognise are dropped.
                    partWriter.Write(pd.ToString());
                }
                //write Signature
                Uri partUriSignature = PackUriHelper.CreatePartUri(new Uri(@"Signature.txt", UriKind.Relative));
                using (StreamWriter partWriter = new StreamWriter(package.CreatePart(partUriSignature, "text/plain", System.IO.Packaging.CompressionOption.NotCompressed).GetStream()))
                {
                    // The Signature field is not written; a fresh signature is computed over what
                    // was just exported.
                    partWriter.Write(CreateSignature());
                }
                package.Flush();
            }
            return ms;
        }
        /// <summary>
        /// Feeds in the salt, then the re-serialised description as ASCII, then for each listed
        /// license its UTF-8 text and any non-empty usage bytes, in description order. BitConverter
        /// output such as "0A-1B" becomes "0a1b".
        /// </summary>
        private string CreateSignature()
        {
            PackageDescription pd = new PackageDescription(Description);
            MD5 md5 = new MD5();
            md5.Update(Encoding.ASCII.GetBytes("SIGNATURE_SALT_PLACEHOLDER"));
            md5.Update(Encoding.ASCII.GetBytes(pd.ToString()));
            for (int i = 0; i < pd.Licenses.Count; i++)
            {
                LicenseDescription serial = pd.Licenses[i];
                md5.Update(Encoding.UTF8.GetBytes(Licenses[serial.serial]));
                if (UsageInformation.ContainsKey(serial.serial) && UsageInformation[serial.serial].Length != 0)
                    md5.Update(UsageInformation[serial.serial]);
            }
            return BitConverter.ToString(md5.Final()).Replace("-", string.Empty).ToLower();
        }

        public bool ValidSignature()
        {
            // Any change to a listed license, its usage data or the parsed description gives a
            // mismatch; the HWFP part does not enter the hash.
            return Signature.CompareTo(CreateSignature()) == 0;
        }

    }
}
