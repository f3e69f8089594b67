using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

// The registry, the HWFP log folder and the static log keys are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    static class TestFiles
    {
        public const string Serial = "TEST-0000-0000-0001";

        /// <summary>An unsigned license; the optional parts go into Features, Type and Security.</summary>
        public static string License(string features = "<Feature Name=\"PP\" SubFeature=\"500\" />", string type = "Standard",
                                     string nodeId = "A1b2C3d4E", string serial = Serial)
        {
            return "<License><General Version=\"2.0\" LicenseValidity=\"2030-12-31\"><Description>Test</Description></General>" +
                   "<Customer><CustID>C1</CustID><CustName>Name</CustName><CustCompany>Company</CustCompany></Customer>" +
                   "<Products><Product><DisplayName>Test Product</DisplayName><SKU>SKU1</SKU><Type>" + type + "</Type>" +
                   "<Version>3.1</Version><SerialNumber Activated=\"2026-01-15\">" + serial + "</SerialNumber>" +
                   "<Expiration>2029-06-30</Expiration><Features>" + features + "</Features><Lifetime>365</Lifetime></Product></Products>" +
                   "<Security><NodeID>" + nodeId + "</NodeID></Security></License>";
        }

        /// <summary>Signs the whole document with the given key, as a license server would with its own.</summary>
        public static XmlDocument Sign(string xml, RSA key)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            SignedXml signed = new SignedXml(doc) { SigningKey = key };
            Reference reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signed.AddReference(reference);
            signed.ComputeSignature();
            doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            return doc;
        }

        /// <summary>A port of this machine that nothing listens on now.</summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
