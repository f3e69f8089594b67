namespace ZenriLio
{
    using System.Linq;
    using System.IO;
    using System.Security.Cryptography;

    // For HWFP_v20 File input/output

    /// <summary>
    /// A General File IO class.
    /// </summary>
    internal static class HwfpFileUtil
    {
        /// <summary>
        /// Safe Way of Reading from file
        /// </summary>
        /// <param name="filename">A name of file to read</param>
        /// <param name="dwords">An array receiving the values read</param>
        /// <param name="count">The number of values to read</param>
        /// <returns>True if the values were read</returns>
        public static bool Read32Array(string filename, ref uint[] dwords, int count)
        {
            try
            {
                using (BinaryReader br = new BinaryReader(File.Open(filename, FileMode.Open)))
                {
                    for (int i = 0; i < count; i++)
                    {
                        dwords[i] = br.ReadUInt32();
                    }
                }
                return (true);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Safe Way of Writing to file
        /// </summary>
        /// <param name="filename">A name of file to write</param>
        /// <param name="dwords">An array of values to write</param>
        public static bool Write32Array(string filename, ref uint[] dwords)
        {
            try
            {
                using (BinaryWriter bw = new BinaryWriter(File.Open(filename, FileMode.Create)))
                {
                    foreach (uint dword in dwords)
                    {
                        bw.Write(dword);
                    }
                }
                return (true);
            }
            catch
            {
                return (false);
            }
        }

        public static bool AppendText(string filename, string text)
        {
            try
            {
                // Open log file
                using (StreamWriter sw = File.AppendText(filename))
                {
                    sw.Write(text);
                }
                return (true);
            }
            catch
            {
                return (false);
            }
        }
    }
}
