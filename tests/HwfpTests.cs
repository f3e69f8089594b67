/*
 * Exercises the hardware fingerprint in several ways. It checks the 9-character raw form, the
 * conversion to the 12-character user-friendly form and back, and which strings the conversions
 * leave alone. It also checks matching against this machine, the OEM node ID derived from a
 * serial, and the change record kept in the logs folder. The tests read the real hardware of the
 * test machine, so they compare lengths, forms and round trips rather than fixed values.
 */
using System;
using System.IO;
using Xunit;
using ZenriLio;

namespace Security.Tests
{
    public class HwfpTests
    {
        [Fact]
        public void FingerprintIsStableAndRoundTripsThroughUserFriendlyForm()
        {
            // Version 2 gives the 9-character raw form that GetHWFP_v20 also returns. Version 1,
            // checked below, gives 12 lowercase hex digits.
            string raw = HWFP.GetHWFP(2, 0);
            Assert.Equal(9, raw.Length);
            Assert.Equal(raw, HWFP.GetHWFP_v20());
            string details = HWFP.GetDetails();
            Assert.Contains("CPU: ", details);
            Assert.Contains("MAC: ", details);
            Assert.Contains("Volume: ", details);
            Assert.Contains(raw, details);

            // The friendly form is three characters longer, 12 against 9, and Convert2RawHWFP must
            // restore the raw string exactly.
            string friendly = HWFP.Convert2UserFriendlyHWFP(raw);
            Assert.Equal(12, friendly.Length);
            Assert.Equal(raw, HWFP.Convert2RawHWFP(friendly));
            Assert.Matches("^[0-9a-f]{12}$", HWFP.GetHWFP(1, 0));
        }

        [Fact]
        public void OnlyFingerprintFormsConvert()
        {
            // Input that is not a fingerprint form, whether by length or by alphabet, comes back
            // unchanged instead of throwing.
            Assert.Equal("short", HWFP.Convert2UserFriendlyHWFP("short"));
            Assert.Equal("0OOOOOOOO", HWFP.Convert2UserFriendlyHWFP("0OOOOOOOO"));
            Assert.Equal("zzzzzzzzzzzz", HWFP.Convert2RawHWFP("zzzzzzzzzzzz"));
            // Above the largest 9-character raw value: not a user-friendly HWFP.
            Assert.Equal("ZZZZZZZZZZZZ", HWFP.Convert2RawHWFP("ZZZZZZZZZZZZ"));
        }

        [Fact]
        public void AcceptsOnlyThisMachinesFingerprint()
        {
            string raw = HWFP.GetHWFP_v20();
            // Lowered strings still match, so matching ignores case and accepts both the raw and
            // the friendly form. The OEM ID of an unrelated key must not match.
            Assert.True(LicenseHelper.AcceptHWFP(raw.ToLower()));
            Assert.True(LicenseHelper.AcceptHWFP(HWFP.Convert2UserFriendlyHWFP(raw).ToLower()));
            Assert.False(LicenseHelper.AcceptHWFP(HWFP.EncryptOEMKey_v20("another machine").ToLower()));
        }

        [Fact]
        public void OemNodeIdComesFromTheKey()
        {
            // The OEM ID is a 9-character value that depends only on the key: the same serial
            // always gives the same ID, and a different serial gives a different one.
            string id = HWFP.EncryptOEMKey_v20(TestFiles.Serial);
            Assert.Equal(9, id.Length);
            Assert.Equal(id, HWFP.EncryptOEMKey_v20(TestFiles.Serial));
            Assert.NotEqual(id, HWFP.EncryptOEMKey_v20("TEST-0000-0000-0002"));
        }

        [Fact]
        public void ChangeOfFingerprintIsSavedAndLogged()
        {
            string logs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Normenex", "License Manager", "Logs");
            Directory.CreateDirectory(logs);
            string act = Path.Combine(logs, "hwfp.act"), log = Path.Combine(logs, "hwfp.log");
            // Seeding hwfp.act with sixteen zero bytes and deleting the log makes the first check
            // find a differing record and start a fresh log.
            File.WriteAllBytes(act, new byte[16]);
            File.Delete(log);

            HWFP.CheckHwfpChange();
            // After the check, the record keeps its 16-byte length but holds new bytes. The log
            // starts with a header naming the current raw fingerprint and uses CRLF line ends.
            Assert.Equal(16, File.ReadAllBytes(act).Length);
            Assert.NotEqual(new byte[16], File.ReadAllBytes(act));
            string logged = File.ReadAllText(log);
            Assert.StartsWith("==================== NCLS ", logged);
            Assert.Contains(HWFP.GetHWFP_v20(), logged);
            Assert.Contains("\r\n", logged);

            // Unchanged hardware adds nothing to the log.
            HWFP.CheckHwfpChange();
            Assert.Equal(logged, File.ReadAllText(log));
        }
    }
}
