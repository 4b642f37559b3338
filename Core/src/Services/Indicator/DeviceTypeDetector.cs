/*
 * Holds the current device type for the indicator services without querying the device itself.
 * After a valid snapshot, ForkliftModeService writes RedJBox or GrayJBox through SetCache. A
 * started action repeater runs ProcessRefreshIndicatorData, which resets the value to Unparsable
 * so later snapshots decide it again.
 */
using Core.Common;
using Core.Enums;
using Core.Model;
using System;

namespace Core.Services.Indicator
{
    public class DeviceTypeDetector : IDeviceTypeDetector, IDisposable
    {
        private const double TIMEOUT_MILLISECONDS = 60;

        private readonly IActionRepeater m_processRefreshIndicatorDataAction;
        private readonly Common.IObserver<RefreshIndicatorData> m_refreshIndicatorDataObserver;

        /// <summary>
        /// Until SetCache or a refresh runs, this holds the enum's default value, which is not
        /// necessarily Unparsable.
        /// </summary>
        private DeviceType m_deviceTypeCache;

        public DeviceTypeDetector(
            IActionRepeater processRefreshIndicatorDataAction,
            Common.IObserver<RefreshIndicatorData> refreshIndicatorDataObserver)
        {
            m_refreshIndicatorDataObserver = refreshIndicatorDataObserver;
            m_processRefreshIndicatorDataAction = InitializeActionRepeater(processRefreshIndicatorDataAction, ProcessRefreshIndicatorData);
        }

        public void Dispose()
        {
            m_refreshIndicatorDataObserver?.Dispose();
            m_processRefreshIndicatorDataAction?.Dispose();
        }

        public DeviceType GetCached()
        {
            return m_deviceTypeCache;
        }

        public void ProcessRefreshIndicatorData()
        {
            m_refreshIndicatorDataObserver.TakeNext();
            InvalidateCache();
        }

        private static IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater, Action action)
        {
            actionRepeater.Initialize(action, TIMEOUT_MILLISECONDS);
            actionRepeater.Start();
            return actionRepeater;
        }

        private void InvalidateCache()
        {
            SetCache(DeviceType.Unparsable);
        }

        /// <summary>
        /// ForkliftModeService calls this to record the type it infers from snapshots and from
        /// whether the forklift mode can be read.
        /// </summary>
        public void SetCache(DeviceType deviceType)
        {
            m_deviceTypeCache = deviceType;
        }
    }
}
