/*
 * Each test is signed in as "ana" by the constructor and calls one RemoteAppServerClient
 * operation. It then checks either the answer StandInSession builds from the input or the line
 * StandInServer logs for the call.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace RemoteAppServer.Tests
{
    public class CallTests : StandInTest
    {
        public CallTests()
        {
            SignIn();
        }

        [Fact]
        public void GenericSendsTheArrayAndDBNullAsOneEmptyString()
        {
            Assert.Equal(2, Client.Generic(new object[] { "a", 1 }, out object dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);

            // DBNull.Value is expected to reach the server as a one-item array holding "", which
            // Generic echoes back with the count 1.
            Assert.Equal(1, Client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersDate()
        {
            // Arguments are evaluated left to right, so the server's clock is read before the
            // upper bound is.
            Assert.InRange(Client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresaReachTheServerForTheUser()
        {
            Client.ActualizarSalidas("NOM001");
            Client.AsignaEmpresa(new object[] { "EMP01" });

            // These calls return nothing, so the log, formatted "[user] Method(args)" with arrays
            // in braces, is their only trace.
            Assert.Contains("[ana] ActualizarSalidas(NOM001)", Server.Log);
            Assert.Contains("[ana] AsignaEmpresa({EMP01})", Server.Log);
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesOnePathPerProgram()
        {
            Client.BuscarPathProgramaArreglo(new object[] { "NOM001", "CON002" }, "", "U", "ana", out object paths);

            Assert.Equal(new object[] { "/programs/NOM001.exe", "/programs/CON002.exe" }, paths);
        }

        [Fact]
        public void GenerarRMTReturnsTheCount()
        {
            Assert.Equal(3, Client.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLReturnsTheDataAndCount()
        {
            Assert.Equal(2, Client.EjecutarSQL(new object[] { "SELECT 1", 7 }, out object dataOut, out string error));
            Assert.Equal(new object[] { "SELECT 1", 7 }, dataOut);
            Assert.Equal("", error);

            TimeOutNextReply();
            Assert.Throws<COMException>(() => Client.EjecutarSQL(new object[] { "INSERT" }, out _, out _));
            // The server ran the call before the held reply timed out, and Assert.Single shows the
            // client did not resend it.
            Assert.Single(Server.Log, "[ana] EjecutarSQL({INSERT})");
        }
    }
}
