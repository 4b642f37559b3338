/*
 * Watches snapshots on a repeating schedule and sends a StopStreaming command to the device after
 * a run of consecutive invalid snapshots. Each run takes the next snapshot from a capacity-one
 * observer and updates a counter that any valid snapshot resets. Reaching the limit sends the
 * command synchronously through the dispatcher and resets the counter. Exceptions from a run are
 * logged and swallowed.
 */
using Core.Common;
using Core.IO;
using Core.Model;
using log4net;

namespace Core.Services.Indicator
{
    public class StreamingDetector : IStreamingDetector
    {
        private const int SNAPSHOT_OBSERVER_CAPACITY = 1;
        /// <summary>
        /// This is the number of consecutive invalid snapshots that triggers the stop-streaming
        /// request.
        /// </summary>
        private const int INVALID_SNAPSHOT_COUNT = 5;
        private readonly IActionRepeater m_processSnapshotAction;
        private readonly ILog m_logger;
        private readonly ICommandDispatcher m_commandDispatcher;
        private readonly IObserver<ClsmSnapshot> m_snapshotObserver;
        /// <summary>
        /// Shared by GetInvalidCount, IsConsecutiveInvalidCountReached and ResetInvalidCount. It is
        /// reset by any valid snapshot and after each trigger.
        /// </summary>
        private int m_invalidSnapshotCount;

        public StreamingDetector(ILog logger, ICommandDispatcher commandDispatcher, IActionRepeater actionRepeater,
            IObserver<ClsmSnapshot> snapshotObserver)
        {
            m_processSnapshotAction = InitializeActionRepeater(actionRepeater);
            m_logger = logger;
            m_commandDispatcher = commandDispatcher;
            m_snapshotObserver = InitializeSnapshotObserver(snapshotObserver);
        }

        public void Dispose()
        {
            m_snapshotObserver.Dispose();
            m_processSnapshotAction.Dispose();
        }

        public void Start()
        {
            m_processSnapshotAction.Start();
        }

        public void Stop()
        {
            m_processSnapshotAction.Stop();
        }

        public void ProcessSnapshot()
        {
            try
            {
                TryProcessSnapshot();
            }
            catch (System.Exception exception)
            {
                //Log and swallow all exceptions to avoid killing poller schedule
                m_logger.Error(exception);
            }
        }

        /// <summary>
        /// Sent as a terminated get command with a 500 millisecond response timeout.
        /// </summary>
        private static CommandRequest CreateStopStreamingRequest()
        {
            return new CommandRequest
            {
                CommandType = CommandType.StopStreaming,
                CommandRequestType = CommandRequestType.GetTerminatedCommand,
                ResponseTimeout = System.TimeSpan.FromMilliseconds(500d)
            };
        }

        /// <summary>
        /// Increments the count on an invalid snapshot, resets it to 0 on a valid one, and returns
        /// the updated count.
        /// </summary>
        private int GetInvalidCount(bool isValid)
        {
            if (!isValid)
            {
                m_invalidSnapshotCount++;
            }
            else
            {
                ResetInvalidCount();
            }

            return m_invalidSnapshotCount;
        }

        private IActionRepeater InitializeActionRepeater(
            IActionRepeater actionRepeater)
        {
            // Each repeat runs ProcessSnapshot with a schedule value of 60.
            actionRepeater.Initialize(ProcessSnapshot, 60d);
            return actionRepeater;
        }

        private static IObserver<ClsmSnapshot> InitializeSnapshotObserver(IObserver<ClsmSnapshot> observer)
        {
            observer.Initialize(SNAPSHOT_OBSERVER_CAPACITY);
            return observer;
        }

        /// <summary>
        /// Trace: invalid, invalid, valid leaves the count at 0. Five invalid snapshots then give 1
        /// through 5, and the fifth returns true and resets the count to 0, so another five are
        /// needed before the next trigger.
        /// </summary>
        private bool IsConsecutiveInvalidCountReached(bool isValid)
        {
            var invalidCount = GetInvalidCount(isValid);
            if (invalidCount >= INVALID_SNAPSHOT_COUNT)
            {
                ResetInvalidCount();
                return true;
            }

            return false;
        }

        private void ResetInvalidCount()
        {
            m_invalidSnapshotCount = 0;
        }

        private void TryProcessSnapshot()
        {
            var nextSnapshot = m_snapshotObserver.TakeNext();
            if (IsConsecutiveInvalidCountReached(nextSnapshot.IsValid))
            {
                //CLSM is in "command" mode, to resume streaming, send stop-streaming
                var stopStreamingCommand = CreateStopStreamingRequest();
                // Blocks until the dispatcher finishes, and the response is not inspected.
                m_commandDispatcher.EnqueueRequestAsync(stopStreamingCommand).GetAwaiter().GetResult();
            }
        }
    }
}
