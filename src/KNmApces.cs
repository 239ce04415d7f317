/*
 * Bridges COM callers to a sessionful WCF service: each public method unpacks variant arguments
 * into the object[] shapes the service contract expects, calls the same operation on the channel
 * held in com, and maps failures to COMException. Set_Appserver must run before any call, and
 * ProgramLogin should have run, because the recovery path replays the stored channel values and
 * the last login input. For some operations a CommunicationException or TimeoutException triggers
 * InicializaServer, which rebuilds the channel and logs in again, and then the call is repeated
 * once; other operations only wrap the error.
 */
using KNmApcesBD.ServiceReference;
using KactusDiscovery;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmApcesBD
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("099CD934-8515-4791-A87E-728A2C37B617")]
    [ProgId("KNmApcesBD.KNmApces")]
    public class KNmApces : IKNmApces, IAppServer, IDisposable
    {
        /// <summary>
        /// Used in place of the exception's own text for several timeout and communication
        /// failures; it says the idle time was exceeded and asks the user to log in again, and it
        /// is appended right after the exception's full type name.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The WCF channel proxy. It is null until Set_Appserver runs, so a call before that raises
        /// a NullReferenceException, which the last catch of each method wraps in a COMException.
        /// </summary>
        IKNmApcesWCF com;

        // Variables para el reintento de la conexión
        object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror only receive the output of the login that InicializaServer
        /// replays; g_Txterror becomes the message when that login is refused.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Written by Set_Appserver and read back by InicializaServer to build a replacement
        /// channel with the same values.
        /// </summary>
        string g_valueA;
        string g_valueB;

        #region Constructor
        /// <summary>
        /// Creates no channel; com stays null until Set_Appserver.
        /// </summary>
        public KNmApces()
        {

        }

        #region IAppServer Members

        /// <summary>
        /// FaultException is caught before CommunicationException because it derives from it; in
        /// the other order a service-side fault would trigger a reconnect instead of being reported
        /// with its own message.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object vResultado;

                vResultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, which COM interop marshals as a Null
                // variant rather than an Empty one.
                if (vResultado == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return vResultado;
                }
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // retry
                InicializaServer();
                // Single retry after InicializaServer has rebuilt the channel and logged in again.
                // A failure here propagates unwrapped, because the sibling catch clauses do not
                // catch exceptions thrown inside a catch block.
                object vResultado;

                vResultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (vResultado == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return vResultado;
                }
            }
            catch (TimeoutException)
            {
                // retry
                InicializaServer();
                // A timeout gets the same single retry; ErrorCount and OwnerData then come from
                // this second call.
                object vResultado;

                vResultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (vResultado == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return vResultado;
                }
            }
            catch (Exception e)
            {
                // The message is the exception's full type name immediately followed by its text,
                // with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The service takes Params as object[], while the COM caller may pass DBNull, a single
        /// value or an array, so the argument is normalized before the try.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            // DBNull is first turned into an empty string so the code below wraps it like any
            // other single value.
            if (Params is System.DBNull)
                Params = "";

            object[] ParamsIN;
            // Examples: an array is passed through unchanged, a scalar 5 becomes a one-element
            // array holding 5, and DBNull ends up as a one-element array holding an empty string.
            if (Params is object[] && !(Params is System.DBNull))
                ParamsIN = (object[])Params;
            else
            {
                ParamsIN = new object[1];
                ParamsIN[0] = Params;
            }

            try
            {
                object vResultado;

                vResultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsIN, ref OwnerData);

                // The caller's Params is reset to an empty string after the call, so values the
                // service writes back into ParamsIN do not reach the COM caller.
                Params = "";
                return vResultado;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // retry
                InicializaServer();
                // The retry reuses ParamsIN built before the try, so it sends the same arguments
                // on the new channel.
                object vResultado =  com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsIN, ref OwnerData);
                Params = "";
                return vResultado;
            }
            catch (TimeoutException)
            {
                // retry
                InicializaServer();
                object vResultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsIN, ref OwnerData);
                Params = "";
                return vResultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes Data without the single-value case: DBNull becomes a one-element array
        /// holding an empty string, and anything else is cast to object[] outside the try, so a
        /// failed cast is not turned into a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ParamsIN;

            if (!(Data is System.DBNull))
                ParamsIN = (object[])Data;
            else
            {
                ParamsIN = new object[1];
                ParamsIN[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, ParamsIN);
            }
            catch(FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                //retry
                InicializaServer();
                // Only communication failures are retried here; a timeout is reported with the
                // idle-session text instead.
                return com.AS_DataRequest(ProviderName, ParamsIN);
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
        /// One reconnect and retry on a communication failure, none on a timeout.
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
                // Retried once on the rebuilt channel after a communication failure, with the same
                // ProviderName and OwnerData.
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
        /// Same error mapping as AS_GetParams: retry on a communication failure, idle-session text
        /// on a timeout.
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
        /// Unlike the other IAppServer methods it never retries: a communication failure is
        /// reported with its own message and no new channel is built.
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

        #endregion

        #region Miembros de IKNmApcesBD

        /// <summary>
        /// Logs in on the current channel and returns the service's result code; InicializaServer
        /// counts only 1 as success.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so InicializaServer can replay the same input; it is kept
                // even when the cast or the call then fails.
                g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;

                object[] pDataOUT;
                int pntResultado = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return pntResultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication failures and timeouts are returned as result 0 with the exception
                // text instead of being thrown, so during a replay by InicializaServer they become
                // a COMException carrying that text.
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
                // Here only the message is kept, without the type name that most other methods
                // prepend.
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes a one-element array holding an empty string; anything else must be
        /// an object[]. There is no retry: communication failures and timeouts both report the
        /// exception type name followed by the idle-session text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pArrDataIn;

            if (pDataIN is System.DBNull)
            {
                pArrDataIn = new object[1];
                pArrDataIn[0] = "";
            }
            else
                pArrDataIn = (object[])pDataIN;

            try
            {
                object[] vDataOUT;
                int pntResultado = com.Generic(pArrDataIn, out vDataOUT);

                pDataOUT = vDataOUT;
                return pntResultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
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

        #region Nuevas Interfaces

        /// <summary>
        /// Methods from here on, except EjecutarSQL, never retry; they report a communication
        /// failure or timeout as the exception's full type name, two spaces and the idle-session
        /// text.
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
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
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
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The COM argument must be an object[]; the array the service returns is handed
                // back through pDataOUT as a plain object.
                object[] pArrProgramaIN = (object[])pArrPrograma;
                object[] pArrProgramaOUT;
                com.BuscarPathProgramaArreglo(pArrProgramaIN, pStParams, pStTipUsua, pStCodUsua, out pArrProgramaOUT);

                pDataOUT = pArrProgramaOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pArrDataIn = (object[])pDataIN;
                // The service's integer result is returned unchanged.
                return com.GenerarRMT(pArrDataIn);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pArrDataIn = (object[])pDataIN;
                com.AsignaEmpresa(pArrDataIn);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The only method in this group with the reconnect and retry path; pStError and pDataOUT
        /// come from whichever call completed.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pArrDataIn = (object[])pDataIN;

                object[] vDataOUT;
                int vResultado = com.EjecutarSQL(pArrDataIn, out vDataOUT, out pStError);
                
                pDataOUT = vDataOUT;
                return vResultado;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                //retry
                InicializaServer();
                // The input is cast again because the variables declared in the try block are out
                // of scope in this catch.
                object[] pArrDataIn = (object[])pDataIN;

                object[] vDataOUT;
                int vResultado = com.EjecutarSQL(pArrDataIn, out vDataOUT, out pStError);

                pDataOUT = vDataOUT;
                return vResultado;
            }
            catch (TimeoutException)
            {
                // A timeout gets the same single retry as a communication failure.
                InicializaServer();
                object[] pArrDataIn = (object[])pDataIN;

                object[] vDataOUT;
                int vResultado = com.EjecutarSQL(pArrDataIn, out vDataOUT, out pStError);

                pDataOUT = vDataOUT;
                return vResultado;
            }
            catch (Exception e)
            {
                // The full type name and the message are separated by two spaces.
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion
        #endregion

        #region Nuevo codigo por caida de servicio
        /// <summary>
        /// Rebuilds the channel from the stored values, then replays the last login. A login result
        /// other than 1 is a refusal and is thrown with the login's error text. On success the
        /// caller retries on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            // Order matters: the new channel must exist before the login is replayed on it, so
            // that the caller's retried operation runs in a session that has logged in again.
            Set_Appserver(g_valueA, g_valueB);
            // ProgramLogin turns communication failures into result 0, so a server that is still
            // unreachable ends here as a COMException with the failure text rather than in a
            // further retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        #endregion

        /// <summary>
        /// The values are kept so that InicializaServer can build an equivalent channel later. Each
        /// call replaces com, releasing the previous channel as Dispose does.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // Releases the previous channel first; on the first call com is null and this does
            // nothing.
            Dispose();
            g_valueA = valueA;
            g_valueB = valueB;
            // Only the Channel of the ServiceWrapper is kept in com; the wrapper object itself is
            // not stored.
            com = new ServiceWrapper<IKNmApcesWCF>(valueA, valueB).Channel;
        }


        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A channel in the Faulted state has to be aborted, because Close on it throws. Any other
        /// state is closed normally, and aborted when Close fails on a dropped session.
        /// </summary>
        public void Dispose()
        {
            // Null when Set_Appserver has never run, in which case there is nothing to release;
            // com is not cleared afterwards, so it still refers to the released channel until
            // Set_Appserver replaces it.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    try
                    {
                        ((ICommunicationObject)com).Close();
                    }
                    catch (CommunicationException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                }
            }
        }
        #endregion
    }

}
