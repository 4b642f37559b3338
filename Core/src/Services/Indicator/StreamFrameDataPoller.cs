/*
 * Polls the device for stream frames on a repeating schedule and pushes each result, unparsed, to
 * StreamFrameData observers. Polling can be started and stopped directly, or through start and
 * stop request messages from the messenger hub. The subscriptions for those messages are taken in
 * the constructor and released in Dispose. Every poll, whether it succeeds or fails, notifies
 * observers and advances a counter that periodically forces a full garbage collection.
 */
using System;
using System.Diagnostics;
using Core.Common;
using Core.IO;
using Core.Model;
using Core.Model.Messages;
using log4net;
using TinyMessenger;

namespace Core.Services.Indicator
{
    public class StreamFrameDataPoller : IStreamFrameDataPoller
    {
        private readonly ICommandDispatcher m_commandDispatcher;
        private readonly ILog m_logger;
        private readonly Core.Common.IObservable<StreamFrameData> m_observable;
        private readonly IActionRepeater m_streamFrameDataPoller;
        /// <summary>
        /// Counts polls since the last forced collection and is changed only by
        /// MaybeForceGarbageCollection.
        /// </summary>
        private int m_gcCounter;
        private TinyMessageSubscriptionToken m_startMessageSubscriptionToken;
        private TinyMessageSubscriptionToken m_stopMessageSubscriptionToken;
        public StreamFrameDataPoller(ILog logger, ICommandDispatcher commandDispatcher,
            ITinyMessengerHub tinyMessengerHub, IActionRepeater streamFrameDataPoller,
            Core.Common.IObservable<StreamFrameData> observable)
        {
            m_logger = logger;
            m_commandDispatcher = commandDispatcher;
            m_streamFrameDataPoller = InitializeActionRepeater(streamFrameDataPoller);
            m_observable = observable;
            SubscribeToMessages(tinyMessengerHub);
        }

        /// <summary>
        /// The response carries only the exception text as its user message and no device data.
        /// </summary>
        private static StreamFrameData CreateInvalidResponse(string userMessage)
        {
            return new StreamFrameData() {CommandResponse = new CommandResponse() {UserMessage = userMessage}};
        }

        private static CommandRequest CreateStreamFrameCommandRequest()
        {
            return new CommandRequest
            {
                CommandType = CommandType.StreamFrame,
                CommandRequestType = CommandRequestType.GetTerminatedCommand,
                ResponseTimeout = TimeSpan.FromMilliseconds(500d)
            };
        }

        private void HandleStartMessage(RequestStartStreamFrameDataPollerMessage message)
        {
            Start();
        }

        private void HandleStopMessage(RequestStopStreamFrameDataPollerMessage message)
        {
            Stop();
        }

        private IActionRepeater InitializeActionRepeater(
            IActionRepeater actionRepeater)
        {
            // The repeater is handed RequestStreamFrameData with a schedule value of 30.
            actionRepeater.Initialize(RequestStreamFrameData, 30d);
            return actionRepeater;
        }

        private void MaybeForceGarbageCollection()
        {
            m_gcCounter++;
            // The counter runs 1 to 10001. On the 10001st poll it resets to 0 and the code
            // collects, waits for finalizers, then collects again so that objects released by
            // finalizers are reclaimed too.
            if (m_gcCounter > 10000)
            {
                m_gcCounter = 0;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        private void SubscribeToMessages(ITinyMessengerHub tinyMessengerHub)
        {
            m_startMessageSubscriptionToken =
                tinyMessengerHub.Subscribe<RequestStartStreamFrameDataPollerMessage>(HandleStartMessage);
            m_stopMessageSubscriptionToken =
                tinyMessengerHub.Subscribe<RequestStopStreamFrameDataPollerMessage>(HandleStopMessage);
        }

        /// <summary>
        /// Disposing the two subscription tokens unsubscribes from the hub, so start and stop
        /// messages stop reaching this poller.
        /// </summary>
        public void Dispose()
        {
            m_streamFrameDataPoller?.Dispose();
            m_startMessageSubscriptionToken?.Dispose();
            m_stopMessageSubscriptionToken?.Dispose();
        }

        /// <summary>
        /// Blocks on the dispatcher until the 500 millisecond terminated request completes.
        /// Exceptions are caught, written to trace output and the logger, and turned into an error
        /// data object, so a failed poll still reaches observers.
        /// </summary>
        public void RequestStreamFrameData()
        {
            try
            {
                var commandRequest = CreateStreamFrameCommandRequest();
                var response = m_commandDispatcher.EnqueueRequestAsync(commandRequest).GetAwaiter().GetResult();
                m_observable.Notify(new StreamFrameData() {CommandResponse = response});
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                m_logger.Error(e);
                m_observable.Notify(CreateInvalidResponse(e.Message));
            }
            finally
            {
                MaybeForceGarbageCollection();
            }
        }

        public void Start()
        {
            m_streamFrameDataPoller.Start();
            Trace.WriteLine("StreamFrame data poller started...");
        }

        public void Stop()
        {
            m_streamFrameDataPoller.Stop();
            Trace.WriteLine("StreamFrame data poller stopped!");
        }
    }
}
