/*
 * Looks up serial connections by registration name rather than by constructor arguments, so each
 * name must be registered in the container as a named ISerialConnection service.
 */
using System;
using Autofac;
using EVTADOR.IO.Serial;

namespace EVTADOR.Factories.Autofac.IO.Serial
{
    public class SerialConnectionFactory : ISerialConnectionFactory
    {
        private readonly ILifetimeScope m_container;

        public SerialConnectionFactory(ILifetimeScope container)
        {
            m_container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public ISerialConnection Create(string name)
        {
            // An unregistered name makes Autofac throw instead of returning null.
            var serialConnection = m_container.ResolveNamed<ISerialConnection>(name);
            return serialConnection;
        }
    }
}
