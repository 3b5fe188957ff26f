using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Module.ProDevices.Common;
using CyvaVan.Module.ProDevices.Common.FanDevice;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Revenant
{
    /// <summary>
    /// Normal-mode unit; reports LEDs under LedInstanceKey and all other sensors under InstanceKey.
    /// </summary>
    internal sealed class RevenantDevice : ProFanDevice, IRevenantDevice
    {
        internal RevenantDevice(HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator) :
            base(provider, new RevenantDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            InstanceKey = new DeviceInstance(RevenantDeviceDefinition.DistinguishInfo, Serial);
            LedInstanceKey = new DeviceInstance(RevenantDeviceDefinition.LedDistinguishInfo, Serial);
            ledDataFactory = new DeviceCommunicationDataFactory(LedInstanceKey, ProDevicePathTokenParser.Instance);
            dataFactory = new DeviceCommunicationDataFactory(InstanceKey, ProDevicePathTokenParser.Instance);
            // Must run after InstanceKey is set, because the protocol is read by its device type
            // info.
            ReadProtocol(InstanceKey.DeviceTypeInfo);
        }
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            // Leds
            foreach (ProDeviceLedStripIndexType ledStrip in LedsManager.LedStrips)
            {
                ProDeviceLedColorContainer ledColorsArr = LedsManager.ComputeDeviceLedsColorFromFlyweightToBuffer(groupsService, ledStrip);
                // One data item per LED strip, holding the colours for that whole strip.
                yield return ledDataFactory.CreateData(ledColorsArr.AsIEnumerable().ToArray(), ProDeviceLedColorType.LedData, ledStrip);
            }
            // Temperatures
            ProDeviceTempStateCode[] tempStates = GetAllTemperaturesStates(CachedSettings.TemperatureAlertService, TempProtector.GetSensorSafetyValue);
            foreach (ProDeviceTempIndexType tempInd in CachedSettings.DeviceBaseModifyService.TempSensors)
            {
                // Assumes every configured sensor index is within the state array returned above.
                yield return dataFactory.CreateData((byte)tempStates[(int)tempInd], ProDeviceSensorType.TempState, tempInd);
            }
            // CPU temperature only if device has internal sensor. Get last temperature value.
            if (LedsManager.IsInternalSensorInitialized)
            {
                yield return dataFactory.CreateData(GetTemperature(ProDeviceTempSensorType.CpuBuiltInTempSensor), ProDeviceSensorType.TempValue, ProDeviceTempIndexType.TempSensor_Cpu);
            }
            if (GetIsExternalTempSensorExist())
            {
                yield return dataFactory.CreateData(GetTemperature(ProDeviceTempSensorType.External), ProDeviceSensorType.TempValue, ProDeviceTempIndexType.TempSensor_External);
            }
            // Fans
            ProDeviceFanStateCode[] allfanState = GetAllFansStates(CachedSettings.FanAlertService, TempProtector.GetShutdownSafetyValues());
            foreach (ProDeviceFanIndexType fanInd in CachedSettings.DeviceBaseModifyService.FanHeaders)
            {
                ProDeviceFanStateCode fanState = allfanState[(int)fanInd];
                // A fan not in the Ok state reports its state and a value of 0 instead of its
                // percent reading.
                if (fanState != ProDeviceFanStateCode.Ok)
                {
                    yield return dataFactory.CreateData(fanState, ProDeviceSensorType.FanState, fanInd);
                    yield return dataFactory.CreateData((byte)0, ProDeviceSensorType.FanValue, fanInd);
                }
                else
                {
                    yield return dataFactory.CreateData(GetAlertAndSafetyRangePercents(fanState, fanInd), ProDeviceSensorType.FanValue, fanInd);
                }
            }
            //Voltages
            byte[] voltages = GetVoltages();
            foreach (ProDeviceVoltageIndexType voltInd in CachedSettings.DeviceBaseModifyService.Voltages)
            {
                // The voltage array is indexed by enum value, so it must cover every configured
                // voltage index.
                yield return dataFactory.CreateData(voltages[(int)voltInd], ProDeviceSensorType.VoltageValue, voltInd);
            }
            // serial number
            yield return dataFactory.CreateData(SerialNumber, ProDeviceSensorType.FwSerialNum);
            // fw version
            yield return dataFactory.CreateData(HardMajorVersion, ProDeviceSensorType.HwMajorVersion);
            yield return dataFactory.CreateData(HardMinorVersion, ProDeviceSensorType.HwMinorVersion);
            yield return dataFactory.CreateData(SoftMajorVersion, ProDeviceSensorType.FwMajorVersion);
            yield return dataFactory.CreateData(SoftMinorVersion, ProDeviceSensorType.FwMinorVersion);
        }
        /// <summary>
        /// These casts give the raw byte of a state code.
        /// </summary>
        private static byte GetValue(ProDeviceTempStateCode value)
        {
            return (byte)value;
        }
        private static byte GetValue(ProDeviceFanStateCode value)
        {
            return (byte)value;
        }
    }
}
