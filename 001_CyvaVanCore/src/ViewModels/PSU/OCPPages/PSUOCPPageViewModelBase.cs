/*
 * Base for pages with an OCP on/off flag. The OCPEnabled setter does three things in turn: it
 * raises change notification, calls a per-type hook and pushes the value into a subject that
 * derived classes can subscribe to. Settings are read and written through the app settings service
 * under InstanceKey. RestoreState loads them quietly and hands them to the derived class, and
 * SaveState writes the current flag back. A profile change reloads the flag through the setter, so
 * subscribers see it too.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Interfaces;

namespace CyvaVan.Core.ViewModels.PSU.OCPPages
{
	public abstract class PSUOCPPageViewModelBase<T> : PSUPageViewModelBase, IPSUOCPPageViewModel, IReactProfileChanging where T : PSUDeviceViewModelBase
	{

		private readonly Subject<bool> ocpEnabledSubject = new Subject<bool>();

		private bool displayEnabled = true;
		private bool ocpEnabled;

		public PSUOCPPageViewModelBase(T device, string displayNameKey, IAppCommonServices services) : base(device, displayNameKey)
		{
			Device = device;
			Services = services;
		}

		public virtual PSUOCPPageInstance InstanceKey
		{
			// The default key is built from the device instance key, the parent device name and
			// page index 0. Overrides may alter the index.
			get { return new PSUOCPPageInstance(Device.InstanceKey, ParentDevice.DeviceName, 0); }
		}

		public bool DisplayEnabled
		{
			get { return displayEnabled; }
			set { Set(() => DisplayEnabled, ref displayEnabled, value); }
		}
		public bool OCPEnabled
		{
			get { return ocpEnabled; }
			set
			{
				Set(() => OCPEnabled, ref ocpEnabled, value);
				OnOCPEnabledChanged(value);
				// Fires last, so a subscriber that saves state reads the new value through
				// CreateOCPSetting.
				ocpEnabledSubject.OnNext(value);
			}
		}

		protected T Device { get; private set; }

		protected IObservable<bool> OCPEnabledObservable
		{
			get { return ocpEnabledSubject; }
		}

		protected IAppCommonServices Services { get; private set; }

		public virtual void OnProfileChange(string s)
		{
			PSUOCPSettings settings = Services.AppSettings.GetOCPSettings( InstanceKey );
			// Uses the setter, so subscribers (the Flextronics page, for example) apply and save
			// the reloaded value.
			OCPEnabled = settings.EnableOCP;
		}

		protected void SaveState()
		{
			PSUOCPSettings setting = CreateOCPSetting();
			Services.AppSettings.SaveOCPSettings(setting);
		}

		protected virtual void OnOCPEnabledChanged(bool value) { }

		protected virtual PSUOCPSettings CreateOCPSetting()
		{
			return new PSUOCPSettings { Instance = InstanceKey, EnableOCP = OCPEnabled };
		}

		protected void RestoreState()
		{
			PSUOCPSettings settings = Services.AppSettings.GetOCPSettings(InstanceKey);

			// Writes the field, not the property, so no notification or subject event fires during
			// restore.
			ocpEnabled = settings.EnableOCP;
			DoRestoreStateDeviceSpecific(settings);
		}

		protected abstract void DoRestoreStateDeviceSpecific(PSUOCPSettings settings);

		/// <summary>
		/// A throttle over this span lets a value through only after 200 ms with no further change,
		/// and only the last value passes.
		/// </summary>
		protected readonly TimeSpan ThrottleTimeSpan = TimeSpan.FromMilliseconds(200);
	}
}
