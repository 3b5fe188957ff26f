/*
 * Holds colour strings; the list is created in the constructor and cannot be replaced from
 * outside.
 */
using System.Collections.Generic;

namespace CyvaVan.DeviceCache.Items.Settings.DirectLight
{
    public class DirectLightSet
    {
        public DirectLightSet()
        {
            Colors = new List<string>();
        }

        public List<string> Colors { get; private set; }
    }
}
