namespace ZenriLio
{
    /// <summary>
    /// Incremental MD5 as PackageContents.CreateSignature uses it: Update with each part, then
    /// Final for the 16-byte digest of everything given.
    /// </summary>
    public class MD5
    {
        private readonly System.Security.Cryptography.MD5 md5_ = System.Security.Cryptography.MD5.Create();

        public void Update(byte[] data)
        {
            md5_.TransformBlock(data, 0, data.Length, null, 0);
        }

        public byte[] Final()
        {
            md5_.TransformFinalBlock(new byte[0], 0, 0);
            return md5_.Hash;
        }
    }
}
