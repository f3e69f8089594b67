/*
 * Encrypts and decrypts whole byte buffers with Rijndael in CBC mode with a 128-bit block. The key
 * is either passed in or drawn as 16 random bytes when the object is built. The IV is derived
 * again on every call from a fixed string, so every instance and call uses the same IV. Data
 * encrypted here decrypts only with the same key.
 */
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace ZenriLio
{
    internal class RijndaelEncoding
    {       
        private const string initVector_ = "l;43k3940tgis[res[ gsr['4";
        private byte[] key_;
        
        public RijndaelEncoding(byte[] key=null)
        {
            if (key == null)
            {
                key_ = this.CreateKey();
            }
            else
            {
                key_ = key;
            }
        }

        internal byte[] Key
        {
            // Returns a new array from ToArray, so callers cannot change the stored key.
            get{return key_.ToArray();}
        }
        public byte[] Encrypt(byte[] messageBuffer)
        {
            using (RijndaelManaged rm = this.CreateRijndaelManaged())
            {
                using (ICryptoTransform t = rm.CreateEncryptor(key_, this.CreateInitVector()))
                {
                    // TransformFinalBlock handles the whole buffer in one call, so no streaming is
                    // needed.
                    return t.TransformFinalBlock(messageBuffer, 0, messageBuffer.Length);
                }
            }
        }

        public byte[] Decrypt(byte[] messageBuffer)
        {
            using (RijndaelManaged rm = this.CreateRijndaelManaged())
            {
                using (ICryptoTransform t = rm.CreateDecryptor(key_, this.CreateInitVector()))
                {
                    return t.TransformFinalBlock(messageBuffer, 0, messageBuffer.Length);
                }
            }
        }        

        private RijndaelManaged CreateRijndaelManaged()
        {            
            using (RijndaelManaged rm = new RijndaelManaged())
            {                                                               
                rm.BlockSize = 128;                
                rm.Mode = CipherMode.CBC;                
                return rm;
            }
        }

        private byte[] CreateKey()
        {
            using(RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider())
            {
                // Sixteen random bytes give a 128-bit key.
                byte[] keys = new byte[16];
                provider.GetBytes(keys);
                return keys;
            }
        }

        private byte[] CreateInitVector()
        {                        
            // The empty salt and fixed iteration count make these 16 bytes the same on every call,
            // which Decrypt relies on to match Encrypt.
            using (PasswordDeriveBytes p = new PasswordDeriveBytes(initVector_, new byte[0], "SHA1", 5))
            {
                return p.GetBytes(16);
            }
        }
    }
}
