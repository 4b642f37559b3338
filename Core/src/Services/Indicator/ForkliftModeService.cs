/*
 * Caches the forklift mode and uses whether it can be read to classify the device type. When the
 * cached mode is Unparsable, GetCached queries IForkliftModeRequester synchronously under the lock
 * and caches any parsed answer. Two action repeaters started in the constructor drive the rest:
 * refresh notifications clear the cache, and each valid snapshot sets DeviceTypeDetector to
 * RedJBox or GrayJBox if its type is still Unparsable. Both repeater callbacks log and swallow
 * exceptions.
 */
using Core.Common;
using Core.Enums;
using Core.Model;
using log4net;
using System;

namespace Core.Services.Indicator
{
    public class ForkliftModeService : IForkliftModeService, IDisposable
    {
        private const double TIMEOUT_MILLISECONDS = 60;

        /// <summary>
        /// Static, so one lock is shared by every instance. C# locks are reentrant, which lets
        /// GetCachedForkliftMode and SetCache take the lock again inside TryProcessSnapshot.
        /// </summary>
        private static readonly object m_forkliftModeCacheLock = new object();

        private readonly ILog m_logger;
        private readonly IForkliftModeRequester m_forkliftModeRequester;
        private readonly IDeviceTypeDetector m_deviceTypeDetector;
        private readonly IActionRepeater m_processSnapshotAction;
        private readonly IActionRepeater m_processRefreshIndicatorDataAction;
        private readonly Common.IObserver<RefreshIndicatorData> m_refreshIndicatorDataObserver;
        private readonly Common.IObserver<ClsmSnapshot> m_snapshotObserver;

        /// <summary>
        /// Unparsable here means nothing is cached, so the first read queries the device.
        /// </summary>
        private ForkliftMode m_forkliftModeCache = ForkliftMode.Unparsable;

        public ForkliftModeService(
            ILog logger,
            IForkliftModeRequester forkliftModeRequester,
            IDeviceTypeDetector deviceTypeDetector,
            IActionRepeater processRefreshIndicatorDataAction,
            IActionRepeater processSnapshotAction,
            Common.IObserver<RefreshIndicatorData> refreshIndicatorDataObserver,
            Common.IObserver<ClsmSnapshot> snapshotObserver)
        {
            m_logger = logger;
            m_forkliftModeRequester = forkliftModeRequester;
            m_deviceTypeDetector = deviceTypeDetector;
            m_refreshIndicatorDataObserver = refreshIndicatorDataObserver;
            m_snapshotObserver = snapshotObserver;
            m_processSnapshotAction = InitializeActionRepeater(processSnapshotAction, ProcessSnapshot);
            m_processRefreshIndicatorDataAction = InitializeActionRepeater(processRefreshIndicatorDataAction, ProcessRefreshIndicatorData);
        }

        public void Dispose()
        {
            m_refreshIndicatorDataObserver?.Dispose();
            m_processRefreshIndicatorDataAction?.Dispose();
            m_snapshotObserver?.Dispose();
            m_processSnapshotAction?.Dispose();
        }

        public ForkliftMode GetCached()
        {
            return GetCachedForkliftMode();
        }

        public void ProcessRefreshIndicatorData()
        {
            try
            {
                TryProcessRefreshIndicatorData();
            }
            catch (Exception e)
            {
                m_logger.Error(e);
            }
        }

        public void ProcessSnapshot()
        {
            try
            {
                TryProcessSnapshot();
            }
            catch (Exception e)
            {
                m_logger.Error(e);
            }
        }

        /// <summary>
        /// Holds the lock across the blocking request, so a concurrent snapshot or refresh waits
        /// until the query returns. An Unparsable answer is returned to the caller but not cached,
        /// so the next call asks again.
        /// </summary>
        private ForkliftMode GetCachedForkliftMode()
        {
            lock (m_forkliftModeCacheLock)
            {
                if (IsValidType(m_forkliftModeCache))
                {
                    return m_forkliftModeCache;
                }

                var forkliftMode = GetNew();
                if (IsValidType(forkliftMode))
                {
                    SetCache(forkliftMode);
                }

                return forkliftMode;
            }
        }

        private ForkliftMode GetNew()
        {
            return m_forkliftModeRequester.GetAsync().GetAwaiter().GetResult();
        }

        private static IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater, Action action)
        {
            actionRepeater.Initialize(action, TIMEOUT_MILLISECONDS);
            actionRepeater.Start();
            return actionRepeater;
        }

        private void InvalidateCache()
        {
            SetCache(ForkliftMode.Unparsable);
        }

        private static bool IsValidType(ForkliftMode forkliftMode)
        {
            return !forkliftMode.Equals(ForkliftMode.Unparsable);
        }

        private void SetCache(ForkliftMode forkliftMode)
        {
            lock (m_forkliftModeCacheLock)
            {
                m_forkliftModeCache = forkliftMode;
            }
        }

        private void TryProcessRefreshIndicatorData()
        {
            // The item taken is not used; taking it triggers clearing the cache so the next read
            // queries again.
            m_refreshIndicatorDataObserver.TakeNext();
            InvalidateCache();
        }

        private void TryProcessSnapshot()
        {
            var snapshot = m_snapshotObserver.TakeNext();
            // Invalid snapshots change neither cache.
            if (!snapshot.IsValid)
            {
                return;
            }

            lock (m_forkliftModeCacheLock)
            {
                // If the mode still cannot be read after a fresh query, the cache is set to Static
                // and an unknown device type becomes RedJBox. If a mode was read, an unknown type
                // becomes GrayJBox. Example: the requester returns Unparsable and the detector
                // holds Unparsable, so the cache becomes Static and the detector RedJBox. Later
                // snapshots find Static valid and take the else branch, which changes the type
                // only while it is Unparsable.
                if (GetCachedForkliftMode().Equals(ForkliftMode.Unparsable))
                {
                    SetCache(ForkliftMode.Static);
                    if (InvalidDeviceType())
                    {
                        m_deviceTypeDetector.SetCache(DeviceType.RedJBox);
                    }
                }
                else if (InvalidDeviceType())
                {
                    m_deviceTypeDetector.SetCache(DeviceType.GrayJBox);
                }
            }
        }

        private bool InvalidDeviceType()
        {
            return m_deviceTypeDetector.GetCached().Equals(DeviceType.Unparsable);
        }
    }
}
