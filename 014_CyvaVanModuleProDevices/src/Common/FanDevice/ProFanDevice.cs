/*
 * Shared base for fan-controller devices. It turns fan-controller readings into
 * DeviceCommunicationData records, and turns incoming control and temperature records into writes.
 * ExtDataReader and ExtDataWriter are the same dataProcessor object seen through two interfaces.
 * GetFanDeviceData reads the temperature and fan state arrays first, then asks for values only on
 * ports those states mark usable. External temperatures arrive either in a record naming a fan, or
 * through UpdateExternalTemperature, which finds each active fan's group and pushes that group's
 * temperature to the fan.
 */
namespace CyvaVan.Module.ProDevices.Common.FanDevice
{
    using System;
    using System.Collections.Generic;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Utils;

    /// <summary>
    /// ProFanDevice class.
    /// </summary>
    internal abstract class ProFanDevice : ProDevice
    {
        /// <summary>
        /// Data factory.
        /// </summary>
        protected DeviceCommunicationDataFactory dataFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProFanDevice"/> class.
        /// </summary>
        /// <param name="provider"><see cref="IProDevicesProviderBase"/> as provider.</param>
        /// <param name="dataProcessor"><see cref="ProDeviceDataProcessor"/> as dataProcessor.</param>
        /// <param name="communicator"><see cref="IProDeviceCommunicationProvider"/> as communicator.</param>
        protected ProFanDevice(IProDevicesProviderBase provider, ProDeviceDataProcessor dataProcessor, IProDeviceCommunicationProvider communicator)
            : base(provider, dataProcessor, communicator)
        {
        }

        /// <summary>
        /// Gets InstanceKey.
        /// </summary>
        public DeviceInstance InstanceKey { get; protected set; }

        /// <summary>
        /// Gets ExtDataReader.
        /// </summary>
        public IProFanDeviceDataReader ExtDataReader
        {
            // The as cast yields null when the processor lacks the interface, and the calls below
            // then throw a null reference on first use; the processor passed in must implement
            // both the reader and the writer interface.
            get { return this.dataProcessor as IProFanDeviceDataReader; }
        }

        /// <summary>
        /// Gets ExtDataWriter.
        /// </summary>
        public IProFanDeviceDataWriter ExtDataWriter
        {
            get { return this.dataProcessor as IProFanDeviceDataWriter; }
        }

        /// <summary>
        /// The colour of each LED group of both strips, as the group settings give it. Nothing is
        /// produced without a groups service.
        /// </summary>
        protected IEnumerable<DeviceCommunicationData> GetLedColorData(IGroupsService groupsService)
        {
            // Checked when enumeration starts, since this is an iterator: a null service gives an
            // empty sequence rather than an exception.
            if (groupsService == null)
            {
                yield break;
            }

            // Records come strip by strip, covering every strip enum value, then every group
            // container the settings give for that strip.
            foreach (var ledIndex in EnumsUtil.GetAllValuesEnum<ProDeviceLedStripIndexType>())
            {
                foreach (var container in this.GetColorContainerData(groupsService, ledIndex))
                {
                    yield return this.ledDataFactory.CreateData(container.RgbColor.ToByteArray(), ProDeviceSensorType.LedColor, container.LedStripIndex, container.LedGroupIndex);
                }
            }
        }

