using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the application server from a protocol and a location, as
    /// KSlMacon.Set_Appserver hands them on. The contract requires a session, so the binding
    /// for each protocol must carry one.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly T channel;

        public ServiceWrapper(string protocol, string location)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(CreateBinding(protocol), new EndpointAddress(location));
            channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }

        private static Binding CreateBinding(string protocol)
        {
            switch (protocol)
            {
                case "net.tcp":
                    return new NetTcpBinding(SecurityMode.None);
                default:
                    throw new NotSupportedException("Protocolo no soportado: " + protocol);
            }
        }
    }
}
