/*
 * Fans each published value out to a capped list of observers. The list is guarded by a lock.
 * Observers marked completed are dropped lazily whenever Subscribe or Notify runs. Notify delivers
 * synchronously while holding the lock, so each OnNext call delays the observers after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.ObjectBuilder2;

namespace Core.Common
{
    public class Observable<T> : IObservable<T>
    {
        private readonly IList<IObserver<T>> m_observers = new List<IObserver<T>>();

        private readonly object m_lock = new object();

        public void Subscribe(IObserver<T> observer)
        {
            lock (m_lock)
            {
                // Completed observers are purged first, so they do not count toward the capacity
                // limit.
                RemoveCompleted(m_observers);

                // Subscribing the same observer twice is a no-op, not an error.
                if (m_observers.Contains(observer))
                {
                    return;
                }

                // New observers are added while fewer than 100 are live; the 101st throws.
                if (Constants.MAX_OBSERVER_CAPACITY > m_observers.Count)
                {
                    m_observers.Add(observer);
                }
                else
                {
                    throw new InvalidOperationException($"Max observer capacity exceeded for Observable<{typeof(T)}.");
                }
            }
        }

        public void Notify(T value)
        {
            lock (m_lock)
            {
                RemoveCompleted(m_observers);

                // ForEach here is the ObjectBuilder2 extension over IEnumerable, called in list
                // order.
                m_observers.ForEach(x => x.OnNext(value));
            }
        }

        public void Dispose()
        {
            // CompleteAdding runs on every observer in parallel, outside the lock.
            Parallel.ForEach(m_observers, x => x.CompleteAdding());
        }

        public bool IsSubscribed(IObserver<T> observer)
        {
            lock (m_lock)
            {
                // An observer that completed since the last purge still reports as subscribed.
                return m_observers.Contains(observer);
            }
        }

        private void RemoveCompleted(ICollection<IObserver<T>> observers)
        {
            // ToList snapshots the matches before removal, because removing from a List while
            // enumerating it throws.
            observers.Where(x => x.IsCompleted()).ToList().ForEach(x => observers.Remove(x));
        }
    }
}
