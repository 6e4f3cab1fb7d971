/*
 * Declares the COM-visible contract for the application-server client under a fixed GUID. The
 * assembly attribute hides from COM every type that lacks its own ComVisible attribute. Most
 * members pass data as object variants and return results through out parameters and integer
 * codes.
 */
using System;
using System.Runtime.InteropServices;
[assembly: ComVisible(false)]
namespace RemoteAppServer
{
    [Guid("B8090763-13A0-4C30-8E2C-45699FBC4C3F")]
    [ComVisible(true)]
    public interface IRemoteAppServerClient
    {
        #region Methods
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        #endregion
    }
}
