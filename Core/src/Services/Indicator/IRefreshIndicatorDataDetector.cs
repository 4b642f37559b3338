/*
 * Disposable start and stop lifecycle for detecting indicator data refreshes.
 */
namespace Core.Services.Indicator {

    using System;

    public interface IRefreshIndicatorDataDetector:IDisposable {

        void Start();

        void Stop();

    }
}
