/*
 * Turns raw device communication records into named temperature, fan and pump readings and
 * publishes them as an observable stream. Visit hands each record to the inherited
 * DoHandleDeviceData. Each per-device Handle override picks a path-token parser, byte
 * deserializers and a map from that device's own sensor enum to a supported role, then passes them
 * to DoHandleData. DoHandleData drops any sensor type missing from the map, decodes the bytes,
 * names the reading and records its sensor in a shared concurrent set. It then pushes the reading
 * to subscribers and, for temperatures, also to the groups service. The per-device maps are built
 * once in the constructor and are only read afterwards.
 */
namespace CyvaVan.Service.Common.Services
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Reactive.Subjects;
    using ConcurrentCollections;
    using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
    using CyvaVan.Common.DevicesDefinitions.Coolit;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.CpuId;
    using CyvaVan.Common.DevicesDefinitions.Dram;
    using CyvaVan.Common.DevicesDefinitions.Zalvivo;
    using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using CyvaVan.Common.DevicesDefinitions.Ixsavo;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
    using CyvaVan.Common.Shared.DataSerialization.Coolit;
    using CyvaVan.Common.Shared.DataSerialization.CpuId;
    using CyvaVan.Common.Shared.DataSerialization.Dram;
    using CyvaVan.Common.Shared.DataSerialization.Flextronics;
    using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DataSerialization.Ixsavo;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Module.HidDevices.Coolit;

    /// <summary>
    /// Acts as a sensor visitor: batches of communication data are fed in through Visit, and
    /// readings come out through SensorValues.
    /// </summary>
    public class SensorValueProvider : DeviceDataHandlerBase, ISensorVisitor
    {
        /// <summary>
        /// Default reading names, used only when a handler passes no name override. Because all
        /// three roles are present, the lookup in CreateSensorValue cannot miss for these enum
        /// values.
        /// </summary>
        private readonly ReadOnlyDictionary<SupportedSensorType, string> sensorTypeNamesMap = new Dictionary<SupportedSensorType, string>
        {
            { SupportedSensorType.Temperature, "Temp" },
            { SupportedSensorType.Fan, "Fan" },
            { SupportedSensorType.Pump, "Pump" }
        }.AsReadOnly();

        /// <summary>
        /// Each map lists only the device sensor types this provider reports. A device enum value
        /// absent from its map is ignored by DoHandleData, so adding support means adding the value
        /// here through the constructor.
        /// </summary>
        private readonly ReadOnlyDictionary<FlextronicsSensorType, SupportedSensorType> flextonicsSupportedMap;
        private readonly ReadOnlyDictionary<PowerSupplyUnitSensorType, SupportedSensorType> psuSupportedMap;
        private readonly ReadOnlyDictionary<CpuIdDeviceSensorType, SupportedSensorType> cpuIdSupportedMap;
        private readonly ReadOnlyDictionary<AsetekCoolerSensorType, SupportedSensorType> asetekCoolerIdSupportedMap;
        private readonly ReadOnlyDictionary<AsetekCoolerProSensorType, SupportedSensorType> asetekCoolerProIdSupportedMap;
        private readonly ReadOnlyDictionary<CoolitSensorType, SupportedSensorType> coolitCoolerIdSupportedMap;
        private readonly ReadOnlyDictionary<IxsavoPsuSensorType, SupportedSensorType> ixsavoPsuSupportedMap;
        private readonly ReadOnlyDictionary<ProDeviceSensorType, SupportedSensorType> proDeviceIdSupportedMap;
        private readonly ReadOnlyDictionary<DramSensorType, SupportedSensorType> dramSupportedMap;
        private readonly ReadOnlyDictionary<CpuIdDeviceSensorType, SupportedSensorType> displayAdapterSupportedMap;

        /// <summary>
        /// Readings are pushed through this subject synchronously from inside the handlers.
        /// Subscribers only see values published after they subscribe, since a plain subject does
        /// not replay.
        /// </summary>
        private Subject<SensorValue> sensorsDataSubject = new Subject<SensorValue>();
        /// <summary>
        /// Holds every distinct sensor that has produced at least one supported reading, as judged
        /// by SensorInstance equality. It is concurrent so handlers on different threads can
        /// register sensors.
        /// </summary>
        private ConcurrentHashSet<SensorInstance> sensors = new ConcurrentHashSet<SensorInstance>();

        private IGroupsService groups;

        /// <summary>
        /// Builds each device's role map from optional temperature, fan and pump enum values, where
        /// null means the device has no such role. Settings is read from the groups service here,
        /// so a null service makes construction throw.
        /// </summary>
        public SensorValueProvider(IGroupsService groupsService)
        {
            this.flextonicsSupportedMap = this.CreateSupportedSensorsMap<FlextronicsSensorType>(FlextronicsSensorType.Temperature, FlextronicsSensorType.FanSpeed, null).AsReadOnly();
            this.psuSupportedMap = this.CreateSupportedSensorsMap<PowerSupplyUnitSensorType>(PowerSupplyUnitSensorType.Temperature, PowerSupplyUnitSensorType.FanSpeed, null).AsReadOnly();
            this.cpuIdSupportedMap = this.CreateSupportedSensorsMap<CpuIdDeviceSensorType>(CpuIdDeviceSensorType.Temperature, CpuIdDeviceSensorType.Fan, null).AsReadOnly();
            this.asetekCoolerIdSupportedMap = this.CreateSupportedSensorsMap<AsetekCoolerSensorType>(AsetekCoolerSensorType.Temperature, AsetekCoolerSensorType.FanRpm, AsetekCoolerSensorType.PumpRpm).AsReadOnly();
            this.asetekCoolerProIdSupportedMap = this.CreateSupportedSensorsMap<AsetekCoolerProSensorType>(AsetekCoolerProSensorType.Temperature, AsetekCoolerProSensorType.FanRpm, AsetekCoolerProSensorType.PumpRpm).AsReadOnly();
            this.coolitCoolerIdSupportedMap = this.CreateSupportedSensorsMap<CoolitSensorType>(CoolitSensorType.Temperature, CoolitSensorType.FanRpm, CoolitSensorType.PumpRpm).AsReadOnly();
            // Ixsavo PSU data only publishes fan readings.
            this.ixsavoPsuSupportedMap = this.CreateSupportedSensorsMap<IxsavoPsuSensorType>(null, IxsavoPsuSensorType.FanRpm, null).AsReadOnly();
            this.proDeviceIdSupportedMap = this.CreateSupportedSensorsMap<ProDeviceSensorType>(ProDeviceSensorType.Temperature, ProDeviceSensorType.FanSpeed, null).AsReadOnly();
            // DRAM readings are limited to temperature, so DRAM fan or pump path tokens never
            // produce values.
            this.dramSupportedMap = this.CreateSupportedSensorsMap<DramSensorType>(DramSensorType.Temperature, null, null).AsReadOnly();
            this.displayAdapterSupportedMap = this.CreateSupportedSensorsMap<CpuIdDeviceSensorType>(CpuIdDeviceSensorType.Temperature, CpuIdDeviceSensorType.Fan, null).AsReadOnly();

            this.groups = groupsService;
            this.Settings = this.groups.Settings;
        }

        /// <summary>
        /// Exposed only as IObservable so callers can subscribe but cannot push values themselves.
        /// </summary>
        public IObservable<SensorValue> SensorValues
        {
            get
            {
                return this.sensorsDataSubject;
            }
        }

        public IReadableSettings Settings { get; private set; }

        /// <summary>
        /// Counts sensors registered by DoHandleData so far; it grows as new sensors report and is
        /// zero before any supported reading arrives.
        /// </summary>
        public int SensorsCount => this.sensors.Count;

        /// <summary>
        /// Processes the array in order, one record at a time; an empty array publishes nothing.
        /// </summary>
        public void Visit(DeviceCommunicationData[] communicationData)
        {
            foreach (var data in communicationData)
            {
                this.DoHandleDeviceData(data);
            }
        }

        protected override void HandleFlextronicsData(DeviceCommunicationData data)
        {
            // Flextronics fan speeds and temperatures both go through ConvertDoubleFromBytes,
            // because no separate fan/pump deserializer is supplied.
            this.DoHandleData(
                data,
                FlextronicsPathTokenParser.Instance,
                ByteDataDeserializer.ConvertDoubleFromBytes,
                this.flextonicsSupportedMap);
        }

        protected override void HandleHXPsuData(DeviceCommunicationData data)
        {
            this.DoHandleData(
                data,
                PowerSupplyUnitPathTokenParser.Instance,
                ByteDataDeserializer.ConvertDoubleFromBytes,
                this.psuSupportedMap);
        }

        protected override void HandleCpuIdData(DeviceCommunicationData data)
        {
            this.HandleCpuIdLikeData(data);
        }

        protected override void HandleAsetekData(DeviceCommunicationData data)
        {
            // Temperatures are decoded as floats. For fans and pumps, the value is read from the
            // first two bytes of the record as an unsigned 16-bit integer in machine byte order.
            this.DoHandleData(
                data,
                AsetekCoolerPathTokenParser.Instance,
                b => ByteDataDeserializer.ConvertFloatFromBytes(b),
                this.asetekCoolerIdSupportedMap,
                fanPumpDeserializer: b => BitConverter.ToUInt16(data.Data, 0));
        }

        protected override void HandleAsetekProData(DeviceCommunicationData data)
        {
            // The sensor type is parsed up front only to choose a naming branch. Types other than
            // fan, temperature and pump fall through the switch and publish nothing.
            AsetekCoolerProSensorType sensorType = AsetekCoolerProPathTokenParser.Instance.GetEnumValue<AsetekCoolerProSensorType>(data.DevicePathToken);

            switch (sensorType)
            {
                case AsetekCoolerProSensorType.FanRpm:

                    // The fan number is zero-based in the token, so it is shifted by one for
                    // display: fan number 0 yields the name "Fan #1", and 2 yields "Fan #3".
                    AsetekCoolerProFanNumber fanNumber = AsetekCoolerProPathTokenParser.Instance.GetEnumValue<AsetekCoolerProFanNumber>(data.DevicePathToken);

                    this.DoHandleData(
                        data,
                        AsetekCoolerProPathTokenParser.Instance,
                        b => ByteDataDeserializer.ConvertFloatFromBytes(b),
                        this.asetekCoolerProIdSupportedMap,
                        $"{"Fan"} #{(int)fanNumber + 1}",
                        b => BitConverter.ToUInt16(data.Data, 0));

                    break;

                case AsetekCoolerProSensorType.Temperature:

                    // The fan/pump deserializer passed here is not reached, because DoHandleData
                    // applies it only to fan and pump roles; temperatures use the float
                    // deserializer and the default name "Temp".
                    this.DoHandleData(
                        data,
                        AsetekCoolerProPathTokenParser.Instance,
                        b => ByteDataDeserializer.ConvertFloatFromBytes(b),
                        this.asetekCoolerProIdSupportedMap,
                        fanPumpDeserializer: b => BitConverter.ToUInt16(data.Data, 0));

                    break;

                case AsetekCoolerProSensorType.PumpRpm:

                    // A pump gets the default name "Pump", with its speed read as an unsigned
                    // 16-bit integer.
                    this.DoHandleData(
                        data,
                        AsetekCoolerProPathTokenParser.Instance,
                        b => ByteDataDeserializer.ConvertFloatFromBytes(b),
                        this.asetekCoolerProIdSupportedMap,
                        fanPumpDeserializer: b => BitConverter.ToUInt16(data.Data, 0));

                    break;
            }
        }

        protected override void HandleCoolitData(DeviceCommunicationData data)
        {
            CoolitPathTokenParser coolitParser = CoolitPathTokenParser.Instance;

            // The name is resolved from the sensor type, its address in the token and the cooler
            // model derived from the device's product id.
            var coolSensor = coolitParser.GetEnumValue<CoolitSensorAddress>(data.DevicePathToken);
            var type = coolitParser.GetEnumValue<CoolitSensorType>(data.DevicePathToken);
            var nameOverride = CoolitUtils.GetCoolitSensorName(type, coolSensor, CoolitUtils.GetModelFromPid(data.DeviceInfo.DeviceTypeInfo.Pid));

            // Coolit fan and pump speeds are read from the first four bytes as a signed 32-bit
            // integer, and temperatures as a double.
            this.DoHandleData(
                data,
                coolitParser,
                ByteDataDeserializer.ConvertDoubleFromBytes,
                this.coolitCoolerIdSupportedMap,
                nameOverride,
                b => BitConverter.ToInt32(data.Data, 0));
        }

        protected override void HandleIxsavoPSUData(DeviceCommunicationData data)
        {
            this.DoHandleData(
                data,
                IxsavoPsuPathTokenParser.Instance,
                ByteDataDeserializer.ConvertDoubleFromBytes,
                this.ixsavoPsuSupportedMap);
        }

        /// <summary>
        /// Barbuda, Jotun, Crystal and Revenant data share the same pro-device decoding.
        /// </summary>
        protected override void HandleBarbudaData(DeviceCommunicationData data)
        {
            this.HandleProDeviceData(data);
        }

        protected override void HandleJotunData(DeviceCommunicationData data)
        {
            this.HandleProDeviceData(data);
        }

        protected override void HandleCrystalData(DeviceCommunicationData data)
        {
            this.HandleProDeviceData(data);
        }

        protected override void HandleRevenantData(DeviceCommunicationData data)
        {
            this.HandleProDeviceData(data);
        }

        protected void HandleProDeviceData(DeviceCommunicationData data)
        {
            ProDevicePathTokenParser proParser = ProDevicePathTokenParser.Instance;

            // All index kinds are parsed from the same token regardless of the sensor type, and
            // GetSensorName chooses among them. The LED strip index and the last argument are
            // fixed.
            var sensorType = proParser.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);
            var fanIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceFanIndexType>(data.DevicePathToken);
            var tempIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceTempIndexType>(data.DevicePathToken);
            var voltageIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceVoltageIndexType>(data.DevicePathToken);
            var name = CyvaVan.Common.DevicesDefinitions.ProDevices.ProDeviceUtils.GetSensorName(sensorType, fanIndex, tempIndex, voltageIndex, ProDeviceLedStripIndexType.Index0, 0x00);

            this.DoHandleData(
                data,
                proParser,
                ByteDataDeserializer.ConvertDoubleFromBytes,
                this.proDeviceIdSupportedMap,
                name,
                b => BitConverter.ToUInt16(data.Data, 0));
        }

        /// <summary>
        /// Any exception thrown while naming, decoding or publishing a DRAM reading is caught and
        /// discarded. In that case no value is published, and the error does not reach the caller
        /// of Visit.
        /// </summary>
        protected override void HandleDramData(DeviceCommunicationData data)
        {
            try
            {
                // The module name is decoded from the same byte array as the value, and only
                // temperature is mapped for DRAM.
                this.DoHandleData(
                    data,
                    DramPathTokenParser.Instance,
                    b => ByteDataDeserializer.ConvertFloatFromBytes(b),
                    this.dramSupportedMap,
                    ByteDataDeserializer.ConvertNameFromBytes<float>(data.Data));
            }
            catch (Exception)
            {
            }
        }

        protected override void HandleDisplayAdapterData(DeviceCommunicationData data)
        {
            this.HandleCpuIdLikeData(data);
        }

        /// <summary>
        /// CPU ID and display adapter records share this path and the CPU ID role map. The reading
        /// name comes from the payload bytes rather than the default role names.
        /// </summary>
        private void HandleCpuIdLikeData(DeviceCommunicationData data)
        {
            var adapterName = ByteDataDeserializer.ConvertNameFromBytes<float>(data.Data);

            this.DoHandleData(
                data,
                CpuIdDevicePathTokenParser.Instance,
                b => ByteDataDeserializer.ConvertFloatFromBytes(b),
                this.cpuIdSupportedMap,
                adapterName);
        }

        /// <summary>
        /// Shared decode-and-publish step. The order matters: the sensor is registered before
        /// OnNext, so a subscriber reacting to the value already sees it in SensorsCount. The group
        /// temperature is updated after subscribers have run.
        /// </summary>
        private void DoHandleData<EnumType>(
            CyvaVan.Common.Shared.DevicesData.DeviceCommunicationData data,
            BaseDevicePathTokenParser parser,
            Func<byte[], double> deserializer,
            IDictionary<EnumType, SupportedSensorType> supportedSensorsMap,
            string name = null,
            Func<byte[], double> fanPumpDeserializer = null)
            where EnumType : struct, IConvertible
        {
            var sensorType = parser.GetEnumValue<EnumType>(data.DevicePathToken);

            // Unmapped sensor types return here silently, with no value published and no sensor
            // registered.
            if (supportedSensorsMap.ContainsKey(sensorType))
            {
                double value = 0;
                SupportedSensorType supType = supportedSensorsMap[sensorType];

                // The fan/pump deserializer replaces the main one only for fan and pump roles and
                // only when supplied. For example, a Flextronics fan passes none and falls back to
                // the double deserializer.
                if ((supType == SupportedSensorType.Fan || supType == SupportedSensorType.Pump)
                    && fanPumpDeserializer != null)
                {
                    value = fanPumpDeserializer(data.Data);
                }
                else
                {
                    value = deserializer(data.Data);
                }

                // A non-null name from the handler wins over the role default; passing null yields
                // "Temp", "Fan" or "Pump".
                SensorValue t = this.CreateSensorValue(value, data.DeviceInfo, supType, name);

                // The set rejects duplicates on its own, so this check only skips a redundant Add.
                if (!this.sensors.Contains(t.Sensor))
                {
                    this.sensors.Add(t.Sensor);
                }

                this.sensorsDataSubject.OnNext(t);

                // We need to keep last temperature value for all temperatures sensors for all devices in order to resolve groups.
                if (supType == SupportedSensorType.Temperature)
                {
                    this.groups.SetOrUpdateGroupTemperature(t.Sensor, t.Value);
                }
            }
        }

        private SensorValue CreateSensorValue(double value, DeviceInstance device, SupportedSensorType sensType, string sensorName = null)
        {
            string name = sensorName ?? this.sensorTypeNamesMap[sensType];

            return new SensorValue(new SensorInstance(device, name), value);
        }

        /// <summary>
        /// Builds a role map from up to three optional keys, skipping nulls. For example, (null,
        /// FanRpm, null) yields the single entry FanRpm → Fan. Keys are added in temperature, fan,
        /// pump order, so if two roles share the same value, the later role overwrites the earlier
        /// one.
        /// </summary>
        private Dictionary<TEnumSource, SupportedSensorType> CreateSupportedSensorsMap<TEnumSource>(TEnumSource? temp, TEnumSource? fan, TEnumSource? pump)
            where TEnumSource : struct
        {
            var result = new Dictionary<TEnumSource, SupportedSensorType>();

            Action<TEnumSource?, SensorValueProvider.SupportedSensorType> addSensorType = (key, value) =>
                {
                    if (key.HasValue)
                    {
                        result[key.Value] = value;
                    }

                    return;
                };

            addSensorType(temp, SensorValueProvider.SupportedSensorType.Temperature);
            addSensorType(fan, SensorValueProvider.SupportedSensorType.Fan);
            addSensorType(pump, SensorValueProvider.SupportedSensorType.Pump);

            return result;
        }

        /// <summary>
        /// Roles a reading can have after mapping. Each role selects the default name and the
        /// deserializer branch, and temperature readings are also forwarded to the groups service.
        /// </summary>
        private enum SupportedSensorType
        {
            Temperature,
            Fan,
            Pump
        }
    }
}
