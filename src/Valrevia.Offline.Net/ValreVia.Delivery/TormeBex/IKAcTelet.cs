/*
 * Declares the COM-visible contract that TalbeTorTelet implements, under a fixed GUID so COM
 * clients keep binding to the same interface identity. Its members take loosely typed object
 * arguments, which the implementation casts to object arrays before forwarding them to the WCF
 * service.
 */
namespace TormeBex
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    [Guid("94A420AD-1C20-403B-8854-0904681A736C")]
    public interface IKAcTelet
    {

        void Set_Appserver(string server, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int ActualizarDatos(object pDataIn, out object pDataOut, out string pStError);
    }
}
