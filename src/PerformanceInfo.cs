/*
 * Samples a Windows performance counter on a dispatcher timer and keeps each value with its
 * timestamp in a 2000-slot ring array for charting.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay.Common;

namespace Dragon
{
    public class PerformanceInfo
    {
        public DateTime Time
        {
            get;
            set;
        }

        public double Value
        {
            get;
            set;
        }
    }

    public class PerformanceData : RingArray<PerformanceInfo>
    {
        private readonly PerformanceCounter counter;

        public PerformanceData(String categoryName, String counterName)
            : this(new PerformanceCounter(categoryName, counterName))
        {
        }

        private TimeSpan updateInterval = TimeSpan.FromMilliseconds(5000);

        private readonly DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// The timer starts at 500 ms straight away. The stored 5000 ms interval only takes effect
        /// when Run is called or the property is set.
        /// </summary>
        public PerformanceData(PerformanceCounter counter)
            : base(2000)
        {
            if (counter == null)
                throw new ArgumentNullException("counter");
            this.counter = counter;
            timer.Tick += OnTimerTick;
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Start();

        }

        /// <summary>
        /// Exceptions from NextValue or Add are swallowed, so a failed sample is simply skipped.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            try {
                PerformanceInfo info = new PerformanceInfo
                {
                    Time = DateTime.Now,
                    Value = counter.NextValue()
                };
                base.Add(info);
            } catch (Exception) {
            }
        }

        public TimeSpan UpdateInterval
        {
            // Reports the interval the timer samples at now, which is 500 ms until Run.
            get { return timer.Interval; }
            // Updates both the stored interval and the running timer, so the change applies at
            // once and survives a later Run.
            set
            {
                updateInterval = value;
                timer.Interval = updateInterval;
            }
        }

        public void Run()
        {
            timer.Interval = updateInterval;
            timer.IsEnabled = true;
        }

        /// <summary>
        /// Stops sampling but keeps the collected values. Run resumes with the stored interval.
        /// </summary>
        public void Pause()
        {
            timer.IsEnabled = false;
        }
    }
}
