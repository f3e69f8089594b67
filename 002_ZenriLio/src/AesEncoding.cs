/*
 * Encrypts and decrypts whole byte arrays with one AES provider in CBC mode with 128-bit blocks.
 * The key is either supplied by the caller or generated by the provider. Every call derives the
 * same 16-byte initialization vector from the constant string, so Decrypt reverses Encrypt only
 * under the same key. The instance owns the provider, and Dispose or the finalizer releases it and
 * sets the field to null.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace ZenriLio
{
    class AESEncoding : IDisposable
    {
        AesCryptoServiceProvider provider_;
        const string initVector_ = @"l;43k3940tgis[res[ gsr['4";

        /// <summary>
        /// With no key the provider makes a random one, so two default instances cannot read each
        /// other's output. A supplied key must be 16, 24 or 32 bytes long, or the Key setter
        /// throws.
        /// </summary>
        public AESEncoding( byte[] key = null )
        {
            provider_ = CreateAES();
            if( key == null )
            {
                provider_.GenerateKey();
            }
            else
            {
                provider_.Key = key;
            }
        }

        internal byte[] Key
        {
            get { return provider_.Key.ToArray(); }
        }

        public byte[] Encrypt( byte[] messageBuffer )
        {
            using( var encryptor = provider_.CreateEncryptor( provider_.Key, CreateInitVector() ) )
            {
                // The provider's default PKCS7 padding always adds 1 to 16 bytes, so a 20-byte
                // message encrypts to 32 bytes and a 32-byte message to 48.
                return encryptor.TransformFinalBlock( messageBuffer , 0 , messageBuffer.Length );
            }

        }

        public byte[] Decrypt( byte[] messageBuffer )
        {
            using( var decryptor = provider_.CreateDecryptor( provider_.Key, CreateInitVector() ) )
            {
                return decryptor.TransformFinalBlock( messageBuffer , 0 , messageBuffer.Length );
            }
        }

        private byte[] CreateInitVector()
        {
            using( var keyGenerator = new PasswordDeriveBytes( initVector_ , new byte[ 0 ] , "SHA1" , 5 ) )
            {
                return keyGenerator.GetBytes( 16 );
            }
        }

        AesCryptoServiceProvider CreateAES()
        {
            var aes = new AesCryptoServiceProvider();

            try
            {
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
            }
            catch
            {
                aes.Dispose();
                throw;
            }
            return aes;
        }

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize(this);
        }

        void Dispose( bool managed )
        {
            provider_.Dispose();
            provider_ = null;    
        }

        ~AESEncoding()
        {
            Dispose( false );
        }
    }
}
