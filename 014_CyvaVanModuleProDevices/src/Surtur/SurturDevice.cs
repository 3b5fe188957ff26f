using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Module.ProDevices.Common;
using CyvaVan.Module.ProDevices.Common.FanDevice;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Surtur
{
    /// <summary>
    /// Running Surtur controller; readings and LED data use two separate instance keys that share
    /// the same serial.
    /// </summary>
    internal sealed class SurturDevice : ProFanDevice, ISurturDevice
    {
        internal SurturDevice(HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator)
        : base(provider, new SurturDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            this.InstanceKey = new DeviceInstance(
                    SurturDeviceDefinition.DistinguishInfo, this.Serial);
            this.LedInstanceKey = new DeviceInstance(
                SurturDeviceDefinition.LedDistinguishInfo, this.Serial);

            // Both factories need the keys above, so the keys must be assigned first.
            this.ledDataFactory = new DeviceCommunicationDataFactory(this.LedInstanceKey, ProDevicePathTokenParser.Instance);
            this.dataFactory = new DeviceCommunicationDataFactory(this.InstanceKey, ProDevicePathTokenParser.Instance);
            // Reads the protocol last, once the keys and factories exist.
            this.ReadProtocol(this.InstanceKey.DeviceTypeInfo);
        }

        /// <summary>
        /// Yields LED data first, then temperatures, fans, autostop and voltages; callers see
        /// readings in this order.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            foreach (
                ProDeviceLedStripIndexType stripIndex in
                    ProDeviceLedStripIndexTypeHelper.GetAllLedStripIndecies())
            {
                // A fresh container is made for each strip so colours never carry over from one
                // strip to the next.
                ProDeviceLedColorContainer ledColorContainer = new ProDeviceLedColorContainer();
                foreach (DeviceCommunicationData data in this.CreateLedData(stripIndex, ledColorContainer, groupsService))
                {
                    yield return data;
                }
            }

            foreach (ProDeviceTempStateCode stateCode in 
                this.GetAllTempStateCodesFromState<ProDeviceTempStateCode>(SurturDeviceDefinition.TemperatureSensor1StateBitStart))
            {
                foreach (ProDeviceTempIndexType index in ProDeviceTempIndexTypeHelper.GetAllTempIndeciesWithExternal())
                {
                    // The description tables must hold an entry for every index and state code, or
                    // the lookup throws KeyNotFoundException.
                    DeviceSensorType sensorType = SurturSensorDescriptions.
                        TempStateCodeTypesDescriptions[index][stateCode];
                    // A null SensorType marks a combination that has no reading, and it is
                    // skipped.
                    if (sensorType.SensorType != null)
                    {
                        yield return this.dataFactory.CreateData(sensorType.SensorTypes_ConvertCode,
                        (ProDeviceSensorType)sensorType.SensorType);
                    }
                }
            }

            foreach (ProDeviceFanStateCode stateCode in 
                this.GetAllFanStateCodesFromState<ProDeviceFanStateCode>(SurturDeviceDefinition.FanState1StateBitStart))
            {
                foreach (ProDeviceFanIndexType index in ProDeviceFanIndexTypeHelper.GetAllFanIndecies())
                {
                    DeviceSensorType sensorType = SurturSensorDescriptions.
                    FanStateCodeTypesDescriptions[index][stateCode];
                    if (sensorType.SensorType != null)
                    {
                        yield return this.dataFactory.CreateData(sensorType.SensorTypes_ConvertCode,
                        (ProDeviceSensorType)sensorType.SensorType);
                    }
                }
            }

            // Only the first decoded autostop state is used; First throws if the state decodes to
            // nothing.
            ProDeviceFanStateCode fanAutostopStateCode = 
                this.GetAllFanStateCodesFromState<ProDeviceFanStateCode>(SurturDeviceDefinition.FanAutostopStateBitStart).First();
            if (fanAutostopStateCode == ProDeviceFanStateCode.Locked)
            {
                // Six fans, with two fans per fan index: fanIndex 5 maps to index 2 through 5/2.
                for (byte fanIndex = 0; fanIndex < 6; ++fanIndex)
                {
                    yield return this.dataFactory.CreateData(true, fanIndex,
                        (ProDeviceSensorType)ProDeviceFanSensorCodeTypeHelper.
                            GetProDeviceFanAutostopLockedSensorCodeBasedOnIndex((ProDeviceFanIndexType)(fanIndex/2)));
                    // The stop sensor is reported as true in both the locked and unlocked
                    // branches; only the locked flag differs.
                    yield return this.dataFactory.CreateData(true, fanIndex,
                        (ProDeviceSensorType)ProDeviceFanSensorCodeTypeHelper.GetProDeviceFanAutostopStopSensorCode());
                }
            }
            else if (fanAutostopStateCode == ProDeviceFanStateCode.Unlocked)
            {
                for (byte fanIndex = 0; fanIndex < 6; ++fanIndex)
                {
                    yield return this.dataFactory.CreateData(false, fanIndex,
                        (ProDeviceSensorType)ProDeviceFanSensorCodeTypeHelper.
                            GetProDeviceFanAutostopLockedSensorCodeBasedOnIndex((ProDeviceFanIndexType)(fanIndex/2)));
                    yield return this.dataFactory.CreateData(true, fanIndex,
                        (ProDeviceSensorType)ProDeviceFanSensorCodeTypeHelper.GetProDeviceFanAutostopStopSensorCode());
                }
            }
            
            foreach (
                ProDeviceVoltageIndexType index in
                    ProDeviceVoltageIndexTypeHelper.GetAllVoltageIndecies())
            {
                foreach (
                    DeviceCommunicationData data in
                    this.CreateVoltageData(index, SurturDeviceDefinition.VoltageStateBitStart, SurturDeviceDefinition.VoltageStateBitsLength))
                {
                    yield return data;
                }
            }
        }

        private static byte Convert(ProDeviceTempStateCode value)
        {
            return (byte)value;
        }

        private static byte Convert(ProDeviceFanStateCode value)
        {
            return (byte)value;
        }
    }
}
