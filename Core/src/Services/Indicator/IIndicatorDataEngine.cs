/*
 * Start and stop lifecycle for an indicator data engine that must be disposed when done.
 */
namespace Core.Services.Indicator {

    using System;

    public interface IIndicatorDataEngine : IDisposable {

        void Start();

        void Stop();
    }
}
