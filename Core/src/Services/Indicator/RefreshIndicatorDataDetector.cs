/*
 * Watches scale snapshots on a repeating schedule and raises a RefreshIndicatorData notification
 * when data becomes available again or stops being valid. Each run takes the next snapshot from a
 * capacity-one observer, compares it with the snapshot kept from the previous run, and then stores
 * it as the new previous one. Start and Stop only drive the repeater, so the previous snapshot
 * survives a stop.
 */
using Core.Common;
using Core.Enums;
using Core.Model;
using log4net;

namespace Core.Services.Indicator
{
    public class RefreshIndicatorDataDetector : IRefreshIndicatorDataDetector
    {
        private const int SNAPSHOT_OBSERVER_CAPACITY = 1;
        private readonly ILog m_logger;
        private readonly IObservable<RefreshIndicatorData> m_refreshIndicatorDataObservable;
        private readonly IObserver<ClsmSnapshot> m_snapshotObserver;
        private readonly IActionRepeater m_processSnapshotAction;
        /// <summary>
        /// Starts as a NoError snapshot, so the first run behaves as if valid data was already
        /// present.
        /// </summary>
        private ClsmSnapshot m_previousSnapshot;

        public RefreshIndicatorDataDetector(ILog logger, IActionRepeater actionRepeater,
            IObserver<ClsmSnapshot> snapshotObserver, 
            IObservable<RefreshIndicatorData> refreshIndicatorDataObservable)
        {
            m_previousSnapshot = InitializePreviousSnapshot();
            m_processSnapshotAction = InitializeActionRepeater(actionRepeater);
            m_logger = logger;
            m_refreshIndicatorDataObservable = refreshIndicatorDataObservable;
            m_snapshotObserver = InitializeSnapshotObserver(snapshotObserver);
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
        }

        public void ProcessSnapshot()
        {
            try
            {
                TryProcessSnapshot();
            }
            catch (System.Exception exception)
            {
                //log and swallow all exceptions to avoid killing repeater schedule
                m_logger.Error(exception);
            }
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            // Each repeat runs ProcessSnapshot, and 60 is passed to the repeater as its schedule
            // value.
            actionRepeater.Initialize(ProcessSnapshot, 60d);
            return actionRepeater;
        }
        
        private static ClsmSnapshot InitializePreviousSnapshot()
        {
            return new ClsmSnapshot { ScaleErrorStatus = ScaleErrorStatus.NoError };
        }
        
        private static IObserver<ClsmSnapshot> InitializeSnapshotObserver(IObserver<ClsmSnapshot> observer)
        {
            observer.Initialize(SNAPSHOT_OBSERVER_CAPACITY);
            return observer;
        }

        /// <summary>
        /// Traces: previous Invalid and next NoError notifies; previous NotInitialized and next
        /// Invalid does not. Previous NoError and a next snapshot with IsValid false notifies,
        /// while previous NoError and a valid next snapshot does nothing. Once the stored status is
        /// Invalid or NotInitialized, further Invalid or NotInitialized snapshots raise nothing.
        /// </summary>
        private void TryProcessSnapshot()
        {
            var nextSnapshot = m_snapshotObserver.TakeNext();

            if (m_previousSnapshot.ScaleErrorStatus == ScaleErrorStatus.Invalid ||
                m_previousSnapshot.ScaleErrorStatus == ScaleErrorStatus.NotInitialized)
            {
                //only refresh if we actually have data now
                if (nextSnapshot.ScaleErrorStatus != ScaleErrorStatus.Invalid &&
                    nextSnapshot.ScaleErrorStatus != ScaleErrorStatus.NotInitialized)
                {
                    m_refreshIndicatorDataObservable.Notify(new RefreshIndicatorData());
                }
            }
            else if (!nextSnapshot.IsValid) //refresh only if we're losing valid data now
            {
                m_refreshIndicatorDataObservable.Notify(new RefreshIndicatorData());
            }

            m_previousSnapshot = nextSnapshot;
        }
    }
}
