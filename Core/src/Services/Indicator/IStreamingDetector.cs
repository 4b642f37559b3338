/*
 * Disposable start and stop lifecycle for a streaming detector.
 */
namespace Core.Services.Indicator {

    using System;

    public interface IStreamingDetector : IDisposable {

        void Start();

        void Stop();
    }
}
