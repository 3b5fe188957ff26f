/*
 * Keeps fan, sensor and device settings in step with the active profile. A profile key from the
 * settings' ProfileChange stream drives OnProfileChanged. For built-in profiles it first rewrites
 * fan modes, then resets every sensor before devices react, and finally informs the alert service.
 * When the alert state returns to Normal, the current profile is reapplied to devices. Devices
 * added to the pool get their sensors' unsaved settings saved. All these paths read the shared
 * SensorViewModelPool.Instance list.
 */
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Fans;

using System;
using System.Linq;
using System.Reactive.Linq;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Core.ViewModels.PSU;

namespace CyvaVan.Core.Services
{
	public class ProfileService
	{
		private readonly IAppCommonServices services;
		private readonly DeviceViewModelsPool devicesPool;
		private readonly AlertStateService alertStateService;

		/// <summary>
		/// The visitor has no fields, so one instance serves every traversal.
		/// </summary>
		private readonly ISensorViewModelVisitor profileSettingsVisitor = new SensorProfileSettingsVisitor();
		private CyvaVan.Common.Shared.Logger.ILog logger;

		public ProfileService(IAppCommonServices appCommonServices, DeviceViewModelsPool deviceViewModelsPool, AlertStateService alertService)
		{
			logger = this.CreateLogger();
			logger.Trace("ProfileService.ctor+");
			this.services = appCommonServices;
			this.devicesPool = deviceViewModelsPool;
			this.alertStateService = alertService;

			this.services.AppSettings.ProfileChange.Subscribe(OnProfileChanged);
			// Only a transition to Normal reapplies the current profile; other alert states are
			// filtered out.
			this.alertStateService.StateObservable.Where((s) => s == AlertStateService.ApplicationState.Normal)
				.Subscribe(_ => RestoreCurrentProfile());
		 
			devicesPool.Devices.CollectionChanged += DeviceAppearingHandler;
			logger.Trace("ProfileService.ctor-");
		}

		public void SaveProfileSettings()
		{
			logger.Trace("SaveProfileSettings");
			var sensors = SensorViewModelPool.Instance.Sensors.Data;
			foreach (var sensor in sensors)
			{
				sensor.Accept(profileSettingsVisitor);
			}
		}

		private void DeviceAppearingHandler(Object o, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			logger.Trace("DeviceAppearingHandler");
			// Only additions matter; removals, moves and resets are ignored.
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				var sensors = SensorViewModelPool.Instance.Sensors.Data;
				// Matches by ParentDevice, so only sensors already in the sensor pool when the
				// device arrives are visited here.
				foreach (var sensor in sensors.Where(s => e.NewItems.Contains(s.ParentDevice)))
				{
					sensor.Accept(profileSettingsVisitor);
				}

				// Power supplies also receive the current profile at once; other new devices wait
				// for the next profile change or restore.
				foreach (var psu in e.NewItems.OfType<PSUDeviceViewModelBase>())
				{
					psu.OnProfileChange(this.services.AppSettings.CurrentProfile);
				}
			}
		}

		private void RestoreCurrentProfile()
		{
			logger.Trace("RestoreCurrentProfile");

			var devices = this.devicesPool.Devices.OfType<IReactProfileChanging>();
			foreach (var device in devices)
			{
				device.OnProfileChange(this.services.AppSettings.CurrentProfile);
			}
		}

		void OnProfileChanged(string profileKey)
		{
			logger.Trace("OnProfileChanged+");

			var profileSetting = this.services.AppSettings.GetProfileSetting(profileKey);

			// NOTE: We need to reset fan settings to be sure that no lingering settings exist
			// that would cause weird behaviour on profile change (e.g. quiet profile starts
			// to run in performance mode)
			if (profileSetting.Type != ProfileType.Custom)
			{
				var settings = new System.Collections.Generic.List<ConfigurableFanSetting>();

				foreach (var fanSensor in SensorViewModelPool.Instance.Sensors.Data.OfType<ConfigurableFanSensorViewModel>())
				{
					var fanSettings = fanSensor.CurrentFanSettings;
					fanSettings.FanMode = fanSensor.GetFanModeForBuiltInProfile();

					settings.Add(fanSettings);
				}

				// Saved as one batch after the loop rather than per fan.
				this.services.AppSettings.SaveFanSettingsBatch(settings);
			}

			// NOTE: Sensors (e.g. fans) are common for all cooling devices.
			// That's why they need to set their profile parameters first

			foreach (var sensor in SensorViewModelPool.Instance.Sensors.Data)
			{
				sensor.ResetProfileSettings();
			}


			var devices = this.devicesPool.Devices.OfType<IReactProfileChanging>();
			foreach (var device in devices)
			{
				device.OnProfileChange(profileKey);
			}


			// Runs last, after sensors and devices have taken the new profile.
			this.alertStateService.RestoreOnProfileChanged(profileKey);
			logger.Trace("OnProfileChanged-");
		}
	}
}
