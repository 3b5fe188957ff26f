/*
 * Blocks the calling thread for a given number of milliseconds. Delays of 20 ms or more wait
 * synchronously on Task.Delay. Shorter delays use a winmm multimedia timer whose callback sets the
 * shared ManualResetEvent. A lock serializes the short waits because they share that event and the
 * single cached callback delegate.
 */
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace CyvaVan.Common.Shared.Utils
{
    public static class PrecisionDelay
    {
        [DllImport("winmm.dll", SetLastError = true)]
        static extern uint timeSetEvent(uint msDelay, uint msResolution, TimerEventHandler handler, ref uint userCtx, uint eventType);

        [DllImport("winmm.dll", SetLastError = true)]
        static extern void timeKillEvent(uint uTimerID);

        public delegate void TimerEventHandler(uint id, uint msg, ref uint userCtx, uint rsv1, uint rsv2);
        internal static ManualResetEvent resetEvent = new ManualResetEvent(false);
        /// <summary>
        /// Kept in a static field so the delegate handed to native code stays referenced, and is
        /// not collected, while the timer can still call it.
        /// </summary>
        static TimerEventHandler timerEventHandler;
        private static readonly object timerLock = new object();

        public static void Wait(int delay)
        {
            if(delay >=20)
                Task.Delay(delay).GetAwaiter().GetResult();
            else
                WaitMultimediaTimer((uint)delay);
        }

        public static void WaitMultimediaTimer(uint delay)
        {
            lock (timerLock)
            {
            uint userCtx = 0;
            uint msResolution = delay;
            uint eventType = delay;

            if (timerEventHandler == null)
            {
                timerEventHandler = new TimerEventHandler(TimeProc);
            }

            // Both the timer delay and its resolution equal delay, and the last argument, 0,
            // requests a one-shot event.
            uint timerId = timeSetEvent(msResolution, eventType, timerEventHandler, ref userCtx, 0);

            // Waits at most twice the delay, so the call still ends if the timer never fires; for
            // example, a delay of 5 waits up to 10 ms.
            resetEvent.WaitOne((int)delay * 2);
            timeKillEvent(timerId);
            // Resets after the timer is killed so that the next call starts with the event
            // unsignaled.
            resetEvent.Reset();
            }
        }

        static void TimeProc(uint id, uint msg, ref uint userCtx, uint rsv1, uint rsv2)
        {
            resetEvent.Set();
        }
    }
}
