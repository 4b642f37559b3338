/*
 * Defines a generic repository over entities that report validity, with add, update, remove,
 * refresh and queries. Its predicates are expression trees, which a data provider can translate
 * instead of running them as delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using EVTADOR.Data.Entities.Base;

namespace EVTADOR.Data.Repositories
{
	public interface IDataRepository<T> where T : IIsValid
	{
		void Add(T entity);
		long Count(Expression<Func<T, bool>> predicate);
		long Count();
		IEnumerable<T> ExecuteInContext(Expression<Func<T, bool>> predicate);
		bool Exists(Expression<Func<T, bool>> predicate);
		IList<T> GetAll();
		T GetById(object id);
		void Refresh(T entity);
		void Remove(T entity);
		void Update(T entity);
	}
}
