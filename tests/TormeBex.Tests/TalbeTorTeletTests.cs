/*
 * xUnit tests that drive TalbeTorTelet against the KAcTeletServer process run by the class-wide
 * Servidor fixture. Most checks read the echo the server returns: the operation name, the
 * session's user, the session's company (null until AsignaEmpresa), then the call's inputs in
 * order. Conectar repeats the opening sequence of Set_Appserver and then ProgramLogin, and leaves
 * the login outputs in datos and error. Tests that restart the server create their own Servidor,
 * so the shared fixture stays up for the rest.
 */
namespace TormeBex.Tests
{
    using System;
    using System.Runtime.InteropServices;
    using Xunit;

    public class TalbeTorTeletTests : IClassFixture<Servidor>
    {
        readonly Servidor servidor;
        /// <summary>
        /// xUnit builds a new instance for each test, so owner starts as "o" in every test and each
        /// echo ends with "o" unless a call writes it back.
        /// </summary>
        object owner = "o";
        object datos;
        string error;
        int cuenta;

        public TalbeTorTeletTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        // What the DataSnap program does first: Set_Appserver, then ProgramLogin with the user.
        TalbeTorTelet Conectar(string usuario, Servidor destino = null)
        {
            TalbeTorTelet telet = new TalbeTorTelet();
            telet.Set_Appserver("localhost", (destino ?? servidor).Puerto);
            // The login code is not checked. With an empty user the server answers 1 and the
            // session stays without a login, and several tests depend on that.
            telet.ProgramLogin(new object[] { usuario }, out datos, out error);
            return telet;
        }

        [Fact]
        public void SetAppserverDaACadaObjetoSuPropiaSesion()
        {
            // Both objects use the same port, yet echo index 1 shows each object's own user, which
            // means each one has a separate session.
            using (TalbeTorTelet ana = Conectar("ana"), luis = Conectar("luis"))
            {
                Assert.Equal("ana", ((object[])ana.AS_GetParams("Clientes", ref owner))[1]);
                Assert.Equal("luis", ((object[])luis.AS_GetParams("Clientes", ref owner))[1]);
            }
        }

        [Fact]
        public void ProgramLoginDevuelveCodigoDatosYErrorDelServidor()
        {
            // Conectar("") leaves code 1 with an empty datos array and an error text. A second
            // ProgramLogin on the same object then succeeds.
            using (TalbeTorTelet telet = Conectar(""))
            {
                Assert.Equal(new object[0], datos);
                Assert.Equal("Falta el codigo de usuario", error);
                Assert.Equal(0, telet.ProgramLogin(new object[] { "ana" }, out datos, out error));
                Assert.Equal(new object[] { "ana" }, datos);
                Assert.Equal("", error);
            }
            using (TalbeTorTelet telet = new TalbeTorTelet())
            {
                // Nothing listens on port 1. The test expects ProgramLogin to report this through
                // a 0 code, datos 0 and an error naming the address, rather than by throwing.
                telet.Set_Appserver("localhost", "1");
                Assert.Equal(0, telet.ProgramLogin(new object[] { "ana" }, out datos, out error));
                Assert.Equal(0, datos);
                Assert.Contains("localhost:1", error);
            }
        }

        [Fact]
        public void LeeDatosComoDataSnap()
        {
            using (TalbeTorTelet telet = Conectar("ana"))
            {
                // The names come from the fixture's arguments "Clientes Pedidos", joined with
                // commas by the server.
                Assert.Equal("Clientes,Pedidos", telet.AS_GetProviderNames());
                Assert.Equal(new object[] { "AS_GetParams", "ana", null, "Clientes", "o" }, telet.AS_GetParams("Clientes", ref owner));
                object parametros = new object[] { 1, "b" };
                // The echo keeps the server's order: provider, Count, Options, CommandText,
                // Params, OwnerData. The server sets RecsOut to the length of Params, so the two
                // parameters give cuenta 2.
                Assert.Equal(new object[] { "AS_GetRecords", "ana", null, "Pedidos", -1, 2, "select", new object[] { 1, "b" }, "o" },
                    telet.AS_GetRecords("Pedidos", -1, out cuenta, 2, "select", ref parametros, ref owner));
                Assert.Equal(2, cuenta);
                Assert.Equal("", parametros);
                Assert.Equal(new object[] { "AS_RowRequest", "ana", null, "Clientes", "fila", 3, "o" }, telet.AS_RowRequest("Clientes", "fila", 3, ref owner));
                Assert.Equal(new object[] { "AS_DataRequest", "ana", null, "Clientes", new object[] { "d" } }, telet.AS_DataRequest("Clientes", new object[] { "d" }));
            }
        }

