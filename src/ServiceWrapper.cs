using System.ServiceModel;
namespace KactusDiscovery
{
    /// <summary>
    /// Makes the WCF channel for contract T to the application server: valueA is its host name,
    /// valueB its port, and the endpoint is net.tcp://valueA:valueB/T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
