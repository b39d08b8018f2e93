using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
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
            // Port 0 lets the system pick a free loopback port, and stopping the listener frees
            // that port for the service host to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static void LogIn(KBiUsrrd client, string user)
        {
            object dataOut;
            string error;
            // The result is not checked, so a refused login, such as an empty user in
            // ReconnectTests, does not fail the caller.
            client.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        [Fact]
        public void ProgramLoginReturnsTheServersAnswer()
        {
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            // The server echoes pDataIN as pDataOUT, and the empty user below is refused with code
            // 1 and the server's text.
            Assert.Equal(new object[] { "ana", "secret" }, (object[])dataOut);
            Assert.Equal(1, client.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Contains("no user", error);
        }

        [Fact]
        public void SavedRecordsAreReadBack()
        {
            LogIn(client, "ana");
            string provider = Guid.NewGuid().ToString();
            int errorCount, recsOut;
            object ownerData = null, parameters = new object[] { 1, "x" };
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes("uno;"), 0, out errorCount, ref ownerData));
            client.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes("dos;"), 0, out errorCount, ref ownerData);
            // Count -1 means no limit. The server concatenates packets in order, so uno; then dos;
            // gives uno;dos; with RecsOut 2.
            byte[] records = (byte[])client.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal("uno;dos;", Encoding.UTF8.GetString(records));
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void ProviderNamesAndParams()
        {
            LogIn(client, "ana");
            string provider = Guid.NewGuid().ToString();
            int errorCount;
            object ownerData = "owner";
            client.AS_ApplyUpdates(provider, new byte[] { 1 }, 0, out errorCount, ref ownerData);
            // Names come back comma-joined, so the string is split to find this provider among
            // other tests' providers; AS_GetParams echoes OwnerData.
            Assert.Contains(provider, ((string)client.AS_GetProviderNames()).Split(','));
            Assert.Equal("owner", client.AS_GetParams(provider, ref ownerData));
        }

        [Fact]
        public void DataAndRowRequests()
        {
            LogIn(client, "ana");
            object ownerData = null;
            // The server joins Data with commas and echoes Row unchanged.
            Assert.Equal("a,b", client.AS_DataRequest("p", new object[] { "a", "b" }));
            Assert.Equal(new byte[] { 7, 8 }, client.AS_RowRequest("p", new byte[] { 7, 8 }, 0, ref ownerData));
        }

        [Fact]
        public void ExecuteHandsBackItsCommandInOwnerData()
        {
            LogIn(client, "ana");
            object parameters = null, ownerData = null;
            client.AS_Execute("p", "update t set a = 1", ref parameters, ref ownerData);
            // The server stores CommandText in OwnerData, which returns through the ref argument.
            Assert.Equal("update t set a = 1", ownerData);
        }

        [Fact]
        public void EjecutarSQLReturnsResultDataAndError()
        {
            LogIn(client, "ana");
            object dataOut;
            string error;
            Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1", 2 }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1", 2 }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void GenericReturnsResultAndData()
        {
            LogIn(client, "ana");
            object dataOut;
            Assert.Equal(2, client.Generic(new object[] { "a", 3 }, out dataOut));
            Assert.Equal(new object[] { "a", 3 }, (object[])dataOut);
        }

        [Fact]
        public void ServerDate()
        {
            LogIn(client, "ana");
            // Client and server share one clock, so a one-minute window around now is enough.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramPaths()
        {
            LogIn(client, "ana");
            object dataOut;
            client.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "P1", "P2" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMTReturnsTheServersResult()
        {
            LogIn(client, "ana");
            Assert.Equal(3, client.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            LogIn(client, "ana");
            client.Dispose();
            // The test expects a call on a disposed client to surface as a COMException naming
            // ObjectDisposed.
            Assert.Contains("ObjectDisposed", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ServerFaultsComeBackAsCOMException()
        {
            // Without LogIn, CheckLogin throws a FaultException, and the test expects it back as a
            // COMException carrying its text.
            object parameters = null, ownerData = null;
            Assert.Contains("not logged in", Assert.Throws<COMException>(() => client.ActualizarSalidas("P1")).Message);
            Assert.Contains("not logged in", Assert.Throws<COMException>(() => client.AsignaEmpresa(new object[] { "1", "2" })).Message);
            Assert.Contains("not logged in", Assert.Throws<COMException>(() => client.AS_Execute("p", "x", ref parameters, ref ownerData)).Message);
        }

        [Fact]
        public void NullInputsReachTheServerAsOneEmptyItem()
        {
            LogIn(client, "ana");
            object dataOut, parameters = DBNull.Value, ownerData = null;
            int recsOut;
            // The server joins and counts a single empty item, giving an empty string and a count
            // of 1. The DBNull Params of AS_GetRecords are expected back as an empty string.
            Assert.Equal("", client.AS_DataRequest("p", DBNull.Value));
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
            client.AS_GetRecords("none", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Assert.Equal("", parameters);
        }
    }
}
