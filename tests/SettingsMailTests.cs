/*
 * Saves notification and failover settings through the registry storage classes, reads them back,
 * and sends mail through EmailSender to a local SMTP server. Storage is a static property: its
 * setter writes the registry under LocalMachine and its getter reads it. Failures in either
 * direction surface as ErrorCodeException with a code specific to the settings and the direction.
 * The tests share these keys, so every test that reads them first writes or deletes the values it
 * depends on.
 */
using System.Net.Mail;
using Microsoft.Win32;
using netDumbster.smtp;
using Xunit;
using ZenriLio;

namespace Security.Tests
{
    // The registry is Mono's file registry under MONO_REGISTRY_PATH, which the test command points at a temporary folder.
    public class SettingsMailTests
    {
        const string NotificationKey = @"SOFTWARE\Normenex\Licensing\Notification";
        const string FailoverKey = @"SOFTWARE\Normenex\Licensing\Failover";

        /// <summary>
        /// Authentication is turned on only when a password is given, and then the user name is
        /// "user". An empty password leaves both empty and authentication off.
        /// </summary>
        static NotificationInformation Settings(int port, string password = "")
        {
            return new NotificationInformation
            {
                UseNotification = true, FromAddress = "licensing@localhost", ToAddress = "admin@localhost", SMTPServer = "localhost",
                SMTPPort = port, UseSMTPAuthentication = password != "", Domain = "", UserName = password == "" ? "" : "user", Password = password
            };
        }

        [Fact]
        public void NotificationSettingsRoundTripWithEncodedCredentials()
        {
            NotificationRegistryStorage.Storage = Settings(2525, "pa55word");
            NotificationInformation read = NotificationRegistryStorage.Storage;
            Assert.True(read.UseNotification && read.UseSMTPAuthentication && !read.UseSSL);
            Assert.Equal(new[] { "licensing@localhost", "admin@localhost", "localhost", "", "user", "pa55word" },
                         new[] { read.FromAddress, read.ToAddress, read.SMTPServer, read.Domain, read.UserName, read.Password });
            Assert.Equal(2525, read.SMTPPort);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(NotificationKey))
                Assert.NotEqual("pa55word", key.GetValue("Password"));
        }

        [Fact]
        public void NotificationPortAboveRangeIsRejected()
        {
            // Port 70000 is above the TCP maximum of 65535, so saving throws with
            // CouldntSaveNotificationSettings. The value is then written directly as a DWORD,
            // which skips that check, so reading it throws CouldntReadNotificationSettings.
            ErrorCodeException saved = Assert.Throws<ErrorCodeException>(() => NotificationRegistryStorage.Storage = Settings(70000));
            Assert.Equal(ErrorCode.CouldntSaveNotificationSettings, saved.Code);

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(NotificationKey))
                key.SetValue("SMTPPort", 70000, RegistryValueKind.DWord);
            ErrorCodeException read = Assert.Throws<ErrorCodeException>(() => NotificationRegistryStorage.Storage);
            Assert.Equal(ErrorCode.CouldntReadNotificationSettings, read.Code);
        }

        [Fact]
        public void FailoverSettingsRoundTripAndDefaultWhenMissing()
        {
            // With no Failover key, the getter returns defaults instead of throwing: false, and a
            // null address.
            Registry.LocalMachine.DeleteSubKeyTree(FailoverKey, false);
            FailoverInformation missing = FailoverRegistryStorage.Storage;
            Assert.False(missing.UseFailoverServer);
            Assert.Null(missing.FailoverAddress);

            FailoverRegistryStorage.Storage = new FailoverInformation { UseFailoverServer = true, FailoverAddress = "backup.local", FailoverPort = 8080 };
            FailoverInformation read = FailoverRegistryStorage.Storage;
            Assert.True(read.UseFailoverServer);
            Assert.Equal("backup.local", read.FailoverAddress);
            Assert.Equal(8080, read.FailoverPort);
        }

        [Fact]
        public void FailoverErrorsBecomeSettingsCodes()
        {
            ErrorCodeException saved = Assert.Throws<ErrorCodeException>(() =>
                FailoverRegistryStorage.Storage = new FailoverInformation { FailoverAddress = null, FailoverPort = 80 });
            Assert.Equal(ErrorCode.CouldntSaveFailoverSettings, saved.Code);

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FailoverKey))
                key.SetValue("Port", "8080", RegistryValueKind.String);
            ErrorCodeException read = Assert.Throws<ErrorCodeException>(() => FailoverRegistryStorage.Storage);
            Assert.Equal(ErrorCode.CouldntReadFailoverSettings, read.Code);
        }

        [Fact]
        public void TestMailReachesTheLocalServer()
        {
            // The server listens on a free port, and the saved settings point at it. The mail from
            // Test must arrive as exactly one message to the configured recipient, with a subject
            // containing "Test notification".
            SimpleSmtpServer smtp = SimpleSmtpServer.Start(TestFiles.FreePort());
            try
            {
                NotificationRegistryStorage.Storage = Settings(smtp.Configuration.Port);
                Assert.True(new EmailSender(NotificationRegistryStorage.Storage).Test());
                Assert.Equal(1, smtp.ReceivedEmailCount);
                Assert.Contains("Test notification", smtp.ReceivedEmail[0].Headers["Subject"]);
                Assert.Equal("admin@localhost", smtp.ReceivedEmail[0].ToAddresses[0].Address);
            }
            finally
            {
                // Stopping the server in finally releases the port even when an assertion fails.
                smtp.Stop();
            }
        }

        [Fact]
        public void MailToAnUnreachableServerReportsFailure()
        {
            // Nothing listens on the free port, so Send returns false instead of throwing.
            Assert.False(new EmailSender(Settings(TestFiles.FreePort())).Send(new MailMessage { Subject = "s", Body = "b" }));
        }
    }
}
