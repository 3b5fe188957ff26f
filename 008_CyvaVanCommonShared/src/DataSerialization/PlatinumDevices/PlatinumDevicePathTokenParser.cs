/*
 * Creates the one shared path-token parser for these devices. It combines the two common enums
 * with five types: sensor, command, fan index, pump index and GPU status. Digit order follows the
 * array, so codes stay valid only while that order stays fixed.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using System;

namespace CyvaVan.Common.Shared.DataSerialization.PlatinumDevices
{
    public class PlatinumDevicePathTokenParser : BaseDevicePathTokenParser
    {
        private static Type[] allTypes =
        {
            typeof(PlatinumDeviceSensorType),
            typeof(PlatinumDeviceCommandType),
            typeof(PlatinumDeviceFanIndexType),
            typeof(PlatinumDevicePumpIndexType),
            typeof(PlatinumDeviceGPUStatus),
        };

        static PlatinumDevicePathTokenParser()
        {
            Instance = new PlatinumDevicePathTokenParser();
        }

        public static PlatinumDevicePathTokenParser Instance { get; private set; }

        private PlatinumDevicePathTokenParser()
            : base(allTypes)
        {
        }
    }
}
