/*
 * Sends each device its stored user settings the first time its data arrives, so hardware picks up
 * saved fan, pump, over-current and LED configuration. Visit skips devices already in the handled
 * set and passes the rest to the inherited DoHandleDeviceData. The Handle overrides below each
 * take one device family's data, read settings from the settings source (with defaults where a
 * read can come back null), build controller requests through helper classes and push them to the
 * devices monitor. Most overrides then add the device to the handled set. The Clear and Remove
 * methods shrink that set so a device is configured again later. DRAM LED modules are tracked per
 * DIMM sensor in a separate list instead of per device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DataSerialization.Flextronics;
using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.HidDevices.Coolit;
using CyvaVan.Service.Common.Interfaces;

namespace CyvaVan.Service.Common.Services
{
    public class InitialDevicesSettingsMonitor : DeviceDataHandlerBase, IInitialDevicesSettingsMonitor, ISensorVisitor
    {
        private readonly IReadableSettings settingsSource;
        private readonly IDevicesMonitor devicesMonitor;
        /// <summary>
        /// Devices whose initial settings were already sent; Visit consults it before each item, so
        /// membership depends on DeviceInstance equality and hashing.
        /// </summary>
        private readonly HashSet<DeviceInstance> handledDevices = new HashSet<DeviceInstance>();
        /// <summary>
        /// DIMM sensors already covered by a DRAM LED request. One request can cover several DIMMs,
        /// so every DIMM it names is recorded and that DIMM's own data is skipped later. It is
        /// cleared only by RemoveInitialSettings with a "dram" or "dramled" pid.
        /// </summary>
        private List<SensorInstance> handledDramLedSensors = new List<SensorInstance>();
        /// <summary>
        /// One-shot timer created on demand by SetupHandingTimer to delay the batched DRAM RGB Pro
        /// handling.
        /// </summary>
        private Timer handlingTimer;
        /// <summary>
        /// Sensors collected for the batched DRAM RGB Pro handling; additions and the timer
        /// callback's read both take handlingListLock.
        /// </summary>
        private List<SensorInstance> handledDramRgbProLedSensors = new List<SensorInstance>();
        private object handlingListLock = new object();

        public InitialDevicesSettingsMonitor(IReadableSettings settings, IDevicesMonitor monitor)
        {
            settingsSource = settings;
            devicesMonitor = monitor;
        }

        public IReadableSettings Settings => settingsSource;

        /// <summary>
        /// The handled check runs per item and before each dispatch. If one array holds two entries
        /// for the same device and the first handler calls AddHandled, the second entry is skipped.
        /// DRAM LED data never adds its device to the set, so it always reaches its handler.
        /// </summary>
        public void Visit(DeviceCommunicationData[] communicationData)
        {
            foreach (DeviceCommunicationData dataInfo in communicationData)
            {
                if (handledDevices.Contains(dataInfo.DeviceInfo) == false)
                {
                    DoHandleDeviceData(dataInfo);
                }
            }
        }

        /// <summary>
        /// After this, every device gets its settings again on its next Visit. The DIMM list is
        /// left as it is.
        /// </summary>
        public void ClearHandledDevices()
        {
            this.handledDevices.Clear();
        }

        /// <summary>
        /// Only the given device is forgotten; DIMM sensors recorded for DRAM LEDs stay.
        /// </summary>
        public void RemoveInitialSettings(DeviceInstance deviceInstance)
        {
            this.handledDevices.Remove(deviceInstance);
        }

        /// <summary>
        /// Drops every handled device whose pid is in the list, using ordinal string comparison. A
        /// "dram" or "dramled" entry also empties the DIMM list so DRAM LED settings are re-sent.
        /// </summary>
        public void RemoveInitialSettings(List<string> pids)
        {
            this.handledDevices.RemoveWhere(p => pids.Contains(p.DeviceTypeInfo.Pid));
            if (pids.Any(p => p == "dram" || p == "dramled"))
            {
                this.handledDramLedSensors.Clear();
            }
        }

        private void AddHandled(DeviceInstance info)
        {
            this.handledDevices.Add(info);
        }

        #region DeviceDataHandlerBase implementation

        /// <summary>
        /// Acts only on the device-model reading. Any other path token returns before AddHandled,
        /// so later data from the same device keeps reaching this method until the model arrives.
        /// </summary>
        protected override void HandleFlextronicsData(DeviceCommunicationData data)
        {
            FlextronicsPathTokenParser tokenParser = FlextronicsPathTokenParser.Instance;
            var deviceDataFactory = new DeviceCommunicationDataFactory(data.DeviceInfo, tokenParser);

            if (tokenParser.GetEnumValue<FlextronicsSensorType>(data.DevicePathToken) != FlextronicsSensorType.DeviceModel)
                return;

            string deviceModel = ByteDataDeserializer.ConvertStringFromBytes(data.Data);

            // Handle OCP general settings.
            var outputs = EnumsUtil.GetAllValuesEnum<FlextronicsOutput12VIndexType>().ToList();
            // The model string sets how many PCIe channels get over-current settings. Channel
            // index i uses the i-th value of the 12V output enum, so a model with 3 channels
            // configures outputs[0] to outputs[2]. A channel count above the enum's size would
            // index past the list.
            int pciChannelsCount = FlextronicsDeviceDefinition.GetPCIeChannelsCount(deviceModel);
            for (int index = 0; index < pciChannelsCount; index++)
            {
                var output = outputs[index];
                PSUOCPSettings ocpSettings = ReadPSUOCPSettings(data.DeviceInfo, index, deviceModel);
                // When protection is off, only a disable flag is sent. When it is on, only the
                // fault limit is sent; no enable request is made on that branch.
                if (ocpSettings.EnableOCP == false)
                {
                    DeviceCommunicationData requestNoOCP = deviceDataFactory.CreateData(
                        ocpSettings.EnableOCP,
                        FlextronicsControllerType.Output12VOverCurrentPotectionEnabled, output);
                    devicesMonitor.OnControllerData(requestNoOCP);
                }
                else
                {
                    DeviceCommunicationData requestOCPValue = deviceDataFactory.CreateData(
                        ocpSettings.FaultLimit,
                        FlextronicsControllerType.Output12VOverCurrentLimit, output);
                    devicesMonitor.OnControllerData(requestOCPValue);
                }
            }

            // Handle Fan.
            ConfigurableFanSetting fanSetting = ReadConfigurableFanSettings(data.DeviceInfo, "Fan");
            // The helper can return several fan requests; all are sent in the order it yields
            // them.
            var requests = PSUCommunicationDataHelper.CreateFlextronicsFanCommunicationDataFromSettings(fanSetting);
            foreach (var request in requests)
            {
                devicesMonitor.OnControllerData(request);
            }

            // The device is marked only after all OCP and fan requests have been sent.
            AddHandled(data.DeviceInfo);
        }

        /// <summary>
        /// Reads OCP page 0 with no model string and sends the enable flag as the OCP mode. It then
        /// sends the fan requests built from the "Fan" setting or its profile default.
        /// </summary>
        protected override void HandleHXPsuData(DeviceCommunicationData data)
        {
            var deviceDataFactory = new DeviceCommunicationDataFactory(data.DeviceInfo, PowerSupplyUnitPathTokenParser.Instance);

            // Handle OCP.
            PSUOCPSettings ocpSettings = ReadPSUOCPSettings(data.DeviceInfo, 0);
            DeviceCommunicationData requestOCP = deviceDataFactory.CreateData(ocpSettings.EnableOCP, PowerSupplyUnitControllerType.OCPMode);
            devicesMonitor.OnControllerData(requestOCP);

            // Handle Fan.
            ConfigurableFanSetting fanSetting = ReadConfigurableFanSettings(data.DeviceInfo, "Fan");
            var requests = PSUCommunicationDataHelper.CreatePowerSupplyUnitFanCommunicationDataFromSettings(fanSetting);
            foreach (var request in requests)
            {
                devicesMonitor.OnControllerData(request);
            }

            AddHandled(data.DeviceInfo);
        }

        /// <summary>
        /// Sends one request each for LED, fan and pump, in that order. The names "LED", "Fan" and
        /// "Pump" are the keys used to look up stored settings. Fan and pump fall back to a profile
        /// default when nothing is stored; the LED read has no fallback here.
        /// </summary>
        protected override void HandleAsetekData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            var liquidCoolerSettings = settingsSource.GetLiquidCooler(new SensorInstance(device, "LED"));
            var ledRequest = AsetekCommunicationDataHelper.CreateInitialCommunicationDataFromSettings(liquidCoolerSettings);
            devicesMonitor.OnControllerData(ledRequest);

            // Handle Fan.
            ConfigurableFanSetting fanSetting = ReadConfigurableFanSettings(device, "Fan", FanPumpType.AsetekFan);
            var fanRequest = AsetekCommunicationDataHelper.CreateFanCommunicationDataFromSettings(fanSetting);
            devicesMonitor.OnControllerData(fanRequest);

            // Handle Pump.
            ConfigurableFanSetting pumpSetting = ReadConfigurableFanSettings(device, "Pump", FanPumpType.AsetekPump);
            var pumpRequest = AsetekCommunicationDataHelper.CreatePumpCommunicationDataFromSettings(pumpSetting);
            devicesMonitor.OnControllerData(pumpRequest);

            AddHandled(device);
        }

        /// <summary>
        /// LED requests go first, then one request per fan, then the pump, then the default fan
        /// curve last.
        /// </summary>
        protected override void HandleAsetekProData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            var liquidCoolerSettings = settingsSource.GetAsetekProLedColorSensorSettings(new SensorInstance(device, "LED"));
            var ledRequests = AsetekProCommunicationDataHelper.CreateLedCommunicationDataFromSettings(liquidCoolerSettings);
            foreach (var request in ledRequests)
            {
                devicesMonitor.OnControllerData(request);
            }

            // Handle Fan.
            byte fanCount = DeviceIdentity.Elmetec.GetAsetekProFanCount(data.DeviceInfo.DeviceTypeInfo.Pid);
            // The fan count comes from the pid. Names use a one-based suffix while the helper gets
            // the zero-based index: with a count of 2, "Fan #1" goes to index 0 and "Fan #2" to
            // index 1.
            for (byte fanIndex = 0; fanIndex < fanCount; fanIndex++)
            {
                string fanName = string.Format("{0} #{1}", "Fan", fanIndex + 1);
                ConfigurableFanSetting fanSetting = ReadConfigurableFanSettings(device, fanName, FanPumpType.AsetekFan);
                var fanRequest = AsetekProCommunicationDataHelper.CreateFanCommunicationDataFromSettings(fanSetting, fanIndex);
                devicesMonitor.OnControllerData(fanRequest);
            }

            // Handle Pump.
            ConfigurableFanSetting pumpSetting = ReadConfigurableFanSettings(device, "Pump", FanPumpType.AsetekProPump);
            var pumpRequest = AsetekProCommunicationDataHelper.CreatePumpCommunicationDataFromSettings(pumpSetting);
            devicesMonitor.OnControllerData(pumpRequest);

            // Handle fan default curve.
            var defaultFanCurveRequest = AsetekProCommunicationDataHelper.CreateFanDefaultCurveCommunicationData(data.DeviceInfo);
            devicesMonitor.OnControllerData(defaultFanCurveRequest);

            AddHandled(device);
        }

        /// <summary>
        /// One LED request is sent per LED slot the Coolit model supports. Missing stored settings
        /// are replaced by CoolitLedSettings.CreateDefault for that sensor.
        /// </summary>
        protected override void HandleCoolitData(DeviceCommunicationData data)
        {
            DeviceInstance deviceInstance = data.DeviceInfo;

            foreach (var ledsSensor in CreateInstances(CoolitSensorType.Led, deviceInstance))
            {
                var coolitLedSettings = settingsSource.GetCoolitLedSettings(ledsSensor.Item2) ?? CoolitLedSettings.CreateDefault(ledsSensor.Item2);
                DeviceCommunicationData ledRequest = CoolitCommunicationDataHelper.CreateLedCommunicationDataFromSettings(ledsSensor.Item1, coolitLedSettings);
                devicesMonitor.OnControllerData(ledRequest);
            }

            AddHandled(deviceInstance);
        }

        /// <summary>
        /// The device is marked handled before the type check, so devices of this family with a
        /// different detected type are skipped by later Visits without any request. Only the exact
        /// Barbuda type gets the LED init.
        /// </summary>
        protected override void HandleBarbudaData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            AddHandled(device);

            var type = DeviceTypeDetector.GetDeviceType(device);
            if (type == DeviceType.Barbuda)
            {
                // The device is passed by reference after AddHandled ran, so anything the helper
                // assigns to the local variable does not change the value already added to the
                // set.
                DeviceCommunicationData request = ProDeviceCommunicationDataHelper.CreateInitLedCommunicationDataFromSettings(ref device, settingsSource);
                devicesMonitor.OnControllerData(request);
            }
        }

        /// <summary>
        /// Same pattern as the Barbuda handler: mark first, then send the Jotun LED init only for
        /// the exact Jotun type.
        /// </summary>
        protected override void HandleJotunData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            AddHandled(device);

            var type = DeviceTypeDetector.GetDeviceType(device);
            if (type == DeviceType.Jotun)
            {
                DeviceCommunicationData request = ProDeviceCommunicationDataHelper.CreateInitJotunLedCommunicationDataFromSettings(ref device, settingsSource);
                devicesMonitor.OnControllerData(request);
            }
        }

        /// <summary>
        /// Marked handled up front, like the other LED-only families, so a second data item for the
        /// device is skipped.
        /// </summary>
        protected override void HandleCrystalData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            AddHandled(device);

            var type = DeviceTypeDetector.GetDeviceType(device);
            // Only the Crystal type gets an LED init. Other Crystal devices are only marked handled.
            if (type == DeviceType.Crystal)
            {
                DeviceCommunicationData request = ProDeviceCommunicationDataHelper.CreateInitCrystalLedCommunicationDataFromSettings(ref device, settingsSource);
                devicesMonitor.OnControllerData(request);
            }
        }

        protected override void HandleRevenantData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            AddHandled(device);

            var type = DeviceTypeDetector.GetDeviceType(device);
            // Only the Revenant type gets an LED init.
            if (type == DeviceType.Revenant)
            {
                DeviceCommunicationData request = ProDeviceCommunicationDataHelper.CreateInitRevenantLedCommunicationDataFromSettings(ref device, settingsSource);
                devicesMonitor.OnControllerData(request);
            }
        }

        /// <summary>
        /// This family and the next several have no type check. Every device reaching them is
        /// marked handled and gets the generic LED init built from the settings source.
        /// </summary>
        protected override void HandleAntiguaData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            AddHandled(device);

            DeviceCommunicationData request = ProDeviceCommunicationDataHelper.CreateInitLedCommunicationDataFromSettings(ref device, settingsSource);
            devicesMonitor.OnControllerData(request);
        }

        /// <summary>
        /// Identical to the Antigua handler: mark handled, then send the generic LED init.
        /// </summary>
        protected override void HandleSpecOmegaData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            AddHandled(device);

            DeviceCommunicationData request = ProDeviceCommunicationDataHelper.CreateInitLedCommunicationDataFromSettings(ref device, settingsSource);
            devicesMonitor.OnControllerData(request);
        }

        /// <summary>
        /// Identical to the Antigua handler: mark handled, then send the generic LED init.
        /// </summary>
        protected override void HandleKauaiData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            AddHandled(device);

            DeviceCommunicationData request = ProDeviceCommunicationDataHelper.CreateInitLedCommunicationDataFromSettings(ref device, settingsSource);
            devicesMonitor.OnControllerData(request);
        }

        /// <summary>
        /// Identical to the Antigua handler: mark handled, then send the generic LED init.
        /// </summary>
        protected override void HandleBorealisData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            AddHandled(device);

            DeviceCommunicationData request = ProDeviceCommunicationDataHelper.CreateInitLedCommunicationDataFromSettings(ref device, settingsSource);
            devicesMonitor.OnControllerData(request);
        }

        /// <summary>
        /// Identical to the Antigua handler: mark handled, then send the generic LED init.
        /// </summary>
        protected override void HandleSnarkData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            AddHandled(device);

            DeviceCommunicationData request = ProDeviceCommunicationDataHelper.CreateInitLedCommunicationDataFromSettings(ref device, settingsSource);
            devicesMonitor.OnControllerData(request);
        }

        protected override void HandleDramLedData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;
            // The DIMM name uses the one-based device index, for example Index 0 gives "DIMM #1".
            // Equality on this name is what later checks against the DIMM list rely on.
            var sensor = new SensorInstance(device, string.Format("{0} #{1}", "DIMM", device.Index + 1));
            // This skip is the only filter for DRAM data, since the device is never added to the
            // handled set.
            if (handledDramLedSensors.Contains(sensor))
            {
                return;
            }

            // Only Rgb and SingleColor data send anything. Any other LED type leaves nothing
            // recorded, so it arrives here again on every Visit.
            var dramLedType = DramPathTokenParser.Instance.GetEnumValue<DramLedType>(data.DevicePathToken);
            if (dramLedType == DramLedType.Rgb)
            {
                HandleDramLedRgbData(sensor, data);
            }
            else if (dramLedType == DramLedType.SingleColor)
            {
                HandleDramLedSingleData(sensor, data);
            }
        }

        #endregion

        /// <summary>
        /// Lazy iterator. For each address from 0 to the model's maximum count for the sensor type
        /// minus one, it yields the address cast to CoolitSensorAddress paired with a sensor named
        /// from type, address and model. A count of zero yields nothing.
        /// </summary>
        private IEnumerable<Tuple<CoolitSensorAddress, SensorInstance>> CreateInstances(CoolitSensorType type, DeviceInstance deviceInstance)
        {
            CoolitModel model = CoolitUtils.GetModelFromPid(deviceInstance.DeviceTypeInfo.Pid);
            int sensorCount = CoolitUtils.GetMaxSensorsCount(model, type);
            for (int sensorIndex = 0; sensorIndex < sensorCount; sensorIndex++)
            {
                yield return new Tuple<CoolitSensorAddress, SensorInstance>((CoolitSensorAddress)sensorIndex,
                    new SensorInstance(deviceInstance, CoolitUtils.GetCoolitSensorName(type, (CoolitSensorAddress)sensorIndex, model)));
            }
        }

        /// <summary>
        /// The model defaults to null for callers that have no model string, such as the HX
        /// handler. The index selects the OCP page.
        /// </summary>
        private PSUOCPSettings ReadPSUOCPSettings(DeviceInstance device, int index, string model = null)
        {
            var instance = new PSUOCPPageInstance(device, model, index);
            return settingsSource.GetOCPSettings(instance);
        }

        /// <summary>
        /// Returns the stored setting for the named sensor. If none is stored, it builds a new one
        /// from the current profile's setting and the given fan/pump type, so the caller never has
        /// to handle null.
        /// </summary>
        private ConfigurableFanSetting ReadConfigurableFanSettings(DeviceInstance device, string originalName, FanPumpType fanPumpType = FanPumpType.Unknown)
        {
            SensorInstance instance = new SensorInstance(device, originalName);
            var fanSetting = settingsSource.GetFanSettings(instance);
            return fanSetting ?? new ConfigurableFanSetting(instance, settingsSource.GetProfileSetting(settingsSource.CurrentProfile), fanPumpType);
        }

        #region Dram Led

        /// <summary>
        /// Sends the RGB sync-set request for the DIMM that reported data. It then treats every
        /// payload byte from offset 28 onward as a zero-based DIMM index and records it. Payload
        /// bytes 0 and 2 there record "DIMM #1" and "DIMM #3". The reporting DIMM is recorded only
        /// if its index appears in that range.
        /// </summary>
        private void HandleDramLedRgbData(SensorInstance sensor, DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;
            DramLedRgbSyncSetSettings ledSettings = settingsSource.GetDramLedRgbSyncSetSettings(sensor);
            DeviceCommunicationData deviceCommunicationData = DramCommunicationDataHelper.CreateLedCommunicationDataFromSettings((DramBaseLedSyncSetSettings)ledSettings, data.DeviceInfo, DramLedType.Rgb);
            devicesMonitor.OnControllerData(deviceCommunicationData);

            for (int index = 28; index < deviceCommunicationData.Data.Length; index++)
            {
                handledDramLedSensors.Add(new SensorInstance(device, string.Format("{0} #{1}", "DIMM", deviceCommunicationData.Data[index] + 1)));
            }
        }

        /// <summary>
        /// Same as the RGB variant, but the DIMM indices are read from payload offset 7 onward.
        /// </summary>
        private void HandleDramLedSingleData(SensorInstance sensor, DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;
            DramLedSyncSetSettings ledSettings = settingsSource.GetDramLedSyncSetSettings(sensor);
            DeviceCommunicationData deviceCommunicationData = DramCommunicationDataHelper.CreateLedCommunicationDataFromSettings((DramBaseLedSyncSetSettings)ledSettings, data.DeviceInfo, DramLedType.SingleColor);
            devicesMonitor.OnControllerData(deviceCommunicationData);

            for (int index = 7; index < deviceCommunicationData.Data.Length; index++)
            {
                handledDramLedSensors.Add(new SensorInstance(device, string.Format("{0} #{1}", "DIMM", deviceCommunicationData.Data[index] + 1)));
            }
        }

        /// <summary>
        /// The sensor is recorded in the DIMM list first. It is queued once, then the timer is
        /// restarted, so repeated calls within a second keep pushing the batch back.
        /// </summary>
        private void HandleDramLedRgbProData(SensorInstance sensor, DeviceCommunicationData data)
        {
            handledDramLedSensors.Add(sensor);

            if (handledDramRgbProLedSensors.Contains(sensor))
                return;

            lock (this.handlingListLock)
            {
                handledDramRgbProLedSensors.Add(sensor);
            }

            SetupHandingTimer();
        }

        /// <summary>
        /// If the timer is running, it is disabled and re-enabled, which restarts the one-second
        /// interval on System.Timers.Timer. Otherwise a new one-shot timer is created. After it
        /// fires once, AutoReset false leaves it disabled, so the next call builds a fresh timer.
        /// </summary>
        private void SetupHandingTimer()
        {
            if (this.HandlingTimerIsEnabled)
                this.handlingTimer.Enabled = false;
            else
            {
                this.handlingTimer = new System.Timers.Timer();
                this.handlingTimer.Interval = 1000;
                this.handlingTimer.AutoReset = false;
                this.handlingTimer.Elapsed += OnHandingTimerTick;
            }
            this.handlingTimer.Enabled = true;
        }

        /// <summary>
        /// True only while a timer exists and is counting; a fired one-shot timer reads as not
        /// enabled.
        /// </summary>
        private bool HandlingTimerIsEnabled => this.handlingTimer != null && this.handlingTimer.Enabled == true;

        /// <summary>
        /// Disables and unhooks the timer that fired so its handler cannot run again.
        /// </summary>
        private void ReleaseHandingTimer(Timer timer)
        {
            if (timer != null)
            {
                timer.Enabled = false;
                timer.Elapsed -= OnHandingTimerTick;
                timer = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; the lock keeps additions to the queued list out while the
        /// batch is processed.
        /// </summary>
        private void OnHandingTimerTick(Object sender, ElapsedEventArgs e)
        {
            ReleaseHandingTimer(sender as Timer);

            lock (this.handlingListLock)
            {
                HandleDramRgbProSettings(handledDramRgbProLedSensors);
            }
        }

        /// <summary>
        /// Returns at once on a null or empty list. Otherwise it uses the first sensor's parent
        /// device to find the strip-0 general settings, falling back to defaults.
        /// </summary>
        private void HandleDramRgbProSettings(List<SensorInstance> sensors)
        {
            if (sensors == null || sensors.Count == 0)
            {
                return;
            }

            SensorInstance sensor = sensors[0];
            string stripSensorName = ProDeviceUtils.GetSensorName(ProDeviceSensorType.LedStrip, ProDeviceFanIndexType.Index0,
                ProDeviceTempIndexType.Index0, ProDeviceVoltageIndexType.Voltage3V,
                ProDeviceLedStripIndexType.Index0, 0);
            var instance = new SensorInstance(sensor.ParentDevice, stripSensorName);
            var ledStripGeneralSettings = this.settingsSource.GetLedStripGeneralSettings(instance) ?? LedStripGeneralSettings.CreateDefault(sensor, 0);
            var dramRgbProLedStripExtraSettings = this.settingsSource.GetDramRgbProLedStripExtraSettings(instance);
            if (dramRgbProLedStripExtraSettings == null)
            {
                DramRgbProLedStripExtraSettings.CreateDefaultExtraSettings(sensor);
            }

            // Init the sensors by settings stip groups.
            List<LedStripGroup> groups = new List<LedStripGroup>();
            // Group identifiers are taken by position from the stored list. Sensors beyond that
            // list get the current tick count plus their index as an identifier. Group names
            // append a one-based suffix, so the third sensor becomes the strip name followed by
            // "-3".
            for (int sensorIndex = 0; sensorIndex < sensors.Count; sensorIndex++)
            {
                string identifier;
                if (sensorIndex < ledStripGeneralSettings.StripGroupIdentifiers.Count)
                {
                    identifier = ledStripGeneralSettings.StripGroupIdentifiers[sensorIndex];
                }
                else
                {
                    identifier = (DateTime.Now.Ticks + sensorIndex).ToString();
                }

                string stripGrouptName = string.Format("{0}-{1}", stripSensorName, sensorIndex + 1);
                var stripGroupInstance = new SensorInstance(sensor.ParentDevice, stripGrouptName, identifier);
                // Stored group settings are used when present; otherwise new group settings are
                // built for the instance.
                var ledStripGroupSettings = settingsSource.GetLedStripGroupSettings(stripGroupInstance) ?? new LedStripGroupSettings(stripGroupInstance);
                groups.Add(ledStripGroupSettings.StripGroup);
            }
        }

        #endregion

        #region Platinum Series

        /// <summary>
        /// The fan channel count is fixed at two: "Fan #1" goes to channel 0 and "Fan #2" to
        /// channel 1. The pump request and the fan safety profile follow, and the device is marked
        /// last.
        /// </summary>
        protected override void HandlePlatinumCoolerData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            for (byte fanChannel = 0, count = 2; fanChannel < count; fanChannel++)
            {
                string fanName = string.Format("{0} #{1}", "Fan", fanChannel + 1);
                ConfigurableFanSetting fanSetting = ReadConfigurableFanSettings(device, fanName, FanPumpType.PlatinumDeviceFan);
                // Reset is not required.
                var fanRequest = PlatinumCoolerCommunicationDataHelper.CreateFanCommunicationDataFromSettings(fanSetting, fanChannel, false);
                devicesMonitor.OnControllerData(fanRequest);
            }

            // Handle Pump.
            ConfigurableFanSetting pumpSetting = ReadConfigurableFanSettings(device, "Pump", FanPumpType.PlatinumDevicePump);
            var pumpRequest = PlatinumCoolerCommunicationDataHelper.CreatePumpCommunicationDataFromSettings(pumpSetting);
            devicesMonitor.OnControllerData(pumpRequest);

            // Handle the fan safety profile.
            devicesMonitor.OnControllerData(PlatinumCoolerCommunicationDataHelper.CreateFanSafetyProfileCommunicationData(data.DeviceInfo));

            AddHandled(device);
        }

        #endregion

        /// <summary>
        /// Sends nothing; marking the device handled only makes Visit skip its later data.
        /// </summary>
        protected override void HandleCujoCoolerData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            AddHandled(device);
        }

        /// <summary>
        /// Marked handled first, then given the generic LED init with no type check.
        /// </summary>
        protected override void HandleLightsabersData(DeviceCommunicationData data)
        {
            DeviceInstance device = data.DeviceInfo;

            AddHandled(device);

            DeviceCommunicationData request = ProDeviceCommunicationDataHelper.CreateInitLedCommunicationDataFromSettings(ref device, settingsSource);
            devicesMonitor.OnControllerData(request);
        }
    }
}
