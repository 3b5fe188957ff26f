/*
 * Runs a background loop that asks the generator for a frame every 40 ms (1000 / 25, integer
 * division) and publishes it through OnNextFrame. Setup hands both channels' settings to the
 * generator and should come first, since a tick before it throws and the error is swallowed. The
 * controller starts suspended, so nothing is published until Resume, which also starts the loop if
 * none is running. Suspend only mutes ticks while the loop keeps running, and Stop cancels the
 * loop through its token.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;

namespace CyvaVan.Common.LedEffects.ProDevices
{
    public class ProDeviceColorEffectsController : IDisposable
    {
        private const int FramesPerSecond = 25;
        private readonly ProDevicesColorEffectsGenerator effectsGenerator = new ProDevicesColorEffectsGenerator();
        private readonly Subject<ProDeviceColorEffectFrame> onNextFrame = new Subject<ProDeviceColorEffectFrame>();
        private bool isDisposed;
        private bool isSuspended = true;
        private Thread thread;
        private CancellationTokenSource cancellation;

        public ProDeviceColorEffectsController()
        {
        }

        public IObservable<ProDeviceColorEffectFrame> OnNextFrame
        {
            get
            {
                return onNextFrame;
            }
        }

        public void Suspend()
        {
            isSuspended = true;
        }

        public void Resume()
        {
            isSuspended = false;
            Start();
        }

        public void Setup(ProDeviceChannelColorSettings firstChannelSettings, ProDeviceChannelColorSettings secondChannelSettings)
        {
            isDisposed = false;
            effectsGenerator.Setup(firstChannelSettings, secondChannelSettings);
        }

        public void UpdateTemperature(ProDeviceLedStripIndexType ledIndex, byte index, double temp)
        {
            effectsGenerator.UpdateTemperature(ledIndex, index, temp);
        }

        public void Dispose()
        {
            isDisposed = true;
            onNextFrame.Dispose();
            Stop();
        }

        public void Stop()
        {
            if (thread != null && thread.IsAlive)
            {
                // This ends the frame loop on the thread Task.Run ran on at its next tick.
                cancellation?.Cancel();
            }

            // Clearing the field lets the next Resume start a fresh loop with a new cancellation
            // source.
            thread = null;
        }

        private void Update()
        {
            if (!isDisposed && !isSuspended)
            {
                onNextFrame.OnNext(effectsGenerator.GetNextFrame());
            }
        }

        private void Start()
        {
            if (thread == null)
            {
                cancellation = new CancellationTokenSource();
                var token = cancellation.Token;
                Task.Run(() =>
                {
                    thread = Thread.CurrentThread;

                    // On the immediate scheduler the interval waits on the calling thread, so
                    // Subscribe blocks and this task's thread stays occupied for the loop's whole
                    // life.
                    Observable.Interval(
                            TimeSpan.FromMilliseconds(1000 / FramesPerSecond),
                            Scheduler.Immediate)
                        .Subscribe(
                            t =>
                            {
                                // This check lies outside the try, so the cancellation exception
                                // escapes the subscription and ends the interval loop. Errors from
                                // Update, by contrast, are ignored and the next tick runs.
                                token.ThrowIfCancellationRequested();
                                try
                                {
                                    Update();
                                }
                                catch (Exception)
                                {
                                }
                            });
                }, token);
            }
        }
    }
}
