/*
 * Hands out units of work resolved from the Autofac scope given at construction; whether each call
 * gets a new instance depends on how IUnitOfWork is registered.
 */
using Autofac;
using EVTADOR.Data.UnitOfWork;

namespace EVTADOR.Factories.Autofac.Data.UnitOfWork
{
    public class UnitOfWorkFactory : IUnitOfWorkFactory
    {
        private readonly ILifetimeScope m_container;

        public UnitOfWorkFactory(ILifetimeScope container)
        {
            m_container = container;
        }

        public IUnitOfWork Create()
        {
            var unitOfWork = m_container.Resolve<IUnitOfWork>();
            return unitOfWork;
        }
    }
}
