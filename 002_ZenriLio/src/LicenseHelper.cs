/*
 * Machine identification, hashing and XML signature checks behind HWFP, LicFile and
 * BlackListParser. The identifiers come from the machine itself: on Windows from the registry,
 * GetAdaptersInfo and GetVolumeInformation, elsewhere (Mono on Linux) from /proc and the network
 * interfaces that Mono lists. The v2.0 HWFP is 9 characters of a radix-59 alphabet; its
 * user-friendly form is the same number written as 12 characters of a 32-symbol alphabet.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Microsoft.Win32;

namespace ZenriLio
{
    public static class LicenseHelper
    {
        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>Processor identification: vendor, family, model and stepping of the first CPU.</summary>
        public static string GetCPUID()
        {
            if (IsWindows)
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
                {
                    if (key == null)
                        return "";
                    return key.GetValue("VendorIdentifier") + " " + key.GetValue("Identifier") + " " + key.GetValue("ProcessorNameString");
                }
            }

            // The identifying fields of the first processor block of /proc/cpuinfo (x86 and Arm names).
            string[] fields = { "vendor_id", "cpu family", "model", "model name", "stepping",
                                "CPU implementer", "CPU architecture", "CPU variant", "CPU part", "CPU revision" };
            StringBuilder sb = new StringBuilder();
            foreach (string line in File.ReadLines("/proc/cpuinfo"))
            {
                if (line.Trim().Length == 0)
                {
                    if (sb.Length > 0)
                        break;
                    continue;
                }
                int colon = line.IndexOf(':');
                if (colon > 0 && fields.Contains(line.Substring(0, colon).Trim()))
                    sb.Append(line.Substring(colon + 1).Trim()).Append(' ');
            }
            return sb.ToString().Trim();
        }

        /// <summary>The address of the first network adapter, as hex digits (GetAdapterInfo's form).</summary>
        public static string GetMAC()
        {
            try
            {
                return GetAdapterInfo.GetFirstMAC();
            }
            catch (DllNotFoundException)
            {
                // iphlpapi.dll exists only on Windows: take the first adapter that Mono lists.
            }
            catch (EntryPointNotFoundException)
            {
            }
            NetworkInterface first = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(
                n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length > 0);
            if (first == null)
                return "";
            return string.Concat(first.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeName, int volumeNameSize,
            out uint serialNumber, out uint maxComponentLength, out uint flags, StringBuilder fileSystemName, int fileSystemNameSize);

        /// <summary>The system volume: its serial number on Windows, else the device, type and source of "/".</summary>
        public static string GetVolume()
        {
            if (IsWindows)
            {
                uint serial, maxComponentLength, flags;
                if (!GetVolumeInformation(Path.GetPathRoot(Environment.SystemDirectory), null, 0, out serial, out maxComponentLength, out flags, null, 0))
                    return "";
                return serial.ToString("X8");
            }

            // /proc/self/mountinfo: "id parent major:minor root mountpoint options ... - fstype source ..."
            string volume = "";
            foreach (string line in File.ReadLines("/proc/self/mountinfo"))
            {
                string[] f = line.Split(' ');
                int separator = Array.IndexOf(f, "-");
                if (f.Length > 4 && f[4] == "/" && separator > 4 && separator + 2 < f.Length)
                    volume = f[2] + " " + f[separator + 1] + " " + f[separator + 2];
            }
            return volume;
        }

        private static byte[] MD5Hash(string s)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(s));
            }
        }

        /// <summary>Lower-case hex MD5 of the string's UTF-8 bytes (32 characters).</summary>
        public static string GenerateMD5(string s)
        {
            return string.Concat(MD5Hash(s).Select(b => b.ToString("x2")));
        }

        private static readonly int[] MixOrder = { 5, 10, 1, 8, 3, 11, 6, 0, 9, 4, 7, 2 };

        /// <summary>The fixed reordering of the 12 characters of a v1 HWFP.</summary>
        public static string MixCharOrder(string s)
        {
            return new string(MixOrder.Select(i => s[i]).ToArray());
        }

        private static uint Dword(string s)
        {
            return BitConverter.ToUInt32(MD5Hash(s), 0);
        }

        /// <summary>
        /// Fills dwords with the hashes of the processor, adapter and volume identifiers and a
        /// fourth over all three, appends a line per identifier to details, and returns the raw
        /// 9-character v2.0 HWFP built from 17 bits of each of the first three dwords.
        /// </summary>
        public static string EncodeHwFp_v20(ref StringBuilder details, ref uint[] dwords)
        {
            string[] names = { "CPU", "MAC", "Volume" };
            string[] ids = { GetCPUID(), GetMAC(), GetVolume() };
            for (int i = 0; i < ids.Length; i++)
            {
                dwords[i] = Dword(ids[i]);
                details.AppendFormat("{0}: {1} -> {2:X8}\n", names[i], ids[i], dwords[i]);
            }
            dwords[3] = Dword(string.Join("|", ids));

            ulong value = ((ulong)(dwords[0] & 0x1FFFF) << 34) | ((ulong)(dwords[1] & 0x1FFFF) << 17) | (dwords[2] & 0x1FFFF);
            string hwfp = Radix59_FP.Encode(value);
            details.AppendFormat("HWFP: {0} ({1})\n", hwfp, Radix59_FP.ConvertToUserFriendly(hwfp));
            return hwfp;
        }

        /// <summary>The node ID that an OEM license carries for a serial key, in the raw v2.0 form.</summary>
        public static string EncodeOemID_v20(string key)
        {
            return Radix59_FP.Encode(BitConverter.ToUInt64(MD5Hash(key), 0) % Radix59_FP.RawLimit);
        }

        /// <summary>True when the node ID (lower case) is this machine's v2.0 HWFP, raw or user-friendly.</summary>
        public static bool AcceptHWFP(string nodeIdLower)
        {
            StringBuilder details = new StringBuilder();
            uint[] dwords = new uint[4];
            string raw = EncodeHwFp_v20(ref details, ref dwords);
            return nodeIdLower == raw.ToLowerInvariant()
                || nodeIdLower == Radix59_FP.ConvertToUserFriendly(raw).ToLowerInvariant();
        }

        /// <summary>
        /// True only when the document holds one XML signature over the whole document that
        /// verifies with the given RSA public key (RSAKeyValue XML).
        /// </summary>
        public static bool CheckXmlSignature(XmlDocument doc, string rsaKeyXml)
        {
            try
            {
                XmlNodeList signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
                if (signatures.Count != 1)
                    return false;
                SignedXml signedXml = new SignedXml(doc);
                signedXml.LoadXml((XmlElement)signatures[0]);
                if (signedXml.SignedInfo.References.Cast<Reference>().Any(r => r.Uri != ""))
                    return false;
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(rsaKeyXml);
                    return signedXml.CheckSignature(rsa);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Raw (9 characters, radix 59) and user-friendly (12 characters, radix 32) HWFP forms.</summary>
        public static class Radix59_FP
        {
            // Digits and letters without 0, O and l.
            private const string RawDigits = "123456789ABCDEFGHIJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz";
            // Digits and capitals without 0, 1, I and O.
            private const string FriendlyDigits = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";
            private const int RawLength = 9;
            private const int FriendlyLength = 12;
            internal const ulong RawLimit = 8662995818654939; // 59^9

            private static string Encode(ulong value, string digits, int length)
            {
                char[] chars = new char[length];
                for (int i = length - 1; i >= 0; i--)
                {
                    chars[i] = digits[(int)(value % (ulong)digits.Length)];
                    value /= (ulong)digits.Length;
                }
                return new string(chars);
            }

            private static bool TryDecode(string s, string digits, out ulong value)
            {
                value = 0;
                foreach (char c in s)
                {
                    int digit = digits.IndexOf(c);
                    if (digit < 0)
                        return false;
                    value = value * (ulong)digits.Length + (ulong)digit;
                }
                return true;
            }

            internal static string Encode(ulong value)
            {
                return Encode(value, RawDigits, RawLength);
            }

            /// <summary>9 raw characters to 12; text outside the raw alphabet is returned as it is.</summary>
            public static string ConvertToUserFriendly(string raw)
            {
                ulong value;
                return TryDecode(raw, RawDigits, out value) ? Encode(value, FriendlyDigits, FriendlyLength) : raw;
            }

            public static bool isUserFriendly(string hwfp)
            {
                ulong value;
                return hwfp.Length == FriendlyLength && TryDecode(hwfp, FriendlyDigits, out value) && value < RawLimit;
            }

            /// <summary>12 user-friendly characters back to the 9 raw ones; check with isUserFriendly first.</summary>
            public static string ConvertFromUserFriendly(string hwfp)
            {
                ulong value;
                TryDecode(hwfp, FriendlyDigits, out value);
                return Encode(value, RawDigits, RawLength);
            }
        }
    }
}
