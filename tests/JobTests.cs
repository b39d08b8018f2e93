using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KBiUsrrdBD.Stubs;
using Xunit;

namespace KBiUsrrdBD.Tests
{
    /// <summary>One test a job, through KBiUsrrd as the desktop client calls it, against the
    /// stand-in application server opened on a loopback port of this class's own.</summary>
    public class JobTests : IDisposable
    {
        readonly int port = FreePort();
        readonly ServiceHost host;
        readonly KBiUsrrd client = new KBiUsrrd();

        public JobTests()
        {
            host = AppServer.Open(port);
            client.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            client.Dispose();
            host.Close();
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "secret" }, (object[])dataOut);
            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Contains("no user", error);
        }
    }
}
