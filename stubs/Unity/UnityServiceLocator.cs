// Stand-in for Unity.ServiceLocation's UnityServiceLocator (not served): CommonServiceLocator's
// IServiceLocator over an IUnityContainer.
namespace Unity.ServiceLocation
{
   using System;
   using System.Collections.Generic;
   using CommonServiceLocator;

   public class UnityServiceLocator : ServiceLocatorImplBase
   {
      private readonly IUnityContainer m_container;

      /// <summary>
      /// Unlike Unity's, it does not register itself as the container's IServiceLocator.
      /// </summary>
      public UnityServiceLocator(IUnityContainer container)
      {
         m_container = container;
      }

      protected override object DoGetInstance(Type serviceType, string key) => m_container.Resolve(serviceType, key);

      protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => m_container.ResolveAll(serviceType);
   }
}
