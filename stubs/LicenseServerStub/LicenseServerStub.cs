/*
 * STAND-IN for the licence server, which can't be had here. It hosts the Service1Soap contract
 * over BasicHttpBinding on this machine and always refuses: activation, deactivation and blacklist
 * checks answer with a refusal made from nothing but the request; TestConnection answers "OK"
 * (reachable). Run: mono LicenseServerStub.exe [address]; it stops on Enter or end of input.
 */
using System;
using System.ServiceModel;
using CommandHandler_1_1.ServiceReference1;

namespace LicenseServerStub
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class RefusingLicenseServer : Service1Soap
    {
        public ActivateLicResponse ActivateLic(ActivateLicRequest request)
        {
            return new ActivateLicResponse(string.Format("REFUSED: serial '{0}' is not activated for '{1}'.", request.SerialKey, request.HWFP));
        }

        public DeactivateSNResponse DeactivateSN(DeactivateSNRequest request)
        {
            return new DeactivateSNResponse(string.Format("REFUSED: serial '{0}' is not deactivated ({1} characters of license).",
                request.SerialKey, request.LicenseText == null ? 0 : request.LicenseText.Length));
        }

        public CheckBlacklistResponse CheckBlacklist(CheckBlacklistRequest request)
        {
            string[] serials = request.SerialKeys ?? new string[0];
            return new CheckBlacklistResponse(string.Format("REFUSED: no blacklist for serials '{0}'.", string.Join(",", serials)));
        }

        public TestConnectionResponse TestConnection(TestConnectionRequest request)
        {
            return new TestConnectionResponse("OK");
        }

        /// <summary>Opens the stand-in at the address; close the host to stop it.</summary>
        public static ServiceHost Start(Uri address)
        {
            ServiceHost host = new ServiceHost(new RefusingLicenseServer(), address);
            host.AddServiceEndpoint(typeof(Service1Soap), new BasicHttpBinding(), "");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Uri address = new Uri(args.Length > 0 ? args[0] : "http://localhost:8731/LicenseServer");
            ServiceHost host = Start(address);
            Console.WriteLine("Refusing licence server stand-in at {0}; Enter stops it.", address);
            Console.ReadLine();
            host.Close();
        }
    }
}
