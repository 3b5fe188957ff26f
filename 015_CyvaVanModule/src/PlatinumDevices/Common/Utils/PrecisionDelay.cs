/*
 * Blocks the calling thread for a number of milliseconds. Delays under 20 ms use a one-shot winmm
 * multimedia timer whose callback signals an event, while longer delays block on Task.Delay. Each
 * short wait creates and disposes its own instance.
 */
using CyvaVan.Module.PlatinumDevices.Common.Log;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace CyvaVan.Module.PlatinumDevices.Common.Utils
{
	public class PrecisionDelay : IDisposable
	{
		public delegate void MultimediaTimerHandler(
			uint id, uint msg,
			ref uint userCtx,
			uint rsv1, uint rsv2
		);

		[DllImport("winmm.dll", SetLastError = true, EntryPoint = "timeSetEvent")]
		private static extern uint timeSetEvent(
			uint msDelay, uint msResolution,
			MultimediaTimerHandler handler,
			ref uint userCtx, uint eventType
		);

		[DllImport("winmm.dll", SetLastError = true, EntryPoint = "timeKillEvent")]
		private static extern void timeKillEvent(uint uTimerID);

		/// <summary>
		/// Kept in a field so the delegate stays reachable while the native timer may still call
		/// it.
		/// </summary>
		private readonly MultimediaTimerHandler callback;
		private readonly SemaphoreSlim semaphore;
		private readonly ManualResetEvent resetEvent = new ManualResetEvent(false);
		private uint timerId;
		private uint callbackId;
		private bool disposed;

		public static void Wait(int delay)
		{
			if (delay < 20)
			{
				using (PrecisionDelay delaying = new PrecisionDelay())
				{
					delaying.WaitInternal((uint)delay);
				}
			}
			else
			{
				Task.Delay(delay).GetAwaiter().GetResult();
			}
		}

		public PrecisionDelay()
		{
			resetEvent = new ManualResetEvent(false);
			semaphore = new SemaphoreSlim(1);
			callback = MultimediaTimerCallback;
		}

		~PrecisionDelay()
		{
			Dispose(false);
		}

		public bool IsRunning { get { return timerId != 0; } }

		private void MultimediaTimerCallback(uint id, uint msg, ref uint userCtx, uint rsv1, uint rsv2)
		{
			// Only a callback whose context matches the current callbackId sets the event.
			if (resetEvent != null && userCtx == callbackId)
			{
				resetEvent.Set();
			}
		}

		private void WaitInternal(uint delay)
		{
			semaphore.Wait();
			try
			{
				// A random id for each wait lets the callback recognise this wait's timer.
				callbackId = (uint)new Random().Next(Int32.MaxValue);

				// The context is passed from a stack local, which the garbage collector does not move
				// while this method waits for the timer.
				uint context = callbackId;
				// Event type 0 requests a one-shot timer. A return value of 0 means no timer was
				// created, and the method then returns at once.
				timerId = timeSetEvent(delay, delay, callback, ref context, 0);

				if (timerId != 0)
				{
					// Waits at most twice the delay, so a 5 ms request returns within about 10 ms
					// even if the callback never fires. The event is then reset for reuse.
					resetEvent.WaitOne((int)delay * 2);
					timeKillEvent(timerId);
					resetEvent.Reset();
				}
			}
			finally
			{
				timerId = 0;
				semaphore.Release();
			}
		}

		private void StopInternal()
		{
			if (timerId != 0)
			{
				timeKillEvent(timerId);
				timerId = 0;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (IsRunning)
				{
					StopInternal();
				}

				if (disposing)
				{
					GC.SuppressFinalize(this);
				}

				disposed = true;
			}
		}
	}
}
