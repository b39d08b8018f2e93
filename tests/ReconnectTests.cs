using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KBiUsrrdBD.ServiceReference;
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
            // Under Mono a restart shows as a TimeoutException, which only AS_GetRecords retries.
            KBiUsrrd records = Connect("ana");
            Restart();
            object parameters = DBNull.Value, ownerData = null;
            int recsOut;
            // The new session has no user, so this call succeeds only if a login reaches it first;
            // otherwise CheckLogin would fault.
            Assert.NotNull(records.AS_GetRecords("none", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            records.Dispose();
        }

        /// <summary>The stand-in server, slow to answer once it has applied a delta or run a statement.</summary>
        class SlowServer : AppServer, IKBiUsrrdWCF
        {
            /// <summary>
            /// Listing IKBiUsrrdWCF again in the base list lets these explicit implementations
            /// replace AppServer's public ones for calls through the contract. Each one does the
            /// real work first, then sleeps 2000 ms.
            /// </summary>
            object IKBiUsrrdWCF.AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                object result = AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                Thread.Sleep(2000);
                return result;
            }

            int IKBiUsrrdWCF.EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
                int result = EjecutarSQL(pDataIN, out pDataOUT, out pStError);
                Thread.Sleep(2000);
                return result;
            }
        }

        static void ShortTimeout(KBiUsrrd client)
        {
            // Reads the private field com by reflection each time, so the 500 ms timeout, well
            // under SlowServer's 2000 ms sleep, goes on whatever channel the client holds at that
            // moment.
            object channel = typeof(KBiUsrrd).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            ((IContextChannel)channel).OperationTimeout = TimeSpan.FromMilliseconds(500);
        }

        [Fact]
        public void ATimedOutUpdateOrStatementIsNotSentAgain()
        {
            int slowPort = JobTests.FreePort();
            ServiceHost slow = new ServiceHost(typeof(SlowServer));
            slow.AddServiceEndpoint(typeof(IKBiUsrrdWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + slowPort + "/IKBiUsrrdWCF");
            slow.Open();
            KBiUsrrd client = new KBiUsrrd();
            client.Set_Appserver("localhost", slowPort.ToString());
            JobTests.LogIn(client, "ana");
            string provider = Guid.NewGuid().ToString();
            object dataOut, parameters = DBNull.Value, ownerData = null;
            string error;
            int errorCount, recsOut;
            ShortTimeout(client);
            Assert.Contains("inactividad", Assert.Throws<COMException>(() => client.AS_ApplyUpdates(provider, new byte[] { 1 }, 0, out errorCount, ref ownerData)).Message);
            // The server stored the delta before it slept, so getting back exactly one packet {1}
            // shows the timed-out update was not sent a second time.
            Assert.Equal(new byte[] { 1 }, client.AS_GetRecords(provider, -1, out recsOut, 0, "", ref parameters, ref ownerData));
            ShortTimeout(client);
            Assert.Contains("inactividad", Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error)).Message);
            client.Dispose();
            slow.Close();
        }

        [Fact]
        public void ARefusedReplayEndsInCOMExceptionWithTheServersText()
        {
            // An empty user is refused, and LogIn does not check the result, so the client holds a
            // refused login to replay after the restart.
            KBiUsrrd client = Connect("");
            Restart();
            object dataOut;
            string error;
            // The test expects the exception to carry the server's refusal text from the replayed
            // login.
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
            // With the host closed, the test expects ProgramLogin to return 0 with a non-empty
            // error text rather than throw, while other calls fail with a COMException.
            Assert.Equal(0, login.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.NotEmpty(error);
            Assert.Contains("inactividad", Assert.Throws<COMException>(() => date.BuscarFechaServidor()).Message);
            host = AppServer.Open(port);
            login.Dispose();
            date.Dispose();
        }
    }
}
