/*
 * Uses one embedded RSA public key for two things. The first is a SHA-1 fingerprint of its
 * modulus, which identifies the key in 20 bytes. The second is public-key encryption of small
 * buffers.
 */
using System.Security.Cryptography;

namespace ZenriLio
{
    class EncryptRSA
    {
        const string publicKey_ = "<RSAKeyValue><Modulus>p+78zTWX+Tdwobwk2jHZue4AlhzxrIL2s0Apu09z5QHcU8lM/n32rsGSyfmEjlRva+9NwXv9gpUvCNRBW/XHmw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        public byte[] GetFingerPrint()
        {
            using( var crypto = new RSACryptoServiceProvider( 512 ) )
            {
                crypto.FromXmlString( publicKey_ );
                var parameters = crypto.ExportParameters( false );
                using( SHA1 hasher = new SHA1CryptoServiceProvider() )
                {
                    return hasher.ComputeHash( parameters.Modulus );
                }
            }
        }

        public byte[] Encrypt( byte[] data )
        {
            using( var crypto = new RSACryptoServiceProvider( 512 ) )
            {
                crypto.FromXmlString( publicKey_ );
                // false selects PKCS#1 v1.5 padding instead of OAEP, which limits the input to the
                // key length in bytes minus 11.
                return crypto.Encrypt( data, false );
            }
        }
    }
}
