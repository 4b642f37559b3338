/*
 * Polls ClsmSnapshot values on a repeating schedule and hands each one to two consumers: the
 * injected observable, and the TinyMessenger hub, which receives it wrapped in a
 * CommandSnapshotMessage. The constructor registers GetSnapshot with the repeater. Start and Stop
 * switch the repeater on and off, and Dispose releases the observable and the repeater. Each tick
 * blocks on the snapshot client, and any exception in a tick is logged and swallowed.
 */
namespace Client.Services.Indicator
{
    using System;
    using Api;
    using Core.Common;
    using Core.Model;
    using Core.Model.Messages;
    using TinyMessenger;

    public class SnapshotService : ISnapshotService
    {
        /// <summary>
        /// The m_logger
        /// </summary>
        private readonly log4net.ILog m_logger;

        private readonly IActionRepeater m_getSnapshotAction;
        private readonly Core.Common.IObservable<ClsmSnapshot> m_snapshotObservable;
        private readonly ISnapshotApiClient m_snapshotApiClient;
        private readonly ITinyMessengerHub m_tinyMessengerHub;

        public SnapshotService(log4net.ILog logger,
                                    IActionRepeater actionRepeater,
                                    Core.Common.IObservable<ClsmSnapshot> observable,
                                    ISnapshotApiClient snapshotApiClient,
                                    ITinyMessengerHub tinyMessengerHub)
        {
            m_logger = logger;
            // As in IndicatorDataService, the action is registered before the client and hub
            // fields are set, so polling should start only through Start.
            m_getSnapshotAction = InitializeActionRepeater(actionRepeater);

            m_snapshotObservable = observable;
            m_snapshotApiClient = snapshotApiClient;
            m_tinyMessengerHub = tinyMessengerHub;
        }

        /// <summary>
        /// Disposes the observable before the repeater; the API client and the hub are not
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)m_snapshotObservable)?.Dispose();
            ((IDisposable)m_getSnapshotAction)?.Dispose();
        }

        public void Start()
        {
            m_getSnapshotAction.Start();
        }

        public void Stop()
        {
            m_getSnapshotAction.Stop();
        }

        public void GetSnapshot()
        {
            // Swallowing here keeps one failed snapshot from propagating out of the repeater's
            // call; the error goes to the log.
            try
            {
                TryGetSnapshot();
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
            }
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            // Uses the same rate value as IndicatorDataService: 1000/60, about 16.67.
            actionRepeater.Initialize(action: GetSnapshot, repeatRateHz: 1000d / 60d);
            return actionRepeater;
        }

        private void TryGetSnapshot()
        {
            var snapshotViewModelData = m_snapshotApiClient.GetAsync().GetAwaiter().GetResult();

            // Observers get the snapshot before the hub message is published. If Notify throws, no
            // message is published for that snapshot.
            m_snapshotObservable.Notify(snapshotViewModelData);
            // The data logger takes its snapshots from this message.
            m_tinyMessengerHub.Publish(new CommandSnapshotMessage<ClsmSnapshot>(snapshotViewModelData));
        }
    }
}
