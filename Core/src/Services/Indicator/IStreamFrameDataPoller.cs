namespace Core.Services.Indicator {

    using System;

    /// <summary>
    /// Polls the device for stream frames between Start and Stop.
    /// </summary>
    public interface IStreamFrameDataPoller : IDisposable {

        void RequestStreamFrameData();

        void Start();

        void Stop();
    }
}
