/*
 * Wraps a blocking collection: items are added and taken, counted with or without a filter, and
 * adding can be closed off.
 */
using System;

namespace Core.Common
{
    public interface IBlockingCollectionAdapter<T>
    {
        void Add(T item);

        int Count(Func<T, bool> expression);

        int Count();

        void ForEach(Action<T> action);

        T Take();

        void CompleteAdding();
    }
}
