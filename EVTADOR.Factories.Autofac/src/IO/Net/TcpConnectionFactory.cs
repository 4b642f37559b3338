/*
 * Wraps an ICustomTcpClient, the type CustomTcpClientFactory returns, in an ITcpConnection
 * resolved from Autofac. The client is passed as the constructor argument named client.
 */
using System;
using Autofac;
using Autofac.Core;
using EVTADOR.IO.Net;

namespace EVTADOR.Factories.Autofac.IO.Net
{
    public class TcpConnectionFactory : ITcpConnectionFactory
    {
        private readonly ILifetimeScope m_container;

        public TcpConnectionFactory(ILifetimeScope container)
        {
            m_container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public ITcpConnection Create(ICustomTcpClient client)
        {
            var parameterCollection = new Parameter[]
            {
                new NamedParameter("client", client)
            };

            var tcpConnection = m_container.Resolve<ITcpConnection>(parameterCollection);
            return tcpConnection;
        }
    }
}
