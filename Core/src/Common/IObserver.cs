using System;

namespace Core.Common
{
    /// <summary>
    /// Disposing an observer completes it, so the observable prunes it.
    /// </summary>
    public interface IObserver<T> : IDisposable
    {
        /// <summary>
        /// Sets the CompleteAdding indication that the observer
        /// should no longer be used.
        /// </summary>
        void CompleteAdding();

        /// <summary>
        /// Replaces the buffer with one of the given capacity.
        /// </summary>
        void Initialize(int capacity);

        bool IsCompleted();

        void OnNext(T value);

        /// <summary>
        /// Attempts to take a value from the front of the underlying
        /// collection.  NOTE:  This method is blocking.
        /// <seealso cref="CompleteAdding"/>
        /// </summary>
        /// <returns> The value at the front of the underlying collection. </returns>
        T TakeNext();
    }
}
