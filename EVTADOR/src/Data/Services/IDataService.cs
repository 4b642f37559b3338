/*
 * Lists the data operations for one entity type; every call takes the unit of work to act in, so
 * one unit can span several calls before it is committed or rolled back.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using EVTADOR.Data.UnitOfWork;

namespace EVTADOR.Data.Services
{
	public interface IDataService<T>
	{
		void Add(IUnitOfWork uow, T entity);
		void AddOrUpdate(IUnitOfWork uow, T entity);
		void Delete(IUnitOfWork uow, T entity);
		IList<T> Find(IUnitOfWork uow, Expression<Func<T, bool>> predicate);
		T FindOne(IUnitOfWork uow, Expression<Func<T, bool>> predicate);
		IList<T> GetAll(IUnitOfWork uow);
		T GetById(IUnitOfWork uow, Object id);
		void Update(IUnitOfWork uow, T entity);
	}
}
