/*
 * Assembles Core's indicator services by hand around an Indicator's dispatcher, linked through
 * Observables for refresh events, snapshots and view data. Snapshots are pushed directly instead
 * of being read from the device stream, while requesters talk to the device over the dispatcher.
 * The tests check the view data built from device state, the requesters' replies and error
 * messages, the handling of a malformed reply, and printing through the queue.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.Common;
using Core.Enums;
using Core.Model;
using Core.Parsers;
using Core.Services.Indicator;
using Core.Services.Mode;
using Core.Services.Printing;
using Xunit;

namespace Tests.Core
{
    [Collection("Indicator")]
    public class IndicatorStateTests
    {
        /// <summary>
        /// Polls every 10 ms for up to 5 seconds, then asserts once more, so a timeout fails on the
        /// condition's last result.
        /// </summary>
        private static void Eventually(Func<bool> condition)
        {
            var deadline = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < deadline) Thread.Sleep(10);
            Assert.True(condition());
        }

        // The first valid snapshot fixes forklift mode and device type; the engine adds capacity,
        // mode, type and lock state to the view data; an invalid snapshot makes the refresh
        // detector clear the caches.
        [Fact]
        public void IndicatorDataEngine_BuildsViewDataFromDeviceState_AndRefreshClearsIt()
        {
            using (var indicator = new Indicator())
            {
                var dispatcher = indicator.Dispatcher;
                var refresh = new Observable<RefreshIndicatorData>();
                var snapshots = new Observable<ClsmSnapshot>();
                var data = new Observable<IIndicatorViewModelData>();
                var dataObserver = Indicator.ObserverOf(data);
                // The detector clears its cached device type when the refresh observable fires.
                var deviceType = new DeviceTypeDetector(Indicator.Repeater(), Indicator.ObserverOf(refresh));
                var forkliftMode = new ForkliftModeService(Indicator.Log, new ForkliftModeRequester(dispatcher, new EnumEvaluatorFactory()),
                    deviceType, Indicator.Repeater(), Indicator.Repeater(), Indicator.ObserverOf(refresh), Indicator.ObserverOf(snapshots));
                var isLocked = new IsLockedService(Indicator.Log, new IsLockedRequester(dispatcher, new EnumEvaluatorFactory()),
                    deviceType, Indicator.Repeater(), Indicator.ObserverOf(refresh));
                var capacity = new CapacityCountByService(new CapacityCountBy(dispatcher), Indicator.Repeater(), Indicator.ObserverOf(refresh));
                var engine = new IndicatorDataEngine(Indicator.Log, Indicator.Repeater(), capacity, forkliftMode,
                    Indicator.ObserverOf(snapshots), data, deviceType, isLocked);
                var detector = new RefreshIndicatorDataDetector(Indicator.Log, Indicator.Repeater(), Indicator.ObserverOf(snapshots), refresh);

                // The minimal snapshot that the services treat as valid.
                var valid = new ClsmSnapshot {IsValid = true, ScaleErrorStatus = ScaleErrorStatus.NoError, MotionStatus = MotionStatus.NotInMotion};
                snapshots.Notify(valid);
                Eventually(() => deviceType.GetCached() == DeviceType.GrayJBox);
                IIndicatorViewModelData viewData = null;
                // Each poll pushes a snapshot and builds view data again, because capacity and
                // lock state are filled in on background repeaters and the first builds may still
                // lack them.
                Eventually(() =>
                {
                    snapshots.Notify(valid);
                    engine.ProcessSnapshot();
                    viewData = dataObserver.TakeNext();
                    // Capacity and count-by are read from the device and joined into one display
                    // string.
                    return viewData.CapacityCountBy == "1000 lb x 5 lb" && viewData.IsLocked == IsLocked.No;
                });

                Assert.Equal("1000 lb x 5 lb", viewData.CapacityCountBy);
                Assert.Equal(ForkliftMode.Static, viewData.ForkliftMode);
                Assert.Equal(DeviceType.GrayJBox, viewData.DeviceType);
                Assert.Equal(IsLocked.No, viewData.IsLocked);

                // The first pass sees the valid snapshot; the second sees the default one, whose
                // IsValid is false, and this fires a refresh that resets the cached values to
                // Unparsable.
                detector.ProcessSnapshot();
                snapshots.Notify(new ClsmSnapshot());
                detector.ProcessSnapshot();
                Eventually(() => deviceType.GetCached() == DeviceType.Unparsable && isLocked.GetCached() == IsLocked.Unparsable);
            }
        }

        [Fact]
        public async Task PassCalcAndModeRequesters_ReadAndSetTheDevice()
        {
            using (var indicator = new Indicator())
            {
                var passCalc = new PassCalcRequester(indicator.Dispatcher);
                var mode = new ModeRequester(indicator.Dispatcher);

                // The seed is read from the device.
                Assert.Equal(("", "4711"), await passCalc.GetSeedAsync());
                // A wrong password gives the command error and does not change the seed.
                Assert.Equal("A command error has occurred while communicating with the scale. Please restart current process and try again.",
                    await passCalc.SetPasswordAsync("1234"));
                Assert.Equal(("", "4711"), await passCalc.GetSeedAsync());
                // Setting a mode only works while the device is in setup mode; the mode list is
                // the second item of the tuple.
                Assert.Equal("", await mode.SetModeAsync("2"));
                Assert.Equal(("", "2"), await mode.GetModeAsync());
                Assert.Equal(new[] {"1", "2", "3"}, (await mode.GetModesAsync()).Item2);

                // Out of setup mode, the set is refused with a message instead of reaching the
                // device.
                indicator.Device.SetupMode = false;
                Assert.Equal("Please set the scale into setup mode.", await mode.SetModeAsync("3"));
            }
        }

        [Fact]
        public async Task CapacityCountBy_MalformedReplyIsInvalid()
        {
            using (var indicator = new Indicator())
            {
                // A capacity reply that the requester cannot parse gives an invalid response with
                // empty processed text.
                indicator.Device.State["SC1.CAPACITY"] = "1000|lb";
                var response = await new CapacityCountBy(indicator.Dispatcher).GetAsync();
                Assert.False(response.IsValid);
                Assert.Equal("", response.ProcessedResponse);
            }
        }

        // A print request goes through the queue and presses the indicator's print key once.
        [Fact]
        public void PrintService_PrintsThroughTheQueue()
        {
            using (var indicator = new Indicator())
            {
                // The queue runs on a repeater, so it is disposed at the end.
                var queue = new PrinterQueue(Indicator.Repeater(), new CollectionFactory());
                new PrintService(Indicator.Log, queue, () => new Printer(indicator.Dispatcher)).Print();

                // The indicator's print key is pressed exactly once.
                Eventually(() => indicator.Device.PrintCount == 1);
                queue.Dispose();
            }
        }
    }
}
