using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CyvaVan.Module.PlatinumDevices.Common.Log;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    /// <summary>
    /// Paces HID writes. Each write is timed between Start and Stop; Calculate gives the pause
    /// still needed so that frames are at least MinFrameIntervalMs apart. While the first
    /// SamplesCount writes are collected the full interval is used; after that the pause is
    /// measured from the last write and the running average is logged when it changes much.
    /// </summary>
    internal class AdaptiveSleepMetrics
    {
        private const int SamplesCount = 16;

        private const double MinFrameIntervalMs = 4.0;

        private readonly CoolingLogger logger;

        private readonly Stopwatch stopwatch = new Stopwatch();

        private readonly Queue<double> samples = new Queue<double>();

        private AdaptiveSleepMode mode = AdaptiveSleepMode.Collecting;

        private double lastWriteMs;

        private double reportedAverageMs = -1;

        public AdaptiveSleepMetrics(CoolingLogger logger)
        {
            this.logger = logger;
        }

        public void Start()
        {
            stopwatch.Restart();
        }

        public void Stop()
        {
            if (!stopwatch.IsRunning)
            {
                return;
            }

            stopwatch.Stop();
            lastWriteMs = stopwatch.Elapsed.TotalMilliseconds;

            samples.Enqueue(lastWriteMs);
            if (samples.Count > SamplesCount)
            {
                samples.Dequeue();
            }

            if (mode == AdaptiveSleepMode.Collecting && samples.Count == SamplesCount)
            {
                mode = AdaptiveSleepMode.Processing;
            }
        }

        /// <summary>
        /// Returns the pause in milliseconds to take after the last write.
        /// </summary>
        public int Calculate()
        {
            if (mode == AdaptiveSleepMode.Collecting)
            {
                return (int)MinFrameIntervalMs;
            }

            double average = samples.Average();
            if (Math.Abs(average - reportedAverageMs) >= 1.0)
            {
                reportedAverageMs = average;
                logger.Info("Adaptive sleep: average write time {0:F2} ms", average);
            }

            return Math.Max(0, (int)Math.Ceiling(MinFrameIntervalMs - lastWriteMs));
        }
    }
}
