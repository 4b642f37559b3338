/*
 * Caches the indicator's lock state and chooses how to obtain it from the device type held by
 * IDeviceTypeDetector. A GrayJBox is asked through IIsLockedRequester. A RedJBox is taken as
 * locked without a query. An Unparsable type yields Unparsable without caching. A started action
 * repeater runs ProcessRefreshIndicatorData, which logs and swallows exceptions and otherwise
 * clears the cache so the next read decides again.
 */
using Core.Common;
using Core.Enums;
using Core.Model;
using log4net;
using System;

namespace Core.Services.Indicator
{
    public class IsLockedService : IIsLockedService, IDisposable
    {
        private const double TIMEOUT_MILLISECONDS = 60;

        /// <summary>
        /// Static, so the lock is shared across instances. Because the lock is reentrant, SetCache
        /// and GetCached can run inside GetCachedValue's own lock.
        /// </summary>
        private static readonly object m_cacheLock = new object();

        private readonly ILog m_logger;
        private readonly IIsLockedRequester m_isLockedRequester;
        private readonly IDeviceTypeDetector m_deviceTypeDetector;
        private readonly IActionRepeater m_processRefreshIndicatorDataAction;
        private readonly Common.IObserver<RefreshIndicatorData> m_refreshIndicatorDataObserver;

        /// <summary>
        /// Starts as the enum's default value; any value other than Unparsable counts as cached.
        /// </summary>
        private IsLocked m_isLockedCache;

        public IsLockedService(ILog logger,
            IIsLockedRequester isLockedRequester,
            IDeviceTypeDetector deviceTypeDetector,
            IActionRepeater processRefreshIndicatorDataAction,
            Common.IObserver<RefreshIndicatorData> refreshIndicatorDataObserver)
        {
            m_logger = logger;
            m_isLockedRequester = isLockedRequester;
            m_deviceTypeDetector = deviceTypeDetector;
            m_refreshIndicatorDataObserver = refreshIndicatorDataObserver;
            m_processRefreshIndicatorDataAction = InitializeActionRepeater(processRefreshIndicatorDataAction, ProcessRefreshIndicatorData);
        }

        public void Dispose()
        {
            m_refreshIndicatorDataObserver?.Dispose();
            m_processRefreshIndicatorDataAction?.Dispose();
        }

        public IsLocked GetCached()
        {
            return GetCachedValue();
        }

        public void ProcessRefreshIndicatorData()
        {
            try
            {
                TryRefreshIndicatorData();
            }
            catch (Exception e)
            {
                m_logger.Error(e);
            }
        }

        private IsLocked GetCachedValue()
        {
            // The whole decision, including the blocking device query, runs under the lock.
            lock (m_cacheLock)
            {
                if (IsValidType(m_isLockedCache))
                {
                    return m_isLockedCache;
                }

                var deviceType = GetDeviceType();
                switch (deviceType)
                {
                    case DeviceType.GrayJBox:
                        // Only this branch queries the device. An Unparsable reply is returned but
                        // not stored, so the next read asks again.
                        var isLocked = GetNew();
                        if (IsValidType(isLocked))
                        {
                            SetCache(isLocked);
                        }

                        return isLocked;
                    case DeviceType.RedJBox:
                        SetCache(IsLocked.Yes);
                        // Re-enters GetCachedValue, which now finds Yes cached and returns it, so
                        // the result is IsLocked.Yes.
                        return GetCached();
                    case DeviceType.Unparsable:
                        return IsLocked.Unparsable;
                    default:
                        // Any other DeviceType throws here; IndicatorDataEngine's catch turns that
                        // into a logged error and an empty view model.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private DeviceType GetDeviceType()
        {
            return m_deviceTypeDetector.GetCached();
        }

        private IsLocked GetNew()
        {
            // The message in Item1 is dropped.
            return m_isLockedRequester.GetAsync().GetAwaiter().GetResult().Item2;
        }

        private static IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater, Action action)
        {
            actionRepeater.Initialize(action, TIMEOUT_MILLISECONDS);
            actionRepeater.Start();
            return actionRepeater;
        }

        private void InvalidateCache()
        {
            SetCache(IsLocked.Unparsable);
        }

        private bool IsValidDeviceType()
        {
            return m_deviceTypeDetector.GetCached().Equals(DeviceType.GrayJBox);
        }

        private static bool IsValidType(IsLocked isLocked)
        {
            return !isLocked.Equals(IsLocked.Unparsable);
        }

        private void SetCache(IsLocked isLocked)
        {
            lock (m_cacheLock)
            {
                m_isLockedCache = isLocked;
            }
        }

        private void TryRefreshIndicatorData()
        {
            // The taken item is not used; taking it is what triggers clearing the cache.
            m_refreshIndicatorDataObserver.TakeNext();
            InvalidateCache();
        }
    }
}
