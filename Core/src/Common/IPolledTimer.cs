/*
 * One-shot timer that is polled for expiry instead of raising a callback.
 */
using System;

namespace Core.Common
{
    public interface IPolledTimer : IDisposable
    {
        bool IsElapsed();

        void Start();
    }
}
