/*
 * Wraps TraceSource so every message is encrypted before it reaches the listeners. Encode keeps
 * one AES key and one RSA helper per process, guarded by a shared lock. The first encoded message
 * in the process creates them and is prefixed with the RSA fingerprint and the RSA-encrypted AES
 * key. Every later message is only the Base64 AES ciphertext. Before encryption, each message is
 * prefixed with a random number and a fixed string.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;

namespace ZenriLio
{
   /// <summary>
   /// This class should be used instead of trace EVERYWHERE in FS!
   /// </summary>
   public class EncryptedTraceSource : TraceSource
   {
      #region Implementation
      /// <summary>
      /// Guards aes_, rsa_ and rnd_, so key creation and random generation happen on one thread at
      /// a time.
      /// </summary>
      private static object synchronizationObject_ = new object();
      /// <summary>
      /// this should be per process, so static
      /// </summary>
      private static AESEncoding aes_ = null;
      private static EncryptRSA rsa_ = null;
      private static RNGCryptoServiceProvider rnd_ = new RNGCryptoServiceProvider();
      const string salt_ = "SALT_PLACEHOLDER";
      #endregion

      #region Static methods
      /// <summary>
      /// Packs four random bytes big-endian into an int, so the result can be negative; the bytes
      /// 80 00 00 01 give -2147483647.
      /// </summary>
      private static int GetRandom()
      {
         int num;
         lock (synchronizationObject_)
         {
            byte[] numHolder = new byte[4];
            rnd_.GetBytes(numHolder);
            num = (numHolder[0] << 24) | (numHolder[1] << 16) | (numHolder[2] << 8) | numHolder[3];
         }
         return num;
      }
      #endregion

      #region Constructors
      /// <summary>
      /// Initializes a new instance of the EncryptedTraceSource class, specifying a name for the trace source.
      /// </summary>
      /// <param name="name">The name of the trace source, typically the name of the application.</param>
      /// <exception cref="T:System.ArgumentNullException">The <paramref name="name"/> parameter is null.</exception>
      public EncryptedTraceSource(string name)
         : base(name)
      {
         // remove the Default listener so we cant just silently use that, forcing usage of our wrapper methods!
         Listeners.Remove("Default");
      }

      /// <summary>
      /// Initializes a new instance of the EncryptedTraceSource class, specifying a name and the default <see cref="T:System.Diagnostics.SourceLevels"/> level to use.
      /// </summary>
      /// <param name="name">The name of the TraceSource, typically the name of the application.</param>
      /// <param name="defaultLevel">A bitwise combination of the enumeration values that specifies which events to trace.</param>
      /// <exception cref="T:System.ArgumentNullException">The <paramref name="name"/> parameter is null.</exception>
      public EncryptedTraceSource(string name, SourceLevels defaultLevel)
         : base(name, defaultLevel)
      {
         // remove the Default listener so we cant just silently use that, forcing usage of our wrapper methods!
         Listeners.Remove("Default");
      }
      #endregion

      private static string Encode(string message)
      {
         string retString;
         lock (synchronizationObject_)
         {
            if (rsa_ == null)
            {
               rsa_ = new EncryptRSA();
            }
            // Only the call that finds aes_ null writes the key, so a reader needs that first line
            // to decrypt any later line from the same process.
            if (aes_ == null)
            {
               aes_ = new AESEncoding(null);
               string keyString = Convert.ToBase64String(rsa_.Encrypt(aes_.Key));
               string fpString = Convert.ToBase64String(rsa_.GetFingerPrint());
               retString = "Fingerprint: " + fpString + " Key: " + keyString + " Message: " + EncodeMessage(message);
            }
            else
               retString = EncodeMessage(message); 
         }
         return retString;
      }

      private static string EncodeMessage(string message)
      {
         // add salt 
         var messageBytes = AddSalt(message);
         // aes_ must already exist here; Encode creates it inside the lock before calling this.
         return Convert.ToBase64String(aes_.Encrypt(messageBytes));
      }

      /// <summary>
      /// Returns the UTF-16 bytes of the random number's text, then salt_, then the message; a
      /// random value of 42 gives "42" + salt_ + message. A null message concatenates as empty, so
      /// only the prefix is encrypted.
      /// </summary>
      private static byte[] AddSalt(string message)
      {
         return Encoding.Unicode.GetBytes(
            GetRandom().ToString() + salt_  + message);
      }

      #region Masking
      /// <summary>
      /// These methods hide rather than override the base methods, so encryption applies only to
      /// calls made through an EncryptedTraceSource reference. ConditionalAttribute drops the calls
      /// from code compiled without TRACE.
      /// </summary>
      [Conditional("TRACE")]
      public void TraceEvent(TraceEventType eventType, int id, string message)
      {
         base.TraceEvent(eventType, id, Encode(message));
      }
      [Conditional("TRACE")]
      public void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
      {
         // string.Format runs before encryption, so a malformed format or null format throws here
         // and nothing is logged.
         string message = string.Format(format, args);
         base.TraceEvent(eventType, id, Encode(message));
      }
      #endregion

   }
}
