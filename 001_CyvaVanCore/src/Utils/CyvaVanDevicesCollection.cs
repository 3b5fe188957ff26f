/*
 * Renumbers devices that share a sensor-prefix name each time an item is added, before the base
 * add runs. A single match in Data gets DeviceNumber 0, which SensorHelper shows with no "#n"
 * part; two or more matches get 1, 2, 3 in Data order.
 */
namespace CyvaVan.Core.Utils
{
    using System.Collections.Generic;
    using System.Linq;
    using CyvaVan.Core.ViewModels;

    public class CyvaVanDevicesCollection<T> : CyvaVanSortedCollection<T>
        where T : DeviceViewModelBase
    {
        public override void OnItemAdd(T item)
        {
            List<T> devsFound = this.Data.Where(d => d.DeviceNameForSensorPrefix == item.DeviceNameForSensorPrefix).ToList();
            if (devsFound.Count == 1)
            {
                var first = devsFound[0];
                first.DeviceNumber = 0;
            }

            if (devsFound.Count > 1)
            {
                for (int i = 0; i < devsFound.Count; i++)
                {
                    var dev = devsFound[i];
                    dev.DeviceNumber = i + 1;
                }
            }

            base.OnItemAdd(item);
        }
    }
}
