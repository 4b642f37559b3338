/*
 * Turns a Socket into an ICustomTcpClient resolved from Autofac, passing the socket as the
 * constructor argument named socket.
 */
using System;
using System.Net.Sockets;
using Autofac;
using Autofac.Core;
using EVTADOR.IO.Net;

namespace EVTADOR.Factories.Autofac.IO.Net
{
    public class CustomTcpClientFactory : ICustomTcpClientFactory
    {
        private readonly ILifetimeScope m_container;

        public CustomTcpClientFactory(ILifetimeScope container)
        {
            // A null scope fails here, when the factory is built, rather than on the first Create
            // call.
            m_container = container ?? throw new ArgumentNullException(nameof(container));
        }
        
        public ICustomTcpClient Create(Socket socket)
        {
            var parameterCollection = new Parameter[]
            {
                new NamedParameter("socket", socket)
            };

            var customTcpClient = m_container.Resolve<ICustomTcpClient>(parameterCollection);
            return customTcpClient;
        }
    }
}
