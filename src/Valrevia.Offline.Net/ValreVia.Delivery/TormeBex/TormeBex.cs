/*
 * Exposes a WCF service to COM clients: TalbeTorTelet forwards each public call to the channel
 * held in com and converts .NET errors into COMException so COM callers see failed HRESULTs.
 * Set_Appserver must run first to build that channel. ProgramLogin also remembers its input so
 * InicializaServer can rebuild the channel and log in again. Some methods use that to reconnect
 * and repeat a call once after a CommunicationException or TimeoutException. The others report
 * those errors with the fixed Message text. Dispose closes the channel, or aborts it if it has
 * faulted.
 */
namespace TormeBex
{
    using System;
    using System.ServiceModel;
    using System.Runtime.InteropServices;
    using ValreviaDiscovery;

    /// <summary>
    /// The GUID and ProgId fix the class's COM identity, and the AutoDual class interface lets both
    /// late-bound and early-bound COM clients call its public members. The IKAcTelet and
    /// Midas.IAppServer members all share the one com channel.
    /// </summary>
    [Guid("7F05AC95-E2F6-4885-BB14-27A3CE6312DC")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("TormeBex.TalbeTorTelet")]
    public class TalbeTorTelet : IKAcTelet, Midas.IAppServer, System.IDisposable
    {

        /// <summary>
        /// Stays null until Set_Appserver runs, so a call made before that fails with
        /// NullReferenceException, which the catch-all handlers report as a COMException. Each
        /// Set_Appserver call replaces it, including the ones made during reconnects.
        /// </summary>
        ServiceReference.IKAcTeletWCF com;
        /// <summary>
        /// Fixed text reported instead of the exception's own message when a call times out or, in
        /// methods that do not reconnect, loses its connection.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer. g_data_out and
        /// g_Txterror only receive the outputs of that replayed login.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint from the last Set_Appserver call, reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        string g_server;
        string g_port;

        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor. No channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public TalbeTorTelet()
        {
        }
        /// <summary>
        /// Rebuilds the channel from the stored endpoint and replays the stored login, so it relies
        /// on Set_Appserver and ProgramLogin having both run earlier. It is called from inside
        /// catch blocks, so any exception it raises reaches the COM caller in place of the original
        /// communication error.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_port);
            // A result of 1 is treated as a failed login. ProgramLogin also returns 0 after
            // catching its own communication or timeout errors, and that result lets the caller go
            // on to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Records the endpoint for later reconnects, then takes the Channel of a new
        /// ServiceWrapper as com. The channel held before is only overwritten here, not closed.
        /// </summary>
        public void Set_Appserver(string server, string port)
        {
            g_server = server;
            g_port = port;
            com = new ServiceWrapper<ServiceReference.IKAcTeletWCF>(server, port).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Forwards to the service and, after a CommunicationException or TimeoutException,
        /// reconnects and repeats the call once with the same arguments. FaultException derives
        /// from CommunicationException, so its catch must stay first; otherwise service faults
        /// would trigger a reconnect instead of being reported.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            object oRetorno;
            try
            {
                oRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply becomes DBNull.Value, which COM interop hands to the caller as a
                // null variant rather than an empty one.
                if (oRetorno == null)
                {
                    return DBNull.Value;
                }
                return oRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch block, so if it fails too, its exception leaves
                // the method unwrapped; the sibling catch clauses do not cover code inside a
                // catch.
                InicializaServer();
                oRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (oRetorno == null)
                {
                    return DBNull.Value;
                }
                return oRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                oRetorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (oRetorno == null)
                {
                    return DBNull.Value;
                }
                return oRetorno;
            }
            catch (Exception ex)
            {
                // The message is the full type name followed directly by the exception text, with
                // no separator.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Adapts the loosely typed COM Params to the object array the service contract expects.
        /// Like AS_ApplyUpdates, it reconnects and repeats the call once on CommunicationException
        /// or TimeoutException.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut,
                                    int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull first becomes an empty string, so it ends up wrapped below as { "" }. A
            // scalar such as 7 is wrapped as { 7 }, while an object[] passes through unchanged.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] oArr;
            if (Params is System.Object[])
            {
                oArr = (object[])Params;
            }
            else
            {
                oArr = new object[1];
                oArr[0] = Params;
            }
            try
            {
                object oRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oArr, ref OwnerData);
                // On success the caller's Params is reset to an empty string, and whatever the
                // service wrote back into oArr is not passed on.
                Params = "";
                return oRetorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object oRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oArr, ref OwnerData);
                Params = "";
                return oRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object oRetorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oArr, ref OwnerData);
                Params = "";
                return oRetorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Only a CommunicationException leads to a reconnect and one retry. A timeout is reported
        /// with the type name and the fixed Message, without retrying.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] oArr;
            // Any Data other than DBNull must be an object[]. This cast runs before the try block,
            // so a wrong type raises InvalidCastException to the caller without COMException
            // wrapping.
            if (!(Data is System.DBNull))
            {
                oArr = (object[])Data;
            }
            else
            {
                oArr = new object[1];
                oArr[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, oArr);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, oArr);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Uses the same handling as AS_DataRequest: reconnect and retry once on
        /// CommunicationException, no retry on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// OwnerData is passed by reference in both the first call and the retry. The error
        /// handling matches AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Row is forwarded unchanged, with no array conversion. The error handling matches
        /// AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Never reconnects. A lost connection becomes a COMException carrying the original
        /// message, and a timeout becomes one carrying the fixed Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params,
                                ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's login code. Communication and timeout errors are not thrown here:
        /// they return 0, set p_data_out to the boxed integer 0 and put the exception text in
        /// p_txtError. This is what lets InicializaServer, which only rejects 1, proceed to a
        /// retry.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so it is what InicializaServer
                // replays even if this attempt fails.
                g_data_in = p_data_in;
                // Input that is not an array throws InvalidCastException here. The last catch
                // reports it as a COMException carrying only the message text, without the type
                // name.
                object[] data_in = (Object[])p_data_in;
                object[] data_out;

