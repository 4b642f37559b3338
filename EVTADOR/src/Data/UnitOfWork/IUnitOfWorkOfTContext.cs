/*
 * A unit of work that also exposes its underlying context, covariant in the context type.
 */
using EVTADOR.Data.UnitOfWork;

namespace EVTADOR.Data.UnitOfWork
{
	public interface IUnitOfWork<out TContext> : IUnitOfWork
	{
		TContext Context { get; }
	}
}
