/*
 * Builds a hardware fingerprint string for licensing, in either a version 1 or a version 2.0
 * scheme, and detects when the version 2.0 fingerprint changes between runs. Both the details text
 * and the four fingerprint words are static fields shared by all callers, and GetHWFP_v20 refills
 * them on each call; GetDetails and CheckHwfpChange read whatever the latest call left there. It
 * also converts fingerprints between a raw form and a user-friendly form.
 */
namespace ZenriLio
{
    using System.Text;

    public static class HWFP
    {
        private static StringBuilder details = new StringBuilder();
        /// <summary>
        /// Four words filled through ref by EncodeHwFp_v20; CheckHwfpChange compares them with the
        /// saved copy.
        /// </summary>
        private static uint[] hwfp_dwords = new uint[4];
        /// <summary>
        /// Get the Hardware Finger Print 
        /// </summary>
        /// <returns>The HWFP</returns>
        public static string GetHWFP(int VerMajor, int VerMinor)
        {
            // Only the major version picks the scheme: 1 selects version 1, and any other value
            // selects version 2.0.
            if (VerMajor == 1)
                return HWFP.GetHWFP();
            else
                return HWFP.GetHWFP_v20();
        }
        /// <summary>
        /// Get the Hardware Finger Print 
        /// </summary>
        /// <returns>The HWFP</returns>
        public static string GetHWFP()
        {
            // Get HWFP
            string sCPUID = LicenseHelper.GetCPUID();
            string sMACAddress = LicenseHelper.GetMAC();
            string sVolumeSerialNumber = LicenseHelper.GetVolume();

            // Takes the first 4 hex characters of each of the three MD5 digests, giving a
            // 12-character string that MixCharOrder then reorders.
            string hwfp = LicenseHelper.MixCharOrder(LicenseHelper.GenerateMD5(sCPUID).Substring(0, 4) +
                                        LicenseHelper.GenerateMD5(sMACAddress).Substring(0, 4) +
                                        LicenseHelper.GenerateMD5(sVolumeSerialNumber).Substring(0, 4));
            return hwfp;
        }

        public static string GetHWFP_v20()
        {
            // Clearing the details first keeps text from an earlier call out of GetDetails and out
            // of the change log.
            details.Clear();

            string hwfp = LicenseHelper.EncodeHwFp_v20(ref details, ref hwfp_dwords);

            return hwfp;
        }

        public static string GetDetails()
        {
            return details.ToString();
        }

        // This routine should be called when license translated and other licen packaging stuffs are called.
        public static void CheckHwfpChange()
        {
            // Called for its side effect of refreshing hwfp_dwords and details, which are compared
            // and logged below.
            HWFP.GetHWFP_v20();
            string path = System.IO.Path.Combine(
                                System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData)
                                , @"Normenex\License Manager",
                                @"Logs");
            string filename = System.IO.Path.Combine(path, "hwfp.act");
            uint[] saved_dwords = new uint[4];
            // The result of the read is not checked, so the comparison uses whatever saved_dwords
            // holds afterwards.
            HwfpFileUtil.Read32Array(filename, ref saved_dwords, 4);
            bool same = true;
            for (int i = 0; i < 4; i++)
                if (saved_dwords[i] != hwfp_dwords[i])
                    same = false;
            if (!same)
            {
                // Update Save File
                HwfpFileUtil.Write32Array(filename, ref hwfp_dwords);
                // Log change
                StringBuilder sb = new StringBuilder();
                // Escaping the slashes and colons makes them print as literal characters instead
                // of the culture's date and time separators.
                sb.AppendFormat("==================== NCLS {0:MM\\/dd\\/yyyy HH\\:mm\\:ss}\n", System.DateTime.Now);
                sb.Append(details);
                // Converts the newlines to CRLF so the appended log has Windows line endings.
                sb.Replace("\n", "\r\n");
                HwfpFileUtil.AppendText(System.IO.Path.Combine(path, "hwfp.log"), sb.ToString());
            }
        }

        public static string EncryptOEMKey_v20(string key)
        {
            return LicenseHelper.EncodeOemID_v20(key);
        }

        // Functions for user friendliness
        public static string Convert2UserFriendlyHWFP(string hwfp)
        {
            // Only 9-character raw fingerprints are converted, into 12 characters; any other
            // length is returned unchanged.
            if (hwfp.Length == 9) // 9 -> 12 chars
                return LicenseHelper.Radix59_FP.ConvertToUserFriendly(hwfp);
            return hwfp;
        }

        public static string Convert2RawHWFP(string hwfp)
        {
            // Converts back only when the string is 12 characters long and Radix59_FP recognizes
            // it as user-friendly; otherwise the string is returned as given.
            if (hwfp.Length == 12 && LicenseHelper.Radix59_FP.isUserFriendly(hwfp))
                return LicenseHelper.Radix59_FP.ConvertFromUserFriendly(hwfp);
            return hwfp;
        }

    }
}