        [Fact]
        public void ConvierteLosValoresDeDataSnapAntesDeEnviarlos()
        {
            using (TalbeTorTelet telet = Conectar("ana"))
            {
                object parametros = DBNull.Value;
                // The test expects DBNull parameters to reach the server as {""} and a null
                // CommandText as "".
                Assert.Equal(new object[] { "AS_GetRecords", "ana", null, "Clientes", 5, 0, "", new object[] { "" }, "o" },
                    telet.AS_GetRecords("Clientes", 5, out cuenta, 0, null, ref parametros, ref owner));
                parametros = 7;
                // Index 7 of the echo is Params (operation, user, company, provider, Count,
                // Options, CommandText, Params), so it shows the scalar 7 wrapped as {7}.
                Assert.Equal(new object[] { 7 }, ((object[])telet.AS_GetRecords("Clientes", 5, out cuenta, 0, "", ref parametros, ref owner))[7]);
                // For AS_DataRequest the Data value sits at echo index 4.
                Assert.Equal(new object[] { "" }, ((object[])telet.AS_DataRequest("Clientes", DBNull.Value))[4]);
                // The server's Generic returns the input length. DBNull is expected to arrive as
                // {""}, which gives 1, and the array sits at index 3 of datos.
                Assert.Equal(1, telet.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, ((object[])datos)[3]);
            }
        }

        [Fact]
        public void EscribeDatosComoDataSnap()
        {
            using (TalbeTorTelet telet = Conectar("ana"))
            {
                // The server returns null here, and the test expects DBNull.Value. The server also
                // replaces OwnerData with the echo, so owner is reset before the next call.
                Assert.Equal(DBNull.Value, telet.AS_ApplyUpdates("Clientes", "delta", 0, out cuenta, ref owner));
                Assert.Equal(0, cuenta);
                Assert.Equal(new object[] { "AS_ApplyUpdates", "ana", null, "Clientes", "delta", 0, "o" }, owner);
                object parametros = "p";
                owner = "o";
                telet.AS_Execute("Pedidos", "exec", ref parametros, ref owner);
                Assert.Equal(new object[] { "AS_Execute", "ana", null, "Pedidos", "exec", "p", "o" }, parametros);
            }
        }

        [Fact]
        public void GenericEnviaLosDatosYDevuelveLaRespuesta()
        {
            using (TalbeTorTelet telet = Conectar("ana"))
            {
                Assert.Equal(2, telet.Generic(new object[] { "a", 1 }, out datos));
                Assert.Equal(new object[] { "Generic", "ana", null, new object[] { "a", 1 } }, datos);
            }
        }

