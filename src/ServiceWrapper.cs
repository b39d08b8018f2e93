using System.ServiceModel;
namespace KactusDiscovery
{
    /// <summary>
    /// Makes the WCF channel for contract T to the application server: server is its host name,
    /// port its port, and the endpoint is net.tcp://server:port/T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string server, string port)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + server + ":" + port + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
