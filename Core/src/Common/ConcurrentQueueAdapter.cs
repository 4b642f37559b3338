/*
 * Wraps a ConcurrentQueue so that it holds at most a fixed number of items. Every member takes the
 * same lock, which makes each check-and-act step atomic. Callers that get false from TryEnqueue
 * must retry after a dequeue.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Core.Common
{
    public class ConcurrentQueueAdapter<T> : IConcurrentQueueAdapter<T>
    {
        public ConcurrentQueueAdapter(int capacity)
        {
            m_capacity = capacity;
            m_concurrentQueue = new ConcurrentQueue<T>();
        }

        public bool TryEnqueue(T item)
        {
            lock (m_lock)
            {
                // The count check and the Enqueue must share one lock. Otherwise two threads could
                // both see room and push the count past capacity. With capacity 1, a second
                // TryEnqueue returns false until TryDequeue removes the first item. A capacity of
                // zero or less rejects every item.
                if (m_concurrentQueue.Count >= m_capacity)
                {
                    return false;
                }

                m_concurrentQueue.Enqueue(item);
                return true;
            }
        }

        public bool TryDequeue(out T item)
        {
            lock (m_lock)
            {
                return m_concurrentQueue.TryDequeue(out item);
            }
        }

        public bool TryPeek(out T item)
        {
            lock (m_lock)
            {
                return m_concurrentQueue.TryPeek(out item);
            }
        }

        public bool Contains(T item)
        {
            lock (m_lock)
            {
                // Contains enumerates the queue through LINQ, so its cost grows with the number of
                // items.
                return m_concurrentQueue.Contains(item);
            }
        }

        public int Count()
        {
            lock (m_lock)
            {
                return m_concurrentQueue.Count;
            }
        }

        public bool IsFull()
        {
            lock (m_lock)
            {
                return m_concurrentQueue.Count >= m_capacity;
            }
        }

        private readonly int m_capacity;
        private readonly ConcurrentQueue<T> m_concurrentQueue;
        private readonly object m_lock = new object();
    }
}
