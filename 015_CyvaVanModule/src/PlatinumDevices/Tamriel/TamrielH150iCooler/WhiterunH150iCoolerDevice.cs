/*
 * A subclass with no behaviour of its own that inherits the H150i variable-speed pump logic and
 * ColorWarp LED factory. Its constructor just forwards to the base. Its Create builds an H150iXT
 * data processor, which the constructor accepts as a PlatinumCooler processor, together with a
 * PlatinumCooler data helper, and returns this type.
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
using CyvaVan.Module.PlatinumDevices.PlatinumXTH150iCooler;

namespace CyvaVan.Module.PlatinumDevices.Tamriel.TamrielH150iCooler
{
    /// <summary>
    /// Represents a Elmetec AIO device with key 'WhiterunH150i'
    /// </summary>
    internal class WhiterunH150iCoolerDevice : TamrielH150iCoolerDevice
    {
        public WhiterunH150iCoolerDevice(DeviceInstance deviceInstance, HidSharp.HidDevice hidDevice, PlatinumCoolerDataProcessor processor, PlatinumDeviceDataHelper helper)
            : base(deviceInstance, hidDevice, processor, helper)
        {
        }

        /// <summary>
        /// Uses 'new' to hide the inherited Create. Calling Create through the base type's name
        /// builds a base-type device rather than this one.
        /// </summary>
        public static new WhiterunH150iCoolerDevice Create(DeviceInstance deviceInstance, HidSharp.HidDevice hidDevice)
        {
            var processor = new H150iXTCoolerDataProcessor(deviceInstance, hidDevice);
            var dataHelper = new PlatinumCoolerDataHelper(processor, deviceInstance);

            return new WhiterunH150iCoolerDevice(deviceInstance, hidDevice, processor, dataHelper);
        }
    }
}
