/*
 * Creates units of work for callers that need a new transaction scope.
 */
namespace EVTADOR.Data.UnitOfWork
{
	public interface IUnitOfWorkFactory
	{
		IUnitOfWork Create();
	}
}
