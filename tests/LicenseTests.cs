/*
 * Covers the license model from loading to activation checks. LicFile loads XML from a path or
 * from content, ExtractInfo fills its fields, and the getters report them. LicenseHelper checks
 * XML signatures, BlackList yields revoked serials, LicenseFileSet collects and filters the
 * licenses of a folder, and NLic ties the store to a stored check date. ExtractInfo must run after
 * LoadLicFile and before any getter. Because the licenses from TestFiles are unsigned or signed
 * with a foreign key, the activation checks fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Xunit;
using ZenriLio;

namespace Security.Tests
{
    public class LicFileTests
    {
        /// <summary>
        /// Loads from a string with LOADTYPE.CONTENT instead of a path, then runs ExtractInfo
        /// without asserting its result. This lets tests inspect a license whose extraction failed.
        /// </summary>
        static LicFile Extracted(string xml)
        {
            LicFile lic = new LicFile();
            Assert.True(lic.LoadLicFile(xml, LicFile.LOADTYPE.CONTENT));
            lic.ExtractInfo();
            return lic;
        }

        [Fact]
        public void LoadsInfoAndSavesLicenseFile()
        {
            string dir = TestFiles.TempDir();
            string path = Path.Combine(dir, "test.lcx");
            File.WriteAllText(path, TestFiles.License());
            LicFile lic = new LicFile();
            Assert.True(lic.LoadLicFile(path));
            Assert.True(lic.ExtractInfo());

            // GetLicenseInfo joins its fields with '|'. In order they are: path, name, version,
            // SKU, serial, type, activation date and expiration. These are followed by the
            // signature state ("invalid" for this unsigned file), the kind, the activation state,
            // the friendly form of the node ID, and two feature-derived fields.
            Assert.Equal(path + "|Test Product|3.1|SKU1|" + TestFiles.Serial + "|Standard|2026-01-15|2029-06-30|invalid|nodelocked|activated|"
                         + HWFP.Convert2UserFriendlyHWFP("A1b2C3d4E") + "|no ppm|pp", lic.GetLicenseInfo());
            Assert.Equal("C1|Name|Company", lic.GetCustomerInfo());
            // Features are reported only for the license's own serial. The PP feature with
            // subfeature 500 comes back as "PP#500", and any other serial gets "".
            Assert.Equal("PP#500", lic.GetFeatures(TestFiles.Serial));
            Assert.Equal("", lic.GetFeatures("other"));
            Assert.Equal(365, lic.GetLifetime());
            // The version text "3.1" splits into main version 3 and minor version 1.
            Assert.Equal(3, lic.m_product.MainVersion);
            Assert.Equal(1, lic.m_product.MinorVersion);
            Assert.True(lic.IsPageCounting());

            string copy = Path.Combine(dir, "copy.lcx");
            // SaveContent writes XML that a content load reads back to the same serial.
            Assert.True(lic.SaveContent(copy));
            LicFile reloaded = new LicFile();
            Assert.True(reloaded.LoadLicFile(File.ReadAllText(copy), LicFile.LOADTYPE.CONTENT));
            Assert.True(reloaded.ExtractInfo());
            Assert.Equal(TestFiles.Serial, reloaded.GetSerial());
            Directory.Delete(dir, true);
        }

        [Fact]
        public void UnknownElementOrMissingFileFailsExtraction()
        {
            // One unexpected element before Lifetime makes the whole extraction fail. The getters
            // then return empty or false values rather than partial data.
            LicFile lic = Extracted(TestFiles.License().Replace("<Lifetime>", "<Unknown/><Lifetime>"));
            Assert.False(lic.m_bExtracted);
            Assert.Equal("", lic.GetLicenseInfo());
            Assert.False(lic.IsActivated());
            Assert.False(lic.IsNonOEM());
            // A missing path makes LoadLicFile return false instead of throwing.
            Assert.False(new LicFile().LoadLicFile("/nonexistent/file.lcx"));
        }

        [Fact]
        public void OemAndCloudFeaturesSetTheLicenseKind()
        {
            // With both the OEM and the Cloud feature present, the kind reads "oem", so OEM takes
            // precedence over Cloud.
            Assert.Contains("|oem|", Extracted(TestFiles.License("<Feature Name=\"OEM\" /><Feature Name=\"Cloud\" />")).GetLicenseInfo());
            Assert.Contains("|cloud|", Extracted(TestFiles.License("<Feature Name=\"Cloud\" />")).GetLicenseInfo());
        }

        [Fact]
        public void UnsignedOrForeignSignedLicenseIsNotCorrectlyActivated()
        {
            // The node ID names this machine, yet without the license server's signature nothing counts.
            string hwfp = HWFP.GetHWFP_v20();
            // m_bSigned only records that a signature is present. IsSignatureValid also checks it
            // against the expected key, which the foreign 1024-bit key fails. A node ID matching
            // this machine does not make up for either case.
            LicFile unsigned = Extracted(TestFiles.License(nodeId: hwfp));
            Assert.False(unsigned.m_bSigned);
            Assert.False(unsigned.IsCorrectlyActivated(TestFiles.Serial));

            using (RSA foreignKey = new RSACryptoServiceProvider(1024))
            {
                LicFile foreign = Extracted(TestFiles.Sign(TestFiles.License(nodeId: hwfp), foreignKey).OuterXml);
                Assert.True(foreign.m_bExtracted);
                Assert.True(foreign.m_bSigned);
                Assert.False(foreign.IsSignatureValid());
                Assert.Contains("|invalid|", foreign.GetLicenseInfo());
                Assert.False(foreign.IsCorrectlyActivated(TestFiles.Serial));
            }
        }

        [Fact]
        public void BetaAndOemLicensesStillNeedTheSignature()
        {
            // Neither the Beta type nor an OEM node ID derived from the serial replaces the
            // signature: both unsigned licenses stay not correctly activated.
            Assert.False(Extracted(TestFiles.License(type: "Beta")).IsCorrectlyActivated(TestFiles.Serial));
            string oemNode = HWFP.EncryptOEMKey_v20(TestFiles.Serial);
            Assert.False(Extracted(TestFiles.License("<Feature Name=\"oem\" />", nodeId: oemNode)).IsCorrectlyActivated(TestFiles.Serial));
        }
    }

    public class SignatureTests
    {
        [Fact]
        public void XmlSignatureVerifiesOnlyTheIntactDocumentWithItsKey()
        {
            using (RSA key = new RSACryptoServiceProvider(1024))
            using (RSA otherKey = new RSACryptoServiceProvider(1024))
            {
                string publicKey = key.ToXmlString(false);
                // Each Sign call loads a fresh document, so tampering with the second copy leaves
                // the first one verifiable. The enveloped-signature transform leaves the Signature
                // element out of the digest, which is why appending it to the signed document does
                // not break verification.
                XmlDocument signed = TestFiles.Sign(TestFiles.License(), key);
                Assert.True(LicenseHelper.CheckXmlSignature(signed, publicKey));
                Assert.False(LicenseHelper.CheckXmlSignature(signed, otherKey.ToXmlString(false)));

                XmlDocument tampered = TestFiles.Sign(TestFiles.License(), key);
                // Changing one text node after signing changes the digest of the whole-document
                // reference, so verification fails.
                tampered.GetElementsByTagName("NodeID")[0].InnerText = "changed";
                Assert.False(LicenseHelper.CheckXmlSignature(tampered, publicKey));

                XmlDocument unsigned = new XmlDocument();
                unsigned.LoadXml(TestFiles.License());
                // A document with no Signature element returns false rather than throwing.
                Assert.False(LicenseHelper.CheckXmlSignature(unsigned, publicKey));
            }
        }
    }

    public class BlackListTests
    {
        const string List = "<BlackList><Serials><Serial ID=\"A\" Valid=\"true\" /><Serial ID=\"B\" Valid=\"false\" /></Serials></BlackList>";

        [Fact]
        public void UnsignedOrForeignSignedBlackListIsRejected()
        {
            // Read rejects the list unless it carries the expected signature. Both the bare list
            // and a list signed with an unrelated key throw BlackListCorruptionException.
            Assert.Throws<BlackListCorruptionException>(() => BlackListParser.Read(List));
            using (RSA foreignKey = new RSACryptoServiceProvider(1024))
            {
                string signed = TestFiles.Sign(List, foreignKey).OuterXml;
                Assert.Throws<BlackListCorruptionException>(() => BlackListParser.Read(signed));
            }
        }

        [Fact]
        public void BlackSerialsAreTheRevokedOnesOfACompleteList()
        {
            // Deserializing directly with XmlSerializer skips the signature check, so
            // GetBlackSerials can be tested on its own.
            BlackList list = (BlackList)new System.Xml.Serialization.XmlSerializer(typeof(BlackList)).Deserialize(new StringReader(List));
            // With the query {A, B}, only B comes back, because its Valid is false. The query {A}
            // leaves listed B out, and {A, C} names an unlisted C, and both throw. The query must
            // therefore match the listed serials.
            Assert.Equal(new[] { "B" }, list.GetBlackSerials(new[] { "A", "B" }));
            Assert.Throws<BlackListCorruptionException>(() => list.GetBlackSerials(new[] { "A" }));
            Assert.Throws<BlackListCorruptionException>(() => list.GetBlackSerials(new[] { "A", "C" }));
        }
    }

    public class LicenseSetTests
    {
        [Fact]
        public void BuildsAddsRemovesAndSelectsLicenses()
        {
            string dir = TestFiles.TempDir();
            File.WriteAllText(Path.Combine(dir, "one.lcx"), TestFiles.License());
            File.WriteAllText(Path.Combine(dir, "broken.lcx"), "<License><Bad/></License>");
            // Build keeps only .lcx files whose content extracts. The broken file and the .txt
            // file are skipped even though the .txt holds a valid license, which leaves one
            // serial.
            File.WriteAllText(Path.Combine(dir, "other.txt"), TestFiles.License(serial: "NOT-AN-LCX"));

            LicenseFileSet set = new LicenseFileSet();
            set.Build(dir, HWFP.GetHWFP_v20());
            Assert.Equal(new[] { TestFiles.Serial }, set.GetSerials());
            // Product lookup ignores the case of the name and matches on the main version. "TEST
            // PRODUCT" with 3 finds the 3.1 license, and version 2 finds none.
            Assert.Single(set.LicensesForProduct("TEST PRODUCT", 3));
            Assert.Empty(set.LicensesForProduct("Test Product", 2));

            LicFile second = new LicFile();
            second.LoadLicFile(TestFiles.License(serial: "TEST-0000-0000-0002"), LicFile.LOADTYPE.CONTENT);
            second.ExtractInfo();
            set.AddLicense("TEST-0000-0000-0002", second);
            Assert.Equal(2, set.LicensesToCheck().Count);
            // Unlike AddLicense, SetLicense throws ArgumentException for a serial that is not in
            // the set.
            Assert.Throws<ArgumentException>(() => set.SetLicense("TEST-0000-0000-0003", second));

            // Passing true also deletes the license file from disk. After removal, the indexer
            // returns null for that serial.
            set.Remove(new List<string> { TestFiles.Serial }, true);
            Assert.False(File.Exists(Path.Combine(dir, "one.lcx")));
            Assert.Null(set[TestFiles.Serial]);
            Assert.Equal(new[] { "TEST-0000-0000-0002" }, set.GetSerials());
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DontCallLicenseEmptiesTheCheckList()
        {
            LicenseFileSet set = new LicenseFileSet();
            LicFile featureless = new LicFile();
            featureless.LoadLicFile(TestFiles.License("", serial: "TEST-0000-0000-0002"), LicFile.LOADTYPE.CONTENT);
            featureless.ExtractInfo();
            set.AddLicense("TEST-0000-0000-0002", featureless);
            // A featureless license needs checking on its own. Once any license in the set has the
            // DontCall feature, LicensesToCheck returns nothing, even for the other license.
            Assert.Equal(new[] { "TEST-0000-0000-0002" }, set.LicensesToCheck());
            LicFile lic = new LicFile();
            lic.LoadLicFile(TestFiles.License("<Feature Name=\"DontCall\" />"), LicFile.LOADTYPE.CONTENT);
            lic.ExtractInfo();
            set.AddLicense(TestFiles.Serial, lic);
            Assert.Empty(set.LicensesToCheck());
        }

        [Fact]
        public void NLicKeepsItsCheckDateAndBuildsTheStore()
        {
            // NLic reads the store under the common application data folder and its date from HKCU.
            string store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Normenex", "License Manager");
            Directory.CreateDirectory(store);
            string file = Path.Combine(store, "nlic-test.lcx");
            File.WriteAllText(file, TestFiles.License());
            // Deleting the Licensing key first leaves no stored check date, and the test then
            // expects 0 offline days.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Normenex\Licensing", false);
            try
            {
                // NLic.Instance builds its set from the store folder, so the file written above
                // must appear among its serials.
                NLic nlic = NLic.Instance;
                Assert.False(nlic.Corrupted);
                Assert.Equal(0, nlic.OfflineDays);
                Assert.Contains(TestFiles.Serial, nlic.LicenseFileSet.GetSerials());
                // Save writes the check date to the LastCheck value as a parseable date string.
                // OfflineDays counts whole days since that date, so three days back gives 3.
                nlic.BLLastCheckDate = DateTime.Now.AddDays(-3);
                nlic.Save();
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Normenex\Licensing"))
                    Assert.Equal(DateTime.Now.AddDays(-3).Date, DateTime.Parse((string)key.GetValue("LastCheck")).Date);
                Assert.Equal(3, nlic.OfflineDays);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
