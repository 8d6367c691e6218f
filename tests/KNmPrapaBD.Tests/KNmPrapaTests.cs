using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;

namespace KNmPrapaBD.Tests
{
    /// <summary>
    /// xUnit builds one ServidorPrueba for the whole class, so all these tests talk to the same
    /// server process through the same KNmPrapa.
    /// </summary>
    public class KNmPrapaTests : IClassFixture<ServidorPrueba>
    {
        private readonly ServidorPrueba servidor;
        private readonly KNmPrapa prapa;

        public KNmPrapaTests(ServidorPrueba servidor)
        {
            this.servidor = servidor;
            prapa = servidor.Prapa;
        }

        [Fact]
        public void ProgramLogin_DevuelveResultadoYTextoDeError()
        {
            object dataOut;
            string error;
            // The server echoes the user name back as the single element of pDataOUT.
            Assert.Equal(0, prapa.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            // A failed login returns 1 but leaves the stored user in place, so the shared session
            // stays logged in as "ana" for the other tests.
            Assert.Equal(1, prapa.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave vacios", error);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            // The server runs on the same machine and returns its own DateTime.Now, so a window of
            // one minute either side is enough.
            Assert.InRange(prapa.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Generic_EnviaArregloYDBNullComoArreglo()
        {
            object dataOut;
            Assert.Equal(2, prapa.Generic(new object[] { 7, "b" }, out dataOut));
            Assert.Equal(new object[] { 7, "b" }, (object[])dataOut);
            // The stub echoes pDataIN and returns its length, so the expected 1 and { "" } show
            // the one-element array that KNmPrapa sends in place of DBNull.
            Assert.Equal(1, prapa.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void EjecutarSQL_DevuelveResultadoYDatos()
        {
            object dataOut;
            string error;
            Assert.Equal(0, prapa.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_UsaLaEmpresaAsignada()
        {
            // The company is kept in the server session and is not reset, so later tests on the
            // shared session also see "EMP01".
            prapa.AsignaEmpresa(new object[] { "EMP01" });
            object dataOut;
            // Each path is company + "/" + user code + "/" + program, so "NOM001" becomes
            // "EMP01/u1/NOM001".
            prapa.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "", "U", "u1", out dataOut);
            Assert.Equal(new object[] { "EMP01/u1/NOM001", "EMP01/u1/NOM002" }, (object[])dataOut);
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            prapa.ActualizarSalidas("NOM777");
            // The server prints this line to its console, and ServidorPrueba collects that output
            // asynchronously, so the test polls for up to 5000 ms. The trailing "ana" is the user
            // stored at the fixture's login.
            Assert.True(SpinWait.SpinUntil(() => servidor.Salida.Contains("ActualizarSalidas NOM777 ana"), 5000));
        }

        [Fact]
        public void GenerarRMT_DevuelveElNumeroDeItems()
        {
            Assert.Equal(3, prapa.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AS_ApplyUpdatesYAS_GetRecords_GuardanYLeenElPaquete()
        {
            int errores;
            object owner = "";
            byte[] paquete = Encoding.UTF8.GetBytes("<DATAPACKET/>");
            // The stub stores the packet and returns null, and the test expects KNmPrapa to return
            // that null as DBNull.Value.
            Assert.Equal(DBNull.Value, prapa.AS_ApplyUpdates("dspPaquete", paquete, 0, out errores, ref owner));
            Assert.Equal(0, errores);

            // Each case pairs the Params value with the expected RecsOut, which the server takes
            // from the length of the array it receives. Here DBNull and the scalar 5 each count as
            // one element, and the three-element array counts as 3.
            var casos = new[] { Tuple.Create((object)DBNull.Value, 1), Tuple.Create((object)5, 1), Tuple.Create((object)new object[] { 1, 2, 3 }, 3) };
            foreach (var caso in casos)
            {
                int registros;
                object parametros = caso.Item1;
                Assert.Equal(paquete, prapa.AS_GetRecords("dspPaquete", -1, out registros, 0, null, ref parametros, ref owner));
                Assert.Equal(caso.Item2, registros);
                // The test expects Params to come back as an empty string in every case, whatever
                // was sent.
                Assert.Equal("", parametros);
            }
        }

        [Fact]
        public void AS_GetProviderNamesYAS_GetParams_DescribenLosProveedores()
        {
            int errores;
            object owner = "";
            prapa.AS_ApplyUpdates("dspA", new byte[4], 0, out errores, ref owner);
            prapa.AS_ApplyUpdates("dspB", new byte[9], 0, out errores, ref owner);
            // Names are joined with commas, and other tests may already have stored providers such
            // as "dspPaquete" in the shared session, so only membership is checked.
            var nombres = ((string)prapa.AS_GetProviderNames()).Split(',');
            Assert.Contains("dspA", nombres);
            Assert.Contains("dspB", nombres);
            // The stored delta for "dspB" is a byte[9], so the server reports its array length and
            // builds "dspB:9".
            Assert.Equal("dspB:9", prapa.AS_GetParams("dspB", ref owner));
        }

        [Fact]
        public void AS_RowRequest_DevuelveLaFila()
        {
            object owner = "";
            // The server only checks the session here, so "dspA" does not need to exist and the
            // row comes straight back.
            Assert.Equal("fila 4", prapa.AS_RowRequest("dspA", "fila 4", 1, ref owner));
        }

        [Fact]
        public void AS_Execute_DevuelveOwnerData()
        {
            object parametros = "";
            object owner = "";
            // The server copies CommandText into OwnerData, which KNmPrapa hands back through the
            // ref argument.
            prapa.AS_Execute("dspA", "DELETE FROM T", ref parametros, ref owner);
            Assert.Equal("DELETE FROM T", owner);
        }

        [Fact]
        public void AS_DataRequest_EnviaArregloYDBNullComoArreglo()
        {
            Assert.Equal(2, prapa.AS_DataRequest("dspA", new object[] { 1, 2 }));
            // The server returns the length of Data, so DBNull arriving as a one-element array
            // gives 1.
            Assert.Equal(1, prapa.AS_DataRequest("dspA", DBNull.Value));
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            // This test uses its own KNmPrapa with its own login so that disposing it leaves the
            // shared session open.
            var propio = new KNmPrapa();
            propio.Set_Appserver("localhost", servidor.Puerto);
            object dataOut;
            string error;
            propio.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error);
            propio.Dispose();
            var e = Assert.Throws<COMException>(() => propio.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", e.Message);
        }

        [Fact]
        public void FaultDelServidor_LlegaComoCOMExceptionConSuTexto()
        {
            int registros;
            object parametros = DBNull.Value;
            object owner = "";
            // "dspNada" is never stored, so the server raises a FaultException. The test expects
            // exactly its text as the COMException message.
            var e = Assert.Throws<COMException>(() => prapa.AS_GetRecords("dspNada", -1, out registros, 0, "", ref parametros, ref owner));
            Assert.Equal("Proveedor desconocido: dspNada", e.Message);
        }

        [Fact]
        public void ErroresLocales_LlegamComoCOMExceptionConSuTipo()
        {
            // Calling a KNmPrapa before Set_Appserver fails locally, and the name of the .NET
            // exception type appears in the COM error text.
            var e = Assert.Throws<COMException>(() => new KNmPrapa().BuscarFechaServidor());
            Assert.Contains("NullReferenceException", e.Message);
            object dataOut;
            // Passing a string where an array is expected gives InvalidCastException in the same
            // way.
            e = Assert.Throws<COMException>(() => prapa.BuscarPathProgramaArreglo("NOM001", "", "U", "u1", out dataOut));
            Assert.Contains("InvalidCastException", e.Message);
        }

        [Fact]
        public void ConexionPerdida_ReconectaRepiteElLoginYReintenta()
        {
            // This test uses its own server process and session, because restarting the process
            // would also cut off the shared fixture's session.
            using (var propio = new ServidorPrueba())
            {
                object dataOut;
                string error;
                int errores, registros;
                object parametros = DBNull.Value;
                object owner = "";
                // Mono reports the first call after the server's restart as a timeout. An update or
                // a statement is not sent again then, as the server may have applied it already.
                propio.Detener();
                // The restarted process has no user and no providers. So the "Proveedor
                // desconocido" that follows, rather than "Sesion sin ProgramLogin", shows that the
                // login was replayed, and also that the timed-out update did not reach the new
                // server.
                propio.Iniciar();
                var e = Assert.Throws<COMException>(() => propio.Prapa.AS_ApplyUpdates("dspA", new byte[2], 0, out errores, ref owner));
                Assert.Contains("El tiempo de inactividad", e.Message);
                e = Assert.Throws<COMException>(() => propio.Prapa.AS_GetRecords("dspA", -1, out registros, 0, "", ref parametros, ref owner));
                Assert.Equal("Proveedor desconocido: dspA", e.Message);

                propio.Detener();
                propio.Iniciar();
                e = Assert.Throws<COMException>(() => propio.Prapa.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
                Assert.Contains("El tiempo de inactividad", e.Message);
                // The retry after the timeout succeeds, which shows that the reconnected session
                // passes the server's login check.
                Assert.Equal(0, propio.Prapa.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
                Assert.Equal(new object[] { "SELECT 2" }, (object[])dataOut);

                // A fetch is retried on the new channel after the login is replayed.
                propio.Detener();
                propio.Iniciar();
                // ThrowsAny is used because only the message is checked here. "Proveedor
                // desconocido" shows that the retried fetch reached the new server.
                var f = Assert.ThrowsAny<Exception>(() => propio.Prapa.AS_GetRecords("dspA", -1, out registros, 0, "", ref parametros, ref owner));
                Assert.Equal("Proveedor desconocido: dspA", f.Message);
            }
        }
    }
}
