/*
 * Returns the cached forklift mode synchronously; it must be disposed.
 */
namespace Core.Services.Indicator {

    using System;

    using Core.Enums;

    public interface IForkliftModeService : IDisposable {
        ForkliftMode GetCached();
    }
}
