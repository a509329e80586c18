/*
 * Provides a helper that computes the milliseconds until a daily time of day, and a one-shot
 * wrapper around System.Timers.Timer that raises its own Elapsed event once per start.
 */
using System;

namespace Alnofen.Helper
{
    public static class Timing
    {
        /// <summary>
        /// Returns the remaining time until the next selected interval
        /// </summary>
        /// <param name="currentTime"></param>
        /// <param name="desired"></param>
        /// <returns>Time Interval in ms</returns>
        public static long GetTimeBetween(TimeSpan currentTime, TimeSpan desired)
        {
            if (currentTime > desired)
            {
                // The desired time has already passed today, so the count runs to midnight and on:
                // at 22:00 with 06:00 desired, 24h - 22h + 6h = 8h, or 28,800,000 ms. Equal times
                // give 0.
                TimeSpan t = new TimeSpan(0, 24, 0, 0) - currentTime + desired;
                return (long)t.TotalMilliseconds;
            }
            else
            {
                TimeSpan t = desired - currentTime;
                return (long)t.TotalMilliseconds;
            }
        }
    }

    public class Timer
    {
        private System.Timers.Timer aTimer = new System.Timers.Timer();
        private string Name = "timer";

        public Timer(int min, int sec, int millisec, string name = "")
        {
            Name = name;
            aTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);
            // For (0, 30, 0) this is 30,000 ms; System.Timers.Timer rejects an interval of zero or
            // less.
            aTimer.Interval = min * 60 * 1000 + sec * 1000 + millisec;
            IsRunning = false;
        }

        public event EventHandler Elapsed;

        public bool IsRunning { get; set; }

        public void start()
        {
            aTimer.Enabled = true;
            aTimer.Start();
            IsRunning = true;
        }

        public void Stop()
        {
            aTimer.Stop();
            IsRunning = false;
        }

        private void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            // Stopping first makes the timer one-shot; Elapsed is then raised with null args on a
            // thread-pool thread.
            Stop();

            if (Elapsed != null)
            {
                Elapsed(this, null);
            }
        }
    }
}
