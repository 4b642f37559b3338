/*
 * Polls the device for stream frames on a repeating schedule and parses each response into a T
 * snapshot. Each snapshot is sent out twice: to observers of T, and as a CommandSnapshotMessage on
 * the messenger hub. The parser comes from the processor factory on every poll, so the choice
 * between static and pipe-delimited formats follows the currently cached forklift mode. Polling is
 * started and stopped directly or through start and stop messages subscribed to in the
 * constructor.
 */
using Core.Common;
using Core.IO;
using Core.Model;
using Core.Model.Messages;
using Core.Parsers;
using TinyMessenger;
using Common;
using Common.IO;

namespace Core.Services.Indicator
{
    public class StreamFrameEngine<T> : IStreamFrameEngine where T : ICommandBase, new()
    {
        private readonly ICommandDispatcher m_commandDispatcher;
        private readonly ICommandProcessorFactory<T> m_commandProcessorFactory;
        private readonly ITinyMessengerHub m_tinyMessengerHub;
        private readonly IObservable<T> m_observable;
        private readonly IDateTime m_dateTime;
        private readonly IActionRepeater m_streamFramePoller;
        private TinyMessageSubscriptionToken m_startMessageSubscriptionToken;
        private TinyMessageSubscriptionToken m_stopMessageSubscriptionToken;

        public StreamFrameEngine(ICommandDispatcher commandDispatcher,
            ICommandProcessorFactory<T> commandProcessorFactory,
            ITinyMessengerHub tinyMessengerHub,
            IActionRepeater actionRepeater,
            IObservable<T> observable, 
            IDateTime dateTime)
        {
            m_commandDispatcher = commandDispatcher;
            m_commandProcessorFactory = commandProcessorFactory;
            m_tinyMessengerHub = tinyMessengerHub;
            m_observable = observable;
            m_dateTime = dateTime;
            m_streamFramePoller = InitializeActionRepeater(actionRepeater);
            SubscribeToMessages(tinyMessengerHub);
        }
        
        public void Start()
        {
            m_streamFramePoller.Start();
        }

        public void Stop()
        {
            m_streamFramePoller?.Stop();
        }

        /// <summary>
        /// Disposing the subscription tokens unsubscribes from the hub, so start and stop messages
        /// no longer reach this engine.
        /// </summary>
        public void Dispose()
        {
            m_streamFramePoller?.Dispose();
            m_startMessageSubscriptionToken?.Dispose();
            m_stopMessageSubscriptionToken?.Dispose();
        }

        /// <summary>
        /// Blocks on the dispatcher and has no try/catch, so a dispatcher or parsing exception
        /// leaves this method before any notification. The timestamp is read from the injected
        /// clock after parsing, and observers receive the snapshot before the hub message is
        /// published.
        /// </summary>
        public void RequestStreamFrame()
        {
            var commandRequest = CreateStreamFrameCommandRequest();
            var response = m_commandDispatcher.EnqueueRequestAsync(commandRequest).GetAwaiter().GetResult();
            var snapshot = CreateSnapshot(response.ProcessedResponse);
            snapshot.DateTime = m_dateTime.Now;
            m_observable.Notify(snapshot);
            m_tinyMessengerHub.Publish(new CommandSnapshotMessage<T>(snapshot));
        }

        /// <summary>
        /// The raw string is copied onto the snapshot as CommandResponse, next to the parsed
        /// fields.
        /// </summary>
        private T CreateSnapshot(string data)
        {
            var processor = m_commandProcessorFactory.Create();
            var snapshot = processor.ProcessMessage(data);
            snapshot.CommandResponse = data;
            return snapshot;
        }

        /// <summary>
        /// Builds a terminated get command with a 500 millisecond response timeout.
        /// </summary>
        private static CommandRequest CreateStreamFrameCommandRequest()
        {
            return new CommandRequest
            {
                CommandType = CommandType.StreamFrame,
                CommandRequestType = CommandRequestType.GetTerminatedCommand,
                ResponseTimeout = System.TimeSpan.FromMilliseconds(500d)
            };
        }

        private void HandleStartMessage(RequestStartStreamFrameEngineMessage message)
        {
            Start();
        }

        private void HandleStopMessage(RequestStopStreamFrameEngineMessage message)
        {
            Stop();
        }

        private IActionRepeater InitializeActionRepeater(
            IActionRepeater actionRepeater)
        {
            // The repeater is handed RequestStreamFrame with a schedule value of 30, the same
            // value the stream frame data poller uses.
            actionRepeater.Initialize(RequestStreamFrame, 30d);
            return actionRepeater;
        }

        private void SubscribeToMessages(ITinyMessengerHub tinyMessengerHub)
        {
            m_startMessageSubscriptionToken =
                tinyMessengerHub.Subscribe<RequestStartStreamFrameEngineMessage>(HandleStartMessage);
            m_stopMessageSubscriptionToken =
                tinyMessengerHub.Subscribe<RequestStopStreamFrameEngineMessage>(HandleStopMessage);
        }
    }
}
