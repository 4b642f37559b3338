/*
 * Creates concurrent collections on request, each call returning a new instance, sized by the
 * given capacity where one is taken.
 */
using System.Collections.Concurrent;

namespace Core.Common
{
	public class CollectionFactory : ICollectionFactory
	{
		public IProducerConsumerCollection<T> CreateConcurrentQueue<T>()
		{
			return new ConcurrentQueue<T>();
		}

		public IBlockingCollectionAdapter<T> CreateBlockingCollection<T>(int capacity)
		{
			return new BlockingCollectionAdapter<T>(capacity);
		}

		public IConcurrentQueueAdapter<T> CreateConcurrentQueueAdapter<T>(int capacity)
		{
			return new ConcurrentQueueAdapter<T>(capacity);
		}
	}

}
