/*
 * Contract for a capacity-bounded queue whose enqueue can refuse items; ConcurrentQueueAdapter
 * implements it.
 */
namespace Core.Common
{
    public interface IConcurrentQueueAdapter<T>
    {
        bool TryEnqueue(T item);

        bool TryDequeue(out T item);

        bool TryPeek(out T item);

        bool Contains(T item);

        int Count();

        bool IsFull();
    }
}
