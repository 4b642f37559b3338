/*
 * Resolves repositories of type T from the Autofac scope. The caller's unit of work is passed as
 * the constructor argument named uow, so several repositories can share one unit of work.
 */
using Autofac;
using Autofac.Core;
using EVTADOR.Data.Repositories;
using EVTADOR.Data.UnitOfWork;

namespace EVTADOR.Factories.Autofac.Data.Repositories
{
    public class DataRepositoryFactory<T> : IDataRepositoryFactory<T>
    {
        private readonly ILifetimeScope m_container;

        public DataRepositoryFactory(ILifetimeScope container)
        {
            m_container = container;
        }

        public T Create(IUnitOfWork uow)
        {
            // Matched by name, so the repository constructor must call its parameter uow.
            var parameterCollection = new Parameter[]
            {
                new NamedParameter("uow", uow)
            };

            var repository = m_container.Resolve<T>(parameterCollection);
            return repository;
        }
    }
}