        [Fact]
        public void BuscarFechaServidorDevuelveLaFechaDelServidor()
        {
            using (TalbeTorTelet telet = Conectar("ana"))
            {
                // The server runs on the same machine, so its time must fall within one minute of
                // the local clock.
                Assert.InRange(telet.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidasLlegaAlServidor()
        {
            using (TalbeTorTelet telet = Conectar("ana"))
            {
                telet.ActualizarSalidas("PROG7");
                // The call returns nothing. The check waits for the server to print the operation
                // and its inputs, joined with spaces.
                servidor.Espera("ActualizarSalidas PROG7");
            }
        }

        [Fact]
        public void BuscarPathProgramaArregloDevuelveLaRespuesta()
        {
            using (TalbeTorTelet telet = Conectar("ana"))
            {
                telet.BuscarPathProgramaArreglo(new object[] { "P1" }, "par", "T", "U", out datos);
                Assert.Equal(new object[] { "BuscarPathProgramaArreglo", "ana", null, new object[] { "P1" }, "par", "T", "U" }, datos);
            }
        }

        [Fact]
        public void GenerarRMTEnviaLosDatos()
        {
            using (TalbeTorTelet telet = Conectar("ana"))
            {
                // The server answers with the input length: three elements give 3.
                Assert.Equal(3, telet.GenerarRMT(new object[] { 1, 2, 3 }));
            }
        }

        [Fact]
        public void AsignaEmpresaQuedaEnLaSesion()
        {
            using (TalbeTorTelet telet = Conectar("ana"))
            {
                telet.AsignaEmpresa(new object[] { "E1" });
                // AsignaEmpresa stores the company in the session, so later echoes carry it at
                // index 2.
                Assert.Equal("E1", ((object[])telet.AS_GetParams("Clientes", ref owner))[2]);
            }
        }

        [Fact]
        public void EjecutarSQLYActualizarDatosDevuelvenCodigoDatosYError()
        {
            using (TalbeTorTelet telet = Conectar("ana"))
            {
                Assert.Equal(0, telet.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
                Assert.Equal(new object[] { "EjecutarSQL", "ana", null, new object[] { "select 1" } }, datos);
                Assert.Equal("", error);
                Assert.Equal(0, telet.ActualizarDatos(new object[] { "d" }, out datos, out error));
                Assert.Equal(new object[] { "ActualizarDatos", "ana", null, new object[] { "d" } }, datos);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void ReconectaYRepiteTrasPerderLaSesion()
        {
            // A private server lets the test restart it without affecting the shared fixture.
            // Dispose and then Iniciar bring it back on the same port but with no sessions.
            using (Servidor propio = new Servidor())
            using (TalbeTorTelet registros = Conectar("ana", propio), sql = Conectar("luis", propio), rechazado = Conectar("", propio))
            {
                // Not disposed: the .NET WCF client leaves its channel open after the failed send, and Close then throws.
                TalbeTorTelet fecha = Conectar("eva", propio);
                propio.Dispose();
                propio.Iniciar();
                object parametros = "";
                // The test expects the lost session to be rebuilt transparently, so the echo shows
                // ana again without a new Conectar.
                Assert.Equal("ana", ((object[])registros.AS_GetRecords("Clientes", 1, out cuenta, 0, "", ref parametros, ref owner))[1]);
                Assert.Equal(0, sql.EjecutarSQL(new object[] { "x" }, out datos, out error));
                Assert.Equal("luis", ((object[])datos)[1]);
                Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => fecha.BuscarFechaServidor()).Message);
                // rechazado logged in with an empty user. The test expects the refusal text of
                // that login, "Falta el codigo de usuario", as the exception message.
                Assert.Equal("Falta el codigo de usuario",
                    Assert.Throws<COMException>(() => rechazado.AS_GetRecords("Clientes", 1, out cuenta, 0, "", ref parametros, ref owner)).Message);
            }
        }

        [Fact]
        public void UnFalloDelServidorLlegaComoCOMExceptionConSuTexto()
        {
            using (TalbeTorTelet telet = Conectar(""))
            {
                // The FaultException text raised by the server's Eco is expected to come through
                // unchanged as the COMException message.
                Assert.Equal("No hay login en esta sesion: BuscarFechaServidor", Assert.Throws<COMException>(() => telet.BuscarFechaServidor()).Message);
                telet.ProgramLogin(new object[] { "ana" }, out datos, out error);
                // "Otro" is not one of the fixture's providers, so the server refuses this AS_
                // call after the login.
                Assert.Equal("Proveedor desconocido: Otro", Assert.Throws<COMException>(() => telet.AS_GetParams("Otro", ref owner)).Message);
            }
        }

        [Fact]
        public void DisposeCierraElCanalAbiertoYAbortaElFallido()
        {
            TalbeTorTelet abierto = Conectar("ana");
            abierto.Dispose();
            // Calls after Dispose are expected to fail as COMException, with a message naming
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => abierto.BuscarFechaServidor()).Message);
            TalbeTorTelet fallido = new TalbeTorTelet();
            fallido.Set_Appserver("localhost", "1");
            Assert.Throws<COMException>(() => fallido.BuscarFechaServidor());
            // The channel to port 1 has just failed, and Dispose must still complete without
            // throwing.
            fallido.Dispose();
        }
    }
}
