/*
 * A disposable unit of work that either commits, returning an int, or rolls back.
 */
using System;

namespace EVTADOR.Data.UnitOfWork
{
	public interface IUnitOfWork : IDisposable
	{
		int Commit();
		void Rollback();
	}
}
