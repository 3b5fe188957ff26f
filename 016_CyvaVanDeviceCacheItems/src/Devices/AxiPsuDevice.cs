/*
 * Decodes tokenized replies from a power supply into cached sensor readings and device properties,
 * and turns sensor settings back into outgoing commands. ProcessData reads each reply's path token
 * for both a sensor kind and a rail page, then stores the decoded double in a sensor slot. Output
 * power totals are recomputed when the 3.3V power page arrives. On the settings side,
 * InternalGetSensorSettings says which settings type each sensor uses, and
 * ProcessSettingsForSensor builds commands for per-output current limits, the fan and the rail
 * mode. The rail mode command is gated by a flag learned from an earlier reply, and device-level
 * settings yield no commands.
 */
namespace CyvaVan.DeviceCache.Items.Devices
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Common.DevicesDefinitions.Common;
    using Common.DevicesDefinitions.Zalvivo;
    using Common.Shared.Communication;
    using Common.Shared.DataSerialization;
    using Common.Shared.DataSerialization.Flextronics;
    using Common.Shared.DevicesData;
    using Sensors;
    using Settings;
    using Settings.Current;

    /// <summary>
    /// AXI PSU device class
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Auto generated device sources")]
    internal class AxiPsuDevice : BasePsuDevice
    {
        internal AxiPsuDevice(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
        }

        /// <summary>
        /// Returns no settings type, which matches ProcessSettingsForDevice yielding no commands.
        /// </summary>
        protected override Type InternalGetDeviceSettings()
        {
            return null;
        }

        protected override Type InternalGetSensorSettings(SensorType type)
        {
            // The base class is asked first, so a type it maps is never overridden here. Only when
            // it returns null do the three per-output current sensors get their own settings type;
            // any other sensor stays null.
            var baseResult = base.InternalGetSensorSettings(type);
            if (baseResult != null)
            {
                return baseResult;
            }

            switch (type)
            {
                case SensorType.CurrentItem12V:
                case SensorType.CurrentItemSata:
                case SensorType.CurrentItemAtx:
                    return typeof(PsuAxiCurrentItemSettings);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each reply is handled on its own, in array order. Replies whose token maps to a kind not
        /// listed below are ignored. Readings are stored at index 0, except the numbered 12V
        /// outputs.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData[] data)
        {
            foreach (var response in data)
            {
                // The same token is parsed for both the sensor kind and the page; the page only
                // matters for the per-rail output cases.
                var sensorType = FlextronicsPathTokenParser.Instance.GetEnumValue<FlextronicsSensorType>(response.DevicePathToken);
                var pageType = FlextronicsPathTokenParser.Instance.GetEnumValue<FlextronicsPageType>(response.DevicePathToken);

                switch (sensorType)
                {
                    case FlextronicsSensorType.DeviceModel:
                        DeviceName = ByteDataDeserializer.ConvertStringFromBytes(response.Data);
                        // Puts the product id above the low byte and the model code in it. With a
                        // model code of 3 the value is Pid*256+3, and an unrecognized name adds 0,
                        // leaving just Pid*256.
                        Capabilities["cue-pid"] = Pid * 256 + GetModel(DeviceName);
                        break;
                    case FlextronicsSensorType.Temperature:
                        ProcessSensor<float>(SensorType.Temperature, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                        break;
                    case FlextronicsSensorType.VoltageIn:
                        ProcessSensor<float>(SensorType.VoltageIn, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                        break;
                    case FlextronicsSensorType.PowerIn:
                        ProcessSensor<float>(SensorType.PowerIn, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                        break;
                    case FlextronicsSensorType.CurrentOut:
                        // Pages other than the three rails fall through without storing anything.
                        switch (pageType)
                        {
                            case FlextronicsPageType.Plus12V:
                                ProcessSensor<float>(SensorType.Current12V, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                                break;
                            case FlextronicsPageType.Plus5V:
                                ProcessSensor<float>(SensorType.Current5V, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                                break;
                            case FlextronicsPageType.Plus3Dot3V:
                                ProcessSensor<float>(SensorType.Current3V, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                                break;
                        }

                        break;
                    case FlextronicsSensorType.VoltageOut:
                        switch (pageType)
                        {
                            case FlextronicsPageType.Plus12V:
                                ProcessSensor<float>(SensorType.Voltage12V, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                                break;
                            case FlextronicsPageType.Plus5V:
                                ProcessSensor<float>(SensorType.Voltage5V, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                                break;
                            case FlextronicsPageType.Plus3Dot3V:
                                ProcessSensor<float>(SensorType.Voltage3V, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                                break;
                        }

                        break;
                    case FlextronicsSensorType.PowerOut:
                        switch (pageType)
                        {
                            case FlextronicsPageType.Plus12V:
                                ProcessSensor<float>(SensorType.Power12V, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                                break;
                            case FlextronicsPageType.Plus5V:
                                ProcessSensor<float>(SensorType.Power5V, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                                break;
                            case FlextronicsPageType.Plus3Dot3V:
                                // The 3.3V power page also triggers the totals, so they combine
                                // this fresh value with whatever 12V and 5V power is already
                                // cached. If the 3.3V reply comes first in a batch, the total uses
                                // the older rail readings.
                                ProcessSensor<float>(SensorType.Power3V, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));

                                var psuOutValue = GetSensorValue<float>(SensorType.Power12V, 0) + GetSensorValue<float>(SensorType.Power5V, 0) + GetSensorValue<float>(SensorType.Power3V, 0);
                                ProcessSensor<float>(SensorType.PowerOut, 0, psuOutValue);

                                // The derived input power is written only when its magnitude
                                // exceeds 0.001, so a zero result keeps the PowerIn value already
                                // stored, for example from a direct PowerIn reply.
                                var psuInValue = GetPowerInValue();
                                if (Math.Abs(psuInValue) > 0.001)
                                {
                                    ProcessSensor<float>(SensorType.PowerIn, 0, psuInValue);
                                }

                                break;
                        }

                        break;
                    case FlextronicsSensorType.FanSpeed:
                        ProcessSensor<float>(SensorType.Fan, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                        break;
                    case FlextronicsSensorType.Current12V:
                        // A third parse of the token picks the output. ATX and SATA get their own
                        // sensor types at index 0, while every other output uses its numeric enum
                        // value as the sensor index, which ProcessSettingsForSensor casts back
                        // when writing limits.
                        var indexType = FlextronicsPathTokenParser.Instance.GetEnumValue<FlextronicsOutput12VIndexType>(response.DevicePathToken);
                        if (indexType == FlextronicsOutput12VIndexType.ATX)
                        {
                            ProcessSensor<float>(SensorType.CurrentItemAtx, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                        }
                        else if (indexType == FlextronicsOutput12VIndexType.SATA)
                        {
                            ProcessSensor<float>(SensorType.CurrentItemSata, 0, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                        }
                        else
                        {
                            ProcessSensor<float>(SensorType.CurrentItem12V, (int)indexType, (float)ByteDataDeserializer.ConvertDoubleFromBytes(response.Data));
                        }
                        break;
                    case FlextronicsSensorType.SingleRailCompatible:
                        // Stored for HandleCurrentRailMode, which emits the rail mode command only
                        // while this flag is true.
                        SingleRailCompatible = ByteDataDeserializer.ConvertBooleanFromBytes(response.Data);
                        break;
                }
            }
        }

        /// <summary>
        /// Yields an empty sequence, consistent with InternalGetDeviceSettings exposing no device
        /// settings type.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
        {
            yield break;
        }

        protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settingPair)
        {
            // Routes by sensor type. The three per-output cases share one builder and differ only
            // in which output enum they pass, and unlisted sensors produce an empty array.
            switch (settingPair.Sensor.SensorType)
            {
                case SensorType.CurrentItem12V:
                    return this.HandleCurrentItem12V(settingPair, (FlextronicsOutput12VIndexType)settingPair.Sensor.Index);
                case SensorType.CurrentItemAtx:
                    return this.HandleCurrentItem12V(settingPair, FlextronicsOutput12VIndexType.ATX);
                case SensorType.CurrentItemSata:
                    return this.HandleCurrentItem12V(settingPair, FlextronicsOutput12VIndexType.SATA);
                case SensorType.Fan:
                    return this.HandleFan(settingPair);
                case SensorType.Current12V:
                    return this.HandleCurrentRailMode(settingPair);
                default:
                    return new DeviceCommunicationData[0];
            }
        }

        /// <summary>
        /// Maps each of eight recognized model strings to a code from 1 to 8 by exact,
        /// case-sensitive match; any other name, including null, yields 0.
        /// </summary>
        private int GetModel(string model)
        {
            switch (model)
            {
                case "AX1500i":
                    return 1;
                case "AX1200i":
                    return 2;
                case "AX860i":
                    return 3;
                case "AX760i":
                    return 4;
                case "AX850i":
                    return 5;
                case "AX1000i":
                    return 6;
                case "AX1300i":
                    return 7;
                case "AX1600i":
                    return 8;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Because this is an iterator, no command is built until the caller enumerates it. When
        /// protection is enabled, the limit command comes first; when it is disabled, only the
        /// enable command carrying false is produced and the stored limit is not sent.
        /// </summary>
        private IEnumerable<DeviceCommunicationData> HandleCurrentItem12V(SensorSettingPair settings, FlextronicsOutput12VIndexType indexType)
        {
            PsuAxiCurrentItemSettings axiItemSettings = settings.Settings as PsuAxiCurrentItemSettings;

            if (axiItemSettings.OverCurrentProtectionEnabled)
            {
                var currentControl = new DeviceCommunicationData(GetDeviceInstance(), FlextronicsPathTokenParser.Instance.CreateToken(FlextronicsControllerType.Output12VOverCurrentLimit, indexType), ByteDataSerializer.ConvertToBytes(axiItemSettings.OverCurrentProtectionLimit));
                yield return currentControl;
            }

            // The enable command is sent on every call and carries
            // OverCurrentProtectionEnabled.
            var currentOffControl = new DeviceCommunicationData(
                                        GetDeviceInstance(),
                                        FlextronicsPathTokenParser.Instance.CreateToken(
                                            FlextronicsControllerType.Output12VOverCurrentPotectionEnabled,
                                            indexType),
                                        ByteDataSerializer.ConvertToBytes(axiItemSettings.OverCurrentProtectionEnabled));
            yield return currentOffControl;
        }

        /// <summary>
        /// Yields at most one command, whose payload is the protection mode cast to a single byte.
        /// When SingleRailCompatible is false nothing is emitted and the setting is dropped.
        /// </summary>
        private IEnumerable<DeviceCommunicationData> HandleCurrentRailMode(SensorSettingPair settings)
        {
            if (SingleRailCompatible)
            {
                var railSettings = settings.Settings as PsuCurrentSettings;
                yield return new DeviceCommunicationData(GetDeviceInstance(), FlextronicsPathTokenParser.Instance.CreateToken(FlextronicsControllerType.OCPMode), new[] { (byte)railSettings.OverCurrentProtectionMode });
            }
        }
    }
}
