/*
 * Reports the battery charge level from the SDK, plus a power-status byte taken from the Windows
 * GetSystemPowerStatus call. Only level sensors are read. Of those, only sensors whose name
 * mentions battery or charge are kept, and they are renamed "Battery". After the sensors, one
 * status record is appended.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.Common;

namespace CyvaVan.Module.CpuIdDevice.Devices
{
    internal class BatteryDevice : BaseCpuIdDevice
    {
        private const string BatterySerial = "BATTERY";

        public BatteryDevice(ICpuIdRemote cpuidsdk, int index)
            : base(cpuidsdk, index, "battery")
        {
            // This replaces the index-based instance built by the base with a fixed serial, so
            // every battery index reports under the same identity.
            deviceInstance = new DeviceInstance("battery", "1b1c", BatterySerial);
        }

        protected override IEnumerable<int> SensorClasses
        {
            get
            {
                yield return sdk.SensorClassLevel;
            }
        }

        protected override bool PostProcess(int sensorIndex, int sensorClass, ref int sensorId, ref string sensorName, ref float sensorValue)
        {
            if (sensorClass == sdk.SensorClassLevel)
            {
                // The match is a case-insensitive substring test, so any name containing "battery"
                // or "charge" is kept.
                if (sensorName.IndexOf("battery", StringComparison.InvariantCultureIgnoreCase) >= 0 || sensorName.IndexOf("charge", StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    sensorName = SensorNameBatteryCharge;
                    return true;
                }

                // Level sensors with any other name are dropped.
                return false;
            }

            return base.PostProcess(sensorIndex, sensorClass, ref sensorId, ref sensorName, ref sensorValue);
        }

        protected override void CustomCollectData(IList<DeviceCommunicationData> collection)
        {
            base.CustomCollectData(collection);

            var powerStatus = new SystemPowerStatus();
            // The call's return value is not checked before the fields are used.
            GetSystemPowerStatus(ref powerStatus);
            var isConnectedToPower = powerStatus.ACLineStatus == 1;
            // Bit value 8 of BatteryFlag marks charging, and ACLineStatus 1 means AC power is
            // online. Charging takes precedence. For example, ACLineStatus 1 with BatteryFlag 8
            // gives Charging, ACLineStatus 1 without that bit gives WorkOnAc, and anything else
            // stays WorkOnBattery.
            var isCharging = (powerStatus.BatteryFlag & 8) != 0;
            var batteryStatus = BatteryStatus.WorkOnBattery;
            if (isCharging)
            {
                batteryStatus = BatteryStatus.Charging;

            } else if (isConnectedToPower)
            {
                batteryStatus = BatteryStatus.WorkOnAc;
            }

            // The status is sent as a single byte holding the enum value.
            collection.Add(new DeviceCommunicationData(deviceInstance, CpuIdDevicePathTokenParser.Instance.CreateToken(CpuIdDeviceSensorType.BatteryStatus), new[] { (byte)batteryStatus }));
        }

        [DllImport("kernel32.dll", EntryPoint = "GetSystemPowerStatus", SetLastError = true)]
        private static extern bool GetSystemPowerStatus(ref SystemPowerStatus systemPowerStatus);

        /// <summary>
        /// Field order and sizes mirror the Win32 SYSTEM_POWER_STATUS structure that the call
        /// fills, so they must not be reordered or resized.
        /// </summary>
        public struct SystemPowerStatus
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public int BatteryLifeTime;
            public int BatteryFullLifeTime;
        }
    }
}
