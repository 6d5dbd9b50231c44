/*
 * Trims and smooths a series of PerformanceInfo samples before use. MaxSizeFilter keeps only the
 * samples within ten seconds of the last one. AverageFilter replaces the series with moving
 * averages of value and time over a window of Number samples. FilterChain passes a list through
 * its filters in the order given, feeding each output into the next. All three share the IFilter
 * list-in, list-out shape, so they can be nested in a chain.
 */
using System;
using System.Collections.Generic;

namespace Dragon
{
    public class MaxSizeFilter : IFilter<PerformanceInfo>
    {
        /// <summary>
        /// Width of the kept window. A sample stays when the last sample's time minus its own is at
        /// most this span.
        /// </summary>
        private TimeSpan length = TimeSpan.FromSeconds(10);

        public IList<PerformanceInfo> Filter(IList<PerformanceInfo> c)
        {
            if(c.Count == 0)
            {
                return new List<PerformanceInfo>();
            }

            // The last item's time is the reference. It always passes the test below, since its
            // difference is zero, so the loop always finds a start index. Example: with times of 0
            // to 15 seconds, end is 15 and copying starts at the 5-second sample.
            var end = c[c.Count - 1].Time;
            int i = 0;
            for (int j = 0; j < c.Count; j++)
            {
                if (end - c[j].Time <= length)
                {
                    i = j;
                    break;
                }
            }
            List<PerformanceInfo> newList = new List<PerformanceInfo>(c.Count - i);
            for (int j = i; j < c.Count; j++)
            {
                newList.Add(c[j]);
            }

            return newList;
        }
    }

    public class FilterChain : IFilter<PerformanceInfo>
    {
        private readonly IFilter<PerformanceInfo>[] filters;

        public FilterChain(params IFilter<PerformanceInfo>[] filters)
        {
            this.filters = filters;
        }

        public IList<PerformanceInfo> Filter(IList<PerformanceInfo> c)
        {
            foreach (var item in filters)
            {
                c = item.Filter(c);
            }
            return c;
        }
    }

    public class AverageFilter : IFilter<PerformanceInfo>
    {
        private int number = 2;

        public int Number { get => number; set => number = value; }

        public IList<PerformanceInfo> Filter(IList<PerformanceInfo> c)
        {
            var l = c.Count;
            // Each average needs Number samples, so there are l - d outputs. Example: 5 samples
            // with Number 2 give 4 averages.
            var d = number - 1;
            if(l - d <= 0)
            {
                // With fewer samples than the window, the same list instance is returned, not a
                // copy.
                return c;
            }

            List<PerformanceInfo> newList = new List<PerformanceInfo>(l - d);

            for (int i = 0; i < l - d; i++)
            {
                double value = 0;
                long time = 0;
                for (int j = i; j < i + number; j++)
                {
                    value += c[j].Value;
                    // Each tick count is divided before it is added, so the total never exceeds
                    // one DateTime's ticks. The remainder is dropped term by term.
                    time += c[j].Time.Ticks / number;
                }
                value /= number;

                newList.Add(new PerformanceInfo
                {
                    Time = new DateTime(time),
                    Value = value
                });
            }
            return newList;
        }
    }
}
