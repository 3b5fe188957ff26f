/*
 * Creates the one shared path-token parser for these devices. The sealed class and private
 * constructor leave Instance as the only object. Its codes combine the two common enums with eight
 * types covering sensor, controller, LED strip, firmware progress, LED group, fan, temperature and
 * voltage indexes, in that order.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using System;

namespace CyvaVan.Common.Shared.DataSerialization.ProDevices
{
    public sealed class ProDevicePathTokenParser : BaseDevicePathTokenParser
    {
        /// <summary>
        /// The product of all the value counts, including the two common enums, must fit in a long,
        /// or EncodeIndexes overflows silently.
        /// </summary>
        private static Type[] allTypes =
        {
           typeof(ProDeviceSensorType),
           typeof(ProDeviceControllerType),
           typeof(ProDeviceLedStripIndexType),
           typeof(ProDeviceFirmwareUpdateProgressType),
           typeof(ProDeviceLedGroupIndexType),
           typeof(ProDeviceFanIndexType),
           typeof(ProDeviceTempIndexType),
           typeof(ProDeviceVoltageIndexType)
        };

        static ProDevicePathTokenParser()
        {
            Instance = new ProDevicePathTokenParser();
        }

        public static ProDevicePathTokenParser Instance { get; private set; }

        private ProDevicePathTokenParser()
            : base(allTypes)
        {
        }
    }
}
