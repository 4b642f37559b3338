/*
 * Wraps a bounded BlockingCollection so that adding never blocks: when the collection is full,
 * queued items are dropped to make room.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.Practices.ObjectBuilder2;

namespace Core.Common
{
	public class BlockingCollectionAdapter<T> : IBlockingCollectionAdapter<T>
	{
		private readonly BlockingCollection<T> m_blockingCollection;

		public BlockingCollectionAdapter(int capacity)
		{
			m_blockingCollection = new BlockingCollection<T>(capacity);
		}

		public void Add(T item)
		{
			// TryAdd fails at once when full, and each failure removes the oldest item (default
			// queue order). For example, capacity 3 holding a, b, c and then adding d leaves b, c,
			// d.
			while (!m_blockingCollection.TryAdd(item))
			{
				m_blockingCollection.TryTake(out _);
			}
		}

		public T Take()
		{
			return m_blockingCollection.Take();
		}

		public void CompleteAdding()
		{
			m_blockingCollection.CompleteAdding();
		}

		public int Count(Func<T, bool> expression)
		{
			return m_blockingCollection.Count(expression);
		}

		public int Count()
		{
			return m_blockingCollection.Count;
		}

		public void ForEach(Action<T> action)
		{
			m_blockingCollection.ForEach(action);
		}
	}
}
