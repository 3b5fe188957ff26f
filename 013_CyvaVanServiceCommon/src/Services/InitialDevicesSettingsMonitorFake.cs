/*
 * Pushes initial controller data to the devices monitor once per device, on the first Visit that
 * includes it. Visit skips devices already in handledDevices and sends the rest through
 * DoHandleDeviceData. For Asetek coolers, three messages go to the monitor: LED, fan and pump,
 * after which the device is marked handled. The RemoveInitialSettings overloads take devices out
 * of that set, so a later Visit sends their data again.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Service.Common.Interfaces;
using System.Collections.Generic;

namespace CyvaVan.Service.Common.Services
{
    public class InitialDevicesSettingsMonitorFake :
        IInitialDevicesSettingsMonitor,
        ISensorVisitor
    {
        private readonly IReadableSettings settingsSource;
        private readonly IDevicesMonitor devicesMonitor;

        /// <summary>
        /// Only devices of a handled type are ever added here, so devices of other types are
        /// checked again on every Visit.
        /// </summary>
        private readonly HashSet<DeviceInstance> handledDevices =
            new HashSet<DeviceInstance>();

        public InitialDevicesSettingsMonitorFake(IReadableSettings settings,
            IDevicesMonitor monitor)
        {
            this.settingsSource = settings;
            this.devicesMonitor = monitor;
        }

        public IReadableSettings Settings
        {
            get { return this.settingsSource; }
        }

        public void RemoveInitialSettings(List<string> pids)
        {
            // Matches on the device type's Pid, so every handled instance whose Pid is in the list
            // is cleared at once.
            handledDevices.RemoveWhere(p => pids.Contains(p.DeviceTypeInfo.Pid));
        }

        public void Visit(DeviceCommunicationData[] communicationData)
        {
            foreach (DeviceCommunicationData data in communicationData)
            {
                if (!handledDevices.Contains(data.DeviceInfo))
                {
                    DoHandleDeviceData(data);
                }
            }
        }

        protected void DoHandleDeviceData(DeviceCommunicationData communicationData)
        {
            DeviceType deviceType = DeviceTypeDetector.GetDeviceType(communicationData.DeviceInfo);

            // Only the two Asetek cooler types have a handler; any other type falls through with
            // no effect.
            switch (deviceType)
            {
                case DeviceType.AsetekCooler:
                case DeviceType.AsetekCoolerV2:
                    HandleAsetekData(communicationData);
                    break;
            }
        }

        protected void HandleAsetekData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;
            // LED data comes from default settings, not from settingsSource.
            LiquidCoolerSettings liquidSettings = LiquidCoolerSettings.CreateDefault(new SensorInstance(device, "LED"));
            DeviceCommunicationData dataLed = AsetekCommunicationDataHelper.CreateInitialCommunicationDataFromSettings(liquidSettings);
            this.devicesMonitor.OnControllerData(dataLed);

            ConfigurableFanSetting settingsFan = this.ReadConfigurableFanSettings(device, "Fan", CyvaVan.Common.Shared.Utils.FanPumpType.AsetekFan);
            DeviceCommunicationData dataFan = AsetekCommunicationDataHelper.CreateFanCommunicationDataFromSettings(settingsFan);
            this.devicesMonitor.OnControllerData(dataFan);

            ConfigurableFanSetting settingsPump = this.ReadConfigurableFanSettings(device, "Pump", CyvaVan.Common.Shared.Utils.FanPumpType.AsetekPump);
            DeviceCommunicationData dataPump = AsetekCommunicationDataHelper.CreatePumpCommunicationDataFromSettings(settingsPump);
            this.devicesMonitor.OnControllerData(dataPump);

            // Added only after all three OnControllerData calls return, so if one throws, the
            // device stays unhandled and the next Visit tries it again.
            handledDevices.Add(device);
        }

        private ConfigurableFanSetting ReadConfigurableFanSettings(DeviceInstance device, string originalName, FanPumpType fanPumpType = FanPumpType.None)
        {
            SensorInstance fanSensor = new SensorInstance(device, originalName);
            // Fan and pump both get the profile setting returned for the same key.
            ConfigurableFanSetting settings = new ConfigurableFanSetting(fanSensor, this.settingsSource.GetProfileSetting(string.Empty), fanPumpType);
            return settings;
        }

        public void RemoveInitialSettings(DeviceInstance deviceInstance)
        {
            // Removing a device that is not in the set does nothing.
            handledDevices.Remove(deviceInstance);
        }
    }
}
