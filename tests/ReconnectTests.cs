using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBiUsrrdBD.Stubs;
using Xunit;

namespace KBiUsrrdBD.Tests
{
    /// <summary>What KBiUsrrd does when the application server goes away or is restarted.</summary>
    public class ReconnectTests : IDisposable
    {
        readonly int port = JobTests.FreePort();
        ServiceHost host;

        public ReconnectTests()
        {
            host = AppServer.Open(port);
        }

        public void Dispose()
        {
            host.Close();
        }

        KBiUsrrd Connect(string user)
        {
            KBiUsrrd client = new KBiUsrrd();
            client.Set_Appserver("localhost", port.ToString());
            JobTests.LogIn(client, user);
            return client;
        }

        void Restart()
        {
            host.Close();
            host = AppServer.Open(port);
        }

        [Fact]
        public void CallsRetryOnANewChannelWithTheLoginReplayed()
        {
            KBiUsrrd sql = Connect("ana"), records = Connect("ana");
            Restart();
            object dataOut, parameters = DBNull.Value, ownerData = null;
            string error;
            int recsOut;
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])dataOut);
            Assert.NotNull(records.AS_GetRecords("none", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            sql.Dispose();
            records.Dispose();
        }

        [Fact]
        public void ARefusedReplayEndsInCOMExceptionWithTheServersText()
        {
            KBiUsrrd client = Connect("");
            Restart();
            object dataOut;
            string error;
            Assert.Contains("no user", Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error)).Message);
            client.Dispose();
        }

        [Fact]
        public void ALostConnectionThatIsNotRetried()
        {
            KBiUsrrd login = Connect("ana"), date = Connect("ana");
            host.Close();
            object dataOut;
            string error;
            Assert.Equal(0, login.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.NotEmpty(error);
            Assert.Contains("inactividad", Assert.Throws<COMException>(() => date.BuscarFechaServidor()).Message);
            host = AppServer.Open(port);
            login.Dispose();
            date.Dispose();
        }
    }
}
