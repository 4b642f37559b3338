/*
 * Disposable start and stop lifecycle for a stream frame server.
 */
namespace Core.Services.Indicator {

    using System;

    public interface IStreamFrameServer : IDisposable {

        void Start();

        void Stop();
    }
}
