/*
 * Exposes a COM-visible object, registered under a ProgId, that forwards calls from COM clients to
 * a session-based WCF service reached through the IKSlMaconWCF channel. Set_Appserver must run
 * first: it records protocol and location and builds the channel held in com. ProgramLogin then
 * stores the login input so that InicializaServer can later rebuild the channel and log in again
 * with the same data. The wrappers convert COM variants into object[] where the contract needs it,
 * call the channel, and turn WCF and other exceptions into COMException. Some wrappers react to a
 * CommunicationException by reconnecting and retrying once, while others only report it.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

using KactusDiscovery;
using KSlMaconBD.ServiceReference;
using Midas;

namespace KSlMaconBD
{
    /// <summary>
    /// COM interface listing the non-provider operations; the fixed Guid is the interface identity
    /// COM clients bind to, so changing it or reordering members breaks clients compiled against
    /// it.
    /// </summary>
    [Guid("C798BF17-BD70-4195-9293-05189C0B80B9")]
    [ComVisible(true)]
    public interface IKSlMacon
    {
        /// <summary>
        /// Must be called before any other member, because the channel field starts as null and is
        /// only assigned here.
        /// </summary>
        void Set_Appserver(string protocol, string location);
        /// <summary>
        /// Returns the server's result code; InicializaServer treats 1 as a failed login.
        /// </summary>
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
    /// The class Guid and ProgId are what COM clients use to create this object, and AutoDual also
    /// exposes the class members directly through a dual interface.
    /// </summary>
    [Guid("67547AD4-B19E-4ED6-94BF-0675EDDEEE2F")]
    [ProgId("KSlMaconBD.KSlMacon")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KSlMacon : IKSlMacon, IAppServer, IDisposable
    {
        /// <summary>
        /// Inactivity text appended to the exception type name when a timeout, or in some wrappers
        /// a communication error, is reported to the COM client.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor; no channel
        /// exists yet, so Set_Appserver has to follow.
        /// </summary>
        public KSlMacon() {}

        /// <summary>
        /// Rebuilds the channel with the stored protocol and location and replays the last login
        /// input, so the new session is authenticated like the old one.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_protocol, g_location);

            // Only a return value of 1 raises an error here; ProgramLogin returns 0 on
            // communication or timeout errors, so a reconnect that fails that way continues and
            // the retried call hits the channel again.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // g_Txterror holds the server's error text from the replayed login, which becomes
                // the COM error message.
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }



        #region "*** Miembros de IProvider ***"

            /// <summary>
            /// Sends a delta to the named provider and returns the server result, with retry on a
            /// lost connection but not on a timeout.
            /// </summary>
            public object AS_ApplyUpdates (String ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                object Result = null;
                // FaultException derives from CommunicationException, so its catch must come
                // before the CommunicationException catch or the code does not compile.
                try
                {
                    Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                    
                    // A null result becomes DBNull.Value so COM interop hands the client a null
                    // variant instead of an empty one.
                    return ((Result == null) ? DBNull.Value : Result);


                 }
                 catch(System.ServiceModel.FaultException e)
                 {
                    throw new System.Runtime.InteropServices.COMException(e.Message);
                 }
                catch (System.ServiceModel.CommunicationException)
                {
                    // Reconnects and logs in again before the single retry; the retry sits outside
                    // any try, so a second failure reaches the caller as the raw exception, not as
                    // a COMException.
                    InicializaServer();
                    Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                    return ((Result == null) ? DBNull.Value : Result);
                }
                catch (System.TimeoutException e)
                {
                    // The server may already have applied the delta, so it is not sent again.
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
                }
                catch(System.Exception e)
                {
                    // Type name and message are joined with no separator, for example an
                    // InvalidCastException yields "System.InvalidCastException" followed directly
                    // by its message.
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
                }
            }
    
            /// <summary>
            /// Normalises COM arguments before calling the service, since the contract needs a
            /// non-null command text and an object[] of parameters.
            /// </summary>
            public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref object Params, ref object OwnerData)
            {  
                
                // A missing command text is sent as an empty string.
                if (CommandText == null)
                {
                   CommandText = "";
                }
                
                // A DBNull parameter becomes an empty string here and is then wrapped below, so
                // the service receives { "" }.
                if (Params is DBNull)
                {
                   Params = "";
                }
                
                object[] myValues;

                    // An existing array is passed through as is; any other single value, for
                    // example 5, is wrapped as { 5 }.
                    if (Params is object[] && !(Params is DBNull))
                    {
                                    myValues = (object[])Params;
                    }
                    else
                    {
                        myValues = new object[1] { Params };
                    }
                
                                object Result = null; 
                                try 
                                {
                                    Result = com.AS_GetRecords(ProviderName, Count,out RecsOut, Options,CommandText ,ref myValues, ref OwnerData);
                                    // The caller's Params is reset to an empty string after the
                                    // call, so any parameter values returned by the service in
                                    // myValues are not passed back.
                                    Params = "";
                                    return Result;
                                } 
                                catch(System.ServiceModel.FaultException e)
                                {
                                    throw new System.Runtime.InteropServices.COMException(e.Message); 
                                }
                                catch (System.ServiceModel.CommunicationException)
                                {
                                
                               		// After a lost connection the session is rebuilt and the same
                               		// request sent once more, with the same normalised arguments.
                               		InicializaServer();
                                Result =  com.AS_GetRecords(ProviderName, Count,out RecsOut, Options,CommandText  ,ref myValues, ref OwnerData);
                                Params = "";
                                return Result;
                                }
                                catch (System.TimeoutException)
                                {
                                    // Unlike the other wrappers, a timeout here also triggers a
                                    // reconnect and one retry instead of the inactivity message.
                                    InicializaServer();
                                Result =  com.AS_GetRecords(ProviderName, Count,out RecsOut, Options,CommandText  ,ref myValues, ref OwnerData);
                                Params = "";
                                return Result;
                                }
                                catch(System.Exception e)
                                {
                                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message); 
                                }
                                
                                
                                
                            }
        /// <summary>
        /// Data arrives as a COM variant; a DBNull is replaced by a one-element array holding an
        /// empty string.
        /// </summary>
        public object AS_DataRequest (String ProviderName, object Data)
        {
            object[] myValues;

            if (!(Data is DBNull))
            {
                // This cast runs before the try block, so a non-array Data reaches the caller as
                // InvalidCastException rather than as COMException.
                myValues = (object[])Data;
            }
            else
            {
                myValues = new object[1] { "" };
            }
            
            try 
            {
                return com.AS_DataRequest(ProviderName, myValues);
                
            }
            catch(System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
                
                // Como estoy dentro de un catch, debo inicializar nuevamente el objeto
                InicializaServer();
                // The retry reuses the already converted array; a failure here is not caught and
                // propagates unwrapped.
                return com.AS_DataRequest(ProviderName, myValues);

            }
            catch(System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message); 
            }
            catch(System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message); 
            } 
        }
        /// <summary>
        /// Returns the provider names known to the service, reconnecting and retrying once after a
        /// communication error.
        /// </summary>
        public object AS_GetProviderNames ()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch(System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
               // Como estoy dentro de un catch, debo inicializar nuevamente el objeto
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch(System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message); 
            }
            catch(System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message); 
            }
        }
        /// <summary>
        /// OwnerData is passed by reference, so the retry after a reconnect sends whatever value
        /// the failed first call left in it.
        /// </summary>
        public object AS_GetParams (String ProviderName, ref object OwnerData)
        {
            
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch(System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
               // Como estoy dentro de un catch, debo inicializar nuevamente el objeto
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch(System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message); 
            }
            catch(System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message); 
            }
            
        }
        /// <summary>
        /// RequestType and Row are forwarded untouched; only the exception handling is added here.
        /// </summary>
        public object AS_RowRequest (String ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch(System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException)
            {
               // Como estoy dentro de un catch, debo inicializar nuevamente el objeto
               InicializaServer();
               return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch(System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message); 
            }
            catch(System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message); 
            }   
        }
  

        /// <summary>
        /// Runs a command on the named provider with no retry on any error, so a lost connection is
        /// reported straight back as a COMException with the WCF message.
        /// </summary>
        public void  AS_Execute (String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch(System.ServiceModel.FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Esto no tiene lógica porque se está hablando de tareas que puede utilizar más de un clinte
                // Cuando ocurre un error de comunicación con la base de datos, casi siempre es porque ésta transacción no era válida.
                throw new System.Runtime.InteropServices.COMException(e.Message); 
            }
            catch(System.TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message); 
            }
            catch(System.Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message); 
            }   
        }
            //*** Miembros de IApplicationServer (Interface de la dll) ***
            
            public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
            {
                // The stored input is what InicializaServer replays, so each successful or failed
                // call here replaces the login used for later reconnects.
                try
                {
                    g_data_in = p_data_in;
                    // The cast is inside the try, so a non-array input ends in the generic catch
                    // and is rethrown as a COMException.
                    object[] new_p_data_in = (object[])p_data_in;
                    object[] new_data_out;
                    int retorno  = com.ProgramLogin(new_p_data_in,out new_data_out ,out p_txtError); 
                    p_data_out = new_data_out;
                    return retorno ;
                }
                catch(System.ServiceModel.FaultException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.Message); 
                }
                catch(System.ServiceModel.CommunicationException e)
                {            
                    // On communication or timeout errors the method returns 0 with a boxed 0 as
                    // output and the exception text as the error, instead of throwing.
                    p_data_out = 0;
                    p_txtError = e.Message;
                    return 0;   
                }
                catch(System.TimeoutException e)
                {
                    p_data_out = 0;
                    p_txtError = e.Message;
                    return 0;
                }
                catch(System.Exception e)
                {
                    // Unlike the other wrappers, only the message is used here, without the
                    // exception type name.
                    throw new System.Runtime.InteropServices.COMException(e.Message); 
                }   
            }
        
            /// <summary>
            /// Runs a generic server operation; a DBNull input is sent as { "" } and anything else
            /// must already be an object[].
            /// </summary>
            public int Generic(object pDataIN, out object pDataOUT)
            {
                
                //******** esto lo hago para convenir los datos opcionales que entran como null
                //******** y transformarlos a datatype cadena vacía 
                object[] new_pDataIN;
                
                if (pDataIN is DBNull)
                {
                    new_pDataIN = new object[1] { "" };
                }
                else
                {
                    // This cast sits outside the try, so a wrong input type is not converted to a
                    // COMException.
                    new_pDataIN = (object[])pDataIN;
                }
                
                //-------------------------------------------------------------------------
                
                try
                {
                    object[] new_pDataOUT; //esto lo hago para convenir los datos opcionales que entran como null
                    int retorno = com.Generic(new_pDataIN, out new_pDataOUT);
                    pDataOUT = new_pDataOUT;
                    return retorno;
                    
                }
                catch(System.ServiceModel.FaultException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.Message); 
                }
                catch(System.ServiceModel.CommunicationException e)
                {
                    // A communication error is not retried here; it is reported with the
                    // inactivity message.
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message); 
                }
                catch(System.TimeoutException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message); 
                }
                catch(System.Exception e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message); 
                }
            }
            
            /// <summary>
            /// Returns the server's date and time; all errors are rethrown, with two spaces between
            /// the type name and the text.
            /// </summary>
            public DateTime BuscarFechaServidor()
            {
                try
                {
                    DateTime retorno = com.BuscarFechaServidor();
                    return retorno;
                }
                catch(System.ServiceModel.FaultException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.Message); 
                }
                catch(System.ServiceModel.CommunicationException e)
                {
                    // For example a CommunicationException gives
                    // "System.ServiceModel.CommunicationException" followed by two spaces and the
                    // inactivity message.
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+Message); 
                }
                catch(System.TimeoutException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+Message); 
                }
                catch(System.Exception e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+e.Message); 
                }
            }
            
            /// <summary>
            /// Forwards the program code to the service and returns nothing; errors are reported
            /// but never retried.
            /// </summary>
            public void ActualizarSalidas(string pStCodProg)
            {
                try
                {
                    com.ActualizarSalidas(pStCodProg);
                }
                catch(System.ServiceModel.FaultException e)
                {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
                }
                catch(System.ServiceModel.CommunicationException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+Message); 
                }
                catch(System.TimeoutException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+Message); 
                }
                catch(System.Exception e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+e.Message); 
                }
            }
            
            /// <summary>
            /// The program array must be an object[]; the service's output array is handed back to
            /// the COM caller as the out value.
            /// </summary>
            public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
            {
                          
                try
                {
                    object[] new_pArrPrograma = (object[])pArrPrograma; 
                    
                    object[] new_pDataOUT;
                    com.BuscarPathProgramaArreglo(new_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out new_pDataOUT);
                    pDataOUT = new_pDataOUT;
                }
                catch(System.ServiceModel.FaultException e)
                {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
                }
                catch(System.ServiceModel.CommunicationException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+Message); 
                }
                catch(System.TimeoutException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+Message); 
                }
                catch(System.Exception e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+e.Message); 
                }
            }
            
            /// <summary>
            /// Forwards an object[] input and returns the service's integer result unchanged.
            /// </summary>
            public int GenerarRMT(object pDataIN)
            {
                try
                {
                    object[] new_pDataIN = (object[])pDataIN; 
                    int retorno = com.GenerarRMT(new_pDataIN);
                    return retorno;
                }
                catch(System.ServiceModel.FaultException e)
                {
                throw new System.Runtime.InteropServices.COMException(e.Message); 
                }
                catch(System.ServiceModel.CommunicationException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+Message); 
                }
                catch(System.TimeoutException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+Message); 
                }
                catch(System.Exception e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+e.Message); 
                }
            }
            
            /// <summary>
            /// Sends the input as object[] to the service; no reconnect is attempted on any
            /// failure.
            /// </summary>
            public void AsignaEmpresa(object pDataIN)
            {
                  
                try
                {
                    object[] new_pDataIN = (object[])pDataIN;
                    com.AsignaEmpresa(new_pDataIN);
                }
                catch(System.ServiceModel.FaultException e)
                {
                
                    throw new System.Runtime.InteropServices.COMException(e.Message); 
                    }
                catch(System.ServiceModel.CommunicationException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+Message); 
                }
                catch(System.TimeoutException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+Message); 
                }
                catch(System.Exception e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+e.Message); 
                }
            }
               
            /// <summary>
            /// pDataIN must be an object[]. A communication failure triggers one reconnect, a new
            /// login and a single retry. A timeout is reported with the inactivity message.
            /// </summary>
            public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
            {
                try
                {
                    object[] new_pDataIN = (object[])pDataIN; 
                    object[] new_pDataOUT;
                    int retorno = com.EjecutarSQL(new_pDataIN, out new_pDataOUT, out  pStError);
                    pDataOUT = new_pDataOUT;
                    
                    return retorno;
                }
                catch(System.ServiceModel.FaultException e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.Message); 
                    }
                catch(System.ServiceModel.CommunicationException)
                {
                    // The arrays are rebuilt in the catch because the locals of the try block are
                    // out of scope here.
                    InicializaServer();
                    object[] new_pDataIN = (object[])pDataIN; 
                    object[] new_pDataOUT;
                    // pStError is assigned by the retried call; if it fails the exception leaves
                    // the method unwrapped.
                    int retorno = com.EjecutarSQL(new_pDataIN, out new_pDataOUT, out  pStError);
                    pDataOUT = new_pDataOUT;
                    return retorno;
                }
                catch(System.TimeoutException e)
                {
                    // The server may already have run the statement, so it is not sent again.
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
                }
                catch(System.Exception e)
                {
                    throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  "+e.Message); 
                }
            }
        #endregion
        
        
        
        #region "*** Manejo del canal ***"
    		/// <summary>
    		/// Protocol and location kept so InicializaServer can rebuild the channel after a
    		/// communication failure.
    		/// </summary>
    		string g_protocol;
    		string g_location;    
            //
            // Estos miembros permiten modificar el canal (protocolo, ubicación, etc.) ya utilizado por esta clase.  
            // 

            private IKSlMaconWCF com = null;
            
            /// <summary>
            /// Last login input, replayed by InicializaServer; it is null until ProgramLogin has
            /// been called.
            /// </summary>
            object g_data_in;
            /// <summary>
            /// Output and error text of the replayed login; only the error text is read, as the
            /// message of the thrown COMException.
            /// </summary>
            object g_data_out;
            string g_Txterror;
    
             /// <summary>
             /// Can be called again to switch to another endpoint; the old channel is dropped
             /// before the new one is stored.
             /// </summary>
             public void Set_Appserver (string protocol, string location)
            {
                g_protocol = protocol;
                g_location = location;
                
                // The wrapper builds the typed channel from the protocol and location strings.
                ServiceWrapper<IKSlMaconWCF> wrapper = new ServiceWrapper<IKSlMaconWCF>(protocol, location);

                // The channel being replaced is aborted, not closed, as it may be faulted.
                if (com != null)
                {
                    ((IClientChannel)com).Abort();
                }
                // From here on every wrapper method talks to this channel.
                com = wrapper.Channel;
            }
            private void OnChannelFaulted(object sender, EventArgs e)
            {
            }
            
            
            /// <summary>
            /// Closes the channel gracefully when possible; a faulted channel cannot be closed
            /// without an exception, so it is aborted instead.
            /// </summary>
            public void Dispose()
            {
                if (com != null)
                {
                    IClientChannel channel = (IClientChannel)com;
                    // The service can now be closed.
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
