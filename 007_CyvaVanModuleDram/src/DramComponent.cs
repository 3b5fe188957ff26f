/*
 * Enumerates DRAM modules through a remote hardware-monitoring SDK, reports their sensor data to
 * visitors, and routes incoming control messages to the LED devices on those modules. The
 * controller type and LED type decoded from each message's path token choose the handler.
 * Single-color and plain RGB modules are timed by DramSyncManager. RGB Pro modules share one
 * DramRgbProSyncManager, which GetLedDevices attaches when it first builds its cache. The sync,
 * trigger, direct, firmware and external-temperature handlers read ledDevicesCache directly, so
 * they rely on GetLedDevices having run first, for example during InternalAccept or another LED
 * command.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.DevicesSharing;
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.Common;
using CyvaVan.Module.Common.CpuIdRemote;
using CyvaVan.Module.Dram.Sync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

namespace CyvaVan.Module.Dram
{
    public class DramComponent : BaseControlledComponent, IDramComponent
    {
        /// <summary>
        /// A grouped temperature sensor reading at or above this value marks its parent module as
        /// temperature-sensitive in InternalAccept.
        /// </summary>
        private const int TempOverheatLimit = 70;

        private readonly DramTimingsComponent dramTimingsComponent;
        private readonly DramSyncManager syncManager;
        private readonly DramRgbProSyncManager proSyncManager;
        private readonly ICommunicationProvider communicationProvider;

        /// <summary>
        /// Filled once by GetDevices while it is empty. When the SPD count check fails it stays
        /// empty, so enumeration is tried again on the next call.
        /// </summary>
        private List<DramDevice> devicesCache = new List<DramDevice>();
        /// <summary>
        /// Null until the first GetLedDevices call, then holds every factory-created device,
        /// including ones the sharing service hides from enumeration.
        /// </summary>
        private List<DramLedDeviceBase> ledDevicesCache;

        private IGroupsService groupsService;

        private ICpuIdRemote sdk;

        /// <summary>
        /// Caches CpuIdRemoteProvider.Sdk on first non-null access; while the provider returns
        /// null, every access asks again.
        /// </summary>
        protected ICpuIdRemote Sdk
        {
            get
            {
                if (sdk == null)
                {
                    sdk = CpuIdRemoteProvider.Sdk;
                }

                return sdk;
            }
        }

        public DramComponent(ICommunicationProvider communicationProvider)
            : base(DramPathTokenParser.Instance)
        {
            this.communicationProvider = communicationProvider;
            this.dramTimingsComponent = new DramTimingsComponent();
            this.syncManager = new DramSyncManager();
            this.proSyncManager = new DramRgbProSyncManager();
        }

        /// <summary>
        /// Disposes both sync managers and empties the LED cache list without nulling it. Later
        /// GetLedDevices calls therefore return an empty list instead of rebuilding it.
        /// </summary>
        public void Dispose()
        {
            if (this.syncManager != null)
            {
                this.syncManager.Dispose();
            }

            if (this.proSyncManager != null)
            {
                this.proSyncManager.Dispose();
            }

            if (this.ledDevicesCache != null)
            {
                this.ledDevicesCache.Clear();
            }
        }

        public void RegisterGroups(IGroupsService groups)
        {
            this.groupsService = groups;
        }

        /// <summary>
        /// Paints every enumerable plain RGB module one static color at brightness 100. The modules
        /// are first removed from the sync manager, then written in parallel with zeroed master
        /// delay parameters.
        /// </summary>
        public async Task SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            var ledModules = (await this.GetLedDevices()).OfType<DramRgbLedDevice>().ToList();

            this.syncManager.ClearModules(ledModules);

            Parallel.ForEach(ledModules, module =>
            {
                module.SetLedRgb(DramLedRgbMode.Static, 100, 0, 0, new[] { color }.ToList(), new DramSyncDelayParameters(DramLedSyncDelay.Master, 0, 0, 0));
            });
        }

        /// <summary>
        /// Dispatches on the controller and LED type pair. Nothing happens while the SDK is
        /// unavailable. Each controller branch returns after its switch, so LED types not listed
        /// for that controller are ignored.
        /// </summary>
        protected override async Task InternalProcessControlData(DeviceCommunicationData data)
        {
            var controller = this.TokenParser.GetEnumValue<DramControllerType>(data.DevicePathToken);
            var led = this.TokenParser.GetEnumValue<DramLedType>(data.DevicePathToken);

            if (this.Sdk == null)
            {
                return;
            }

            if (controller == DramControllerType.DirectLed)
            {
                switch (led)
                {
                    case DramLedType.RgbPro:
                    case DramLedType.RgbProSp:
                        this.ProcessDirectLedRgbProData(data);
                        break;
                }

                return;
            }

            if (controller == DramControllerType.Led)
            {
                switch (led)
                {
                    case DramLedType.SingleColor:
                        await this.ProcessSingleLedData(data);
                        break;
                    case DramLedType.Rgb:
                        await this.ProcessLedRgbData(data);
                        break;
                    case DramLedType.RgbPro:
                    case DramLedType.RgbProSp:
                        await this.ProcessLedRgbProData(data);
                        break;
                }

                return;
            }

            if (controller == DramControllerType.FirmwareUpdate)
            {
                switch (led)
                {
                    case DramLedType.RgbPro:
                    case DramLedType.RgbProSp:
                        await this.UpdateFirmware(data);
                        break;
                }

                return;
            }

            if (controller == DramControllerType.Sync)
            {
                switch (led)
                {
                    case DramLedType.RgbPro:
                    case DramLedType.RgbProSp:
                        // The sync offset is the first eight payload bytes read by BitConverter in
                        // the platform's byte order. If no cached device has the message's index,
                        // null is passed on.
                        this.SetSyncOffset(this.ledDevicesCache.FirstOrDefault(d => d.DeviceInstance.Index == data.DeviceInfo.Index), BitConverter.ToInt64(data.Data, 0));
                        break;
                }

                return;
            }

            if (controller == DramControllerType.TriggerAction)
            {
                switch (led)
                {
                    case DramLedType.RgbPro:
                    case DramLedType.RgbProSp:
                        this.TriggerAction(this.ledDevicesCache.FirstOrDefault(d => d.DeviceInstance.Index == data.DeviceInfo.Index), data.Data);
                        break;
                }

                return;
            }

            if (controller == DramControllerType.TriggerVisualizer)
            {
                switch (led)
                {
                    case DramLedType.RgbProSp:
                        this.TriggerVisualizer(data);
                        break;
                }
            }
        }

        /// <summary>
        /// Only payload byte 2 is forwarded as the temperature. A module that is not RGB Pro, or is
        /// not found, is passed on as null.
        /// </summary>
        protected override Task InternalProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            var module = this.ledDevicesCache.FirstOrDefault(d => d.DeviceInstance.Index == data.DeviceInfo.Index);

            this.proSyncManager.UpdateExternalTemperature(module as DramRgbProLedDevice, data.Data[2]);
            return CompletedTask.Empty;
        }

        /// <summary>
        /// Visits DRAM devices, flags overheated modules, then visits the LED modules concurrently.
        /// The timings component is visited afterward, including after a swallowed connection
        /// error. Any other exception is rethrown, so the timings visit is skipped.
        /// </summary>
        protected override async Task InternalAccept(ISensorVisitor visitor)
        {
            try
            {
                if (this.Sdk != null)
                {
                    foreach (var dramDevice in this.GetDevices())
                    {
                        await dramDevice.Accept(visitor);
                    }

                    // Make list of all Dram modules based on unique PartNumbers
                    var tempSensitivityPerPartNumberMapping = new Dictionary<string, bool>();
                    // Keys are each distinct instance's SerialNumber. A value is true when any
                    // temperature sensor grouped under that instance reads at least
                    // TempOverheatLimit. Two distinct instances sharing a serial number would make
                    // Add throw ArgumentException, which the catch rethrows.
                    var devicesInstances = this.GetDevices().Select(d => d.DeviceInstance).Distinct();
                    foreach (var deviceInstance in devicesInstances)
                    {
                        tempSensitivityPerPartNumberMapping.Add(deviceInstance.SerialNumber, this.groupsService.GetTempSensorsForParent(deviceInstance).Select(s => this.groupsService.GetGroupTemperature(s)).Any(t => t >= TempOverheatLimit));
                    }

                    var tasks = new List<Task>();
                    var ledModules = await this.GetLedDevices();
                    foreach (var module in ledModules.Distinct())
                    {
                        var sensitiveToTempForPartNumber = false;
                        // An LED module whose PartNumber is not a key in the map is visited as not
                        // temperature-sensitive.
                        if (tempSensitivityPerPartNumberMapping.Keys.Contains(module.PartNumber))
                        {
                            sensitiveToTempForPartNumber = tempSensitivityPerPartNumberMapping[module.PartNumber];
                        }

                        tasks.Add(module.Accept(visitor, sensitiveToTempForPartNumber));
                    }

                    await Task.WhenAll(tasks);
                }
            }
            catch (Exception e)
            {
                // Only these three exception types are treated as a lost SDK connection: a message
                // is printed and the rest of the device visit is abandoned.
                if (e is CommunicationException ||
                    e is InvalidOperationException ||
                    e is TimeoutException)
                {
                    Console.WriteLine("DramComponent: {0}", CpuIdRemoteClient.ConnectionFailedMessage);
                }
                else
                {
                    throw;
                }
            }

            await this.dramTimingsComponent.Accept(visitor);
        }

        /// <summary>
        /// For each requested order index, picks the first enumerable LED device of type T with
        /// that OrderIndex. Unknown indexes are skipped and repeated indexes give repeated entries.
        /// Bottom direction negates the sort key, so modules [0, 2, 1] come back as 2, 1, 0; any
        /// other direction gives 0, 1, 2.
        /// </summary>
        private async Task<IEnumerable<T>> GetLedDevicesByModules<T>(List<int> modules, DramLedSpeedDirection direction) where T : DramLedDeviceBase
        {
            var dramLedDevices = new List<T>();
            foreach (var module in modules)
            {
                var devices = await this.GetLedDevices();
                var device = devices.OfType<T>().FirstOrDefault(d => d.OrderIndex == module);
                if (device != null)
                {
                    dramLedDevices.Add(device);
                }
            }

            return dramLedDevices.OrderBy(d => direction == DramLedSpeedDirection.Bottom ? -d.OrderIndex : d.OrderIndex).ToList();
        }

        /// <summary>
        /// Builds the LED cache once. An unknown chipset caches an empty list, which is non-null,
        /// so detection is not retried. The sharing-service filter is applied on every call to a
        /// copy, leaving the cache itself unfiltered.
        /// </summary>
        private async Task<IEnumerable<DramLedDeviceBase>> GetLedDevices()
        {
            if (this.ledDevicesCache == null)
            {
                var chipset = MotherboardChipsetHelper.GetChipset(CpuIdRemoteProvider.Sdk);
                if (chipset.Chipset != MotherboardChipset.Unknown)
                {
                    this.ledDevicesCache = await DramLedFactory.GetDramLedDevices(chipset);
                }
                else
                {
                    this.ledDevicesCache = new List<DramLedDeviceBase>();
                }

                foreach (var device in this.ledDevicesCache.OfType<DramRgbProLedDevice>())
                {
                    // Every RGB Pro device shares this component's sync manager, which the pro
                    // handlers below depend on.
                    device.ProSyncManager = this.proSyncManager;
                }
            }

            // Return only devices which allowed to enumerate
            return this.ledDevicesCache.Where(d => DevicesSharingService.Instance.IsAllowedToEnumerate("dram", d.DeviceName)).ToList();
        }

        /// <summary>
        /// Reads the SPD module count and slot configuration from the SDK, then lists hardware
        /// device indexes whose class is memory module. Devices are built only when that list's
        /// length equals the SPD count. In that case, spdModuleCount is capped by the slot
        /// configuration's device count.
        /// </summary>
        private IEnumerable<DramDevice> GetDevices()
        {
            if (this.devicesCache.Count == 0)
            {
                var chipset = MotherboardChipsetHelper.GetChipset(CpuIdRemoteProvider.Sdk);

                int slots = -1, devices = -1;
                long slotmap = -1;
                int INFbufbytes = -1;
                var spdModuleCount = this.Sdk.GetNumberOfSPDModules();
                this.Sdk.GetMemorySlotsConfig(ref slots, ref devices, ref slotmap, ref INFbufbytes);

                var numberOfHardwareDevices = this.Sdk.GetNumberOfDevices();
                // An undefined device count is treated as zero, which leaves the index list empty.
                if (!this.Sdk.IsDefined(numberOfHardwareDevices))
                {
                    numberOfHardwareDevices = 0;
                }

                var indexes = Enumerable.Range(0, numberOfHardwareDevices).Select(i => i).Where(i => CpuIdRemoteProvider.Sdk.GetDeviceClass(i) == this.Sdk.ClassDeviceMemoryModule).ToList();

                if (indexes.Count == spdModuleCount)
                {
                    var dmi = 0;
                    // For example, with 4 SPD modules but a device count of 2, only SPD indexes 0
                    // and 1 are turned into devices.
                    spdModuleCount = Math.Min(devices, spdModuleCount);
                    this.devicesCache.AddRange(this.GetDevices(false, spdModuleCount, slotmap, chipset, indexes, ref dmi)); // First add modules with LED type resolved from part number
                    this.devicesCache.AddRange(this.GetDevices(true, spdModuleCount, slotmap, chipset, indexes, ref dmi)); // Then add modules with LED type not resolved from part number
                }
            }

            return this.devicesCache;
        }

        /// <summary>
        /// Runs one pass per LED category. nonetype false keeps modules whose part number resolves
        /// to an LED type, and true keeps those that resolve to None. slotIndex and orderIndex are
        /// locals, so each pass walks slotmap from bit 0 and numbers its devices from 0.
        /// </summary>
        private List<DramDevice> GetDevices(bool nonetype, int count, long slotmap, MotherboardInfo chipset, List<int> indexes, ref int index)
        {
            var slotIndex = 0;
            byte orderIndex = 0;

            // Create device after order index calculation
            var dramDevices = Enumerable
                .Range(0, count).Select(GetOrderItem)
                .Where(item => item != null)
                .OrderBy(item => item.orderIndex)
                .Select(item => new DramDevice(this.Sdk, item.spdIndex, indexes[item.spdIndex], orderIndex++))
                .ToList();

            return dramDevices;

            DramOrderItem<int, byte> GetOrderItem(int i)
            {
                // Skips clear bits of slotmap to reach the next populated slot; a module past the
                // last set bit gets no slot. With slotmap 0b1010, module 0 maps to slot 1 and
                // module 1 maps to slot 3.
                while (slotIndex < 64 && ((slotmap >> slotIndex) & 1) == 0)
                {
                    slotIndex += 1;
                }

                if (slotIndex >= 64)
                {
                    return null;
                }

                var partNumber = this.Sdk.GetSPDModulePartNumber(i);
                var ledType = MotherboardChipsetHelper.GetLedType(partNumber);
                // Despite its name, unknownLed is true when the module belongs to the current
                // pass's category.
                var unknownLed = (ledType != DramLedType.None && !nonetype) || (ledType == DramLedType.None && nonetype);

                if (unknownLed)
                {
                    // Pairs the SPD index with the chipset's order for this slot, then moves past
                    // the slot. A module rejected by this pass leaves slotIndex unchanged, so the
                    // next accepted module takes that slot.
                    return new DramOrderItem<int, byte>(i, MotherboardChipsetHelper.GetSlotOrder(chipset, slotIndex++));
                }

                return null;
            }
        }

        /// <summary>
        /// Payload layout: bytes 0 to 6 are mode, brightness, plateau, slope, sync delay, direction
        /// and channel count. Every later byte is one module order index.
        /// </summary>
        private async Task ProcessSingleLedData(DeviceCommunicationData data)
        {
            var controller = this.TokenParser.GetEnumValue<DramControllerType>(data.DevicePathToken);

            var mode = (DramLedMode)data.Data[0];
            var brightness = data.Data[1];
            var plateau = data.Data[2];
            var slope = data.Data[3];
            var delayParam = (DramLedSyncDelay)data.Data[4];
            var direction = (DramLedSpeedDirection)data.Data[5];
            var channelsCount = data.Data[6];
            var modules = data.Data.Skip(7).Select(i => (int)i).ToList();

            var ledModules = (await this.GetLedDevicesByModules<DramSingleLedDevice>(modules, direction)).ToList();

            var timing = DramTimingsHelper.GetSingleColorLedTiming(mode, plateau, slope);

            this.syncManager.ClearModules(ledModules);
            // InitialSingleLedSetup is async void and is not awaited, so SetupSync may be called
            // before all module writes finish.
            this.InitialSingleLedSetup(ledModules, mode, brightness, plateau, slope, timing, delayParam);
            // Only animated modes are registered for synchronization; a static color needs no
            // shared timing.
            if (mode != DramLedMode.Static)
            {
                this.syncManager.SetupSync(timing, delayParam, ledModules);
            }
        }

        /// <summary>
        /// Writes modules one after another in two passes. Every module is first switched off with
        /// a static zero setting, then given the requested mode. Each module's delay parameters
        /// carry the module count, position 1 and the computed timing.
        /// </summary>
        private async void InitialSingleLedSetup(IEnumerable<DramSingleLedDevice> modules, DramLedMode mode, byte brightness, byte plateau, byte slope, int timing, DramLedSyncDelay delay)
        {
            var listOfModules = modules.Cast<DramSingleLedDevice>().ToList();

            // Turn off all leds first
            foreach (var module in listOfModules)
            {
                await module.SetLed(DramLedMode.Static,
                    0, 0, 0, new DramSyncDelayParameters(DramLedSyncDelay.Master, 0, 0, 0));
            }

            foreach (var module in listOfModules)
            {
                await module.SetLed(mode,
                    brightness, plateau, slope, new DramSyncDelayParameters(delay, listOfModules.Count(), 1, timing));
            }
        }

        private async Task ProcessLedRgbData(DeviceCommunicationData data)
        {
            var controller = this.TokenParser.GetEnumValue<DramControllerType>(data.DevicePathToken);

            // Payload layout: bytes 0 to 7 are the header, where byte 7 is the number of colors to
            // use. Bytes 8 to 28 hold seven 3-byte colors, and order indexes start at byte 29.
            // Color 2, for example, is read from bytes 14, 15 and 16.
            var mode = (DramLedRgbMode)data.Data[0];
            var brightness = data.Data[1];
            var plateau = data.Data[2];
            var slope = data.Data[3];
            var delayParam = (DramLedSyncDelay)data.Data[4];
            var direction = (DramLedSpeedDirection)data.Data[5];
            var channelsCount = data.Data[6];
            int colorIndex = data.Data[7];
            // Processing colors
            var colors = new List<RgbColor>();
            if (mode != DramLedRgbMode.ColorCycle)
            {
                for (int i = 0; i < 7; ++i)
                {
                    var newColor = new RgbColor(data.Data[8 + i * 3],
                        data.Data[8 + i * 3 + 1],
                        data.Data[8 + i * 3 + 2]);

                    colors.Add(newColor);
                }
            }
            else
            {
                // Color cycle ignores the payload colors and always uses the rainbow list with a
                // color count of 7.
                colors = DramLedRgbSyncSetSettings.CreateRainbowColors();
                colorIndex = 7;
            }

            var modules = data.Data.Skip(29).Select(i => (int)i).ToList();

            var ledModules = (await this.GetLedDevicesByModules<DramRgbLedDevice>(modules, direction)).ToList();

            // The timing depends on the number of colors in use, so colorIndex must already
            // reflect the color cycle override.
            var timing = DramTimingsHelper.GetRgbLedTiming(mode, plateau, slope, colorIndex);

            this.syncManager.ClearModules(ledModules);
            this.InitialRgbLedSetup(ledModules, mode, brightness, colors.Take(colorIndex).ToList(), plateau, slope, timing, delayParam);
            if (mode != DramLedRgbMode.Static)
            {
                this.syncManager.SetupSync(timing, delayParam, ledModules);
            }
        }

        /// <summary>
        /// Runs on the thread pool under the devices guard lock. The first Parallel.For completes
        /// before the second starts, so every module is black before any is configured. Each
        /// module's sync position is its index i in the direction-sorted list.
        /// </summary>
        private async void InitialRgbLedSetup(IEnumerable<DramRgbLedDevice> modules, DramLedRgbMode mode, byte brightness, List<RgbColor> colors, byte plateau, byte slope, int timing, DramLedSyncDelay delay)
        {
            await Task.Run(() =>
            {
                using (new CyvaVan.Common.ElmetecThreadDevicesGuardLock())
                {
                    var listOfModules = modules.ToList();

                    // Prepare modules by turn off it first
                    Parallel.For(0, listOfModules.Count, i => { listOfModules[i].SetBlack(); });
                    Parallel.For(0, listOfModules.Count, i =>
                    {
                        listOfModules[i].SetLedRgb(mode,
                            brightness, plateau, slope, colors, new DramSyncDelayParameters(delay, listOfModules.Count, i, timing));
                    });
                }
            });
        }

        /// <summary>
        /// The whole payload is deserialized into settings; no header bytes are read here.
        /// </summary>
        private async Task ProcessLedRgbProData(DeviceCommunicationData data)
        {
            var settings = DramRgbProSettings.RestoreFromBytes(data.Data);

            await this.InitialLedRgbProSetup(settings);
        }

        /// <summary>
        /// Selects enumerable RGB Pro modules whose OrderIndex is listed in settings.SyncModules,
        /// and does nothing if none match. Stages run in order, and each waits for all modules
        /// before the next starts: geometry and effect settings are skipped for brightness-only
        /// updates, and brightness always runs. An effect then starts synchronized playback, with
        /// the flag false only for Visualizer; with no effect, only temperature handling is set up.
        /// </summary>
        private async Task InitialLedRgbProSetup(DramRgbProSettings settings)
        {
            await Task.Run(async () =>
            {
                var ledModules = (await this.GetLedDevices()).OfType<DramRgbProLedDevice>().Distinct().Where(d => settings.SyncModules.Contains(d.OrderIndex)).ToList();

                if (ledModules.Count > 0)
                {
                    var state = this.proSyncManager.SetupSync(ledModules);

                    ledModules.ForEach(module => module.UpdateSettings(settings));
                    if (!settings.IsBrightnessOnly)
                    {
                        await Task.WhenAll(ledModules.Select(d => d.ProcessEffectGeometry()).ToArray());
                        await Task.WhenAll(ledModules.Select(d => d.ProcessEffectSettings()).ToArray());
                    }

                    await Task.WhenAll(ledModules.Select(d => d.ProcessEffectBrightness()).ToArray());

                    if (settings.EffectType != DramRgbProEffectType.None)
                    {
                        await state.SetupSync(settings.EffectType != DramRgbProEffectType.Visualizer, settings.StartTimestamp);
                    }
                    else
                    {
                        state.SetupTemperature(settings);
                    }
                }
            });
        }

        /// <summary>
        /// Pro synchronization is stopped before the raw frame is written. This only happens when
        /// the cached device with the message's index is an RGB Pro device.
        /// </summary>
        private void ProcessDirectLedRgbProData(DeviceCommunicationData data)
        {
            var module = this.ledDevicesCache.FirstOrDefault(d => d.DeviceInstance.Index == data.DeviceInfo.Index) as DramRgbProLedDevice;
            if (module != null)
            {
                this.proSyncManager.StopSync();
                module.ProcessDirect(data.Data);
            }
        }

        /// <summary>
        /// Payload byte 0 is a module order index, matched against OrderIndex rather than the
        /// device index the other handlers use. The remaining bytes encode the firmware file name.
        /// Sync is paused for that module only during the update. Progress and error reports are
        /// forwarded to the communication provider as one-item arrays.
        /// </summary>
        private async Task UpdateFirmware(DeviceCommunicationData data)
        {
            var index = data.Data[0];
            var rgbProData = new byte[data.Data.Length - 1];
            Buffer.BlockCopy(data.Data, 1, rgbProData, 0, rgbProData.Length);

            var filename = ByteDataDeserializer.ConvertStringFromBytes(rgbProData);

            var module = this.ledDevicesCache.FirstOrDefault(d => d.OrderIndex == index);
            var rgbProModule = module as DramRgbProLedDevice;

            if (rgbProModule != null)
            {
                this.proSyncManager.Pause(rgbProModule);

                await rgbProModule.UpdateFirmware(filename, progressData => this.communicationProvider.Visit(new[] { progressData }), errorData => this.communicationProvider.Visit(new[] { errorData }));

                await this.proSyncManager.Resume(rgbProModule);
            }
        }

        /// <summary>
        /// A device that is not RGB Pro, or was not found, reaches the sync manager as null.
        /// </summary>
        private void SetSyncOffset(DramLedDeviceBase device, long offset)
        {
            this.proSyncManager.SetSyncOffset(device as DramRgbProLedDevice, offset);
        }

        /// <summary>
        /// A device that is not RGB Pro, or was not found, reaches the sync manager as null; the
        /// raw payload is passed through unparsed.
        /// </summary>
        private void TriggerAction(DramLedDeviceBase device, byte[] data)
        {
            this.proSyncManager.TriggerAction(device as DramRgbProLedDevice, data);
        }

        /// <summary>
        /// Same lookup and stop-sync order as the direct handler, but hands the payload to the
        /// visualizer.
        /// </summary>
        private void TriggerVisualizer(DeviceCommunicationData data)
        {
            var module = this.ledDevicesCache.FirstOrDefault(d => d.DeviceInstance.Index == data.DeviceInfo.Index) as DramRgbProLedDevice;
            if (module != null)
            {
                this.proSyncManager.StopSync();
                module.TriggerVisualization(data.Data);
            }
        }
    }
}
