using System.Net;
using System.Net.Sockets;
using Xunit;

namespace RemoteAppServer.Tests
{
    public class SignInTests
    {
        [Fact]
        public void SignInToAServerThatIsNotThereReturnsZeroWithTheConnectionError()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            RemoteAppServerClient client = new RemoteAppServerClient();
            client.Set_Appserver("127.0.0.1", port.ToString());

            int result = client.ProgramLogin(new object[] { "ana" }, out object dataOut, out string error);

            Assert.Equal(0, result);
            Assert.Equal(0, dataOut);
            Assert.Contains("127.0.0.1", error);
        }
    }
}
