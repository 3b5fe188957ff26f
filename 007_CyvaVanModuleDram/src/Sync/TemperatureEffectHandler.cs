/*
 * Maps a temperature onto a three-step color gradient and pushes one color per second to a
 * callback. Start opens a timer, UpdateCurrentTemperature sets the target that each tick reads,
 * GetFrameColor picks or blends colors between three thresholds, and Dispose stops the timer.
 * Start must be called before Dispose.
 */
using CyvaVan.Common.Shared.Settings;
using System;
using System.Reactive.Linq;

namespace CyvaVan.Module.Dram.Sync
{
    public class TemperatureEffectHandler : IDisposable
    {
        private const double Fps = 1d;

        private readonly RgbColor[] colors;
        private readonly int[] temps;
        private readonly Action<RgbColor> updateFrame;

        private IDisposable updateSubscription;
        private int frameTemp;
        private int destTemp;

        /// <summary>
        /// colors and temps need at least three entries each, with temps strictly ascending,
        /// because GetFrameColor reads indexes 0 to 2 and divides by the gaps between thresholds.
        /// </summary>
        public TemperatureEffectHandler(RgbColor[] colors, int[] temps, Action<RgbColor> updateFrame)
        {
            this.colors = colors;
            this.temps = temps;
            this.updateFrame = updateFrame;
        }

        public void Start()
        {
            // 1000 / Fps gives a 1000 ms period. The callback runs on the timer's scheduler, not
            // on the thread that called Start.
            this.updateSubscription = Observable.Interval(TimeSpan.FromMilliseconds(1000.0 / Fps)).Subscribe(_ => this.OnUpdate());
            this.frameTemp = 0;
        }

        public void UpdateCurrentTemperature(int temp)
        {
            // Stored in hundredths of a degree to match the scaled thresholds. The color changes
            // at the next tick, not immediately.
            this.destTemp = temp * 100;
        }

        public void Dispose()
        {
            this.updateSubscription.Dispose();
        }

        private void OnUpdate()
        {
            var color = this.GetFrameColor();
            this.updateFrame(color);
        }

        private RgbColor GetFrameColor()
        {
            RgbColor color = new RgbColor();

            ushort firstTemp = (ushort)(this.temps[0] * 100);
            ushort secondTemp = (ushort)(this.temps[1] * 100);
            ushort thirdTemp = (ushort)(this.temps[2] * 100);

            // The frame temperature simply takes the target, so nothing eases the change between
            // ticks.
            this.frameTemp = this.destTemp;

            if ((this.frameTemp >= 0) && (this.frameTemp < firstTemp))
            {
                color = this.colors[0];
            }
            else if ((firstTemp <= this.frameTemp) && (this.frameTemp < secondTemp))
            {
                // Blends colors[0] and colors[1] linearly. For example, with temps 30, 50, 70 a
                // reading of 40 becomes 4000, between 3000 and 5000. Red is then
                // (colors[0].Red*1000 + colors[1].Red*1000)/2000; with 255 and 0 that gives 127
                // after integer division.
                color = new RgbColor(
                    (byte)((this.colors[0].Red * (secondTemp - this.frameTemp) + this.colors[1].Red * (this.frameTemp - firstTemp)) / (secondTemp - firstTemp)),
                    (byte)((this.colors[0].Green * (secondTemp - this.frameTemp) + this.colors[1].Green * (this.frameTemp - firstTemp)) / (secondTemp - firstTemp)),
                    (byte)((this.colors[0].Blue * (secondTemp - this.frameTemp) + this.colors[1].Blue * (this.frameTemp - firstTemp)) / (secondTemp - firstTemp)));
            }
            else if ((secondTemp <= this.frameTemp) && (this.frameTemp < thirdTemp))
            {
                color = new RgbColor(
                    (byte)((this.colors[1].Red * (thirdTemp - this.frameTemp) + this.colors[2].Red * (this.frameTemp - secondTemp)) / (thirdTemp - secondTemp)),
                    (byte)((this.colors[1].Green * (thirdTemp - this.frameTemp) + this.colors[2].Green * (this.frameTemp - secondTemp)) / (thirdTemp - secondTemp)),
                    (byte)((this.colors[1].Blue * (thirdTemp - this.frameTemp) + this.colors[2].Blue * (this.frameTemp - secondTemp)) / (thirdTemp - secondTemp)));
            }
            else if (this.frameTemp >= thirdTemp)
            {
                color = this.colors[2];
            }

            return color;
        }
    }
}
