/*
 * Tests the stream-frame path that turns polled device frames into ClsmSnapshot objects and hands
 * them on. The components are linked through Observable<T> instances: one side calls Notify and
 * the other is built with an observer of the same observable, so each test wires the pieces by
 * sharing one frames or snapshots observable. ProcessorFactory supplies the command processors,
 * whose forklift-mode service queries the device through the dispatcher. Results are awaited with
 * observer.TakeNext() or with BlockingCollection.TryTake limited to 5000 ms, so a result that
 * never arrives fails the test instead of hanging it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.IO;
using Core.Common;
using Core.Enums;
using Core.IO;
using Core.Model;
using Core.Model.Messages;
using Core.Parsers;
using Core.Parsers.TokenHandlers;
using Core.Services.Indicator;
using Core.Services.Mode;
using EVTADOR.Common;
using EVTADOR.Logging.log4net;
using Xunit;

namespace Tests.Core
{
    [Collection("Indicator")]
    public class StreamFrameTests
    {
        /// <summary>
        /// The refresh observable is shared: the device-type detector and the mode service both get
        /// observers of it, and the mode service also gets an observer of the caller's snapshots.
        /// </summary>
        private static CommandProcessorFactory<ClsmSnapshot> ProcessorFactory(Indicator indicator, Observable<ClsmSnapshot> snapshots)
        {
            var refresh = new Observable<RefreshIndicatorData>();
            var forkliftMode = new ForkliftModeService(Indicator.Log,
                new ForkliftModeRequester(indicator.Dispatcher, new EnumEvaluatorFactory()),
                new DeviceTypeDetector(Indicator.Repeater(), Indicator.ObserverOf(refresh)), Indicator.Repeater(),
                Indicator.Repeater(), Indicator.ObserverOf(refresh), Indicator.ObserverOf(snapshots));
            return new CommandProcessorFactory<ClsmSnapshot>(Indicator.Log,
                new TokenHandlerFactory<ClsmSnapshot>(new EnumEvaluatorFactory()), forkliftMode);
        }

        private static CommandRequest StreamFrameRequest() =>
            new CommandRequest {CommandType = CommandType.StreamFrame, CommandRequestType = CommandRequestType.GetTerminatedCommand};

        // Started by its message, the engine polls the device's frames, parses them with the
        // parser of the device's forklift mode, notifies observers and publishes the snapshot.
        [Fact]
        public void StreamFrameEngine_TurnsDeviceFramesIntoSnapshots()
        {
            using (var indicator = new Indicator())
            {
                var snapshots = new Observable<ClsmSnapshot>();
                var observer = Indicator.ObserverOf(snapshots);
                var published = new BlockingCollection<ClsmSnapshot>();
                // Subscribed before the start message, so the first published snapshot is not
                // missed.
                indicator.Hub.Subscribe<CommandSnapshotMessage<ClsmSnapshot>>(m => published.Add(m.CommandSnapshot));
                // The engine is not kept in a variable; the start and stop messages published on
                // the hub below drive it.
                new StreamFrameEngine<ClsmSnapshot>(indicator.Dispatcher, ProcessorFactory(indicator, snapshots), indicator.Hub,
                    Indicator.Repeater(), snapshots, new DateTimeAdapter());

                indicator.Hub.Publish(new RequestStartStreamFrameEngineMessage());
                var snapshot = observer.TakeNext();
                // Stopping right after the first snapshot keeps the engine from polling on after
                // this test.
                indicator.Hub.Publish(new RequestStopStreamFrameEngineMessage());

                Assert.True(snapshot.IsValid);
                Assert.Equal(250.0, snapshot.LiveWeight);
                Assert.StartsWith(" G   250.0 lb", snapshot.CommandResponse);
                Assert.True(published.TryTake(out var message, 5000));
                Assert.True(message.IsValid);
            }
        }

        // The poller's frames feed the multi-format engine and, through the interceptor, any
        // stream-frame request; other requests still go to the device.
        [Fact]
        public async Task DataPoller_FeedsMultiFormatEngineAndInterceptor()
        {
            using (var indicator = new Indicator())
            {
                // FORKMODE "IM" is what makes the snapshot's CaptureMode InMotionWeight below.
                indicator.Device.State["FORKMODE"] = "IM";
                // The poller notifies this observable, and the multi-format engine and the
                // interceptor each read it through their own observer.
                var frames = new Observable<StreamFrameData>();
                var snapshots = new Observable<ClsmSnapshot>();
                var observer = Indicator.ObserverOf(snapshots);
                var multiFormat = new MultiFormatStreamFrameEngine<ClsmSnapshot>(new Log4NetAdapter(Indicator.Log), new DateTimeAdapter(),
                    Indicator.Repeater(), Indicator.ObserverOf(frames),
                    new MultiCommandProcessor<ClsmSnapshot>(Indicator.Log, ProcessorFactory(indicator, snapshots)), snapshots);
                var interceptor = new StreamFrameRequestInterceptor(Indicator.ObserverOf(frames), indicator.Dispatcher);
                var poller = new StreamFrameDataPoller(Indicator.Log, indicator.Dispatcher, indicator.Hub, Indicator.Repeater(), frames);

                // One poll sends "S" to the device and notifies the frame; the engine then parses
                // that frame into a snapshot.
                poller.RequestStreamFrameData();
                multiFormat.ProcessStreamFrameData();
                var snapshot = observer.TakeNext();
                // The interceptor answers from the frame already polled, so its processed response
                // equals the snapshot's frame text.
                var intercepted = await interceptor.EnqueueRequestAsync(StreamFrameRequest());

                Assert.True(snapshot.IsValid);
                Assert.Equal(CaptureMode.InMotionWeight, snapshot.CaptureMode);
                Assert.Equal(snapshot.CommandResponse, intercepted.ProcessedResponse);
                // Exactly one "S" reached the device, so the intercepted request did not poll
                // again; the Mode request after it goes through to the device.
                Assert.Single(indicator.Device.Received, "S");
                Assert.Equal("1", await interceptor.RequestCommandValueAsync(CommandType.Mode));
            }
        }

        /// <summary>
        /// A frame whose text cannot be parsed still yields a snapshot, marked invalid, so
        /// observers see a failed poll.
        /// </summary>
        [Fact]
        public void MultiFormatEngine_PublishesEmptySnapshotForAFailedPoll()
        {
            using (var indicator = new Indicator())
            {
                var frames = new Observable<StreamFrameData>();
                var snapshots = new Observable<ClsmSnapshot>();
                var observer = Indicator.ObserverOf(snapshots);
                var multiFormat = new MultiFormatStreamFrameEngine<ClsmSnapshot>(new Log4NetAdapter(Indicator.Log), new DateTimeAdapter(),
                    Indicator.Repeater(), Indicator.ObserverOf(frames),
                    new MultiCommandProcessor<ClsmSnapshot>(Indicator.Log, ProcessorFactory(indicator, snapshots)), snapshots);
                frames.Notify(new StreamFrameData {CommandResponse = new CommandResponse {ProcessedResponse = "garbage"}});

                multiFormat.ProcessStreamFrameData();

                Assert.False(observer.TakeNext().IsValid);
            }
        }

        // After five invalid snapshots in a row the indicator is told to stop its command mode.
        [Fact]
        public void StreamingDetector_SendsStopStreamingAfterFiveInvalidSnapshots()
        {
            using (var indicator = new Indicator())
            {
                var snapshots = new Observable<ClsmSnapshot>();
                var detector = new StreamingDetector(Indicator.Log, indicator.Dispatcher, Indicator.Repeater(),
                    Indicator.ObserverOf(snapshots));
                // Trace: snapshots 1 to 4 leave Received empty, which is checked at the start of
                // the next pass; the fifth sends EX, which is checked after the loop.
                for (var i = 1; i <= 5; i++)
                {
                    Assert.Empty(indicator.Device.Received);
                    snapshots.Notify(new ClsmSnapshot());
                    detector.ProcessSnapshot();
                }

                Assert.Single(indicator.Device.Received, "EX");
            }
        }

        // Valid snapshots' raw frames go out to the clients of the server the caller hands in.
        [Fact]
        public void StreamFrameServer_BroadcastsValidFrames()
        {
            var snapshots = new Observable<ClsmSnapshot>();
            var server = new Server();
            var frameServer = new StreamFrameServer(new Log4NetAdapter(Indicator.Log), Indicator.Repeater(),
                Indicator.ObserverOf(snapshots), server);
            frameServer.Start();
            snapshots.Notify(new ClsmSnapshot {CommandResponse = "bad"});
            snapshots.Notify(new ClsmSnapshot {IsValid = true, CommandResponse = "frame"});
            // The invalid snapshot was notified first, yet the first message taken is "frame", so
            // only the valid one was broadcast, with "\r\n" added.
            Assert.True(server.Messages.TryTake(out var message, 5000));
            frameServer.Stop();

            Assert.Equal("frame\r\n", message);
            // Start and Stop on the frame server call Start and Close on the server it was given.
            Assert.True(server.Started && server.Closed);
        }

        private sealed class Server : IServer
        {
            /// <summary>
            /// A BlockingCollection lets the test wait, up to a time limit, for a broadcast.
            /// </summary>
            public readonly BlockingCollection<string> Messages = new BlockingCollection<string>();
            public bool Started, Closed;
            public void Broadcast(string message) => Messages.Add(message);
            public void Close() => Closed = true;
            public void Start() => Started = true;
            public void Dispose() { }
        }
    }
}