        /// <summary>
        /// Readings of the fan controller through the data reader: the temperature port states and
        /// the value of each port with a sensor, the fan port states and the speed of each fan that
        /// is connected, the voltage rails, then versions, protocol and connection state.
        /// </summary>
        protected IEnumerable<DeviceCommunicationData> GetFanDeviceData()
        {
            var tempState = this.ExtDataReader.ReadTempState();
            // The whole state array goes out as one record, each code narrowed to a byte. In the
            // loop, array position i is cast to temperature index i.
            yield return this.dataFactory.CreateData(Array.ConvertAll(tempState, state => (byte)state), ProDeviceSensorType.TempState);
            for (var i = 0; i < tempState.Length; i++)
            {
                // Only ports with a sensor are queried; for example, states [AVAILABLE, other,
                // AVAILABLE] lead to temperature reads for ports 0 and 2 only.
                if (tempState[i] == ProDeviceTempStateCode.TEMP_SENSOR_STATE_AVAILABLE)
                {
                    yield return this.dataFactory.CreateData(this.ExtDataReader.ReadTempValue((ProDeviceTempIndexType)i), ProDeviceSensorType.Temperature, (ProDeviceTempIndexType)i);
                }
            }

            var fanState = this.ExtDataReader.ReadFanState();
            yield return this.dataFactory.CreateData(Array.ConvertAll(fanState, state => (byte)state), ProDeviceSensorType.FansState);
            // Same pattern for fans: position i in the state array is cast to fan index i, and
            // only 3-pin or 4-pin fans are asked for a speed.
            for (var i = 0; i < fanState.Length; i++)
            {
                // A fan still being detected has no speed to report yet.
                if (fanState[i] == ProDeviceFanStateCode.FAN_STATE_3PIN || fanState[i] == ProDeviceFanStateCode.FAN_STATE_4PIN)
                {
                    yield return this.dataFactory.CreateData(this.ExtDataReader.ReadFanSpeed((ProDeviceFanIndexType)i), ProDeviceSensorType.FanSpeed, (ProDeviceFanIndexType)i);
                }
            }

            // Voltages are not gated by any state; every voltage enum value is read on each pass.
            foreach (var voltageIndex in EnumsUtil.GetAllValuesEnum<ProDeviceVoltageIndexType>())
            {
                yield return this.dataFactory.CreateData(this.ExtDataReader.ReadVoltageValue(voltageIndex), ProDeviceSensorType.Voltage, voltageIndex);
            }

            // These last four records need no device query here; protocol and State are narrowed
            // to a byte.
            yield return this.dataFactory.CreateData(this.FirmwareVersion, ProDeviceSensorType.FirmwareVersion);
            yield return this.dataFactory.CreateData(this.BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
            yield return this.dataFactory.CreateData((byte)this.protocol, ProDeviceSensorType.Protocol);
            yield return this.dataFactory.CreateData((byte)this.State, ProDeviceSensorType.ConnectionState);
        }

        /// <summary>
        /// SetAllFanSpeeds100Percents.
        /// </summary>
        public void SetAllFans100Percents()
        {
            // The states are read once. Power 100 is then written to every listed fan not marked
            // unavailable, including fans still detecting. Each write goes out only if the
            // processor's commands cache accepts that buffer for that fan.
            var state = this.ExtDataReader.ReadFanState();
            var items = this.GetEnumValues<ProDeviceFanIndexType>(6);
            foreach (var item in items)
            {
                if (state[(int)item] != ProDeviceFanStateCode.FAN_STATE_UNAVAILABLE)
                {
                    this.ExtDataWriter.WriteFanPower(item, 100);
                }
            }
        }

        /// <summary>
        /// ProcessControlData.
        /// </summary>
        /// <param name="data"><see cref="DeviceCommunicationData"/> as data.</param>
        public override void ProcessControlData(DeviceCommunicationData data)
        {
            base.ProcessControlData(data);

            var parser = ProDevicePathTokenParser.Instance;
            var token = data.DevicePathToken;
            var rawData = data.Data;

            // Both indices are parsed from the same token before the controller type is known;
            // each case uses only the indices it needs.
            ProDeviceFanIndexType fanIndex = parser.GetEnumValue<ProDeviceFanIndexType>(token);
            ProDeviceTempIndexType tempIndex = parser.GetEnumValue<ProDeviceTempIndexType>(token);
            switch (parser.GetEnumValue<ProDeviceControllerType>(token))
            {
                // Each pair of controller types maps to one write: a power byte, a target speed
                // decoded as UInt16, or a curve preset that also needs the temperature index.
                case ProDeviceControllerType.FanPower:
                case ProDeviceControllerType.FanFixedDutyControlType:
                    this.ExtDataWriter.WriteFanPower(fanIndex, ByteDataDeserializer.ConvertByteFromBytes(rawData));
                    break;
                case ProDeviceControllerType.FanSpeed:
                case ProDeviceControllerType.FanFixedRpmControlType:
                    this.ExtDataWriter.WriteFanSpeed(fanIndex, ByteDataDeserializer.ConvertUInt16FromBytes(rawData));
                    break;
                case ProDeviceControllerType.PresetFanSpeedTemp:
                case ProDeviceControllerType.PresetDataControlType:
                    this.ExtDataWriter.WriteFanCurve(tempIndex, fanIndex, ByteDataDeserializer.ConvertFanSpeedTempPresetDataFromBytes(rawData));
                    break;
                case ProDeviceControllerType.FanDetectionType:
                    // The detection type is the first payload byte cast straight to the enum; any
                    // other bytes are ignored.
                    this.ExtDataWriter.WriteFanDetectionType(fanIndex, (ProDeviceFanDetectionType)rawData[0]);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ProcessExternalTemperatureData.
        /// </summary>
        /// <param name="data"><see cref="DeviceCommunicationData"/> as data.</param>
        public override void ProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            base.ProcessExternalTemperatureData(data);
            // Payload layout: byte 0 is the fan index, byte 1 is a flag where any non-zero value
            // means enabled, and byte 2 is the temperature. For example, [2, 1, 40] writes 40 to
            // fan 2 (the builder sends 4000), while [2, 0, 40] or an unavailable fan 2 writes
            // nothing.
            if (ProDevicePathTokenParser.Instance.GetEnumValue<ExternalTemperatureSetting>(data.DevicePathToken) == ExternalTemperatureSetting.Fan)
            {
                var fanState = this.ExtDataReader.ReadFanState();
                if (fanState[data.Data[0]] != ProDeviceFanStateCode.FAN_STATE_UNAVAILABLE)
                {
                    if (Convert.ToBoolean(data.Data[1]))
                    {
                        this.UpdateExternalTemperatureFan((ProDeviceFanIndexType)data.Data[0], data.Data[2]);
                    }
                }
            }
        }

        /// <summary>
        /// UpdateExternalTemperature.
        /// </summary>
        public override void UpdateExternalTemperature()
        {
            base.UpdateExternalTemperature();
            // Unlike SetAllFans100Percents, this skips fans still detecting as well as unavailable
            // ones; every other code, unknown ones included, falls to default and is updated.
            var state = this.ExtDataReader.ReadFanState();
            var items = this.GetEnumValues<ProDeviceFanIndexType>(6);

            foreach (var item in items)
            {
                switch (state[(int)item])
                {
                    case ProDeviceFanStateCode.FAN_STATE_UNAVAILABLE:
                    case ProDeviceFanStateCode.FAN_STATE_DETECTING:
                        continue;
                    default:
                        this.UpdateExternalTemperatureFan(item);
                        break;
                }
            }
        }

        private void UpdateExternalTemperatureFan(ProDeviceFanIndexType enumIndex)
        {
            // The shared groups service is looked up on every call; without one, the fan is left
            // unchanged.
            var groupsService = CyvaVan.Common.Shared.Settings.GroupsServiceProvider.Instance.GroupsService;

            if (groupsService == null)
            {
                return;
            }

            // Names this fan's speed sensor, with the non-fan index arguments fixed at their first
            // values, so the groups service can find the group the fan belongs to.
            var fanSensor = new SensorInstance
            {
                ParentDevice = new DeviceInstance(this.InstanceKey.DeviceTypeInfo.Pid, "1b1c", this.Serial),
                OriginalName = ProDeviceUtils.GetSensorName(ProDeviceSensorType.FanSpeed, enumIndex, ProDeviceTempIndexType.Index0, ProDeviceVoltageIndexType.Voltage5V, ProDeviceLedStripIndexType.Index0, 0x00)
            };

            var groupSetting = groupsService.GetGroupSetting(fanSensor);
            // Nothing is written when the fan has no group, or when the group's temperature sensor
            // has the same parent device as the fan by this != comparison.
            if ((groupSetting != null) && (groupSetting.Temp.ParentDevice != fanSensor.ParentDevice))
            {
                var tempValue = groupsService.GetGroupTemperature(groupSetting.Temp);
                this.UpdateExternalTemperatureFan(enumIndex, tempValue);
            }
        }

        private void UpdateExternalTemperatureFan(ProDeviceFanIndexType enumIndex, double temp)
        {
            // Unlike the other fan writes, this one bypasses the commands cache. The builder sends
            // value times 100 truncated to 16 bits, so 35.5 is sent as 3550.
            this.ExtDataWriter.WriteFanExternalTemperature(enumIndex, temp);
        }
    }
}
