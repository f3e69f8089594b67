/*
 * Persists NotificationInformation as values under one HKLM registry key and rebuilds it from
 * them. Flags are stored as DWORD 0 or 1, the port as a DWORD, and addresses and server as plain
 * strings. Domain, UserName and Password pass through Encode and Decode, which wrap AESEncoding
 * with the Phrase key plus Base64. Failures while reading or writing the values surface as
 * ErrorCodeException with the matching read or save code.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace ZenriLio
{
    public static class NotificationRegistryStorage
    {
        private const string UseNotificationValueName = "UseNotification";
        private const string FromAddressValueName = "FromAddress";
        private const string ToAddressValueName = "ToAddress";
        private const string SMTPServerValueName = "SMTPServer";
        private const string SMTPPortValueName = "SMTPPort";
        private const string UseSSLValueName = "UseSSL";
        private const string UseSMTPAuthenticationValueName = "UseAuthentication";
        private const string DomainValueName = "Domain";
        private const string UserNameValueName = "UserName";
        private const string PasswordValueName = "Password";

        private const string ReadErrorMessage = "Couldn't read notification settings from the registry. Try to set them again.";
        private const string SaveErrorMessage = "Couldn't save notification settings to the registry. Probably the licensing service has no administrator rights.";

        /// <summary>
        /// Notification settings are stored in the HKLM registry. This has a side
        /// effect - we will need license manager running under user with the full administrator rights.
        /// </summary>
        public static NotificationInformation Storage
        {
            get
            {
                // A missing key is not an error: the caller gets a default object with
                // notifications off, port 0 and null strings. Exceptions from opening the key
                // itself happen outside the try and are not wrapped.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Normenex\Licensing\Notification");
                if (key == null)
                    return new NotificationInformation();
                try
                {
                    NotificationInformation result = new NotificationInformation();
                    // Absent DWORDs default to 0; a value of another registry type fails the int
                    // cast, which the catch below turns into the read error.
                    result.UseNotification = ((int)key.GetValue(UseNotificationValueName, 0)) != 0;
                    result.FromAddress = key.GetValue(FromAddressValueName) as string;
                    result.ToAddress = key.GetValue(ToAddressValueName) as string;
                    result.SMTPServer = key.GetValue(SMTPServerValueName) as string;
                    result.SMTPPort = ((int)key.GetValue(SMTPPortValueName, 0));
                    // Ports above 65535 are rejected as corrupt settings rather than returned.
                    if (result.SMTPPort > ushort.MaxValue)
                    {
                        throw new ErrorCodeException(ErrorCode.CouldntReadNotificationSettings, ReadErrorMessage);
                    }
                    result.UseSSL = ((int)key.GetValue(UseSSLValueName, 0)) != 0;
                    result.UseSMTPAuthentication = ((int)key.GetValue(UseSMTPAuthenticationValueName, 0)) != 0;
                    // A missing value decodes to an empty string, while one that fails to decrypt
                    // becomes null without raising an error.
                    result.Domain = Decode(key.GetValue(DomainValueName) as string);
                    result.UserName = Decode(key.GetValue(UserNameValueName) as string);
                    result.Password = Decode(key.GetValue(PasswordValueName) as string);
                    return result;
                }
                catch
                {
                    throw new ErrorCodeException(ErrorCode.CouldntReadNotificationSettings, ReadErrorMessage);
                }
                finally
                {
                    key.Close();
                }
            }
            set
            {
                // Writing under HKLM needs administrative rights; as in the getter, a failure
                // inside CreateSubKey escapes unwrapped.
                RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Normenex\Licensing\Notification");
                if (key == null)
                    throw new ErrorCodeException(ErrorCode.CouldntSaveNotificationSettings, SaveErrorMessage);
                try
                {
                    // The port is checked before anything is written, so a rejected port leaves
                    // the stored values untouched; a failure later in the sequence leaves the
                    // earlier values already updated.
                    if (value.SMTPPort > ushort.MaxValue)
                    {
                        throw new ErrorCodeException(ErrorCode.CouldntSaveNotificationSettings, SaveErrorMessage);
                    }
                    key.SetValue(UseNotificationValueName, value.UseNotification ? 1 : 0, RegistryValueKind.DWord);
                    key.SetValue(FromAddressValueName, value.FromAddress, RegistryValueKind.String);
                    key.SetValue(ToAddressValueName, value.ToAddress, RegistryValueKind.String);
                    key.SetValue(SMTPServerValueName, value.SMTPServer, RegistryValueKind.String);
                    key.SetValue(SMTPPortValueName, value.SMTPPort, RegistryValueKind.DWord);
                    key.SetValue(UseSSLValueName, value.UseSSL ? 1 : 0, RegistryValueKind.DWord);
                    key.SetValue(UseSMTPAuthenticationValueName, value.UseSMTPAuthentication ? 1 : 0, RegistryValueKind.DWord);
                    key.SetValue(DomainValueName, Encode(value.Domain), RegistryValueKind.String);
                    key.SetValue(UserNameValueName, Encode(value.UserName), RegistryValueKind.String);
                    key.SetValue(PasswordValueName, Encode(value.Password), RegistryValueKind.String);
                }
                catch
                {
                    throw new ErrorCodeException(ErrorCode.CouldntSaveNotificationSettings, SaveErrorMessage);
                }
                finally
                {
                    key.Close();
                }
            }
        }
        /// <summary>
        /// Key bytes shared by Encode and Decode; changing them makes values already stored
        /// undecodable, and Decode then yields null for them.
        /// </summary>
        private static readonly byte[] Phrase = new byte[]{ 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        /// <summary>
        /// Inverse of Encode: Base64 to bytes, decrypt, then read as UTF-16. Null or empty input
        /// gives an empty string, and any failure gives null.
        /// </summary>
        private static string Decode(string encodedText)
        {
            if (string.IsNullOrEmpty(encodedText))
                return "";
            try
            {
                AESEncoding aes = new AESEncoding(Phrase);
                return Encoding.Unicode.GetString(aes.Decrypt(Convert.FromBase64String(encodedText)));
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Turns text into UTF-16 bytes, encrypts them and Base64-encodes the result. A null or
        /// empty value is stored as an empty string and reads back as empty.
        /// </summary>
        private static string Encode(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            try
            {
                AESEncoding aes = new AESEncoding(Phrase);
                return Convert.ToBase64String(aes.Encrypt(Encoding.Unicode.GetBytes(text)));
            }
            catch
            {
                return null;
            }
        }
    }
}
