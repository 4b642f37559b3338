/*
 * Returns the cached lock state synchronously; it must be disposed.
 */
namespace Core.Services.Indicator {

    using System;

    using Core.Enums;

    public interface IIsLockedService : IDisposable {
        IsLocked GetCached();
    }
}
