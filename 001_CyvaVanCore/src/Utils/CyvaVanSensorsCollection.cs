/*
 * Sensor collection kept sorted by CompareTo, in which a newly added sensor replaces an equal one
 * that is already stored. It also offers lookup by parent device instance.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.Shared.Logger;

namespace CyvaVan.Core.Utils
{
	public class CyvaVanSensorsCollection : CyvaVanSortedCollection<ISensorViewModel>
	{
		public List<ISensorViewModel> GetSensors(DeviceInstance instance)
		{
			return Data.Where(d => d.ParentDevice.InstanceKey == instance).ToList();
		}

		/// <summary>
		/// Matches by CompareTo rather than by reference, so an equal but distinct object removes
		/// the stored one.
		/// </summary>
		public bool Remove(ISensorViewModel item)
		{
			var cachedDataItem = Data.FirstOrDefault(d => d.CompareTo(item) == 0);
			return cachedDataItem != null && Data.Remove(cachedDataItem);
		}

		/// <summary>
		/// An identical reference is refused; otherwise any equal stored item is removed so the new
		/// one takes its place.
		/// </summary>
		protected override bool CanAdd(ISensorViewModel item)
		{
			if(!base.CanAdd(item))
			{
				return false;
			}

			var cachedDataItem = Data.FirstOrDefault(d => d.CompareTo(item) == 0);
			
			if (Object.ReferenceEquals(item, cachedDataItem))
			{
				return false;
			}
			else
			{
				this.Data.Remove(cachedDataItem);
				return true;
			}
		}
	}
}
