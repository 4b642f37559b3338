using System;
using System.Linq;
using System.Threading;
using Common;
using Core.Common;
using Xunit;

namespace Tests.Core
{
    public class InfrastructureTests
    {
        // The repeater runs its action until stopped, however often it was started; it cannot
        // start without one, nor be initialized while it runs.
        [Fact]
        public void ActionRepeater_RepeatsUntilStopped()
        {
            var count = 0;
            var repeater = Indicator.Repeater();
            Assert.Throws<InvalidOperationException>(() => repeater.Start());
            repeater.Initialize(() => Interlocked.Increment(ref count), 100);
            repeater.Start();
            Thread.Sleep(50);
            repeater.Start();
            Assert.Throws<InvalidOperationException>(() => repeater.Initialize(() => { }, 100));
            var deadline = DateTime.Now.AddSeconds(5);
            while (Volatile.Read(ref count) < 3 && DateTime.Now < deadline) Thread.Sleep(10);
            repeater.Stop();
            var stopped = Volatile.Read(ref count);
            Thread.Sleep(100);

            Assert.True(stopped >= 3);
            Assert.Equal(stopped, Volatile.Read(ref count));
        }

        // Each observer keeps only the newest values up to its capacity; a disposed observer
        // is dropped by the observable.
        [Fact]
        public void Observable_NotifiesLiveObserversWithNewestValues()
        {
            var observable = new Observable<int>();
            var observer = Indicator.ObserverOf(observable);
            var disposed = Indicator.ObserverOf(observable);
            disposed.Dispose();

            observable.Notify(1);
            observable.Notify(2);

            Assert.Equal(2, observer.TakeNext());
            Assert.False(observable.IsSubscribed(disposed));
        }

        [Fact]
        public void RefreshRateTracker_AveragesValidKicks()
        {
            var clock = new ManualClock();
            var tracker = new RefreshRateTracker(clock, 0m);
            clock.Now = clock.Now.AddSeconds(0.1);
            Assert.Equal(10.0m, tracker.Kick(true));
            clock.Now = clock.Now.AddSeconds(0.1);
            tracker.Kick(false);
            clock.Now = clock.Now.AddSeconds(0.2);
            // The invalid kick keeps the last valid time, so this delta spans 0.3 s.
            Assert.Equal(3.3m, tracker.Kick(true));
        }

        [Fact]
        public void ThresholdTransitionDetector_ReportsEachRiseOnce()
        {
            var detector = new ThresholdTransitionDetector<int?>(x => x > 10);

            Assert.Equal(new[] {false, true, false, false, true, false},
                new[] {5, 11, 12, 3, 20, (int?)null}.Select(x => detector.HasTransitionedHigh(x)));
        }

        private sealed class ManualClock : IDateTime
        {
            public DateTime Now { get; set; } = new DateTime(2020, 1, 1);
            public DateTime UtcNow => Now;
            public DateTime Today => Now.Date;
        }
    }
}
