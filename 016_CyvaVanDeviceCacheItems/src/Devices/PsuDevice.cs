/*
 * Turns power-supply readings into sensors and derived power values, and turns rail current
 * settings into outgoing commands. ProcessData parses two enums from each item's path token: the
 * reading kind and the output page (the 12V, 5V or 3V rail). Voltage and current for a rail are
 * stored separately. Whenever either one arrives, the rail's power is recomputed from it and the
 * last cached value of the other, so the sensor cache is state shared between items and across
 * calls. Output totals are refreshed only when a 3V output voltage arrives.
 */
using System.Collections.Generic;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Current;
using CyvaVan.DeviceCache.Items.Sensors;

namespace CyvaVan.DeviceCache.Items.Devices
{
    internal class PsuDevice : BasePsuDevice
    {
        internal PsuDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
            // Set after the base constructor has run, so it replaces any value already stored
            // under this key.
            Capabilities["single-rail-compatible"] = true;
        }

        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (DeviceCommunicationData d in data)
            {
                // Both enums come from the same token; pageAddress matters only for the output
                // voltage and output current cases.
                var type = PowerSupplyUnitPathTokenParser.Instance.GetEnumValue<PowerSupplyUnitSensorType>(d.DevicePathToken);
                var pageAddress = PowerSupplyUnitPathTokenParser.Instance.GetEnumValue<PowerSupplyUnitPageAddress>(d.DevicePathToken);

                // Reading kinds with no case, and output readings whose page is not one of the
                // three rails, are ignored.
                switch (type)
                {
                    case PowerSupplyUnitSensorType.InputVoltage:
                        {
                            ProcessSensor<float>(SensorType.VoltageIn, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(d.Data));
                        }
                        break;

                    case PowerSupplyUnitSensorType.Temperature:
                        {
                            ProcessSensor<float>(SensorType.Temperature, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(d.Data));
                        }
                        break;

                    case PowerSupplyUnitSensorType.FanSpeed:
                        {
                            ProcessSensor<float>(SensorType.Fan, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(d.Data));
                        }
                        break;

                    case PowerSupplyUnitSensorType.ManufacturersModel:
                        {
                            // The model string replaces the device name instead of feeding a
                            // sensor.
                            DeviceName = ByteDataDeserializer.ConvertStringFromBytes(d.Data);
                        }
                        break;

                    case PowerSupplyUnitSensorType.OutputVoltage:
                        {
                            // Kept as a double so ProcessPower multiplies at double precision
                            // before narrowing to float.
                            double value = ByteDataDeserializer.ConvertDoubleFromBytes(d.Data);

                            switch (pageAddress)
                            {
                                case PowerSupplyUnitPageAddress.Output12V:
                                    {
                                        ProcessSensor(SensorType.Voltage12V, 0, (float)value);

                                        // Example: 12.1 V arriving with a cached Current12V of 10
                                        // A stores Power12V as 121 W. If no current has been read
                                        // yet, the product uses whatever GetSensorValue returns
                                        // for it.
                                        ProcessPower(SensorType.Power12V, value, GetSensorValue<float>(SensorType.Current12V, 0));
                                    }
                                    break;

                                case PowerSupplyUnitPageAddress.Output5V:
                                    {
                                        ProcessSensor(SensorType.Voltage5V, 0, (float)value);

                                        ProcessPower(SensorType.Power5V, value, GetSensorValue<float>(SensorType.Current5V, 0));
                                    }
                                    break;

                                case PowerSupplyUnitPageAddress.Output3V:
                                    {
                                        ProcessSensor(SensorType.Voltage3V, 0, (float)value);

                                        ProcessPower(SensorType.Power3V, value, GetSensorValue<float>(SensorType.Current3V, 0));

                                        // Summed after Power3V is updated, so the total uses the
                                        // fresh 3V power but the 12V and 5V powers as last cached;
                                        // for example, 121 + 25 + 10 gives 156. The sum is
                                        // published as PowerOut.
                                        var powerIn = GetSensorValue<float>(SensorType.Power12V, 0) + GetSensorValue<float>(SensorType.Power5V, 0) + GetSensorValue<float>(SensorType.Power3V, 0);

                                        ProcessSensor(SensorType.PowerOut, 0, powerIn);

                                        // PowerIn comes from GetPowerInValue and is set only after
                                        // PowerOut has been stored.
                                        ProcessSensor(SensorType.PowerIn, 0, GetPowerInValue());
                                    }
                                    break;
                            }
                        }
                        break;

                    case PowerSupplyUnitSensorType.OutputCurrent:
                        {
                            float value = (float)ByteDataDeserializer.ConvertDoubleFromBytes(d.Data);

                            switch (pageAddress)
                            {
                                case PowerSupplyUnitPageAddress.Output12V:
                                    {
                                        ProcessSensor(SensorType.Current12V, 0, value);

                                        // Mirrors the voltage branch: the new current is paired
                                        // with the cached rail voltage, but the totals are not
                                        // recomputed here.
                                        ProcessPower(SensorType.Power12V, GetSensorValue<float>(SensorType.Voltage12V, 0), value);
                                    }
                                    break;

                                case PowerSupplyUnitPageAddress.Output5V:
                                    {
                                        ProcessSensor(SensorType.Current5V, 0, value);

                                        ProcessPower(SensorType.Power5V, GetSensorValue<float>(SensorType.Voltage5V, 0), value);
                                    }
                                    break;

                                case PowerSupplyUnitPageAddress.Output3V:
                                    {
                                        ProcessSensor(SensorType.Current3V, 0, value);

                                        ProcessPower(SensorType.Power3V, GetSensorValue<float>(SensorType.Voltage3V, 0), value);
                                    }
                                    break;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Multiplies volts by amps in double, then stores the product as a float sensor at index
        /// 0.
        /// </summary>
        private void ProcessPower(SensorType sensType, double voltageOut, float current)
        {
            var power = voltageOut*current;

            ProcessSensor(sensType, 0, (float) power);
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settings)
        {
            // Only Fan and Current12V settings produce commands; every other sensor type gets an
            // empty array.
            switch (settings.Sensor.SensorType)
            {
                case SensorType.Fan:
                    return HandleFan(settings);
                case SensorType.Current12V:
                    return HandleCurrentRailMode(settings);
            }

            return new DeviceCommunicationData[0];
        }

        /// <summary>
        /// As an iterator, the cast and the token creation run only when the caller enumerates the
        /// result, and settings that are not PsuCurrentSettings throw InvalidCastException at that
        /// point. The single command carries the over-current protection mode as one byte.
        /// </summary>
        private IEnumerable<DeviceCommunicationData> HandleCurrentRailMode(SensorSettingPair settings)
        {
            var current = (PsuCurrentSettings)settings.Settings;
            yield return new DeviceCommunicationData(GetDeviceInstance(),PowerSupplyUnitPathTokenParser.Instance.CreateToken(PowerSupplyUnitControllerType.OCPMode), new[] { (byte)current.OverCurrentProtectionMode });
        }
    }
}
