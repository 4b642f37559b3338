/*
 * Holds a cached device type that callers can read or overwrite; it must be disposed.
 */
namespace Core.Services.Indicator {

    using System;

    using Core.Enums;

    public interface IDeviceTypeDetector : IDisposable {

        DeviceType GetCached();

        void SetCache(DeviceType deviceType);
    }
}
