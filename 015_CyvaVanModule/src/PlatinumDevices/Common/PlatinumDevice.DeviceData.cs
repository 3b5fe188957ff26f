using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.PlatinumDevices.Common.Classes;
using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    internal abstract partial class PlatinumDevice
    {
        /// <summary>
        /// Turns one status read into the device's sensor data: name and firmware, then per pump
        /// the liquid temperature, mode, power and speed, per fan the mode, power and speed, and
        /// the LED field. A failed read (null) gives no data. Models add their own items after
        /// these.
        /// </summary>
        protected virtual IEnumerable<DeviceCommunicationData> GetDeviceData(IncomingStateSettings settings)
        {
            var result = new List<DeviceCommunicationData>();
            if (settings == null)
            {
                return result;
            }

            CacheInternalState(settings);

            result.Add(dataFactory.CreateData(hidDevice.GetProductName(), PlatinumDeviceSensorType.DeviceName));
            result.Add(dataFactory.CreateData(
                FormatHelper.FormatFirmwareVersion(settings.FirmwareVersion, settings.FirmwareRevision),
                PlatinumDeviceSensorType.FirmwareVersion));

            foreach (var pump in settings.PumpSettings)
            {
                var pumpIndex = (PlatinumDevicePumpIndexType)pump.Index;
                result.Add(dataFactory.CreateData(pump.Temperature, PlatinumDeviceSensorType.Temperature, pumpIndex));
                result.Add(dataFactory.CreateData((byte)pump.Mode, PlatinumDeviceSensorType.PumpMode, pumpIndex));
                result.Add(dataFactory.CreateData(pump.Power, PlatinumDeviceSensorType.PumpPower, pumpIndex));
                result.Add(dataFactory.CreateData(pump.Speed, PlatinumDeviceSensorType.PumpSpeed, pumpIndex));
            }

            foreach (var fan in settings.FanSettings)
            {
                var fanIndex = (PlatinumDeviceFanIndexType)fan.Index;
                result.Add(dataFactory.CreateData((byte)fan.Mode, PlatinumDeviceSensorType.FanMode, fanIndex));
                result.Add(dataFactory.CreateData(fan.Power, PlatinumDeviceSensorType.FanPower, fanIndex));
                result.Add(dataFactory.CreateData(fan.Speed, PlatinumDeviceSensorType.FanSpeed, fanIndex));
            }

            result.Add(dataFactory.CreateData(new byte[0], PlatinumDeviceSensorType.Led));

            return result;
        }
    }
}
