/*
 * Reports whether a fixed interval has passed since Start. Start runs a one-shot
 * System.Timers.Timer using the printer timeout of 3000 ms. When it fires, a flag is set and the
 * timer disposes itself.
 */
using System;
using System.Timers;

namespace Core.Common
{
    public class PolledTimer : IPolledTimer
    {
        public bool IsElapsed()
        {
            return m_isElapsed;
        }

        public void Start()
        {
            // Start throws while a timer is pending. After expiry or Dispose the field is null
            // again, yet m_isElapsed is never cleared.
            if (null != m_timer)
            {
                throw new InvalidOperationException("Cannot reinitialize timer.");
            }

            m_timer = new Timer(Constants.PRINTER_TIMEOUT_MS);
            m_timer.Elapsed += TimerOnElapsed;
            // AutoReset false makes the timer fire once only.
            m_timer.AutoReset = false;
            m_timer.Start();
        }

        /// <summary>
        /// The Elapsed event is raised on a thread-pool thread, not on the thread that called
        /// Start.
        /// </summary>
        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            m_isElapsed = true;
            Dispose();
        }


        public void Dispose()
        {
            m_timer?.Dispose();
            m_timer = null;
        }

        private Timer m_timer;
        private bool m_isElapsed;
    }
}
