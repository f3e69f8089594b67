/*
 * Runs the WCF client contract in two situations. In one, a local server answers the connection
 * test but refuses license calls. In the other, the port has no listener, which checks how a
 * transport failure maps to an error code. Each test picks a free loopback port and aborts its
 * channel factory when done.
 */
using System;
using System.ServiceModel;
using CommandHandler_1_1.ServiceReference1;
using LicenseServerStub;
using Xunit;
using ZenriLio;

namespace Security.Tests
{
    public class LicenseServerTests
    {
        /// <summary>
        /// Returns the channel and hands out the factory through the out parameter so the caller
        /// can abort it. A plain BasicHttpBinding matches the host started on the same address.
        /// </summary>
        static Service1Soap Client(Uri address, out ChannelFactory<Service1Soap> factory)
        {
            factory = new ChannelFactory<Service1Soap>(new BasicHttpBinding(), new EndpointAddress(address));
            return factory.CreateChannel();
        }

        [Fact]
        public void StandInAnswersButRefusesEveryLicenceCall()
        {
            Uri address = new Uri("http://localhost:" + TestFiles.FreePort() + "/LicenseServer");
            ServiceHost host = RefusingLicenseServer.Start(address);
            ChannelFactory<Service1Soap> factory;
            Service1Soap server = Client(address, out factory);
            try
            {
                // Only TestConnection gives a plain OK. The activation and deactivation replies
                // start with "REFUSED:", and the blacklist reply echoes the requested serials
                // joined by a comma.
                Assert.Equal("OK", server.TestConnection(new TestConnectionRequest()).TestConnectionResult);
                Assert.StartsWith("REFUSED: serial '" + TestFiles.Serial + "'", server.ActivateLic(new ActivateLicRequest(TestFiles.Serial, HWFP.GetHWFP_v20())).ActivateLicResult);
                Assert.StartsWith("REFUSED:", server.DeactivateSN(new DeactivateSNRequest(TestFiles.Serial, TestFiles.License())).DeactivateSNResult);
                Assert.Contains(TestFiles.Serial + ",S2", server.CheckBlacklist(new CheckBlacklistRequest(new[] { TestFiles.Serial, "S2" })).CheckBlacklistResult);
            }
            finally
            {
                // Abort is used instead of Close, so teardown neither waits on nor throws for a
                // faulted channel. host.Close then frees the port.
                factory.Abort();
                host.Close();
            }
        }

        [Fact]
        public void UnreachableServerMapsToAConnectionCode()
        {
            ChannelFactory<Service1Soap> factory;
            Service1Soap server = Client(new Uri("http://localhost:" + TestFiles.FreePort() + "/LicenseServer"), out factory);
            // Nothing listens on the free port, so the call throws. The test accepts either
            // EndPointNotFound or ConnectionError, plus a non-empty public text.
            CommunicationException error = Assert.ThrowsAny<CommunicationException>(() => server.TestConnection(new TestConnectionRequest()));
            factory.Abort();
            Assert.Contains(WebErrorConverter.GetErrorCodeFromException(error), new[] { ErrorCode.EndPointNotFound, ErrorCode.ConnectionError });
            Assert.NotEqual("", WebErrorConverter.GetPublicErrorStringFromException(error));
        }
    }
}
