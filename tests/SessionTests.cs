/*
 * Covers the client's session handling in three cases: a call before sign-in, calls after the
 * server restarts on the same port (which drops every session), and a call after Dispose.
 */
using System.Runtime.InteropServices;
using AppServerStandIn;
using Xunit;

namespace RemoteAppServer.Tests
{
    public class SessionTests : StandInTest
    {
        [Fact]
        public void ACallBeforeSignInRaisesTheServersFault()
        {
            // User is still null, so Dispatch answers with its "Sign in first" fault, which is
            // expected here as the COMException message.
            COMException error = Assert.Throws<COMException>(() => Client.GenerarRMT(new object[] { 1 }));

            Assert.StartsWith("Sign in first", error.Message);
        }

        [Fact]
        public void ADroppedSessionIsResumedBySignInAgainExceptForGeneric()
        {
            SignIn();
            object parameters = "";
            object ownerData = null;

            Restart();
            COMException error = Assert.Throws<COMException>(() => Client.Generic(new object[] { 1 }, out _));
            // After the drop, Generic is expected to fail with the inactivity text, while
            // AS_GetRecords signs in again as "ana" and goes through.
            Assert.Contains("El tiempo de inactividad ha sido superado", error.Message);
            Assert.Equal(new object[0], Client.AS_GetRecords("clientes", -1, out _, 0, null, ref parameters, ref ownerData));
            // The new sign-in runs on a fresh session whose User is null, hence the empty
            // brackets.
            Assert.Contains("[] ProgramLogin({ana})", Server.Log);

            Restart();
            Assert.Equal(1, Client.EjecutarSQL(new object[] { "SELECT 1" }, out _, out _));
            Assert.Contains("[] ProgramLogin({ana})", Server.Log);
        }

        [Fact]
        public void AReconnectWhoseSignInIsRefusedRaisesTheServersText()
        {
            // The refused empty user is what the client is expected to replay after the restart.
            Client.ProgramLogin(new object[] { "" }, out _, out _);

            Restart();
            COMException error = Assert.Throws<COMException>(() => Client.EjecutarSQL(new object[] { "SELECT 1" }, out _, out _));
            Assert.Equal("A user is needed to sign in", error.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            SignIn();
            Client.Dispose();

            Assert.Throws<COMException>(() => Client.GenerarRMT(new object[] { 1 }));
        }

        /// <summary>
        /// Stop closes the listener and every open connection, and the new server reuses the port
        /// with empty rows, params and log.
        /// </summary>
        private void Restart()
        {
            Server.Stop();
            Server = new StandInServer(int.Parse(Port));
        }
    }
}
