/*
 * Estimates how often valid updates arrive. It keeps an exponential moving average of the seconds
 * between kicks and returns its reciprocal, rounded to one decimal place. The smoothing factor
 * weighs the old average against each new interval.
 */
using System;
using Common;

namespace Core.Common
{
    public  class RefreshRateTracker : IRefreshRateTracker
    {
        public RefreshRateTracker(IDateTime dateTime, decimal smoothing = DEFAULT_SMOOTHING)
        {
            m_dateTime = dateTime;
            m_smoothing = smoothing;
            m_previousTime = dateTime.Now;
            m_previousTimeDeltaSeconds = default;
        }

        public decimal Kick(bool isValid)
        {
            var currentTime = m_dateTime.Now;
            var currentTimeDeltaSeconds = GetCurrentTimeDelta(currentTime);
            // With smoothing 0.9 and kicks 0.1 s apart, the first kick gives 0×0.9 + 0.1×0.1 =
            // 0.01, or a rate of 100.0. The second gives 0.019, or 52.6. The average settles
            // toward 0.1, so the rate settles toward 10.0. A smoothing of 1 keeps the average at
            // 0, which reports 0.
            m_previousTimeDeltaSeconds = (m_previousTimeDeltaSeconds * m_smoothing) + (currentTimeDeltaSeconds * (1 - m_smoothing));
            // An invalid kick still feeds its interval into the average, but it does not move the
            // reference time. The next interval is then measured from the last valid kick.
            m_previousTime = isValid ? currentTime : m_previousTime;
            return GetRefreshRate(m_previousTimeDeltaSeconds);
        }

        private decimal GetCurrentTimeDelta(DateTime dateTime)
        {
            return (decimal)(dateTime - m_previousTime).TotalSeconds;
        }

        private static decimal GetRefreshRate(decimal previousTimeDeltaSeconds)
        {
            // An average of zero or less returns 0 instead of dividing by zero.
            return previousTimeDeltaSeconds > 0 ? Math.Round(1 / previousTimeDeltaSeconds, 1) : 0.0m;
        }

        private readonly IDateTime m_dateTime;
        private readonly decimal m_smoothing;

        private DateTime m_previousTime;
        private decimal m_previousTimeDeltaSeconds;

        private const decimal DEFAULT_SMOOTHING = 0.9m;
    }
}
