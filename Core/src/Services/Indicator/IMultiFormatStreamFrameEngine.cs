/*
 * Disposable start and stop lifecycle for a multi-format stream frame engine.
 */
namespace Core.Services.Indicator {

    using System;

    public interface IMultiFormatStreamFrameEngine : IDisposable {

        void Start();

        void Stop();
    }
}
