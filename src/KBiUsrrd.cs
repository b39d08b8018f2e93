/*
 * Exposes a COM object whose methods forward each call to a WCF channel held in com and turn every
 * failure into a COMException for the COM caller. Set_Appserver must run first to build the
 * channel. Until then com is null, and each call fails with a COMException that wraps the
 * null-reference error. ProgramLogin keeps its input so that InicializaServer can later rebuild
 * the channel from the stored server and port values and log in again. Several methods do this on
 * a CommunicationException and then repeat the call once, while others only rethrow. COM arguments
 * that arrive as DBNull or as single values are wrapped into the object arrays the contract
 * expects.
 */
using System;
using System.ServiceModel;
using KactusDiscovery;
using System.Runtime.InteropServices;
namespace KBiUsrrdBD
{
    /// <summary>
    /// COM contract for the operations beyond the Midas provider ones; KBiUsrrd implements each
    /// member by forwarding it to the WCF method of the same name.
    /// </summary>
    [Guid("266C99F8-379B-4C5C-93CF-F51F35ADED26")]
    [ComVisible(true)]
    public interface IKBiUsrrd
    {
        void Set_Appserver(String valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);    
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
    /// <summary>
    /// AutoDual gives the class a dual class interface, so COM clients can reach every public
    /// member, including the AS_ methods of Midas.IAppServer, through early or late binding.
    /// </summary>
    [Guid("A8E9D4A5-8710-45E6-A9EF-3569F9CAFA86")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KBiUsrrdBD.KBiUsrrd")]
    public class KBiUsrrd : IKBiUsrrd, Midas.IAppServer, IDisposable
    {



        /// <summary>
        /// WCF channel that every call goes through; it stays null until Set_Appserver runs and is
        /// replaced on each reconnect.
        /// </summary>
        ServiceReference.IKBiUsrrdWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of a replayed login; nothing in this class reads it afterwards.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from a replayed login; it becomes the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint values stored by Set_Appserver so that InicializaServer can rebuild the channel
        /// with the same arguments.
        /// </summary>
        private string g_server;
        private string g_port;
        /// <summary>
        /// Fixed user message placed after the exception type name when a call times out, and in
        /// some methods when communication fails.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Sends a delta to the server provider; a lost connection gets one reconnect and a
        /// repeated call, while a timeout reconnects without resending.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value, which reaches COM as a Null variant
                // rather than an empty one.
                return result == null ? DBNull.Value : result;

            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so its catch must stay
                // first; otherwise server-reported errors would trigger a reconnect instead of
                // passing their message through unchanged.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // If the repeated call throws, the exception leaves the method unwrapped, because
                // the sibling catch clauses do not cover code inside a catch block.
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (TimeoutException e)
            {
                // The server may have applied the delta already, so it is not sent again.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // The type name and the message are joined with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Reads records from a server provider after normalising the COM arguments to fit the
        /// contract's object[] parameter.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params is first turned into "" so that it is wrapped below; for example,
            // DBNull becomes {""}, while object[]{1, 2} is passed through as it is.
            if (Params is DBNull)
                Params = "";

            object[] _params;
            if (Params is object[])
            {
                _params = (object[])Params;
            }
            else
            {
                _params = new object[1];
                _params[0] = Params;
            }

            object result;

            try
            {
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                // The caller's Params is reset to "" after the call, so the values the server
                // returns through _params are not copied back.
                Params = "";
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and sends the request again.
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data;
            // Any non-DBNull value is cast to object[] outside the try, so a non-array value
            // reaches COM as an InvalidCastException, not a COMException; DBNull becomes {""}.
            if (!(Data is DBNull))
                data = (object[])Data;
            else
            {
                data = new object[1];
                data[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, data);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, data);
            }
            catch (TimeoutException e)
            {
                // A timeout does not reconnect; com is left as it is for the next call.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        /// <summary>
        /// Returns the provider names from the server, with one reconnect and a repeated call on a
        /// lost connection.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }

            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }
        /// <summary>
        /// Forwards the provider parameter request; OwnerData is passed by reference in both
        /// directions, including on the repeated call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Forwards a row request as it is; Row is not normalised, unlike the arrays in
        /// AS_GetRecords and AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Executes a provider command; unlike the other AS_ methods, a CommunicationException does
        /// not reconnect and only its message is passed on.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The constructor is parameterless, as COM creation through the ProgId requires; no
        /// channel exists until Set_Appserver is called.
        /// </summary>
        public KBiUsrrd()
        {

        }
        /// <summary>
        /// Rebuilds the channel and replays the stored login. Only a return value of 1 counts as
        /// failure here. A communication or timeout failure inside ProgramLogin returns 0, so it
        /// passes silently, and the caller's repeated call then runs on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        
        }
        /// <summary>
        /// Stores the endpoint values so a reconnect can reuse them, and replaces com with a new
        /// channel after aborting the previous one.
        /// </summary>
        public void Set_Appserver(String valueA, string valueB)
        {
            g_server = valueA;
            g_port = valueB;
            if (com != null)
                ((IClientChannel)com).Abort();
            // ServiceWrapper builds the channel from the two endpoint values; only its Channel is
            // kept.
            ServiceWrapper<ServiceReference.IKBiUsrrdWCF> conex = new ServiceWrapper<ServiceReference.IKBiUsrrdWCF>(valueA, valueB);
            com = conex.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {


        }

        #region IDisposable

        public void Dispose()
        {
            // Close on a faulted channel throws, so Dispose aborts in that state and closes
            // gracefully otherwise; com is not cleared afterwards.
            if (com != null)
            {
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }

        }
        #endregion

        /// <summary>
        /// Logs in through the channel. Failures are reported in two ways: server faults and other
        /// errors become COMExceptions, while a lost connection or timeout returns 0 with the error
        /// text in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so even a login that fails is
                // replayed by later reconnects.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException here; the last catch turns it into
                // a COMException carrying only the message.
                object[] data_in = (object[])p_data_in;
                int result = com.ProgramLogin(data_in, out var data_out, out p_txtError);
                p_data_out = data_out;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // The out parameters must be assigned on every returning path, so p_data_out gets
                // the integer 0 instead of the server's array.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }

        }

        /// <summary>
        /// Runs the server's generic operation; DBNull input is sent as {""}, and failures are
        /// never retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data_in;
            if (pDataIN is DBNull)
            {
                data_in = new object[1];
                data_in[0] = "";
            }
            else
            {
                data_in = (object[])pDataIN;
            }

            try
            {

                int result = com.Generic(data_in, out var data_out);
                pDataOUT = data_out;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's current DateTime; errors from here down join the type name and text
        /// with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Forwards the program code to the server without retrying; every failure becomes a
        /// COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The array cast is inside the try, so a non-array pArrPrograma becomes a COMException
        /// that starts with the InvalidCastException type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] data_in = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(data_in, pStParams, pStTipUsua, pStCodUsua, out var data_out);
                pDataOUT = data_out;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's integer result as it is; a non-array input fails inside the try and
        /// becomes a COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] data_in = (object[])pDataIN;
                return com.GenerarRMT(data_in);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends the array to the server with no result and no retry.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] data_in = (object[])pDataIN;
                com.AsignaEmpresa(data_in);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Runs a statement on the server. A lost connection gets one reconnect and a repeated
        /// call, while a timeout reconnects without resending.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] data_in;
            int result;
            try
            {
                data_in = (object[])pDataIN;
                result = com.EjecutarSQL(data_in, out var data_out, out pStError);
                pDataOUT = data_out;
                return result;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                data_in = (object[])pDataIN;
                // The repeated call fills pStError and pDataOUT afresh; if it throws, that
                // exception leaves the method unwrapped.
                result = com.EjecutarSQL(data_in, out var data_out, out pStError);
                pDataOUT = data_out;
                return result;
            }
            catch (TimeoutException e)
            {
                // The server may have run the statement already, so it is not sent again.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
    }
}
