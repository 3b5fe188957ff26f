/*
 * Drives the second-generation cooler models matched by the three USB ids below on top of the
 * shared base device. Each periodic update runs the base update first, then, once every
 * runtime-settings flag is set, pushes the temperature of the fan's group to the pump whenever
 * that group's temperature comes from another device. LED colour is computed on the host from the
 * runtime settings and group temperature. Device requests use WriteAndReadWithRestart, and each
 * method handles USBDeviceReadException in its own way.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.AsetekCooler.AsetekAPI;
using SIUSBXpWrapper;

namespace CyvaVan.Module.AsetekCooler
{
    [MatchDevice("1b1c", "0c0a")]
    [MatchDevice("1b1c", "0c08")]
    [MatchDevice("1b1c", "0c09")]
    internal class AsetekCoolerV2Device : AsetekCoolerBaseDevice
    {

        #region Public Constructors

        public AsetekCoolerV2Device(string name, string vid, string pid, string serial, int index)
            : base(name, vid, pid, serial, index)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// The device's reply is parsed but discarded, and a read failure is swallowed, so callers
        /// get no sign of success or failure.
        /// </summary>
        public void SetExternalTemperature(bool enabled, byte realPart, byte decimalPart)
        {
            var externalTemperature = new AsetekV2ExternalTemperature()
            {
                IsEnabled = (byte)(enabled ? 1 : 0),
                TemperatureRealPart = realPart,
                TemperatureDecimalPart = decimalPart
            };

            byte[] requestData = externalTemperature.ToByteArray();
            try
            {
                WriteAndReadWithRestart(requestData, data => new AsetekV2RuntimeReadings(data));
            }
            catch (USBDeviceReadException)
            {
            }
        }

        public bool StoreSettings()
        {
            var storeSettings = new AsetekV2StoreSettings();
            byte[] requestData = storeSettings.ToByteArray();

            try
            {
                // A read failure is reported only through the false return value, not as an
                // exception.
                WriteAndReadWithRestart(requestData, data => new AsetekV2RuntimeReadings(data));
            }
            catch (USBDeviceReadException)
            {
                return false;
            }

            return true;
        }

        public bool UpdateSettings()
        {
            // The && short-circuits, so nothing is written and false is returned until every
            // runtime-settings flag is true.
            return runtimeSettingsFlags.All(flag => flag) && WriteWithRestart(runtimeSettings.ToByteArray());
        }
        #endregion Public Methods

        #region Protected Methods

        protected override List<DeviceCommunicationData> InternalUpdate()
        {
            IGroupsService groupsService = GroupsServiceProvider.Instance.GroupsService;

            // The base update runs before any temperature push, and its result is returned
            // unchanged.
            List<DeviceCommunicationData> dataFromInterval = base.InternalUpdate();

            if (runtimeSettingsFlags.All(flag => flag))
            {
                var sensor = new SensorInstance() { ParentDevice = DeviceInstance, OriginalName = "Fan" };

                GroupSetting groupSetting = groupsService.GetGroupSetting(sensor);
                if (groupSetting != null)
                {
                    // If the group's temperature source is this cooler, external temperature is
                    // switched off instead of echoing the device's own reading back.
                    if (groupSetting.Temp.ParentDevice != DeviceInstance)
                    {
                        double temp = groupsService.GetGroupTemperature(groupSetting.Temp);

                        // In Custom fan mode, readings below 20 are raised to 20 before sending.
                        if (temp < 20)
                        {
                            if (coolerFanMode == AsetekCoolerFanMode.Custom || coolerFanMode == AsetekCoolerFanMode.Custom)
                            {
                                temp = 20;
                            }
                        }

                        // Both casts truncate. For example, 34.67 becomes real part 34, and
                        // (decimal)34.67 % 1 * 10 = 6.7 becomes decimal part 6.
                        SetExternalTemperature(true, (byte)temp, (byte)((decimal)temp % 1 * 10));
                    }
                    else
                    {
                        SetExternalTemperature(false, 0, 0);
                    }
                }
            }

            return dataFromInterval;
        }
        protected override void VisitLedColor(List<DeviceCommunicationData> data)
        {
            IGroupsService groupsService = GroupsServiceProvider.Instance.GroupsService;

            var factory = new DeviceCommunicationDataFactory(DeviceInstance, AsetekCoolerPathTokenParser.Instance);
            // With the light disabled, an empty colour is reported and the high-temperature check
            // is skipped.
            if (runtimeSettings.IsLightEnable == 0)
            {
                data.Add(factory.CreateData(RgbColor.Empty.ToByteArray(), AsetekCoolerSensorType.LedColor));
                return;
            }
            var color = new RgbColor(runtimeSettings.RedLedIntensity, runtimeSettings.GreenLedIntensity, runtimeSettings.BlueLedIntensity);
            if (groupsService != null && runtimeSettings.IsHighTempEnable != 0)
            {
                var sensor = new SensorInstance() { ParentDevice = DeviceInstance, OriginalName = "LED" };

                GroupSetting groupSetting = groupsService.GetGroupSetting(sensor);
                if (groupSetting != null)
                {
                    double currentTemp = groupsService.GetGroupTemperature(groupSetting.Temp);
                    // At or above HighTemp the high colour replaces the normal one, so each call
                    // adds exactly one LedColor entry.
                    if (currentTemp >= runtimeSettings.HighTemp)
                    {
                        color = new RgbColor(runtimeSettings.HighR, runtimeSettings.HighG, runtimeSettings.HighB);
                    }
                }
            }
            data.Add(factory.CreateData(color.ToByteArray(), AsetekCoolerSensorType.LedColor));
        }

        protected override AsetekV1RuntimeReadings ReadValues()
        {
            var request = new AsetekReadOnlyRuntimeV2();
            byte[] requestData = request.ToByteArray();

            try
            {
                // The V2 readings object is returned through the base V1 return type.
                return WriteAndReadWithRestart(requestData, data => new AsetekV2RuntimeReadings(data));
            }
            catch (USBDeviceReadException e)
            {
                // After logging the error code, null is returned, so callers of ReadValues must
                // handle a missing reading.
                logger.Debug("Read error: {0}", e.ErrorCode);
            }

            return null;
        }

        #endregion Protected Methods
    }
}
