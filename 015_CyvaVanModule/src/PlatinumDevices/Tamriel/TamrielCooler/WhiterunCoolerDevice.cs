/*
 * Adds no behaviour of its own. It inherits the variable-speed pump handling and the ColorWarp LED
 * factory from the Tamriel cooler. Its constructor only forwards to the base, and its Create
 * builds the same PlatinumCooler processor and data helper but returns this type.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Tamriel.Common;
using CyvaVan.Module.PlatinumDevices.Tamriel.Led;
using CyvaVan.Module.PlatinumCooler.Led;
using CyvaVan.Module.PlatinumDevices.PlatinumCooler;

namespace CyvaVan.Module.PlatinumDevices.Tamriel.TamrielCooler
{
    /// <summary>
    /// Represents a Elmetec AIO device with key 'Whiterun'
    /// </summary>
    internal class WhiterunCoolerDevice : TamrielCoolerDevice
    {
        public WhiterunCoolerDevice(DeviceInstance deviceInstance, HidSharp.HidDevice hidDevice, PlatinumCoolerDataProcessor processor, PlatinumDeviceDataHelper helper)
            : base(deviceInstance, hidDevice, processor, helper)
        {
        }

        /// <summary>
        /// Marked 'new' to hide the inherited Create. A call made through the base type's name
        /// would build a base-type device instead.
        /// </summary>
        public static new WhiterunCoolerDevice Create(DeviceInstance deviceInstance, HidSharp.HidDevice hidDevice)
        {
            var processor = new PlatinumCoolerDataProcessor(deviceInstance, hidDevice);
            var dataHelper = new PlatinumCoolerDataHelper(processor, deviceInstance);

            return new WhiterunCoolerDevice(deviceInstance, hidDevice, processor, dataHelper);
        }
    }
}
