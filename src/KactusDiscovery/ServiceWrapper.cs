using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the session channel to the application server: valueA is its host and valueB its
    /// port, and the service is reached at net.tcp://valueA:valueB/ under the contract's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding vBinding = new NetTcpBinding(SecurityMode.None);
            ChannelFactory<T> vFactory = new ChannelFactory<T>(vBinding, new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = vFactory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
