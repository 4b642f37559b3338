/*
 * Creates listeners by resolving ICustomTcpListener from Autofac, with the address and port
 * supplied as constructor arguments named address and port.
 */
using System.Net;
using Autofac;
using Autofac.Core;
using EVTADOR.IO.Net;

namespace EVTADOR.Factories.Autofac.IO.Net
{
    public class CustomTcpListenerFactory : ICustomTcpListenerFactory
    {
        private readonly ILifetimeScope m_container;

        public CustomTcpListenerFactory(ILifetimeScope container)
        {
            m_container = container;
        }

        public ICustomTcpListener Create(IPAddress address, int port)
        {
            // Both names must match the listener constructor's parameter names; on a mismatch
            // Autofac does not use the supplied value for that argument.
            var parameterCollection = new Parameter[]
            {
                new NamedParameter("address", address),
                new NamedParameter("port", port)
            };

            var tcpListener = m_container.Resolve<ICustomTcpListener>(parameterCollection);
            return tcpListener;
        }
    }
}
