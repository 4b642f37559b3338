/*
 * Builds a repository bound to a given unit of work; T is covariant.
 */
using EVTADOR.Data.UnitOfWork;

namespace EVTADOR.Data.Repositories
{
	public interface IDataRepositoryFactory<out T>
	{
		T Create(IUnitOfWork uow);
	}
}
