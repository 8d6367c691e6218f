using System;
using Midas;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmPrapaBD.ServiceReference;

namespace KNmPrapaBD
{
    /// <summary>
    /// The Guid and ComVisible attributes identify this interface to registered COM clients.
    /// Changing the Guid or the order of members breaks clients that were built against the old
    /// layout.
    /// </summary>
    [Guid("088162C4-9D66-4693-8D7F-2C75339B8146")]
    [ComVisible(true)]
    public interface IKNmPrapa
    {
        void Set_Appserver(string pStHost, string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
    }

    /// <summary>
    /// AutoDual with a fixed ProgId and Guid exposes every public member of the class to COM
    /// late-bound and early-bound callers. The IAppServer members reach the caller this way as well
    /// as those of IKNmPrapa.
    /// </summary>
    [ComVisible(true)]
    [Guid("1DF77F02-0277-4F34-987F-D2717D290B11")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPrapaBD.KNmPrapa")]
    /// <summary>
    /// Componente llamador de los métodos del servidor
    /// </summary>
    public class KNmPrapa : IKNmPrapa, IAppServer, IDisposable
    {
        /// <summary>
        /// The channel starts null. It is set only by Set_Appserver, so every call made before
        /// Set_Appserver fails with a NullReferenceException, which the general catch turns into a
        /// COMException.
        /// </summary>
        IKNmPrapaWCF com;
        /// <summary>
        /// This holds the last login input. InicializaServer replays it so that it can log in again
        /// on the new channel after a lost connection.
        /// </summary>
        private object g_data_in;   
        private object g_data_out;
        private string g_Txterror;
        private string g_host;
        private string g_puerto;

        /// <summary>
        /// This text is shown to the caller in place of the WCF message when a call times out, or
        /// for some methods when the connection is lost.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// This passes the update to the server. On a connection loss it reconnects, logs in again
        /// and retries exactly once. An exception thrown by the retry inside a catch block is not
        /// handled by the later catch clauses, so it reaches the caller unwrapped. On a timeout it
        /// reconnects and logs in again but reports the inactivity message without retrying.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors,
                                       out int ErrorCount, ref object OwnerData)
        {
            try
            {                
                // A null result becomes DBNull.Value so that the COM caller receives a Null
                // variant instead of an empty reference.
                var result=com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) { return DBNull.Value; } else
                { return result; }
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // before the CommunicationException catch. Otherwise server-side faults would
                // trigger a reconnect and a repeated update instead of being reported.
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException)
            {
                //Restablece Server
                InicializaServer();
                // Repite Ejecucion
                var result=com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if(result == null) { return DBNull.Value; } else
                { return result; }
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (TimeoutException e)
            {
                //Restablece Server
                InicializaServer();
                // No se repite: el servidor pudo haber aplicado ya el delta
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                // The exception type name is prefixed to the message so that the caller can tell
                // local errors apart from server faults, which carry only their message.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The WCF contract takes Params as object[], so the COM variant is normalized first. For
        /// example, DBNull becomes [""], a single value 5 becomes [5], and an array is passed as it
        /// is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut,
                                     int Options, string CommandText, ref object Params, ref object OwnerData)
        {           
            //si el CommandText llega Null, se inicializa un Null en String
            if (CommandText == null) { CommandText = ""; }
            // DBNull is replaced by an empty string so that it is wrapped as a one-element array
            // below.
            if (Params is DBNull) { Params = ""; }

            object[] dataIn;

            if (Params is object[])
            {
                dataIn = (object[])Params;
            }
            else
            {
                // Any non-array value, including the empty string set above, is sent as a
                // single-element array.
                dataIn = new object[1];
                dataIn[0] = Params;
            }

            try
            {   object result=  com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIn, ref OwnerData);
                // Params is cleared to an empty string after a successful call, so the caller
                // never gets the server's changes to the parameter array back through this
                // reference.
                Params = "";
                return result;
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException)
            {
                //Restablece Server
                InicializaServer();
                // Repite Ejecucion
                object result= com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIn, ref OwnerData);
                Params = "";
                return result;
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (TimeoutException)
            {
                //Restablece Server
                InicializaServer();
                // Repite Ejecucion
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIn, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike the update and fetch calls, a timeout here is not retried. It is reported with
        /// the inactivity message, and only a connection loss triggers a reconnect and one retry.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataIn;

            // The cast runs before the try block. A Data value that is neither DBNull nor an
            // object array therefore reaches the caller as an InvalidCastException, not as a
            // COMException.
            if (!(Data is DBNull))
            {
                dataIn = (object[])Data;
            }
            else 
            {
                // DBNull is sent as [""] because the contract requires an array.
                dataIn = new object[1];
                dataIn[0] = "";
            }
             
            try
            {
                return com.AS_DataRequest(ProviderName, dataIn);
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException)
            {
                //Restablece Server
                InicializaServer();
                // Repite Ejecucion
                return com.AS_DataRequest(ProviderName, dataIn);
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Only a connection loss is retried, once, after a new login. A timeout is reported with
        /// the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException)
            {
                //Restablece Server
                InicializaServer();
                // Repite Ejecucion
                return com.AS_GetProviderNames(); 
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException)
            {
                //Restablece Server
                InicializaServer();
                // Repite Ejecucion
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

         /// <summary>
         /// Only a connection loss is retried, once, after a new login. A timeout is reported with
         /// the inactivity message.
         /// </summary>
         public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException)
            {
                //Restablece Server
                InicializaServer();
                // Repite Ejecucion
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
                         
        /// <summary>
        /// No call here is retried. A connection loss is reported with the WCF message, and a
        /// timeout with the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText,
                                ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException e)
            {
                // Only the message is passed on here, without the type prefix that the other
                // handlers add.
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        //METODOS DE NMPRAPA

        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // The raw input is saved before the cast so that InicializaServer can repeat this
                // same login after a reconnect.
                g_data_in = p_data_in;
                object[] p_data_in_1 = (object[])p_data_in;
                object[] p_data_out_1;

                // The server returns its outputs as object[], which is handed back to COM as a
                // single object.
                int result=com.ProgramLogin(p_data_in_1, out p_data_out_1, out p_txtError);
                p_data_out = p_data_out_1;
                return result;
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException e)
            {
                // Connection failures and timeouts during login are not thrown. The caller gets 0
                // and the WCF message in p_txtError, and p_data_out is set to 0 rather than to an
                // array.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// A DBNull input is sent as [""]. Any other non-array value throws InvalidCastException
        /// before the try block. This method is never retried. Connection losses and timeouts both
        /// report the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;

            if(pDataIN is DBNull)
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            else
            {
                dataIn = (object[])pDataIN;
            }

            try
            {
                object[] dataOut;
                int result = com.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return result;
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This is never retried. Connection and timeout errors carry the inactivity message after
        /// the type name and two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The program array is cast inside the try block, so a value that is not an array comes
        /// back as a COMException whose message starts with the exception type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, 
            string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] prog = (object[])pArrPrograma;
                object[] result ;
               
                com.BuscarPathProgramaArreglo(prog, pStParams, pStTipUsua, pStCodUsua, out result);
                
                pDataOUT = result;
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// A connection loss triggers a reconnect, a new login and exactly one retry with the same
        /// input. An error raised by the retry propagates without being wrapped. A timeout triggers
        /// the reconnect and login but is reported with the inactivity message, not retried.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                object[] dataIN = (object[])pDataIN;
                object[] dataOUT;

                int result = com.EjecutarSQL(dataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;

                return result;
            }
            // Excepcion generada por el Servidor
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            // Excepcion generada cuando hay problemas de conexion 
            catch (CommunicationException)
            {
                //Restablece Server
                InicializaServer();
                // Repite Ejecucion
                object[] dataIN = (object[])pDataIN;
                // The locals in the try block are out of scope here, so the input is cast again
                // before the retry.
                object[] dataOUT;

                int result = com.EjecutarSQL(dataIN, out dataOUT, out pStError);
                pDataOUT = dataOUT;

                return result;
            }
            // Excepcion generada cuando pasa tiempo de inactividad
            catch (TimeoutException e)
            {
                //Restablece Server
                InicializaServer();
                // No se repite: el servidor pudo haber ejecutado ya la sentencia
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            // Excepcion generada por el Servidor
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Constructor. Crea instancia disponible
        /// </summary>
        public KNmPrapa()  { }
        /// <summary>
        /// This rebuilds the channel from the endpoint values saved by the last Set_Appserver. It
        /// then replays the last ProgramLogin input, so both of those calls must have succeeded
        /// once beforehand.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_puerto);

            // A login result of 1 is treated as failure, and the server's error text becomes the
            // COMException message. The login's own connection errors return 0 and so do not throw
            // here.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Crea un ChannelFactory para instanciar un nuevo canal en el Servidor
        /// </summary>
        public void Set_Appserver(string pStHost, string pStPuerto)
        {
            //Recupero para los intentos posteriores a una desconexión del server
            g_host = pStHost;
            // Both values are stored before the channel is created, so a later reconnect targets
            // the same endpoint.
            g_puerto = pStPuerto;

            
            // The previous channel is aborted before it is replaced.
            if (com != null) { ((IClientChannel)com).Abort(); }
            com = new ServiceWrapper<IKNmPrapaWCF>(pStHost, pStPuerto).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Cierra la conexión con el servidor
        /// </summary>
        public void Dispose()
        {
            // A channel in the Faulted state cannot be closed gracefully; Close would throw. It is
            // aborted instead, and any other state is closed normally.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }          
        }

    }
}
