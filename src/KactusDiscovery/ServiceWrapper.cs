using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a sessionful channel of contract T to the application server at host (a name or an
    /// address) on the TCP port given, over net.tcp without security.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/");
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, address);
            Channel = factory.CreateChannel();
        }

        public T Channel { get; }
    }
}
