/*
 * Publishes values of T to subscribed observers; disposing ends the subscriptions.
 */
using System;

namespace Core.Common
{
    public interface IObservable<T> : IDisposable
    {
        void Notify(T value);

        void Subscribe(IObserver<T> observer);
    }
}
