// Stand-in for the application server behind IKBiUsrrdWCF, which can't be had here. It keeps the
// saved data packets in memory, shared by all sessions, and answers each call from what it
// receives. Start: mono AppServer.exe PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBiUsrrdBD.ServiceReference;

namespace KBiUsrrdBD.Stubs
{
    /// <summary>
    /// Each service instance keeps the user of its own session, and only an accepted ProgramLogin
    /// sets it; the packets live in one static dictionary that is locked on every access. Every
    /// operation except ProgramLogin first calls CheckLogin and faults until the session has logged
    /// in. Apart from the packet calls, most answers echo or count their inputs.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKBiUsrrdWCF
    {
        static readonly Dictionary<string, List<byte[]>> packets = new Dictionary<string, List<byte[]>>();
        string user;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKBiUsrrdWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKBiUsrrdWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("AppServer listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        void CheckLogin()
        {
            if (user == null)
                throw new FaultException("This session has not logged in: call ProgramLogin first");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            if (pDataIN == null || pDataIN.Length == 0 || Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "Login refused: no user given";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            lock (packets)
            {
                if (!packets.ContainsKey(ProviderName))
                    packets[ProviderName] = new List<byte[]>();
                packets[ProviderName].Add((byte[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            List<byte[]> records;
            lock (packets)
            {
                packets.TryGetValue(ProviderName, out records);
                records = (records ?? new List<byte[]>()).Take(Count < 0 ? int.MaxValue : Count).ToList();
            }
            RecsOut = records.Count;
            return records.SelectMany(packet => packet).ToArray();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (packets)
                return string.Join(",", packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Console.WriteLine("AS_Execute " + ProviderName + ": " + CommandText);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            Console.WriteLine("AsignaEmpresa " + string.Join(",", pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
