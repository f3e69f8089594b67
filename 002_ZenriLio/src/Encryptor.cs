using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace ZenriLio
{
    /// <summary> This class handles reading/writing encrypted text files.  Note that
    /// we call the methods in this class statically in order to allow for fast, on-demand
    /// reading of txt files as opposed to needing to create an instance of this class
    /// 
    /// Instead we just call the methods in the class directly</summary>
    public class Encryptor
    {

        protected static byte[] encryptKey1; /// <summary> Encrypting key part A</summary>
        protected static byte[] encryptKey2; /// <summary> Encrypting key part B</summary>
        protected static Rijndael rijndaelAlg = null; /// <summary> Rijndael algorithm inheriting from symettric encryption</summary>

        /// <summary> Static constructor to finalize setup for the encrypting/decrypting</summary>
        static Encryptor()
        { // Initialize Rijndael Encryption setup
            // Create settings for encrypting file
            encryptKey1 = new byte[16]; // placeholder: 16-byte initialization vector

            encryptKey2 = new byte[32]; // placeholder: 32-byte key

            // Create Rjindael if it is null
            if (rijndaelAlg == null)
            {
                rijndaelAlg = Rijndael.Create();
                // Set the initialization vector
                rijndaelAlg.IV = encryptKey1;
                rijndaelAlg.Key = encryptKey2;
                rijndaelAlg.Padding = PaddingMode.PKCS7;
            }            
        }

        /// <summary> Method to save text using encryption in the Rjindael algorithm.  FileStream is used to create the file
        /// to be saved passing the file persay through the algorithm to make it encrypted</summary>
        public static bool Save(string data, string filename)
        {            
            try
            {
                using (FileStream fstream = new FileStream(filename, FileMode.Create))
                {
                    using (CryptoStream cs = new CryptoStream(fstream, rijndaelAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        using (StreamWriter sw = new StreamWriter(cs))
                        {
                            sw.Write(data);
                        }
                    }
                }
            }
            catch (Exception)
            {
            	return false;
            }
            return true;         
        }

        /// <summary> Method to load encrypted text using encryption in the Rjindael algorithm.  FileStream is used to create the file
        /// to be saved passing the file persay through the algorithm to make it encrypted</summary>
        public static bool Load(ref string data, string filename)
        {
            try
            {
                using (FileStream fstream = new FileStream(filename, FileMode.Open))
                {
                    using (CryptoStream cs = new CryptoStream(fstream, rijndaelAlg.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using (StreamReader sw = new StreamReader(cs))
                        {
                            data = sw.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;   

            
        }

        /// <summary> Alternate method to encrypt text, passed in a string and then encrypted as output as a byte array</summary>
        public static byte[] Encrypt(string data)
        {
            try
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memStream, rijndaelAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(data);
                        cryptoStream.Write(bytes, 0, bytes.Length);
                    }
                    return memStream.ToArray();
                }
            }
            catch (Exception)
            {
            	return null; // error return
            }
        }
            
        /// <summary> This method takes a byte array as input and decrypts the text returning the original data in the bin array as
        /// a string</summary>
        public static string Decrypt(byte[] bin)
        {
            try
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memStream, rijndaelAlg.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(bin, 0, bin.Length);
                    }
                    return Encoding.UTF8.GetString(memStream.ToArray());
                }
            }
            catch (Exception)
            {
            	return null;
            }
        }
    }
}
