/*
 * Serializable pairing of two sensor instances, the second stored as Temp.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class GroupSetting
    {
        public SensorInstance Instance { get; set; }

        public SensorInstance Temp { get; set; }
    }
}
