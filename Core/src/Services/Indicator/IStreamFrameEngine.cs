/*
 * Disposable start and stop lifecycle for a stream frame engine.
 */
namespace Core.Services.Indicator {

    using System;

    public interface IStreamFrameEngine : IDisposable {

        void Start();

        void Stop();
    }
}
