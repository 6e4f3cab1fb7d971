using System;
using System.Net;
using System.Net.Sockets;
using AppServerStandIn;
using Xunit;

namespace RemoteAppServer.Tests
{
    /// <summary>Starts a stand-in application server on a free loopback port and points a client at it.</summary>
    public abstract class StandInTest : IDisposable
    {
        protected readonly string Port = FreePort();
        protected readonly RemoteAppServerClient Client = new RemoteAppServerClient();
        protected StandInServer Server;

        protected StandInTest()
        {
            Server = new StandInServer(int.Parse(Port));
            Client.Set_Appserver("127.0.0.1", Port);
        }

        protected void SignIn()
        {
            Assert.Equal(0, Client.ProgramLogin(new object[] { "ana" }, out _, out _));
        }

        public void Dispose()
        {
            Server.Stop();
        }

        protected static string FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port.ToString();
        }
    }
}
