/*
 * Example program: runs the library's classes on the files given on its command line.
 *   Example.exe LICFILE [BLACKLIST]  license info, signature and activation; blacklist; this machine's HWFP
 *   Example.exe server LICFILE       the four license-server calls for that license, at LicenseServerAddress (App.config)
 *   Example.exe mail                 notification settings through the registry, then a test mail to a local SMTP server
 */
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using CommandHandler_1_1.ServiceReference1;
using netDumbster.smtp;
using ZenriLio;

namespace Example
{
    static class Example
    {
        static LicFile Load(string path)
        {
            LicFile lic = new LicFile();
            // C# evaluates arguments left to right, so LoadLicFile runs before ExtractInfo. Both
            // results are only printed, and the LicFile is returned and used by the callers even
            // when either call reports failure.
            Console.WriteLine("Loaded: {0}, extracted: {1}", lic.LoadLicFile(path), lic.ExtractInfo());
            return lic;
        }

        static void ShowLicense(string path)
        {
            LicFile lic = Load(path);
            Console.WriteLine("License: " + lic.GetLicenseInfo());
            Console.WriteLine("Customer: " + lic.GetCustomerInfo());
            Console.WriteLine("Signature valid: {0}, activated: {1}", lic.IsSignatureValid(), lic.IsActivated());
            // The activation check against the license's own serial is printed only when m_product
            // is set.
            if (lic.m_product != null)
                Console.WriteLine("Correctly activated for its serial: " + lic.IsCorrectlyActivated(lic.GetSerial()));
        }

        static void ShowBlackList(string path)
        {
            // Only BlackListCorruptionException is caught here, so a missing or unreadable
            // blacklist file still ends the program with an exception.
            try
            {
                BlackList list = BlackListParser.Read(File.ReadAllText(path));
                foreach (SerialValidity serial in list.Serials)
                    Console.WriteLine("Serial {0}: {1}", serial.Serial, serial.Valid ? "valid" : "revoked");
            }
            catch (BlackListCorruptionException)
            {
                Console.WriteLine("Blacklist rejected: " + PublicErrorStrings.BlackListCorruption);
            }
        }

        static void ShowHWFP()
        {
            string raw = HWFP.GetHWFP_v20();
            // The raw v2.0 fingerprint is computed once and converted, so the user-friendly form
            // shown is the same number as the raw one.
            Console.WriteLine("HWFP v2.0: {0}, user-friendly: {1}, v1: {2}", raw, HWFP.Convert2UserFriendlyHWFP(raw), HWFP.GetHWFP(1, 0));
            Console.Write(HWFP.GetDetails());
        }

        static void CallServer(string path)
        {
            LicFile lic = Load(path);
            string address = ConfigurationManager.AppSettings["LicenseServerAddress"];
            // The binding has to match the server's endpoint; the license server stub also hosts
            // Service1Soap over BasicHttpBinding.
            ChannelFactory<Service1Soap> factory = new ChannelFactory<Service1Soap>(new BasicHttpBinding(), new EndpointAddress(address));
            Service1Soap server = factory.CreateChannel();
            // The four calls run in order, and the first CommunicationException skips the rest.
            try
            {
                Console.WriteLine("TestConnection: " + server.TestConnection(new TestConnectionRequest()).TestConnectionResult);
                // Activation sends the serial together with this machine's raw v2.0 HWFP.
                Console.WriteLine("ActivateLic: " + server.ActivateLic(new ActivateLicRequest(lic.GetSerial(), HWFP.GetHWFP_v20())).ActivateLicResult);
                // Deactivation sends the whole license file text, not just its serial.
                Console.WriteLine("DeactivateSN: " + server.DeactivateSN(new DeactivateSNRequest(lic.GetSerial(), lic.GetFileContent())).DeactivateSNResult);
                Console.WriteLine("CheckBlacklist: " + server.CheckBlacklist(new CheckBlacklistRequest(new[] { lic.GetSerial() })).CheckBlacklistResult);
            }
            catch (CommunicationException e)
            {
                // The exception is turned into an ErrorCode and a public message through
                // WebErrorConverter.
                Console.WriteLine("{0}: {1}", WebErrorConverter.GetErrorCodeFromException(e), WebErrorConverter.GetPublicErrorStringFromException(e));
            }
            // Abort runs after success or a caught CommunicationException; other exception types
            // propagate past it.
            factory.Abort();
        }

        static void SendMail()
        {
            // The settings below take their port from smtp.Configuration.Port, so they follow
            // whatever port the local server started on.
            SimpleSmtpServer smtp = SimpleSmtpServer.Start();
            try
            {
                // Assigning Storage writes the settings to the registry. The next line reads them
                // back, so the printed values show the round trip. Domain and credentials are left
                // empty.
                NotificationRegistryStorage.Storage = new NotificationInformation
                {
                    UseNotification = true, FromAddress = "licensing@localhost", ToAddress = "admin@localhost",
                    SMTPServer = "localhost", SMTPPort = smtp.Configuration.Port, Domain = "", UserName = "", Password = ""
                };
                NotificationInformation info = NotificationRegistryStorage.Storage;
                Console.WriteLine("Notification settings read back: {0}:{1}, {2} -> {3}", info.SMTPServer, info.SMTPPort, info.FromAddress, info.ToAddress);
                // Arguments are evaluated left to right, so ReceivedEmailCount is read only after
                // Test() has returned.
                Console.WriteLine("Test mail sent: {0}; the local server received {1} mail(s)", new EmailSender(info).Test(), smtp.ReceivedEmailCount);
            }
            finally
            {
                // The SMTP server is stopped even when the registry or mail step throws.
                smtp.Stop();
            }
        }

        /// <summary>
        /// Main picks the mode by argument count before the first word, so "mail" counts only alone
        /// and "server" only with a path. For example, args ["server"] has length 1 and is not
        /// "mail", so it falls to the third branch and ShowLicense("server") treats "server" as a
        /// license file path.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "mail")
                SendMail();
            else if (args.Length == 2 && args[0] == "server")
                CallServer(args[1]);
            else if (args.Length == 1 || args.Length == 2)
            {
                ShowLicense(args[0]);
                if (args.Length == 2)
                    ShowBlackList(args[1]);
                ShowHWFP();
            }
            else
            {
                Console.WriteLine("usage: Example.exe LICFILE [BLACKLIST] | server LICFILE | mail");
                return 1;
            }
            return 0;
        }
    }
}
