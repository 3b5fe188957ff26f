/*
 * Common base for PSU tile pages. It holds the parent device and a localization name key. Pages
 * are ordered by a unique identifier built from the page's order index and the parent device's own
 * identifier.
 */
using System;
using CyvaVan.Core.ViewModels.Interfaces;
using GalaSoft.MvvmLight;

namespace CyvaVan.Core.ViewModels.PSU
{
	public abstract class PSUPageViewModelBase : ObservableObject, IPSUTileViewModel
	{
		private readonly PSUDeviceViewModelBase parentDevice;

		private string nameKey;

		protected PSUPageViewModelBase(PSUDeviceViewModelBase parent, string displayNameKey)
		{
			parentDevice = parent;
			NameKey = displayNameKey;
		}

		public string NameKey
		{
			get { return nameKey; }
			set { Set(() => NameKey, ref nameKey, value); }
		}

		protected PSUDeviceViewModelBase ParentDevice
		{
			get { return parentDevice; }
		}

		public int CompareTo(IPSUTileViewModel other)
		{
			if(other == null)
			{
				// A null other counts as smaller, so this page sorts after it.
				return 1;
			}
			return GetUniqueIdentifier().CompareTo(other.GetUniqueIdentifier());
		}

		public UniqueIdentifier GetUniqueIdentifier()
		{
			return DoGetUniqueIdentifier();
		}

		protected virtual UniqueIdentifier DoGetUniqueIdentifier()
		{
			// The two middle arguments are passed as null; the parent identifier comes last.
			return new UniqueIdentifier(PSUPagesOrderDefinitions.GetDeviceOrderIndex(this), null, null, parentDevice.GetUniqueIdentifier());
		}

		protected enum SensorType
		{
			VoltageSensor,
			CurrentSensor,
			PowerSensor
		}
	}
}
