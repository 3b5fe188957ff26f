/*
 * Turns batches of raw device readings into human-readable debug log lines, one line per reading.
 * Visit walks an array of communication records and hands each one to DoHandleDeviceData,
 * inherited from DeviceDataHandlerBase. The protected Handle*Data overrides below each do the same
 * three steps: read the sensor kind (and sometimes an address) from the record's path token,
 * decode the byte payload in the way that kind needs, and pass a formatted line to DoLog. The only
 * state the handlers share is the logger and the DefaultValue placeholder. SensorValue is a small
 * value type that pairs a sensor instance with a numeric reading.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.DevicesDefinitions.Ixsavo;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DataSerialization.Coolit;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DataSerialization.Flextronics;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;
using CyvaVan.Common.Shared.DataSerialization.Ixsavo;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace CyvaVan.Service.Common.Services {
    public class SensorDataLogger : DeviceDataHandlerBase, ISensorVisitor {
        /// <summary>
        /// Created once in the constructor through the CreateLogger extension. Every handler writes
        /// through it, by way of DoLog.
        /// </summary>
        private readonly ILog logger;

        /// <summary>
        /// Stays in the line when the decoded sensor kind matches no case, or when a case only
        /// breaks (Coolit LedColor and Led, Ixsavo DeviceName). So a reading still produces a log
        /// line even when its payload is not decoded.
        /// </summary>
        private const string DefaultValue = "<not parsed>";
        /// <summary>
        /// Sets up the logger before storing the settings, so the object is ready to log as soon as
        /// construction returns.
        /// </summary>
        public SensorDataLogger(CyvaVan.Common.Shared.Settings.CachedSettings.IReadableSettings settings) {
            logger = this.CreateLogger();
            Settings = settings;
        }

        public CyvaVan.Common.Shared.Settings.CachedSettings.IReadableSettings Settings { get; private set; }
        /// <summary>
        /// Handles the records one after another on the caller's thread, in array order. An empty
        /// array logs nothing. A null array throws NullReferenceException when foreach reaches it.
        /// </summary>
        public void Visit(DeviceCommunicationData[] communicationData) {
            foreach(var data in communicationData) {
                DoHandleDeviceData(data);
            }
        }

        /// <summary>
        /// Reads both the sensor kind and the page address from the same path token. The six
        /// measurement kinds are decoded as doubles, the model as text and the ID as an integer.
        /// For example, an OutputVoltage payload that decodes to 12.1 at address A is logged as "HX
        /// PSU OutputVoltage[A] = 12.10".
        /// </summary>
        protected override void HandleHXPsuData(DeviceCommunicationData data) {
            var sensorType = PowerSupplyUnitPathTokenParser.Instance.GetEnumValue<PowerSupplyUnitSensorType>(data.DevicePathToken);
            var sensorAddress = PowerSupplyUnitPathTokenParser.Instance.GetEnumValue<PowerSupplyUnitPageAddress>(data.DevicePathToken);

            string val = DefaultValue;
            switch(sensorType) {
                case PowerSupplyUnitSensorType.FanSpeed:
                case PowerSupplyUnitSensorType.OutputPower:
                case PowerSupplyUnitSensorType.Temperature:
                case PowerSupplyUnitSensorType.InputVoltage:
                case PowerSupplyUnitSensorType.OutputVoltage:
                case PowerSupplyUnitSensorType.OutputCurrent:
                    val = DoubleToString(data.Data.ConvertDoubleFromBytes());
                    break;
                case PowerSupplyUnitSensorType.ManufacturersModel:
                    val = data.Data.ConvertStringFromBytes();
                    break;
                case PowerSupplyUnitSensorType.ManufacturersID:
                    val = data.Data.ConvertIntFromBytes().ToString();
                    break;
            }

            var str = $"HX PSU {sensorType}[{sensorAddress}] = {val}";
            DoLog(str);
        }

        /// <summary>
        /// CPU readings and display adapter readings share one decoding path, HandleCpuIdLikeData,
        /// so a change there affects both.
        /// </summary>
        protected override void HandleCpuIdData(DeviceCommunicationData data) {
            HandleCpuIdLikeData(data);
        }

        protected override void HandleDisplayAdapterData(DeviceCommunicationData data) {
            HandleCpuIdLikeData(data);
        }

        /// <summary>
        /// Same pattern as the HX PSU handler, with a second value from the token (the page type)
        /// shown in brackets. Every numeric kind goes through the shared two-decimal formatting.
        /// </summary>
        protected override void HandleFlextronicsData(DeviceCommunicationData data) {
            var sensorType = FlextronicsPathTokenParser.Instance.GetEnumValue<FlextronicsSensorType>(data.DevicePathToken);
            var sensorAddress = FlextronicsPathTokenParser.Instance.GetEnumValue<FlextronicsPageType>(data.DevicePathToken);

            string val = DefaultValue;
            switch(sensorType) {
                case FlextronicsSensorType.DeviceModel:
                    val = data.Data.ConvertStringFromBytes();
                    break;
                case FlextronicsSensorType.Temperature:
                case FlextronicsSensorType.CurrentIn:
                case FlextronicsSensorType.VoltageIn:
                case FlextronicsSensorType.PowerIn:
                case FlextronicsSensorType.PowerOutTotal:
                case FlextronicsSensorType.CurrentOut:
                case FlextronicsSensorType.VoltageOut:
                case FlextronicsSensorType.PowerOut:
                case FlextronicsSensorType.FanSpeed:
                case FlextronicsSensorType.FanPower:
                    val = DoubleToString(data.Data.ConvertDoubleFromBytes());
                    break;
                case FlextronicsSensorType.FanMode:
                    // Logs the enum member's name rather than its number, so a maintainer sees the
                    // fan mode by name.
                    val = data.Data.ConvertEnumFromBytes<FlextronicsFanModeType>().ToString();
                    break;
                case FlextronicsSensorType.Output12VOverCurrentPotectionEnabled:
                    // Prints the raw byte as a decimal number (0–255), not as true/false.
                    val = data.Data.ConvertSingleByteFromBytes().ToString();
                    break;
            }

            var str = $"Flextronics {sensorType}[{sensorAddress}] = {val}";
            DoLog(str);
        }

        /// <summary>
        /// Temperature is decoded as a float and then widened to double for formatting. The two RPM
        /// kinds use only the first two payload bytes.
        /// </summary>
        protected override void HandleAsetekData(DeviceCommunicationData data) {
            var parser = AsetekCoolerPathTokenParser.Instance;
            var sensorType = parser.GetEnumValue<AsetekCoolerSensorType>(data.DevicePathToken);

            string val = DefaultValue;
            switch(sensorType) {
                case AsetekCoolerSensorType.Temperature: {
                    val = DoubleToString(data.Data.ConvertFloatFromBytes());
                    break;
                }
                case AsetekCoolerSensorType.FanRpm:
                case AsetekCoolerSensorType.PumpRpm: {
                    // BitConverter uses the machine's byte order. On a little-endian host the
                    // bytes 0xDC 0x05 give 1500. It throws if the payload is shorter than two
                    // bytes.
                    val = BitConverter.ToUInt16(data.Data, 0).ToString();
                    break;
                }
            }

            var str = $"AsetekCooler {sensorType} = {val}";
            DoLog(str);

        }

        /// <summary>
        /// Unlike Asetek, Coolit RPM values are read as signed 32-bit integers, so the payload must
        /// hold at least four bytes. The LED kinds keep the placeholder.
        /// </summary>
        protected override void HandleCoolitData(DeviceCommunicationData data) {
            var parser = CoolitPathTokenParser.Instance;
            var sensorAddress = parser.GetEnumValue<CoolitSensorAddress>(data.DevicePathToken);
            var sensorType = parser.GetEnumValue<CoolitSensorType>(data.DevicePathToken);

            var val = DefaultValue;
            switch(sensorType) {
                case CoolitSensorType.FanRpm:
                case CoolitSensorType.PumpRpm:
                    val = BitConverter.ToInt32(data.Data, 0).ToString();
                    break;
                case CoolitSensorType.Temperature:
                    val = DoubleToString(data.Data.ConvertDoubleFromBytes());
                    break;
                case CoolitSensorType.LedColor:
                    break;
                case CoolitSensorType.Led:
                    break;
            }

            // The device's Pid and serial number are included so that readings from several Coolit
            // units can be told apart in the log.
            var str = $"Coolit '{data.DeviceInfo.DeviceTypeInfo.Pid + "/" + data.DeviceInfo.SerialNumber}' {sensorType}[{sensorAddress}] = {val}";
            DoLog(str);
        }

        protected override void HandleIxsavoPSUData(DeviceCommunicationData data) {
            var parser = IxsavoPsuPathTokenParser.Instance;
            var sensorType = parser.GetEnumValue<IxsavoPsuSensorType>(data.DevicePathToken);

            var val = DefaultValue;
            switch(sensorType) {
                case IxsavoPsuSensorType.Current:
                    // Decodes the first eight payload bytes directly with BitConverter, not with
                    // the ConvertDoubleFromBytes extension used elsewhere.
                    val = DoubleToString(BitConverter.ToDouble(data.Data, 0));
                    break;

                case IxsavoPsuSensorType.FanRpm:
                    // Math.Round with no mode rounds halves to the nearest even number. So 1234.5
                    // logs as "1234" and 1235.5 logs as "1236", with no decimals, because the
                    // rounded double prints as a whole number.
                    val = Math.Round(BitConverter.ToDouble(data.Data, 0)).ToString();
                    break;

                case IxsavoPsuSensorType.DeviceName:
                    break;
            }

            var str = $"IxsavoPSU {sensorType} = {val}";
            DoLog(str);
        }

        /// <summary>
        /// Barbuda, Jotun, Crystal and Revenant are decoded identically through
        /// ProDevicePathTokenParser; only the device label in the log line differs. A decoding
        /// change has to be made in all four handlers.
        /// </summary>
        protected override void HandleBarbudaData(DeviceCommunicationData data) {
            var parser = ProDevicePathTokenParser.Instance;
            var sensorType = parser.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);

            var val = DefaultValue;
            switch(sensorType) {
                case ProDeviceSensorType.FanSpeed:
                    // Fan speed takes the first two bytes as an unsigned 16-bit number, in the
                    // host's byte order.
                    val = BitConverter.ToUInt16(data.Data, 0).ToString();
                    break;

                case ProDeviceSensorType.Temperature:
                    val = DoubleToString(data.Data.ConvertDoubleFromBytes());
                    break;

                case ProDeviceSensorType.FirmwareVersion:
                case ProDeviceSensorType.BootloaderVersion:
                    val = data.Data.ConvertStringFromBytes();
                    break;
            }

            var str = $"Barbuda '{data.DeviceInfo.DeviceTypeInfo.Pid}/{data.DeviceInfo.SerialNumber}' {sensorType} = {val}";
            DoLog(str);
        }

        /// <summary>
        /// Same decoding as the Barbuda handler; only the "Jotun" label differs.
        /// </summary>
        protected override void HandleJotunData(DeviceCommunicationData data) {
            var parser = ProDevicePathTokenParser.Instance;
            var sensorType = parser.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);

            var val = DefaultValue;
            switch(sensorType) {
                case ProDeviceSensorType.FanSpeed:
                    val = BitConverter.ToUInt16(data.Data, 0).ToString();
                    break;

                case ProDeviceSensorType.Temperature:
                    val = DoubleToString(data.Data.ConvertDoubleFromBytes());
                    break;

                case ProDeviceSensorType.FirmwareVersion:
                case ProDeviceSensorType.BootloaderVersion:
                    val = data.Data.ConvertStringFromBytes();
                    break;
            }

            var str = $"Jotun '{data.DeviceInfo.DeviceTypeInfo.Pid}/{data.DeviceInfo.SerialNumber}' {sensorType} = {val}";
            DoLog(str);
        }

        /// <summary>
        /// Same decoding as the Barbuda handler; only the "Crystal" label differs.
        /// </summary>
        protected override void HandleCrystalData(DeviceCommunicationData data) {
            var parser = ProDevicePathTokenParser.Instance;
            var sensorType = parser.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);

            var val = DefaultValue;
            switch(sensorType) {
                case ProDeviceSensorType.FanSpeed:
                    val = BitConverter.ToUInt16(data.Data, 0).ToString();
                    break;

                case ProDeviceSensorType.Temperature:
                    val = DoubleToString(data.Data.ConvertDoubleFromBytes());
                    break;

                case ProDeviceSensorType.FirmwareVersion:
                case ProDeviceSensorType.BootloaderVersion:
                    val = data.Data.ConvertStringFromBytes();
                    break;
            }

            var str = $"Crystal '{data.DeviceInfo.DeviceTypeInfo.Pid}/{data.DeviceInfo.SerialNumber}' {sensorType} = {val}";
            DoLog(str);
        }

        /// <summary>
        /// Same decoding as the Barbuda handler; only the "Revenant" label differs.
        /// </summary>
        protected override void HandleRevenantData(DeviceCommunicationData data) {
            var parser = ProDevicePathTokenParser.Instance;
            var sensorType = parser.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);

            var val = DefaultValue;
            switch(sensorType) {
                case ProDeviceSensorType.FanSpeed:
                    val = BitConverter.ToUInt16(data.Data, 0).ToString();
                    break;

                case ProDeviceSensorType.Temperature:
                    val = DoubleToString(data.Data.ConvertDoubleFromBytes());
                    break;

                case ProDeviceSensorType.FirmwareVersion:
                case ProDeviceSensorType.BootloaderVersion:
                    val = data.Data.ConvertStringFromBytes();
                    break;
            }

            var str = $"Revenant '{data.DeviceInfo.DeviceTypeInfo.Pid}/{data.DeviceInfo.SerialNumber}' {sensorType} = {val}";
            DoLog(str);
        }

        /// <summary>
        /// Takes both the device type and the sensor type from the path token; the two form the
        /// "type.sensor" prefix of the line. The device name is decoded as text. Every other sensor
        /// type falls through to the default branch, which decodes the payload as a float.
        /// </summary>
        private void HandleCpuIdLikeData(DeviceCommunicationData data) {
            var parser = CpuIdDevicePathTokenParser.Instance;
            var deviceType = parser.GetEnumValue<CpuIdDeviceType>(data.DevicePathToken);
            var sensorType = parser.GetEnumValue<CpuIdDeviceSensorType>(data.DevicePathToken);

            string val = DefaultValue;
            switch(sensorType) {
                case CpuIdDeviceSensorType.DeviceName:
                    val = "Device Name=" + data.Data.ConvertStringFromBytes();
                    break;

                default:
                    var d = data.Data.ConvertFloatFromBytes();
                    // The payload supplies both a name and a float value. A sensor named Core0
                    // with value 45.5 would yield, for example, "CpuId Cpu.Temperature:
                    // Core0=45.50".
                    val = $"{data.Data.ConvertNameFromBytes<float>()}={DoubleToString(d)}";
                    break;
            }

            var str = $"CpuId {deviceType}.{sensorType}: {val}";
            DoLog(str);
        }

        protected override void HandlePlatinumCoolerData(DeviceCommunicationData data) {
            var parser = PlatinumDevicePathTokenParser.Instance;
            var sensorType = parser.GetEnumValue<PlatinumDeviceSensorType>(data.DevicePathToken);

            var val = DefaultValue;
            switch(sensorType) {
                // PumpPower is a float, while the RPM-style kinds below are 16-bit integers.
                case PlatinumDeviceSensorType.PumpPower: {
                    val = DoubleToString(data.Data.ConvertFloatFromBytes());
                    break;
                }
                case PlatinumDeviceSensorType.Temperature:
                // FanPower and Temperature are decoded the same way as the RPM values, from the
                // first two bytes as an unsigned 16-bit number.
                case PlatinumDeviceSensorType.FanPower:
                case PlatinumDeviceSensorType.PumpSpeed:
                case PlatinumDeviceSensorType.FanSpeed:
                {
                    val = BitConverter.ToUInt16(data.Data, 0).ToString();
                    break;
                }
                case PlatinumDeviceSensorType.DeviceName:
                case PlatinumDeviceSensorType.FirmwareVersion: {
                    val = data.Data.ConvertStringFromBytes();
                    break;
                }
            }

            // The label is fixed, so lines from several Platinum coolers do not carry the Pid and
            // serial number that the Pro-device handlers add.
            var str = $"PlatinumCoolers {sensorType} = {val}";
            DoLog(str);

        }
        /// <summary>
        /// Uses the Platinum parser and enum with the same decoding rules as
        /// HandlePlatinumCoolerData; only the "CujoCoolers" label differs, so the two methods
        /// should change together.
        /// </summary>
        protected override void HandleCujoCoolerData(DeviceCommunicationData data) {
            var parser = PlatinumDevicePathTokenParser.Instance;
            var sensorType = parser.GetEnumValue<PlatinumDeviceSensorType>(data.DevicePathToken);

            var val = DefaultValue;
            switch(sensorType) {
                case PlatinumDeviceSensorType.PumpPower: {
                    val = DoubleToString(data.Data.ConvertFloatFromBytes());
                    break;
                }
                case PlatinumDeviceSensorType.Temperature:
                case PlatinumDeviceSensorType.FanPower:
                case PlatinumDeviceSensorType.PumpSpeed:
                case PlatinumDeviceSensorType.FanSpeed:
                {
                    val = BitConverter.ToUInt16(data.Data, 0).ToString();
                    break;
                }
                case PlatinumDeviceSensorType.DeviceName:
                case PlatinumDeviceSensorType.FirmwareVersion: {
                    val = data.Data.ConvertStringFromBytes();
                    break;
                }
            }

            var str = $"CujoCoolers {sensorType} = {val}";
            DoLog(str);

        }


        /// <summary>
        /// Every handler's output goes through here at Debug level. Whether the lines appear
        /// depends on how the logger is configured.
        /// </summary>
        private void DoLog(string str) {
            logger.Debug(str);
        }

        /// <summary>
        /// The "0.00" format always prints two decimals, rounding extra digits: 3.14159 becomes
        /// "3.14" and 1500 becomes "1500.00". With no culture given, the current culture picks the
        /// decimal separator.
        /// </summary>
        private string DoubleToString(double val) {
            return val.ToString("0.00");
        }
    }

    public struct SensorValue {

        /// <summary>
        /// Chaining to this() gives every field its default before the properties are assigned, so
        /// each one is definitely assigned in this struct constructor.
        /// </summary>
        public SensorValue(CyvaVan.Common.DevicesDefinitions.Common.SensorInstance instance, double value) : this() {
            Value = value;
            Sensor = instance;
        }
        /// <summary>
        /// Because SensorValue is a struct, assigning it copies both properties, so setting Value
        /// on a copy leaves the original unchanged.
        /// </summary>
        public Double Value { get; set; }
        public CyvaVan.Common.DevicesDefinitions.Common.SensorInstance Sensor { get; set; }
    }
}
