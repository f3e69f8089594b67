/*
 * Xunit tests that pin down the library's encryption and encrypted logging. Each symmetric or RSA
 * encryptor must round-trip only with its own key. Failures must come back as null or false
 * instead of exceptions. Trace and log4net output must be Base64 text without the plain message,
 * led by a header that carries the RSA fingerprint and a key. GracePeriod must survive XML
 * serialization with its start date cut to the day.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using log4net.Appender;
using log4net.Config;
using Xunit;
using ZenriLio;

namespace Security.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void EncryptorRoundTripsThroughMemoryAndFiles()
        {
            byte[] cipher = Encryptor.Encrypt("grace data");
            // The ciphertext must differ from the UTF-8 bytes, which rules out a pass-through.
            Assert.NotEqual(Encoding.UTF8.GetBytes("grace data"), cipher);
            Assert.Equal("grace data", Encryptor.Decrypt(cipher));

            string file = Path.Combine(TestFiles.TempDir(), "data.bin");
            Assert.True(Encryptor.Save("saved text", file));
            string loaded = null;
            // Load takes the string by ref. On failure it leaves the caller's value as it was, as
            // the next test checks.
            Assert.True(Encryptor.Load(ref loaded, file));
            Assert.Equal("saved text", loaded);
        }

        [Fact]
        public void EncryptorFailuresReturnNullOrFalse()
        {
            // Three bytes cannot be decrypted, and Decrypt answers null rather than throwing.
            Assert.Null(Encryptor.Decrypt(new byte[] { 1, 2, 3 }));
            string data = "unchanged";
            Assert.False(Encryptor.Load(ref data, Path.Combine(TestFiles.TempDir(), "missing.bin")));
            Assert.Equal("unchanged", data);
        }

        [Fact]
        public void AesAndRijndaelRoundTripOnlyWithTheirKey()
        {
            byte[] message = Encoding.Unicode.GetBytes("licence message");
            using (AESEncoding aes = new AESEncoding())
            using (AESEncoding other = new AESEncoding())
            {
                byte[] cipher = aes.Encrypt(message);
                Assert.Equal(message, new AESEncoding(aes.Key).Decrypt(cipher));
                // ThrowsAny wraps Assert.Equal, so either a decryption exception or Xunit's
                // inequality failure passes. The test only requires that a different key never
                // yields the message.
                Assert.ThrowsAny<Exception>(() => Assert.Equal(message, other.Decrypt(cipher)));
            }

            RijndaelEncoding rijndael = new RijndaelEncoding();
            byte[] rcipher = rijndael.Encrypt(message);
            // The default Rijndael key is 16 bytes, which is 128 bits.
            Assert.Equal(16, rijndael.Key.Length);
            Assert.Equal(message, new RijndaelEncoding(rijndael.Key).Decrypt(rcipher));
            Assert.ThrowsAny<Exception>(() => Assert.Equal(message, new RijndaelEncoding().Decrypt(rcipher)));
        }

        [Fact]
        public void RsaEncryptsForThePublicKeyItFingerprints()
        {
            EncryptRSA rsa = new EncryptRSA();
            byte[] first = rsa.Encrypt(new byte[16]);
            // RSA output has the length of the modulus, so 64 bytes for a 16-byte input means a
            // 512-bit key.
            Assert.Equal(64, first.Length);
            // Encrypting the same zero bytes twice gives different output, so the padding is
            // randomized.
            Assert.NotEqual(first, rsa.Encrypt(new byte[16]));
            Assert.Equal(20, rsa.GetFingerPrint().Length);
        }

        [Fact]
        public void TraceSourceWritesTheKeyOnceAndNoPlainText()
        {
            StringWriter output = new StringWriter();
            EncryptedTraceSource trace = new EncryptedTraceSource("test", SourceLevels.All);
            trace.Listeners.Add(new TextWriterTraceListener(output));
            trace.TraceEvent(TraceEventType.Information, 1, "first secret");
            trace.TraceEvent(TraceEventType.Information, 2, "second {0}", "secret");
            trace.Flush();

            // Two lines are expected. The key header appears only with the first event, and the
            // second line carries just its event id and message.
            string[] lines = output.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            // A fresh EncryptRSA gives the same fingerprint as the one the trace source used, so
            // the key is fixed across instances.
            Assert.Contains(": 1 : Fingerprint: " + Convert.ToBase64String(new EncryptRSA().GetFingerPrint()) + " Key: ", lines[0]);
            Assert.Contains(" Message: ", lines[0]);
            // The text after ": 2 : " (6 characters) must be valid Base64; FromBase64String throws
            // otherwise and fails the test.
            string second = lines[1].Substring(lines[1].IndexOf(": 2 : ") + 6).Trim();
            Convert.FromBase64String(second);
            Assert.DoesNotContain("secret", output.ToString());
        }

        [Fact]
        public void InternalLogEncryptsEachMessage()
        {
            MemoryAppender appender = new MemoryAppender();
            // Configure adds this appender to the root, and earlier events may already be in it,
            // so the checks below index from the end.
            BasicConfigurator.Configure(appender);
            InternalLog.Log(TraceEventType.Error, "licence {0} failed", "secret");
            // A malformed format string must still be logged, here as a warning, rather than
            // throw.
            InternalLog.Log(TraceEventType.Warning, "bad {format", 1);

            var events = appender.GetEvents();
            Assert.Equal(log4net.Core.Level.Error, events[events.Length - 2].Level);
            Assert.Equal(log4net.Core.Level.Warn, events[events.Length - 1].Level);
            foreach (var logged in events)
            {
                Convert.FromBase64String(logged.RenderedMessage);
                Assert.DoesNotContain("secret", logged.RenderedMessage);
            }
            Assert.StartsWith("Fingerprint: " + Convert.ToBase64String(new EncryptRSA().GetFingerPrint()) + " Key: ", InternalLog.LogHeader);
        }

        [Fact]
        public void GracePeriodKeepsItsDatesInXml()
        {
            // StartDate carries 13:05, but the read-back below expects midnight, so only the date
            // of StartDate survives the XML.
            GracePeriod period = new GracePeriod { SerialNumber = TestFiles.Serial, StartDate = new DateTime(2026, 3, 1, 13, 5, 0), ExpireDate = new DateTime(2026, 4, 1) };
            XmlSerializer serializer = new XmlSerializer(typeof(GracePeriod));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, period);
            // The serial number is written as a "serial" attribute.
            Assert.Contains("serial=\"" + TestFiles.Serial + "\"", xml.ToString());

            GracePeriod read = (GracePeriod)serializer.Deserialize(new StringReader(xml.ToString()));
            Assert.Equal(new DateTime(2026, 3, 1), read.StartDate);
            Assert.Equal(period.ExpireDate, read.ExpireDate);
            Assert.Equal(TestFiles.Serial, read.SerialNumber);
        }
    }
}
