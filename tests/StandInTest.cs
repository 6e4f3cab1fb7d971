using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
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

        /// <summary>Holds the next reply past the client's operation timeout, after the server ran the call.</summary>
        protected void TimeOutNextReply()
        {
            object channel = typeof(RemoteAppServerClient).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Client);
            ((IContextChannel)channel).OperationTimeout = TimeSpan.FromMilliseconds(200);
            Server.ReplyDelay = 1000;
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
