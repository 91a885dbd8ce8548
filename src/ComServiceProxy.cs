/*
 * Exposes a COM-creatable object that forwards each call from a COM client to a WCF service
 * channel, turns loosely typed variant arguments (DBNull or a single value) into the object arrays
 * the service contract expects, and reports every error as a COMException. Set_Appserver must run
 * first, because every method calls through the channel it creates. ProgramLogin keeps the login
 * payload, and the stored host and port let InicializaServer build a new channel and log in again.
 * The AS_ methods except AS_Execute, and also EjecutarSQL, reconnect once after a communication
 * failure and rerun the call. The other methods only report the failure. Dispose releases
 * whichever channel is current.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using AppServerBridge.ServiceReference;
using KactusDiscovery;
namespace AppServerBridge
{
    /// <summary>
    /// AutoDual builds a dual class interface from the public members, so late-bound COM clients
    /// can call the AS_ methods and the IComServiceProxy methods on the class itself.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("6C43EA14-47D5-47A3-9CF7-67EFAC8F4A64")]
    [ProgId("TordaLor.CyleVik")]
    
    public class ComServiceProxy: IComServiceProxy,Midas.IAppServer,IDisposable
    {
        /// <summary>
        /// This is the current service channel, and it stays null until Set_Appserver runs. Every
        /// method calls through it, and a reconnect replaces it, so after InicializaServer the
        /// rerun uses the new channel.
        /// </summary>
        IAppServerService com;
        /// <summary>
        /// This holds the last payload handed to ProgramLogin. It is stored before the call, so a
        /// reconnect replays it even when that login attempt failed.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// This receives the output of the re-login that InicializaServer runs. A boxed 0 here
        /// marks a communication failure or timeout.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// This holds the server's error text from the re-login, which becomes the COMException
        /// message when that login fails.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// The host and port are kept only so that InicializaServer can build a channel to the same
        /// endpoint again.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// COM activation through the ProgId or Guid needs a public parameterless constructor. No
        /// channel exists until Set_Appserver is called.
        /// </summary>
        public ComServiceProxy() { }
        /// <summary>
        /// This fixed inactivity text follows the exception type name in timeout reports, and in
        /// some methods also in communication-failure reports.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        #region IAppServer Members
        /// <summary>
        /// Reconnects by building a new channel from the stored connection values, then logs in
        /// again with the stored payload. Login result 1 is treated as failure and raised with the
        /// server's error text. Set_Appserver aborts the old channel.
        /// </summary>
        private void InicializaServer()
        {
            // A channel that failed cannot be reused, so this builds a fresh one before logging in
            // again.
            Set_Appserver(g_host, g_port);
            // ProgramLogin returns 0 with data 0, not an array, on a communication failure or
            // timeout, so that failed re-login is raised with its error text too.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || Equals(g_data_out, 0))
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Replaces the current channel each time it is called, and aborts the one it replaces. The
        /// values are stored before the channel is built, so a later reconnect uses the newest settings.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // The channel is taken from the ServiceWrapper built for this host and port.
            var wcfClient = new KactusDiscovery.ServiceWrapper<IAppServerService>(host,port);
            // The old channel is aborted rather than closed because it may already be faulted.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = wcfClient.Channel;
        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {
        }


        /// <summary>
        /// A communication failure causes one reconnect and one retry. An exception from the retry
        /// is not caught here and reaches the client unwrapped. A timeout reconnects but is
        /// reported without a retry, since the server may already have applied the update.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object v_resultado;
            try
            {
                v_resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM client receives a Null
                // variant.
                if (v_resultado == null)
                    return DBNull.Value;
                else
                    return v_resultado;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // before that one. Otherwise a server-side fault would trigger a reconnect and a
                // rerun instead of being reported with the server's message.
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                // This reruns with the same arguments on the new channel and the new login. If the
                // reconnect itself fails, its COMException carries the login error text.
                InicializaServer();
                v_resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (v_resultado == null)
                    return DBNull.Value;
                else
                    return v_resultado;
            }
            catch (TimeoutException tex)
            {
                InicializaServer();
                // The type name and the fixed text are joined with no separator, so the text
                // follows directly after "System.TimeoutException".
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other error, such as a failed cast inside the channel call, is reported as
                // its full type name followed directly by its message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The Params variant is turned into an object[] before the call. A DBNull becomes [""], an
        /// object[] is passed through as it is, and any other value v becomes [v].
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // Replacing DBNull with "" lets the wrapping step below send [""] instead of a DBNull
            // inside the array.
            if (Params is DBNull)
                Params = "";

            object[] aux;
            // The DBNull test can never be true here, because DBNull is not an object[], so only
            // the array check decides the branch.
            if (Params is object[] && !(Params is DBNull))
                aux = (object[])Params;
            else
            {
                aux = new object[1];
                aux[0] = Params;
            }
            object v;
            try
            {
                v = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aux, ref OwnerData);
                // After a successful call the caller's Params comes back as an empty string, not
                // as the aux array the server may have filled.
                Params = "";
                return v;
            }
            catch (System.ServiceModel.FaultException fex)
            {      
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                // aux is built before the try block, so the rerun sends the same converted
                // parameters.
                InicializaServer();
                v = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aux, ref OwnerData);
                Params = "";
                return v;
            }
            catch (TimeoutException tex)
            {
                // Here a timeout also reconnects and reruns, while the other AS_ methods report
                // it. An exception from this rerun reaches the client unwrapped.
                InicializaServer();
                v = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aux, ref OwnerData);
                Params = "";
                return v;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }      
        }
        
        /// <summary>
        /// Any value other than DBNull must already be an object[]; anything else fails the cast
        /// and is reported as a COMException naming InvalidCastException. Only communication failures are retried
        /// here, while a timeout is reported without a retry.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, object Data)
        {
            // aux is declared outside the try so the rerun in the communication-failure catch can
            // send the same array.
            object[] aux = null;
            try
            {
                if (!(Data is DBNull))
                    aux = (object[])Data;
                else
                {
                    // A DBNull becomes the one-element array [""], the same conversion that
                    // Generic uses.
                    aux = new object[1];
                    aux[0] = "";
                }

                return com.AS_DataRequest(ProviderName, aux);         
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, aux);
            }
            catch (TimeoutException tex)
            {
                // Unlike AS_GetRecords, a timeout here is not retried and is reported using the
                // fixed inactivity message.
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }        
        }
 
        /// <summary>
        /// This follows the common pattern: a communication failure gets one reconnect and one
        /// rerun, and a timeout is reported with the fixed text without reconnecting.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }       
        }

        /// <summary>
        /// OwnerData is passed by reference in both directions, and the rerun after a reconnect
        /// uses the caller's value unchanged.
        /// </summary>
        public Object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {    
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }      
        }

        /// <summary>
        /// Row is forwarded as it is, with no array conversion, because the contract types it as
        /// object.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref object OwnerData)
        {
            try
            {    
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }                  
        }
            
        /// <summary>
        /// A communication failure is not retried, and the channel is not rebuilt here. The next
        /// call therefore still uses this channel until a retrying method reconnects.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {     
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                // Only the message is reported, without the type name that most other catches
                // prepend.
                throw new COMException(cex.Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }      
        }
        /// <summary>
        /// Login result codes come from the server; InicializaServer treats 1 as failure. A
        /// communication failure or timeout returns 0 with the error text in p_txtError, and
        /// p_data_out is set to 0, not an array, which InicializaServer treats as failure too.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out,out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] aux_data_out;
                // A payload that is not an object[] fails this cast. The general catch then
                // reports it with the message alone.
                int v = com.ProgramLogin((Object[])p_data_in, out aux_data_out, out p_txtError);
                p_data_out = aux_data_out;
  
                return v;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                // Returning 0 instead of throwing lets InicializaServer test the result and raise
                // g_Txterror itself.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch (TimeoutException tex)
            {
                p_data_out = 0;
                p_txtError = tex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        
        /// <summary>
        /// A DBNull input becomes [""]. The cast sits before the try block, so an input that is not
        /// an array throws InvalidCastException directly instead of a COMException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] aux;
            if (pDataIN is DBNull)
                aux = new object[1] { "" };
            else
                aux = (Object[])pDataIN;


            try
            {
                object[] aux_data_out;
                int v = com.Generic(aux, out aux_data_out);
                pDataOUT = aux_data_out;
                return v;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                // A communication failure is reported with the fixed inactivity text, and the call
                // is neither reconnected nor rerun.
                throw new COMException(cex.GetType().FullName+Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName+ex.Message);
            } 
        }

        /// <summary>
        /// The server's date and time is returned as it is. Every failure is reported without a
        /// retry, with the type name and the text separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();   
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }    
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // A communication failure or timeout is reported without reconnecting, so the
                // channel stays as it is.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }    
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {              
                object[] aux_data_out;
                // pArrPrograma must already be an object[], and the output array is handed back to
                // the client unchanged.
                com.BuscarPathProgramaArreglo((Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out aux_data_out);
                pDataOUT = aux_data_out;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }    
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The integer result comes straight from the server. A payload that is not an
                // array is reported through the general catch.
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }    
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                 // A payload that is not an object[] fails the cast and is reported through the
                 // general catch as InvalidCastException.
                 com.AsignaEmpresa((Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }    
        }

        /// <summary>
        /// The only IComServiceProxy call besides the AS_ methods that retries. A communication
        /// failure triggers one reconnect and one rerun of the SQL; an error from the rerun is not
        /// wrapped. A timeout reconnects but is reported without a rerun, since the server may
        /// already have run the SQL.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            // aux_data_out and v are declared outside the try so the communication-failure catch
            // can rerun the call with them.
            object[] aux_data_out;
            int v;
            try
            {
                v = com.EjecutarSQL((Object[])pDataIN, out aux_data_out, out pStError);
                pDataOUT = aux_data_out;
                return v;
            }
            catch (System.ServiceModel.FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                InicializaServer();
                // The payload is cast again from pDataIN, and the rerun sends the same SQL request
                // on the new channel.
                v = com.EjecutarSQL((Object[])pDataIN, out aux_data_out, out pStError);
                pDataOUT = aux_data_out;
                return v;
            }
            catch (TimeoutException tex)
            {
                InicializaServer();
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            } 
        }
  
        #endregion
        #region IDisposable Members

        /// <summary>
        /// A faulted WCF channel cannot be closed, because Close throws on it, so it is aborted
        /// instead. Only the current channel is released here; Set_Appserver aborted the ones it
        /// replaced.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }

        #endregion
    }

}
