/*
 * Declares the COM-visible contract, under a fixed interface GUID, that COM clients call; the
 * implementing class forwards each member to a sessionful WCF service once Set_Appserver has
 * opened the channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmApcesBD
{
    [ComVisible(true)]
    [Guid("C23D94CF-7E29-4F34-9A42-F56C32972A1B")]

    public interface IKNmApces
    {
        /// <summary>
        /// Has to be called before any other member, because it creates the channel that all of
        /// them use.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        // Nuevos
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

}
