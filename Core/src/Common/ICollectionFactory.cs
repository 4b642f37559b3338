/*
 * Creates the collections the observers and queues use. Blocking collections and queue adapters
 * are given a capacity, while the plain concurrent queue is not.
 */
using System.Collections.Concurrent;

namespace Core.Common
{
    public interface ICollectionFactory
    {
        IBlockingCollectionAdapter<T> CreateBlockingCollection<T>(int capacity);

        IProducerConsumerCollection<T> CreateConcurrentQueue<T>();

        IConcurrentQueueAdapter<T> CreateConcurrentQueueAdapter<T>(int capacity);
    }
}
