/*
 * Builds ITcpConnection instances through an Autofac lifetime scope and hands each one its client
 * by constructor parameter name.
 */
using System;
using Autofac;

namespace Common.IO.Net
{
   public class TcpConnectionFactory : ITcpConnectionFactory
   {
      private readonly ILifetimeScope m_container;

      public TcpConnectionFactory(ILifetimeScope container)
      {
         // A null scope fails here at construction instead of at the first Create call.
         m_container = container ?? throw new ArgumentNullException("container");
      }

      public ITcpConnection Create(ICustomTcpClient client)
      {
         // The implementation's constructor must name this argument client for the value to reach
         // it.
         return m_container.Resolve<ITcpConnection>(new NamedParameter("client", client));
      }
   }
}
