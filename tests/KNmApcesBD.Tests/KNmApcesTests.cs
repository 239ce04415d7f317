using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmApcesBD.Tests
{
    public class KNmApcesTests : IClassFixture<ServidorFixture>
    {
        readonly ServidorFixture vServidor;
        readonly KNmApces vApces = new KNmApces();

        public KNmApcesTests(ServidorFixture pServidor)
        {
            vServidor = pServidor;
            // Every call on vApces goes to this host and port; a KNmApces never given them throws
            // COMException, as a later test shows.
            vApces.Set_Appserver("localhost", vServidor.Puerto);
        }

        int Login(KNmApces pApces, string pStUsuario, out object pDataOUT, out string pStError)
        {
            return pApces.ProgramLogin(new object[] { pStUsuario }, out pDataOUT, out pStError);
        }

        [Fact]
        public void ProgramLogin_AceptaRechazaYSinServidorDevuelveCero()
        {
            object vDataOUT;
            string vStError;
            Assert.Equal(1, Login(vApces, "ana", out vDataOUT, out vStError));
            Assert.Equal(new object[] { "ana" }, (object[])vDataOUT);

            Assert.Equal(0, Login(vApces, "", out vDataOUT, out vStError));
            Assert.Equal("Usuario no indicado", vStError);

            // LibrePuerto gives a port nothing listens on, so the connection fails; ProgramLogin
            // then returns 0 with an error text instead of throwing.
            KNmApces vSinServidor = new KNmApces();
            vSinServidor.Set_Appserver("localhost", ServidorFixture.LibrePuerto());
            Assert.Equal(0, Login(vSinServidor, "ana", out vDataOUT, out vStError));
            Assert.NotEmpty(vStError);
        }

        [Fact]
        public void Generic_DBNullLlegaComoVacio()
        {
            object vDataOUT;
            // DBNull as input reaches the server as an array holding one empty string, which
            // Generic echoes back with count 1.
            Assert.Equal(1, vApces.Generic(DBNull.Value, out vDataOUT));
            Assert.Equal(new object[] { "" }, (object[])vDataOUT);
        }

        [Fact]
        public void AS_ApplyUpdates_GetRecordsYGetProviderNames()
        {
            int vErrores, vRegistros;
            object vOwner = "", vParams = DBNull.Value;
            // The server answers null here, and the call gives DBNull.Value.
            Assert.Equal(DBNull.Value, vApces.AS_ApplyUpdates("pCargos", new object[] { 1, "Gerente" }, 0, out vErrores, ref vOwner));
            vApces.AS_ApplyUpdates("pCargos", new object[] { 2, "Auxiliar" }, 0, out vErrores, ref vOwner);
            vApces.AS_ApplyUpdates("pAreas", "Ventas", 0, out vErrores, ref vOwner);

            // A Count of -1 asks for every record of the provider: the two pCargos deltas give 2,
            // with the second at index 1, and the pAreas delta is kept apart. The DBNull passed in
            // vParams comes back as an empty string.
            object vResultado = vApces.AS_GetRecords("pCargos", -1, out vRegistros, 0, null, ref vParams, ref vOwner);
            Assert.Equal(2, vRegistros);
            Assert.Equal(new object[] { 2, "Auxiliar" }, ((object[])vResultado)[1]);
            Assert.Equal("", vParams);

            // Contains rather than an exact list, because other tests, such as the pVacio read,
            // add provider names to the same server.
            object[] vNombres = (object[])vApces.AS_GetProviderNames();
            Assert.Contains("pCargos", vNombres);
            Assert.Contains("pAreas", vNombres);
        }

        [Fact]
        public void AS_Execute_GuardaParamsParaAS_GetParams()
        {
            object vOwner = "", vParams = new object[] { "2026" };
            // The server keeps the Params given to AS_Execute per provider, and AS_GetParams
            // returns them.
            vApces.AS_Execute("pNomina", "EXEC", ref vParams, ref vOwner);
            Assert.Equal(new object[] { "2026" }, (object[])vApces.AS_GetParams("pNomina", ref vOwner));
        }

        [Fact]
        public void AS_DataRequestYAS_RowRequest()
        {
            object vOwner = "";
            Assert.Equal(new object[] { "" }, (object[])vApces.AS_DataRequest("pCargos", DBNull.Value));
            Assert.Equal("fila", vApces.AS_RowRequest("pCargos", "fila", 1, ref vOwner));
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaHora()
        {
            Assert.True(Math.Abs((vApces.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void ActualizarSalidasYAsignaEmpresa_LleganAlServidor()
        {
            vApces.ActualizarSalidas("PRG77");
            vApces.AsignaEmpresa(new object[] { "EMP42" });
            // These calls return nothing, so Vio waits up to about ten seconds for the server to
            // print them.
            Assert.True(vServidor.Vio("ActualizarSalidas PRG77"));
            Assert.True(vServidor.Vio("AsignaEmpresa EMP42"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutas()
        {
            object vDataOUT;
            vApces.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "-x", "A", "ana", out vDataOUT);
            Assert.Equal(new object[] { "P01.exe -x", "P02.exe -x" }, (object[])vDataOUT);
        }

        [Fact]
        public void GenerarRMT_DevuelveLoRecibido()
        {
            Assert.Equal(3, vApces.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_EjecutaYRechazaVacio()
        {
            object vDataOUT;
            string vStError;
            Assert.Equal(1, vApces.EjecutarSQL(new object[] { "SELECT 1" }, out vDataOUT, out vStError));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])vDataOUT);
            Assert.Equal(0, vApces.EjecutarSQL(new object[] { "" }, out vDataOUT, out vStError));
            Assert.Equal("Sentencia SQL vacia", vStError);
        }

        [Fact]
        public void Reconexion_RepiteElLogin()
        {
            object vDataOUT, vOwner = "", vParams = "";
            string vStError;
            int vRegistros;
            KNmApces vRechazado = new KNmApces();
            vRechazado.Set_Appserver("localhost", vServidor.Puerto);
            Login(vApces, "ana", out vDataOUT, out vStError);
            Login(vRechazado, "", out vDataOUT, out vStError);
            // Restarting drops both clients' sessions and clears the printed lines, so the Vio
            // below sees only what came after.
            vServidor.Reiniciar();

            // The first call after the restart throws with the timeout text. The next call works,
            // and the server sees a new ProgramLogin for ana, so the client repeats its last
            // login; pVacio is empty on the new server, giving 0 records.
            COMException vError = Assert.Throws<COMException>(() => vApces.Generic(DBNull.Value, out vDataOUT));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", vError.Message);

            vApces.AS_GetRecords("pVacio", -1, out vRegistros, 0, "", ref vParams, ref vOwner);
            Assert.Equal(0, vRegistros);
            Assert.True(vServidor.Vio("ProgramLogin ana"));

            // The repeated login of the client whose login failed fails again, so its call throws
            // with the server's error text.
            vError = Assert.Throws<COMException>(() => vRechazado.EjecutarSQL(new object[] { "SELECT 1" }, out vDataOUT, out vStError));
            Assert.Equal("Usuario no indicado", vError.Message);
        }

        [Fact]
        public void SinSet_AppserverYTrasDispose_DaCOMException()
        {
            object vDataOUT;
            Assert.Throws<COMException>(() => new KNmApces().Generic(DBNull.Value, out vDataOUT));
            // Disposes only this test's KNmApces; afterwards the COMException message starts with
            // the ObjectDisposedException type name.
            vApces.Dispose();
            COMException vError = Assert.Throws<COMException>(() => vApces.Generic(DBNull.Value, out vDataOUT));
            Assert.StartsWith("System.ObjectDisposedException", vError.Message);
        }

        [Fact]
        public void EntradaQueNoEsArreglo()
        {
            object vDataOUT;
            // Input that is not an array throws InvalidCastException directly from Generic and
            // AS_DataRequest, while GenerarRMT wraps it in a COMException.
            Assert.Throws<InvalidCastException>(() => vApces.Generic("x", out vDataOUT));
            Assert.Throws<InvalidCastException>(() => vApces.AS_DataRequest("pCargos", "x"));
            COMException vError = Assert.Throws<COMException>(() => vApces.GenerarRMT("x"));
            Assert.StartsWith("System.InvalidCastException", vError.Message);
        }
    }
}
