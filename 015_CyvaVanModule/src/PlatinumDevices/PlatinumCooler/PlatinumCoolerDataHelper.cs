using System;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Packets;

namespace CyvaVan.Module.PlatinumDevices.PlatinumCooler
{
	internal class PlatinumCoolerDataHelper : PlatinumDeviceDataHelper
	{
		// For legacy devices (used protocol v1), watchdog (FAN0 in pwm) is only necessary if
		// something refreshing the values automatically is not present.
		private readonly int WatchdogUpdatePeriodMs = 4500;
		/// <summary>
		/// MinValue makes the first check pass at once, so the first watchdog write goes out with
		/// no delay.
		/// </summary>
		private DateTime watchdogLastSchedulingTime = DateTime.MinValue;

		public PlatinumCoolerDataHelper(PlatinumDeviceDataProcessor processor, DeviceInstance instanceKey)
			: base(processor, instanceKey)
		{

		}

		/// <summary>
		/// The watchdog runs only while a fan is in fixed PWM with fallback mode; no other mode
		/// triggers it.
		/// </summary>
		public override void UpdateTrackingValues()
		{
			// Fans. Update at regular intervals:
			if (settingsCache.FanSettings.Any(f => f.Mode == FanMode.FixedPWMWithFallback))
				ScheduleWatchdog();
		}

		private void ScheduleWatchdog()
		{
			// Pushing null on the fan/pump stream re-sends the settings at most once every 4.5 s.
			if (DateTime.Now.Subtract(watchdogLastSchedulingTime).TotalMilliseconds > WatchdogUpdatePeriodMs)
			{
				onFanPumpSettingsChanged.OnNext(null);
				watchdogLastSchedulingTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Writes the actual settings to the device and saves them to EEPROM
		/// </summary>
		public void StoreActualSettings(int atomicId)
		{
			// The settings are written to the device before the EEPROM save, so the values saved
			// are the ones just applied.
			processor.SetFanAndPumpSettings(settingsCache, atomicId);
			eepromSaver.Save(atomicId, true);
		}
	}
}
