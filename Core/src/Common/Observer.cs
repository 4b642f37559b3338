/*
 * Receives published values into a blocking collection that a consumer drains with TakeNext. The
 * observer subscribes itself in its constructor, so values can arrive before Initialize is called.
 * Completion is tracked in a volatile flag, which Observable reads to purge it. CompleteAdding
 * sets that flag and then completes the collection.
 */
using System;

namespace Core.Common
{
    public class Observer<T> : IObserver<T>
    {
        private const int DEFAULT_OBSERVER_CAPACITY = 1;

        public Observer(IObservable<T> observable, ICollectionFactory collectionFactory)
        {
            m_collectionFactory = collectionFactory;
            // This capacity-1 collection catches values sent between subscription and Initialize.
            m_blockingCollectionAdapter = CreateBlockingCollection(DEFAULT_OBSERVER_CAPACITY);

            observable.Subscribe(this);
        }

        public void Initialize(int capacity)
        {
            // Initialize swaps in a new collection. Values held in the old one are no longer
            // reachable through TakeNext.
            m_blockingCollectionAdapter = CreateBlockingCollection(capacity);
        }

        public void OnNext(T value)
        {
            if (m_isCompleted)
            {
                return;
            }

            // If CompleteAdding races with this Add, the collection throws
            // InvalidOperationException. The filter swallows it only when the flag is already set,
            // so any other failure still propagates.
            try
            {
                m_blockingCollectionAdapter.Add(value);
            }
            catch (InvalidOperationException) when (m_isCompleted)
            {
                // Completed concurrently; the value is not needed by this observer.
            }
        }

        public T TakeNext()
        {
            return m_blockingCollectionAdapter.Take();
        }

        public void CompleteAdding()
        {
            // The flag is set before the collection is completed. Any Add that then fails already
            // sees m_isCompleted as true in its catch filter.
            m_isCompleted = true;
            m_blockingCollectionAdapter.CompleteAdding();
        }

        public bool IsCompleted()
        {
            return m_isCompleted;
        }

        public void Dispose()
        {
            CompleteAdding();
        }

        private IBlockingCollectionAdapter<T> CreateBlockingCollection(int capacity)
        {
            return m_collectionFactory.CreateBlockingCollection<T>(capacity);
        }

        private readonly ICollectionFactory m_collectionFactory;
        private IBlockingCollectionAdapter<T> m_blockingCollectionAdapter;

        private volatile bool m_isCompleted;
    }
}
