/*
 * Round-trips license packages through Export and Import. A package holds a text description,
 * license XML keyed by serial, and binary usage data keyed by serial. Import returns whether it
 * succeeded and sets the content type. The tests cover the signature over the contents, rejection
 * of usage data from another version, import of a plain license, and parsing of the description
 * lines.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using ZenriLio;

namespace Security.Tests
{
    public class PackageTests
    {
        /// <summary>
        /// The description uses "TYPE:", "LICENSE: serial|pages|hwfp..." and "SN:" lines. Here the
        /// license has 42 used pages and two previous fingerprints.
        /// </summary>
        static PackageContents Package(string usage = "ZenriLio Service UI v20.0 usage")
        {
            PackageContents contents = new PackageContents();
            contents.Description = "TYPE: UNDEFINED\nLICENSE: " + TestFiles.Serial + "|42|hwfp1|hwfp2\nSN: " + TestFiles.Serial;
            contents.Licenses[TestFiles.Serial] = TestFiles.License();
            contents.UsageInformation[TestFiles.Serial] = Encoding.ASCII.GetBytes(usage);
            return contents;
        }

        static PackageContents Imported(PackageContents exported, out bool result)
        {
            PackageContents imported = new PackageContents();
            // ToArray copies the exported bytes into an independent buffer, and Import reads it
            // from position zero.
            result = imported.Import(new MemoryStream(exported.Export().ToArray()));
            return imported;
        }

        [Fact]
        public void ExportedPackageImportsWithValidSignature()
        {
            bool result;
            PackageContents imported = Imported(Package(), out result);
            Assert.True(result);
            Assert.Equal(PackageContentType.LCXP, imported.ContentType);
            Assert.Equal(TestFiles.License(), imported.Licenses[TestFiles.Serial]);
            Assert.Equal("ZenriLio Service UI v20.0 usage", Encoding.ASCII.GetString(imported.UsageInformation[TestFiles.Serial]));
            // ValidSignature is computed over the imported contents, so it holds only while the
            // licenses stay unchanged, as the next test shows.
            Assert.True(imported.ValidSignature());

            PackageDescription description = new PackageDescription(imported.Description);
            Assert.Equal(PackageType.UNDEFINED, description.Type);
            Assert.Equal(new[] { TestFiles.Serial }, description.SerialNumbers);
            Assert.Equal(42, description.Licenses[0].UsedPages);
            // HWFPListToString puts a '|' before each fingerprint, giving "|hwfp1|hwfp2" for two
            // entries.
            Assert.Equal("|hwfp1|hwfp2", description.Licenses[0].HWFPListToString());

            // Usage information is binary: bytes that are no UTF-8 come back as they went out.
            PackageContents binary = Package();
            // The ISO-8859-1 encoding turns the last two characters into the single bytes 0xFF and
            // 0x80, which are not valid UTF-8 on their own. They must survive export and import
            // byte for byte, and the signature must still be valid.
            byte[] usage = Encoding.GetEncoding("iso-8859-1").GetBytes("ZenriLio Service UI v20.0 \u00ff\u0080");
            binary.UsageInformation[TestFiles.Serial] = usage;
            imported = Imported(binary, out result);
            Assert.Equal(usage, imported.UsageInformation[TestFiles.Serial]);
            Assert.True(imported.ValidSignature());
        }

        [Fact]
        public void ChangedLicenseFailsTheSignature()
        {
            bool result;
            PackageContents imported = Imported(Package(), out result);
            imported.Licenses[TestFiles.Serial] = TestFiles.License(nodeId: "changed");
            Assert.False(imported.ValidSignature());
        }

        [Fact]
        public void UsageFileOfAnotherVersionIsRejected()
        {
            bool result;
            // Only the version inside the usage text differs from the default, and that alone
            // makes Import return false.
            Imported(Package("ZenriLio Service UI v19.0 usage"), out result);
            Assert.False(result);
        }

        [Fact]
        public void PlainLicenseImportsAsLcx()
        {
            PackageContents contents = new PackageContents();
            // Raw license XML with no package wrapping imports as LCX and is stored under the
            // string of the empty Guid as its key.
            Assert.True(contents.Import(new MemoryStream(Encoding.UTF8.GetBytes(TestFiles.License()))));
            Assert.Equal(PackageContentType.LCX, contents.ContentType);
            Assert.Equal(TestFiles.License(), contents.Licenses[Guid.Empty.ToString()]);
        }

        [Fact]
        public void MalformedDescriptionIsRejectedOrIgnored()
        {
            // An unknown TYPE value throws ArgumentException.
            Assert.Throws<ArgumentException>(() => new PackageDescription("TYPE: BOGUS"));
            // A page count that is no number drops the count and the HWFP list, but keeps the serial.
            LicenseDescription license = new PackageDescription("LICENSE: S1|many|h1").Licenses[0];
            Assert.Equal("S1", license.serial);
            Assert.Equal(0, license.UsedPages);
            Assert.Empty(license.previousHWFPList);
            // ToString writes the page count even when it is 0 and adds nothing for an empty HWFP
            // list.
            Assert.Equal("LICENSE: S1|0", license.ToString());
        }
    }
}
