/*
 * Adds three behaviours to the Platinum device. It turns LED settings into one HardwareLed
 * command. It reports when a switch to hardware mode finishes. It mutes alerts while
 * LimitedSoftwareMode is on. SwitchToHardware runs the base switch and then sets a flag, both
 * under a one-slot semaphore. ProcessData first lets the base handle the data. It then watches for
 * an LED-typed item while the flag is set, raises SwitchToHardwareCompleted for this device and
 * clears the flag. Completion is therefore only reported by data that arrives after a
 * SwitchToHardware call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Led;
using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.DeviceCache.Items.Devices.Interfaces;
using CyvaVan.Common.Shared;
using CyvaVan.DeviceCache.Items.Sensors;

namespace CyvaVan.DeviceCache.Items.Devices
{
    internal class PlatinumXTDevice : PlatinumDevice, ILimitedSoftwareModeSupported
    {
        /// <summary>
        /// The one slot serialises setting the flag in SwitchToHardware with raising the event and
        /// clearing the flag in ProcessData.
        /// </summary>
        private readonly SemaphoreSlim internalSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Set at the end of SwitchToHardware and cleared by the next LED-typed item that
        /// ProcessData sees.
        /// </summary>
        private bool switchToHardwareRequested;

        /// <summary>
        /// While true, each of the six Alert overrides below returns without calling the base, so
        /// no alert is sent.
        /// </summary>
        public bool LimitedSoftwareMode { get; set; }

        public PlatinumXTDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
        }

        /// <summary>
        /// Builds one HardwareLed command from the LED settings. The fan type is always
        /// None here, whatever the settings hold.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> HandleLed(SensorSettingPair setting)
        {
            var ledSettings = setting.Settings as PlatinumLedSettings;
            // Null colour or temperature lists are treated as empty. With no colours the mode
            // becomes Random, otherwise Alternating.
            var colors = (ledSettings.Colors ?? new List<string>()).Select(RgbColor.ConvertFromStringFormat).ToList();
            var temperatures = (ledSettings.Temperatures ?? new List<int>()).ToList();
            var platinumDeviceLedPreferences = new PlatinumDeviceLedPreferences
            {
                FanType = PlatinumCoolerFanType.None,
                EffectType = PlatinumLedModeExt.ToPlatinumDeviceLedEffectType(ledSettings.EffectType),
                ColorMode = colors.Count > 0 ? PlatinumDeviceLedColorMode.Alternating : PlatinumDeviceLedColorMode.Random,
                Speed = PlatinumLedModeSpeedExt.ToPlatinumDeviceLedEffectSpeed(ledSettings.Speed),
                Direction = PlatinumLedModeDirectionExt.ToPlatinumDeviceLedEffectDirection(ledSettings.Direction),
                Brightness = ((byte) ledSettings.Brightness),
                Colors = colors.ToArray(),
                Temperatures = temperatures.ToArray()
            };

            // The single command is addressed to this device's instance with a HardwareLed path
            // token and carries the serialized preferences as its payload.
            var commandData = new DeviceCommunicationData(
                GetDeviceInstance(),
                PlatinumDevicePathTokenParser.Instance.CreateToken(PlatinumDeviceCommandType.HardwareLed),
                platinumDeviceLedPreferences.ConvertToBytes());

            yield return commandData;
        }

        /// <summary>
        /// The flag is set only after the base switch returns. ProcessData therefore cannot report
        /// completion while that base work is still running.
        /// </summary>
        public override void SwitchToHardware(Func<BaseSensor, bool> predicate)
        {
            internalSemaphore.Wait();
            try
            {
                base.SwitchToHardware(predicate);
                switchToHardwareRequested = true;
            }
            finally
            {
                internalSemaphore.Release();
            }
        }

        /// <summary>
        /// The flag is re-read for every item. After the first LED-typed item raises the event and
        /// clears it, later LED items in the same array raise nothing.
        /// </summary>
        public override void ProcessData(DeviceCommunicationData[] data)
        {
            base.ProcessData(data);
            var dataCopy = data;
            for (int i = 0; i < dataCopy.Length; i++)
            {
                DeviceCommunicationData communicationData = dataCopy[i];
                if (switchToHardwareRequested && PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDeviceSensorType>(communicationData.DevicePathToken).Equals(PlatinumDeviceSensorType.Led))
                {
                    internalSemaphore.Wait();
                    try
                    {
                        GlobalLocator.DeviceCache.RaiseSwitchToHardwareCompleted(Id);
                        switchToHardwareRequested = false;
                    }
                    finally
                    {
                        internalSemaphore.Release();
                    }
                }
            }
        }

        internal override void AlertFan(BaseSensor sensor)
        {
            if (!LimitedSoftwareMode)
            {
                base.AlertFan(sensor);
            }
        }

        internal override void AlertPump(BaseSensor sensor)
        {
            if (!LimitedSoftwareMode)
            {
                base.AlertPump(sensor);
            }
        }

        internal override void AlertLed(BaseSensor sensor, string color)
        {
            if (!LimitedSoftwareMode)
            {
                base.AlertLed(sensor, color);
            }
        }

        internal override void AlertFans()
        {
            if (!LimitedSoftwareMode)
            {
                base.AlertFans();
            }
        }

        internal override void AlertPumps()
        {
            if (!LimitedSoftwareMode)
            {
                base.AlertPumps();
            }
        }

        internal override void AlertLeds(string value)
        {
            if (!LimitedSoftwareMode)
            {
                base.AlertLeds(value);
            }
        }
    }
}
