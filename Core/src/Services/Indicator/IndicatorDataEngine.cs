/*
 * Turns each incoming ClsmSnapshot into an IIndicatorViewModelData and publishes it to the
 * indicator observable. The action repeater runs ProcessSnapshot, which takes the next snapshot.
 * For a valid snapshot it fills in capacity count-by, forklift mode, device type and lock state
 * from the cached services; for an invalid one it clears the capacity count-by cache instead. The
 * constructor only initializes the repeater without starting it, so Start must be called before
 * any snapshot is processed, and Stop pauses processing.
 */
using Core.Common;
using Core.Enums;
using Core.Model;
using log4net;
using System;

namespace Core.Services.Indicator
{
    public class IndicatorDataEngine : IIndicatorDataEngine, IDisposable
    {
        /// <summary>
        /// Passed to the snapshot observer's Initialize as its capacity.
        /// </summary>
        private const int SNAPSHOT_OBSERVER_CAPACITY = 1;
        private const double TIMEOUT_MILLISECONDS = 60;

        private readonly IActionRepeater m_processSnapshotAction;
        private readonly ILog m_logger;
        private readonly ICapacityCountByService m_capacityCountByService;
        private readonly IForkliftModeService m_forkliftModeService;
        private readonly Common.IObservable<IIndicatorViewModelData> m_indicatorDataObservable;
        private readonly IDeviceTypeDetector m_deviceTypeDetector;
        private readonly IIsLockedService m_isLockedService;
        private readonly Common.IObserver<ClsmSnapshot> m_snapshotObserver;

        public IndicatorDataEngine(
            ILog logger,
            IActionRepeater actionRepeater,
            ICapacityCountByService capacityCountByService,
            IForkliftModeService forkliftModeService,
            Common.IObserver<ClsmSnapshot> observer,
            Common.IObservable<IIndicatorViewModelData> indicatorDataObservable,
            IDeviceTypeDetector deviceTypeDetector,
            IIsLockedService isLockedService)
        {
            m_snapshotObserver = InitializeSnapshotObserver(observer);
            m_logger = logger;
            m_capacityCountByService = capacityCountByService;
            m_forkliftModeService = forkliftModeService;
            m_indicatorDataObservable = indicatorDataObservable;
            m_deviceTypeDetector = deviceTypeDetector;
            m_isLockedService = isLockedService;
            m_processSnapshotAction = InitializeActionRepeater(actionRepeater);
        }

        public void Start()
        {
            m_processSnapshotAction.Start();
        }

        public void Stop()
        {
            m_processSnapshotAction.Stop();
        }

        public void Dispose()
        {
            m_snapshotObserver?.Dispose();
            m_processSnapshotAction?.Dispose();
            // Disposes the observable it was given as well; the injected services are not disposed
            // here.
            m_indicatorDataObservable?.Dispose();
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
                // Subscribers still get an update on failure, a default IndicatorViewModelData.
                // This covers a thrown query or the ArgumentOutOfRangeException from
                // IsLockedService.
                m_indicatorDataObservable.Notify(new IndicatorViewModelData());
            }
        }

        private string GetCapacityCountBy()
        {
            // Blocks on the async cache read, which reaches the device only when the capacity
            // cache is empty.
            return m_capacityCountByService.GetCachedAsync().GetAwaiter().GetResult();
        }

        private DeviceType GetDeviceType()
        {
            return m_deviceTypeDetector.GetCached();
        }

        private ForkliftMode GetForkliftMode()
        {
            return m_forkliftModeService.GetCached();
        }

        private IsLocked GetIsLockedState()
        {
            return m_isLockedService.GetCached();
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            actionRepeater.Initialize(ProcessSnapshot, TIMEOUT_MILLISECONDS);
            return actionRepeater;
        }

        private static Common.IObserver<ClsmSnapshot> InitializeSnapshotObserver(Common.IObserver<ClsmSnapshot> observer)
        {
            observer.Initialize(SNAPSHOT_OBSERVER_CAPACITY);
            return observer;
        }

        private void TryProcessSnapshot()
        {
            var snapshot = m_snapshotObserver.TakeNext();
            var indicatorViewModelData = new IndicatorViewModelData(snapshot);
            // The data is built from the snapshot before validity is checked, so invalid snapshots
            // are still published, just without the four cached fields.
            if (!snapshot.IsValid)
            {
                m_capacityCountByService.InvalidateCache();
            }
            else
            {
                UpdateIndicatorViewModelData(indicatorViewModelData);
            }

            m_indicatorDataObservable.Notify(indicatorViewModelData);
        }

        /// <summary>
        /// Each getter may run a blocking device query when its cache is empty. The lock state
        /// depends on the device type that ForkliftModeService sets from snapshots.
        /// </summary>
        private void UpdateIndicatorViewModelData(IIndicatorViewModelData indicatorViewModelData)
        {
            indicatorViewModelData.CapacityCountBy = GetCapacityCountBy();
            indicatorViewModelData.ForkliftMode = GetForkliftMode();
            indicatorViewModelData.DeviceType = GetDeviceType();
            indicatorViewModelData.IsLocked = GetIsLockedState();
        }
    }
}
