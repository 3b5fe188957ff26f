/*
 * Drives the OCP switch of a Flextronics device: on creation the saved flag is loaded and pushed
 * to the device. After that, each change that settles for the throttle window is applied to the
 * device and saved.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using System.Reactive.Linq;

namespace CyvaVan.Core.ViewModels.PSU.OCPPages
{
	public sealed class FlextronicsCommonOCPPageViewModel : PSUOCPPageViewModelBase<FlextronicsDeviceViewModel>
	{
		public FlextronicsCommonOCPPageViewModel(FlextronicsDeviceViewModel device, IAppCommonServices services) : base(device, "PSUExpandedTileTitle.MultiRailMode", services)
		{
			// Restoring before subscribing keeps the loaded value off the subject, so it is not
			// saved straight back.
			RestoreState();
			OCPEnabledObservable.Throttle( ThrottleTimeSpan ).Subscribe( OnSetOCPEnabled );
		}

		public override PSUOCPPageInstance InstanceKey
		{
			get
			{
				PSUOCPPageInstance instance = base.InstanceKey;
				// Index -1 gives this page a settings key distinct from the base default of 0.
				instance.PageIndex = -1;
				return instance;
			}
		}

		protected override void DoRestoreStateDeviceSpecific(PSUOCPSettings settings)
		{
			Device.SetOCPEnabled(settings.EnableOCP);
		}

		private void OnSetOCPEnabled(bool value)
		{
			Device.SetOCPEnabled(value);
			SaveState();
		}
	}
}
