/*
 * Adapts a WCF application-server contract to COM callers. Set_Appserver opens a channel for a
 * host and port, and ProgramLogin logs in on it; both inputs are kept in fields so
 * InicializaServer can open a new channel and replay the login. Where needed, each method converts
 * COM variants to the arrays the contract expects, forwards the call on the shared channel and
 * maps WCF failures to COMException. The provider calls other than AS_Execute, and EjecutarSQL,
 * reconnect and retry once after a lost connection. The other methods report a lost connection as
 * an expired session, rethrow its message or, in ProgramLogin, return it. Dispose releases the
 * channel.
 */
using System;
using System.Runtime.InteropServices;
using RemoteAppServer.ServiceReference;
using System.ServiceModel;

namespace RemoteAppServer
{
    /// <summary>
    /// The assembly-level ComVisible(false) hides types by default, so this attribute is what
    /// exposes the class. AutoDual generates a class interface with the public members for both
    /// early- and late-bound COM callers.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("DD101352-3CA5-4947-A376-8C36CA5560A3")]
    [ProgId("KNmCcFTOBD.KNmCcPELSARIX")]
    public class RemoteAppServerClient : IRemoteAppServerClient, Midas.IAppServer, IDisposable
    {
        #region WCF

        /// <summary>
        /// Channel proxy that also implements IClientChannel, which Set_Appserver and Dispose rely
        /// on when casting. It is null until Set_Appserver runs, so an earlier remote call raises a
        /// NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        private IAppServerService com;
        /// <summary>
        /// Last login input, stored by ProgramLogin so InicializaServer can replay it after a
        /// reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login; only g_Txterror is read, as the message of
        /// the COMException raised when the replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Last address given to Set_Appserver, reused by InicializaServer.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Appended after the exception type name when a timeout, and in several methods a lost
        /// connection, is reported as an expired session.
        /// </summary>
        string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor; no channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public RemoteAppServerClient()
        {
        }
        /// <summary>
        /// Reconnects with the stored host, port and login input, so it assumes Set_Appserver and
        /// ProgramLogin already ran. A login result of 1 is raised as a COMException carrying the
        /// server's error text. ProgramLogin returns 0 on communication or timeout failures, so
        /// those do not throw here, and the caller's retry then runs on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            // Replaces com, aborting the old channel, before the login is replayed on the new one.
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // A new wrapper is created on every call. The previous channel is aborted and replaced.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            KactusDiscovery.ServiceWrapper<RemoteAppServer.ServiceReference.IAppServerService> factory = new KactusDiscovery.ServiceWrapper<RemoteAppServer.ServiceReference.IAppServerService>(host, port);
            com = factory.Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// Sends a change packet to the provider. A CommunicationException triggers one reconnect
        /// and a second attempt. If that attempt fails, its exception leaves the method unwrapped,
        /// because sibling catch clauses do not handle exceptions thrown inside a catch.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its clause must stay first;
            // otherwise a server-side fault would be treated as a lost connection and retried.
            try
            {
                object oResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM receives as a null variant rather
                // than an empty one.
                if (oResult == null)
                {
                    return DBNull.Value;
                }
                return oResult;
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object oResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (oResult == null)
                {
                    return DBNull.Value;
                }
                return oResult;
            }
            catch (TimeoutException objException)
            {
                // The server may already have applied the delta, so a timeout is not retried.
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + InactivityMessage);
            }
            catch (Exception objException)
            {
                // Other errors are reported as the exception's full type name followed directly by
                // its message, with no separator between them.
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + objException.Message);
            }
        }

        /// <summary>
        /// Fetches records from a provider. Params arrives as a COM variant, but the contract needs
        /// object[], so an array is passed as it is and any other value, including null, is wrapped
        /// in a one-element array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull is first turned into an empty string, so it goes out as a one-element array
            // holding that string.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] objParams;
            // A scalar such as 5 is sent as [5], and an object[] of two values goes out unchanged.
            if (Params is object[] && !(Params is DBNull))
            {
                objParams = (object[])Params;
            }
            else
            {
                objParams = new object[1];
                objParams[0] = Params;
            }
            try
            {
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                // The server may update objParams by reference, but the caller's Params is reset
                // to an empty string instead of receiving that array.
                Params = "";
                return ret;
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates and AS_DataRequest, a timeout here is handled like a lost
                // connection: reconnect, then one retry with the same objParams.
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + objException.Message);
            }
        }

        /// <summary>
        /// Sends a data packet to a provider. DBNull is sent as a one-element array holding an
        /// empty string, and null passes through as a null array. Any other value is cast before
        /// the try, so a non-array argument fails with an InvalidCastException that is not wrapped
        /// in a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objData;
            if (!(Data is DBNull))
            {
                objData = (object[])Data;
            }
            else
            {
                objData = new object[1];
                objData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, objData);
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException)
            {
                // One reconnect, then a single retry with the same array.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objData);
            }
            catch (TimeoutException objException)
            {
                // Unlike AS_GetRecords, a timeout here is not retried. It is
                // reported with the inactivity message.
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + objException.Message);
            }
        }

        /// <summary>
        /// Lists the provider names. AS_GetParams and AS_RowRequest follow the same handling:
        /// server faults and other errors become COMExceptions, a lost connection gets one
        /// reconnect and retry, and a timeout is reported as an expired session.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException objException)
            {
                throw new COMException(objException.GetType().FullName + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new COMException(objException.GetType().FullName + objException.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by reference both ways, so after a retry it holds the value returned
        /// by the second call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + objException.Message);
            }
        }

        /// <summary>
        /// Row is passed through unchanged, with no DBNull conversion as in AS_DataRequest and
        /// AS_GetRecords.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + objException.Message);
            }
        }

        /// <summary>
        /// Runs a provider command that returns no rows. No reconnect is attempted here: a
        /// CommunicationException is raised as a COMException with its message only.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (TimeoutException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + objException.Message);
            }
        }
        /// <summary>
        /// Logs in on the current channel and returns the server's code; InicializaServer treats 1
        /// as failure. A lost connection or a timeout is not thrown: the method returns 0, puts the
        /// exception message in p_txtError and sets p_data_out to the integer 0. A server fault or
        /// any other error, including a non-array input, becomes a COMException with the message
        /// only.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast and the call, so g_data_in holds the latest input even
                // when the login fails.
                g_data_in = p_data_in;
                object[] objData = (object[])p_data_in;
                object[] objDataOut;
                int nRetorno = com.ProgramLogin(objData, out objDataOut, out p_txtError);
                p_data_out = objDataOut;
                return (nRetorno);
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new COMException(objException.Message);
            }
            catch (CommunicationException objException)
            {
                p_data_out = 0;
                p_txtError = objException.Message;
                return 0;
            }
            catch (TimeoutException objException)
            {
                p_data_out = 0;
                p_txtError = objException.Message;
                return 0;
            }
            catch (Exception objException)
            {
                throw new COMException(objException.Message);
            }
        }

        /// <summary>
        /// Forwards a generic request. DBNull becomes a one-element array holding an empty string,
        /// and other values are cast before the try, so a non-array input escapes as an unwrapped
        /// InvalidCastException. There is no retry: a lost connection and a timeout are both
        /// reported as an expired session.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objData;
            if (pDataIN is DBNull)
            {
                objData = new object[1];
                objData[0] = "";
            }
            else
            {
                objData = (object[])pDataIN;
            }
            try
            {
          
                object[] objDataOut;
                int iReturn = com.Generic(objData, out objDataOut);
                pDataOUT = objDataOut;
                return (iReturn);
                 
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + objException.Message);
            }
        }

        /// <summary>
        /// Reads the server's clock. The methods from here to AsignaEmpresa share one pattern: no
        /// reconnect, a lost connection or a timeout reported with the inactivity message, and two
        /// spaces between the exception type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            
            try
            {
          
                return com.BuscarFechaServidor();
                
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        /// <summary>
        /// Sends a program code to the server and returns nothing, so success shows only as the
        /// absence of an exception.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
            
                com.ActualizarSalidas(pStCodProg);
                
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        /// <summary>
        /// The cast sits inside the try, so a non-array pArrPrograma becomes a COMException naming
        /// InvalidCastException; the server's array comes back through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
            
                object[] objData = (object[])pArrPrograma;
                object[] pData;
                com.BuscarPathProgramaArreglo(objData, pStParams, pStTipUsua, pStCodUsua, out pData);
                pDataOUT = pData;
                
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        /// <summary>
        /// Returns the server's integer result unchanged; as in AsignaEmpresa, the input cast is
        /// inside the try.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
            
                object[] objData = (object[])pDataIN;
                return com.GenerarRMT(objData);
                
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
      
                // A null pDataIN casts to a null array and is sent as it is.
                object[] objData = (object[])pDataIN;
                com.AsignaEmpresa(objData);
                
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + objException.Message);
            }
        }

        /// <summary>
        /// Runs SQL on the server and returns its code, with the result rows and the error text as
        /// out values. After a lost connection it reconnects and sends the same input once more.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
           
                object[] objData = (object[])pDataIN;
                object[] objDataOut;
                int nRetorno = com.EjecutarSQL(objData, out objDataOut, out pStError);
                pDataOUT = objDataOut;
                return (nRetorno);
                
            }
            catch (System.ServiceModel.FaultException objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because objData from the try block is out of scope in this
                // catch.
                object[] objData = (object[])pDataIN;
                object[] objDataOut;
                int nRetorno = com.EjecutarSQL(objData, out objDataOut, out pStError);
                pDataOUT = objDataOut;
                return (nRetorno);
            }
            catch (TimeoutException objException)
            {
                // The server may already have run the statement, so a timeout is not retried.
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception objException)
            {
                throw new System.Runtime.InteropServices.COMException(objException.GetType().FullName + "  " + objException.Message);
            }

        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// Does nothing when Set_Appserver was never called. Close on a faulted WCF channel throws,
        /// so a faulted channel is aborted instead.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
        #endregion
    }
}
