/*
 * Keeps a set of DRAM RGB LED devices running one shared effect timeline, driven either by a
 * once-a-second resync timer or by a temperature-to-color handler. SetupSync and SetupTemperature
 * each tear down whichever driver was active before starting their own. SetupSync restarts every
 * unpaused device against one shared SyncStopwatch. The device and paused lists are guarded by a
 * single monitor lock, and SetupSync calls are serialized by a semaphore. A paused device is left
 * out of every start, sync, color and trigger fan-out until StartModule succeeds on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyvaVan.Common;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared;

namespace CyvaVan.Module.Dram.Sync
{
	internal class DramRgbProSyncState : IDisposable
	{
		internal DramRgbProSyncState(IEnumerable<DramRgbProLedDevice> modules)
		{
			this.modules = new List<DramRgbProLedDevice>(modules);
		}

		/// <summary>
		/// When syncAction is false, the caller's offset is ignored and no timer is started. The
		/// stopwatch instead gets the negated current UTC time in milliseconds, so a current time
		/// of 5000 ms gives -5000.
		/// </summary>
		public async Task SetupSync(bool syncAction, long offset)
		{
			// Blocks the calling thread until any earlier SetupSync finishes. The finally releases
			// it even if StartEffect throws.
			this.syncLocker.Wait();
			try
			{
				this.StopPreviousEffectSupport();
				await this.StartEffect(syncAction ? offset : (-CyvaVan.Common.DateTimeExt.GetCurrentMilliseconds(DateTime.UtcNow)));
				if (syncAction)
				{
					this.syncObject = Observable.Interval(TimeSpan.FromMilliseconds(1000.0)).Subscribe(new Action<long>(this.SyncAction));
				}
			}
			finally
			{
				this.syncLocker.Release();
			}
		}

		/// <summary>
		/// The task array is built under the lock but awaited after releasing it. Each StartModule
		/// call runs up to its first await while the lock is held, and Monitor is reentrant, so its
		/// own lock entry on the same thread does not deadlock.
		/// </summary>
		private async Task StartEffect(long offset)
		{
			this.stopwatch.SetSyncOffset(offset);
			bool lockTaken = false;
			Task[] tasks;
			try
			{
				Monitor.Enter(this.locker, ref lockTaken);
				tasks = (from m in this.modules.Except(this.pausedModules)
				select this.StartModule(m)).ToArray<Task>();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.locker);
				}
			}
			await Task.WhenAll(tasks);
		}

		public void SetupTemperature(DramRgbProSettings settings)
		{
			this.StopPreviousEffectSupport();
			this.temperatureEffectHandler = new TemperatureEffectHandler(settings.Colors, settings.Temperatures, new Action<RgbColor>(this.UpdateTemperatureColor));
			this.temperatureEffectHandler.Start();
		}

		/// <summary>
		/// Remove drops only one entry while Except excludes on any match. A device paused twice
		/// therefore stays paused after one StartModule.
		/// </summary>
		public void PauseModule(DramRgbProLedDevice module)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.locker, ref lockTaken);
				this.pausedModules.Add(module);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.locker);
				}
			}
		}

		/// <summary>
		/// The device leaves the paused list only after StartSync completes. If StartSync throws,
		/// the device stays paused.
		/// </summary>
		public async Task StartModule(DramRgbProLedDevice module)
		{
			await module.StartSync(() => this.stopwatch.ElapsedMilliseconds);
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.locker, ref lockTaken);
				this.pausedModules.Remove(module);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.locker);
				}
			}
		}

		public async Task TriggerActionModule(DramRgbProLedDevice module, byte[] data)
		{
			await module.TriggerAction(data);
		}

		/// <summary>
		/// The lock is taken and released once per device. Returns true when any devices remain.
		/// </summary>
		public bool ClearModules(IEnumerable<DramRgbProLedDevice> anotherModules)
		{
			foreach (DramRgbProLedDevice dramRgbProLedDevice in anotherModules)
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(this.locker, ref lockTaken);
					this.modules.Remove(dramRgbProLedDevice);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(this.locker);
					}
				}
			}
			return this.modules.Any<DramRgbProLedDevice>();
		}

		public bool ContainsModule(DramRgbProLedDevice module)
		{
			bool lockTaken = false;
			bool result;
			try
			{
				Monitor.Enter(this.locker, ref lockTaken);
				result = this.modules.Contains(module);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.locker);
				}
			}
			return result;
		}

		public void UpdateExternalTemperature(int value)
		{
			if (this.temperatureEffectHandler != null)
			{
				this.temperatureEffectHandler.UpdateCurrentTemperature(value);
			}
		}

		internal void SetSyncOffset(long offset)
		{
			this.stopwatch.SetSyncOffset(offset);
		}

		/// <summary>
		/// Declared async void, so callers cannot await it. Device failures are written to debug
		/// output instead of propagating.
		/// </summary>
		internal async void TriggerAction(byte[] data)
		{
			bool lockTaken = false;
			Task[] tasks;
			try
			{
				Monitor.Enter(this.locker, ref lockTaken);
				tasks = (from m in this.modules.Except(this.pausedModules)
				select this.TriggerActionModule(m, data)).ToArray<Task>();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.locker);
				}
			}
			try
			{
				await Task.WhenAll(tasks);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(ex);
			}
		}

		public void Dispose()
		{
			// Set before taking the lock, so a timer tick or color callback that enters the lock
			// afterwards sees it and returns.
			this.isDisposed = true;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(this.locker, ref lockTaken);
				this.modules.Clear();
				this.StopPreviousEffectSupport();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.locker);
				}
			}
		}

		/// <summary>
		/// Timer callback; the tick count is ignored. Each tick passes every unpaused device the
		/// live stopwatch reading.
		/// </summary>
		private async void SyncAction(long t)
		{
			bool lockTaken = false;
			Task[] tasks;
			try
			{
				Monitor.Enter(this.locker, ref lockTaken);
				List<DramRgbProLedDevice> items = this.modules.Except(this.pausedModules).ToList<DramRgbProLedDevice>();
				if (this.isDisposed)
				{
					return;
				}
				tasks = (from d in items
				select this.SyncModule(d)).ToArray<Task>();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.locker);
				}
			}
			await Task.WhenAll(tasks);
		}

		/// <summary>
		/// Called by the temperature handler with each new color, which is pushed directly to every
		/// unpaused device.
		/// </summary>
		private async void UpdateTemperatureColor(RgbColor color)
		{
			bool lockTaken = false;
			Task[] tasks;
			try
			{
				Monitor.Enter(this.locker, ref lockTaken);
				List<DramRgbProLedDevice> items = this.modules.Except(this.pausedModules).ToList<DramRgbProLedDevice>();
				if (this.isDisposed)
				{
					return;
				}
				tasks = (from d in items
				select d.SetDirectColor(color)).ToArray<Task>();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this.locker);
				}
			}
			await Task.WhenAll(tasks);
		}

		/// <summary>
		/// Nulls each field after disposing it, so repeated calls do nothing further.
		/// </summary>
		private void StopPreviousEffectSupport()
		{
			if (this.syncObject != null)
			{
				this.syncObject.Dispose();
				this.syncObject = null;
			}
			if (this.temperatureEffectHandler != null)
			{
				this.temperatureEffectHandler.Dispose();
				this.temperatureEffectHandler = null;
			}
		}

		private Task SyncModule(DramRgbProLedDevice device)
		{
			// A delegate is passed rather than a number, so the device reads the elapsed time when
			// it uses it.
			return device.Sync(() => this.stopwatch.ElapsedMilliseconds);
		}

		private const int syncTime = 1000;

		/// <summary>
		/// Replaced in the constructor by a copy of the supplied devices.
		/// </summary>
		private readonly List<DramRgbProLedDevice> modules = new List<DramRgbProLedDevice>();

		private readonly List<DramRgbProLedDevice> pausedModules = new List<DramRgbProLedDevice>();

		private readonly SyncStopwatch stopwatch = new SyncStopwatch();

		private readonly object locker = new object();

		private readonly SemaphoreSlim syncLocker = new SemaphoreSlim(1);

		private IDisposable syncObject;

		private bool isDisposed;

		private TemperatureEffectHandler temperatureEffectHandler;
	}
}