                int retorno = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }
        /// <summary>
        /// Sends DBNull as { "" }. Any other input must be an object[], and that cast sits outside
        /// the try, so it is not wrapped. No error here triggers a reconnect: lost connections and
        /// timeouts both report the fixed Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data_in;
            if (pDataIN is System.DBNull)
            {
                data_in = new object[1];
                data_in[0] = "";
            }
            else
            {
                data_in = (Object[])pDataIN;
            }
            try
            {
                object[] data_out;
                int retorno = com.Generic(data_in, out data_out);
                pDataOUT = data_out;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Returns the service's DateTime without conversion. This and the methods below separate
        /// the type name from the text with two spaces in their COM messages.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the code string unchanged. Like the methods after it, apart from EjecutarSQL,
        /// it never reconnects.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The array cast is inside the try, so a wrong input type reaches COM as a COMException
        /// naming InvalidCastException. pDataOUT is set only on success, because every failure path
        /// throws.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] data_in = (Object[])pArrPrograma;
                object[] data_out;
                com.BuscarPathProgramaArreglo(data_in, pStParams, pStTipUsua, pStCodUsua, out data_out);
                pDataOUT = data_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// The cast and the call share one try, so any failure, including a wrong input type, ends
        /// as a COMException. The service's integer result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] data_in = (Object[])pDataIN;
                return com.GenerarRMT(data_in);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Has no result to return: success is silent, and each failure becomes a COMException in
        /// the same formats as GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] data_in = (Object[])pDataIN;
                com.AsignaEmpresa(data_in);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// This is the only method from here on that reconnects. On CommunicationException or
        /// TimeoutException it calls InicializaServer, casts again and repeats the statement once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] data_in = (Object[])pDataIN;
                object[] data_out;
                int retorno = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A failed cast would have gone to the catch-all instead, so by the time this runs
                // the repeated cast succeeds just as the first one did.
                InicializaServer();
                object[] data_in = (Object[])pDataIN;
                object[] data_out;
                int retorno = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return retorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] data_in = (Object[])pDataIN;
                object[] data_out;
                int retorno = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return retorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Handles its arguments like EjecutarSQL but does not retry: lost connections and timeouts
        /// are reported with the fixed Message.
        /// </summary>
        public int ActualizarDatos(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] data_in = (Object[])pDataIn;
                object[] data_out;

                int retorno = com.ActualizarDatos(data_in, out data_out, out pStError);
                pDataOut = data_out;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Does nothing if Set_Appserver was never called. A faulted channel is aborted because
        /// Close on a faulted WCF channel throws; a channel in any other state is closed normally.
        /// </summary>
        public void Dispose()
        {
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
        #endregion
    }

}
