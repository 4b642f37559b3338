/*
 * Runs a given action repeatedly at a set rate once initialized and started.
 */
using System;

namespace Core.Common
{
    public interface IActionRepeater : IDisposable
    {
        void Initialize(Action action, double repeatRateHz);

        void Start();

        void Stop();
    }
}
