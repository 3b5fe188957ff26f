/*
 * Orders sensor view models through their own CompareTo. Any pair in which either object is not an
 * ISensorViewModel compares as equal (0).
 */
using System.Collections;
using CyvaVan.Core.ViewModels.Sensors;

namespace CyvaVan.Core.ViewModels.Comparers
{
    internal class SensorViewModelComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x is ISensorViewModel && y is ISensorViewModel)
            {
                return ((x as ISensorViewModel).CompareTo(y as ISensorViewModel));
            }
            return 0;
        }
    }
}
