/*
 * Drives a two-channel LED controller through an HID data processor. Host control packets are
 * decoded, dispatched by controller type and written to both strips, either as device-side preset
 * groups or as direct per-LED colors. Three paths write to the device: control-packet handlers,
 * host-timed direct-light packets and frames pushed by the color effects controller. Each takes
 * frameSemaphore and uses a trigger-all write so both channels change together. A shared
 * DirectLightCache suppresses repeated direct frames, and a per-strip table routes incoming
 * temperature readings to the device, to the effects controller or nowhere, depending on how that
 * strip was last configured.
 */
namespace CyvaVan.Module.ProDevices.Common
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using System.Threading;
    using System.Threading.Tasks;
    using CyvaVan.Common;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using CyvaVan.Common.LedEffects.ProDevices;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Extensions;
    using CyvaVan.Common.Shared.Logger;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.Common.Shared.Utils;
    using Utils;

    /// <summary>
    /// Base class for two-strip devices. Derived classes supply GetDeviceData and can override the
    /// virtual write steps. The constructor reads identity and versions from the device, so the
    /// data processor must already be open when it runs.
    /// </summary>
    internal abstract class ProDevice : IProDevice, IDisposable, IPresetable
    {
        #region Private Members

        private readonly ILog logger;
        protected readonly IProDevicesProviderBase devicesProvider;
        /// <summary>
        /// Serves as both DataReader and DataWriter, so every device read and write goes through
        /// this one object.
        /// </summary>
        protected readonly ProDeviceDataProcessor dataProcessor;
        protected DeviceCommunicationDataFactory ledDataFactory;
        private readonly IProDeviceCommunicationProvider communicator;

        /// <summary>
        /// Serializes whole frames sent to the device. WriteChannels, WriteNativeChannels,
        /// HandleDirectLight and OnSendFrame all hold it, so one frame's commands are not
        /// interleaved with another's. The same callers also rely on it to guard directLightCache.
        /// </summary>
        private readonly SemaphoreSlim frameSemaphore = new SemaphoreSlim(initialCount: 1);
        private readonly SemaphoreSlim tempSemaphore = new SemaphoreSlim(initialCount: 1);

        private readonly string firmwareVersion;
        private readonly string bootloaderVersion;

        /// <summary>
        /// Maps the controller type parsed from a packet's path token to its handler. It also
        /// serves as the lock object in ProcessControlData. StartFirmwareUpdate empties it, so
        /// every later packet is ignored.
        /// </summary>
        private readonly Dictionary<ProDeviceControllerType, Action<byte[]>> processControlDataActions;
        private readonly ProDeviceColorEffectsController effectsController = new ProDeviceColorEffectsController();
        /// <summary>
        /// Current temperature route for each strip. It is reset to the Off entry before a strip is
        /// rewritten and is set to the Preset or Direct entry only when that strip has a
        /// temperature group. Strips with no entry drop readings.
        /// </summary>
        private readonly ConcurrentDictionary<ProDeviceLedStripIndexType, Action<ProDeviceLedStripIndexType, byte, double>> updateChannelTemperatureActions;
        /// <summary>
        /// Fixed table of temperature routes. Preset writes the value to the device, Direct hands
        /// it to the effects controller, and Off discards it.
        /// </summary>
        private readonly Dictionary<ProDeviceLedMode, Action<ProDeviceLedStripIndexType, byte, double>> updateTemperatureActions;
        protected bool firstTimeLedInitialized;
        /// <summary>
        /// Holds its default value until ReadProtocol is called. Comparisons against VerP02 and
        /// VerP04 decide whether port type is written and whether direct mode is allowed.
        /// </summary>
        protected ProDeviceProtocol protocol;

        /// <summary>
        /// Wall-clock second and frame count used only by HandleDirectLight to print how many
        /// direct frames arrived during each second.
        /// </summary>
        private int second = -1;
        private int frames;

        #endregion

        #region Public Properties

        public IProDeviceDataReader DataReader
        {
            get { return dataProcessor; }
        }

        public IProDeviceDataWriter DataWriter
        {
            get { return dataProcessor; }
        }

        public string Serial { get; private set; }

        public DeviceInstance LedInstanceKey { get; protected set; }

        public string FirmwareVersion
        {
            get { return firmwareVersion; }
        }

        public string BootloaderVersion
        {
            get { return bootloaderVersion; }
        }

        public ProDeviceProtocol Protocol
        {
            get { return protocol; }
        }

        public ProDeviceConnectionState State { get; set; }

        public string DevicePath
        {
            get { return dataProcessor.HidDevice.DevicePath; }
        }

        #endregion

        protected ProDevice(IProDevicesProviderBase provider, ProDeviceDataProcessor dataProcessor, IProDeviceCommunicationProvider communicator)
        {
            this.logger = this.CreateLogger();
            this.dataProcessor = dataProcessor;
            this.communicator = communicator;
            this.devicesProvider = provider;

            // An id of zero is treated as unassigned. A random id is then built from the first
            // four GUID bytes in little-endian order and stored on the device, so later
            // connections read the same id back. For example, bytes 01 02 03 04 give 0x04030201.
            var id = this.DataReader.ReadDeviceId();
            if (id == 0)
            {
                var guid = Guid.NewGuid().ToByteArray();
                id = (uint)(guid[0] + (guid[1] << 8) + (guid[2] << 16) + (guid[3] << 24));
                this.DataWriter.WriteDeviceId(id);
            }

            // Uppercase hex without padding, e.g. 0x04030201 becomes "4030201".
            this.Serial = id.ToString("X");
            this.State = ProDeviceConnectionState.Connected;
            this.firmwareVersion = this.DataReader.ReadFirmwareVersion();
            this.bootloaderVersion = this.DataReader.ReadBootloaderVersion();

            this.updateChannelTemperatureActions = new ConcurrentDictionary<ProDeviceLedStripIndexType, Action<ProDeviceLedStripIndexType, byte, double>>();

            this.updateTemperatureActions = new Dictionary<ProDeviceLedMode, Action<ProDeviceLedStripIndexType, byte, double>>
            {
                { ProDeviceLedMode.Preset, new Action<ProDeviceLedStripIndexType, byte, double>((ledIndex, index, temp) => this.DataWriter.WriteLedExternalTemperature(ledIndex, index, temp)) },
                { ProDeviceLedMode.Direct, new Action<ProDeviceLedStripIndexType, byte, double>((ledIndex, index, temp) => this.effectsController.UpdateTemperature(ledIndex, index, temp)) },
                { ProDeviceLedMode.Off, new Action<ProDeviceLedStripIndexType, byte, double>((ledIndex, index, temp) => { }) },
            };

            this.processControlDataActions = new Dictionary<ProDeviceControllerType, Action<byte[]>>
            {
                { ProDeviceControllerType.NativeLed, this.HandleNativeLed },
                { ProDeviceControllerType.Led, this.HandleLed },
                { ProDeviceControllerType.DirectLight, this.HandleDirectLight },
                { ProDeviceControllerType.Autodetect, this.HandleAutodetect }
            };

            // Subscribing last means frames from the effects controller only arrive once both
            // action tables exist.
            this.effectsController.OnNextFrame.Subscribe(this.OnNextFrame);
        }

        protected abstract IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService);

        #region ~~~~~ IProDevice ~~~~~

        /// <summary>
        /// Parses the controller type from the packet's path token and looks up its handler under
        /// the table lock. The handler itself runs outside the lock. Types with no entry, including
        /// every type once a firmware update has started, return without doing anything.
        /// </summary>
        public virtual void ProcessControlData(DeviceCommunicationData data)
        {
            var tokenParser = ProDevicePathTokenParser.Instance;
            var dataType = tokenParser.GetEnumValue<ProDeviceControllerType>(data.DevicePathToken);
            var devicePacket = data.Data;

            Action<byte[]> action;
            lock (this.processControlDataActions)
            {
                // Starting a firmware update empties the handler table first, so concurrent and
                // later packets find nothing to run. The provider ignores this path for a while,
                // the device is switched to its bootloader and closed, and then it is dropped from
                // the provider cache. The lookup below then fails and the method returns.
                if (dataType == ProDeviceControllerType.StartFirmwareUpdate)
                {
                    this.processControlDataActions.Clear();
                    this.devicesProvider.IgnoreWithTimeout(this.dataProcessor.HidDevice.DevicePath);
                    this.DataWriter.EnterBootloader();
                    this.dataProcessor.Close();
                    this.devicesProvider.RemoveFromCache(this.dataProcessor.HidDevice.DevicePath, this.LedInstanceKey);
                }

                if (!this.processControlDataActions.TryGetValue(dataType, out action))
                {
                    return;
                }
            }

            try
            {
                action(devicePacket);
            }
            catch
            {
                // no hookup fast handling of disconnection, toss exception for now to deal with as appropriate up stack...
                if (this.processControlDataActions.Count > 0 && this.State != ProDeviceConnectionState.Disconnected)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Only the Led temperature setting is handled. The payload holds a length-prefixed block
        /// for each strip: strip 0's length is at byte 1, and strip 1's block starts right after it
        /// at byte data[1] + 2.
        /// </summary>
        public virtual void ProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            var tokenParser = ProDevicePathTokenParser.Instance;
            var tempSetting = tokenParser.GetEnumValue<ExternalTemperatureSetting>(data.DevicePathToken);
            if (tempSetting == ExternalTemperatureSetting.Led)
            {
                this.ProcessExternalTemperatureData(data.Data, ProDeviceLedStripIndexType.Index0, 1);
                this.ProcessExternalTemperatureData(data.Data, ProDeviceLedStripIndexType.Index1, data.Data[1] + 2);
            }
        }

        /// <summary>
        /// Collects the data on the thread pool and passes the array to the visitor. A connected
        /// device reports its full data, and any other state reports only the connection state.
        /// </summary>
        public async Task Accept(ISensorVisitor visitor, IGroupsService groupsService)
        {
            if (this.State == ProDeviceConnectionState.Connected)
            {
                visitor.Visit(await Task.Run(() => this.GetDeviceData(groupsService).ToArray()));
            }
            else
            {
                visitor.Visit(await Task.Run(() => this.GetConnectionStateData().ToArray()));
            }
        }

        /// <summary>
        /// Paints every configured group on both strips one static color. Stored brightness and
        /// strip mode are kept, and the result goes through the same WriteChannels path as a host
        /// LED packet.
        /// </summary>
        public void SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            List<LedStripGroup> firstParts;
            byte firstBrightness;
            LedStripMode firstMode;
            var ledIndex = ProDeviceLedStripIndexType.Index0;
            this.GetAllLeds(settings, color, ledIndex, out firstParts, out firstBrightness, out firstMode);

            List<LedStripGroup> secondParts;
            byte secondBrightness;
            LedStripMode secondMode;
            this.GetAllLeds(settings, color, ProDeviceLedStripIndexType.Index1, out secondParts, out secondBrightness, out secondMode);

            this.WriteChannels(firstParts, firstMode, firstBrightness, secondParts, secondMode, secondBrightness);
        }

        public virtual void UpdateExternalTemperature()
        {
            // The first two values from EnumsUtil are taken as the two strips, and each one's
            // temperature-mode groups are refreshed.
            var enumValues = this.GetEnumValues<ProDeviceLedStripIndexType>(2);
            foreach (var ledIndex in enumValues)
            {
                this.UpdateExternalTemperatureLed(ledIndex);
            }
        }

        public void EnterBootloader()
        {
            this.dataProcessor.EnterBootloader();
        }

        /// <summary>
        /// Contract to set the device to the preset where the LED and fan setting are stored.
        /// If device does not support this then should be implemented as no op.
        /// </summary>
        public virtual void SetDevicePreset()
        {
            // Switches both strips back to Preset mode without rewriting the stored groups.
            this.DataWriter.WriteLedMode(ProDeviceLedStripIndexType.Index0, ProDeviceLedMode.Preset);
            this.DataWriter.WriteLedMode(ProDeviceLedStripIndexType.Index1, ProDeviceLedMode.Preset);
        }

        public void Close()
        {
        }

        /// <summary>
        /// Closes the processor before disposing it, then stops the effects controller from
        /// producing frames.
        /// </summary>
        public void Dispose()
        {
            this.dataProcessor.Close();
            this.dataProcessor.Dispose();
            this.effectsController.Dispose();
        }

        #endregion

        #region ~~~~~ Protected Virtual ~~~~~

        protected virtual IEnumerable<DeviceCommunicationData> GetConnectionStateData()
        {
            // Returns one item, built from the current State, for devices that are not connected.
            yield return this.ledDataFactory.CreateData(this.State, ProDeviceSensorType.ConnectionState);
        }

        protected void ReadProtocol(DeviceDistinguishInfo deviceInfo)
        {
            this.protocol = ProDeviceProtocolHelper.GetProtocol(this.DataReader.ReadProtocol(), deviceInfo);
        }

        /// <summary>
        /// Takes the first count values in the order EnumsUtil returns them.
        /// </summary>
        protected IEnumerable<T> GetEnumValues<T>(int count)
        {
            return EnumsUtil.GetAllValuesEnum<T>().Take(count);
        }

        /// <summary>
        /// Reads a strip's general settings and builds one static group of the given color for each
        /// group identifier. If the strip has no settings, the outputs stay an empty list,
        /// brightness 0 and mode Off.
        /// </summary>
        protected virtual void GetAllLeds(IReadableSettings settings, RgbColor color, ProDeviceLedStripIndexType ledIndex, out List<LedStripGroup> groups, out byte brightness, out LedStripMode mode)
        {
            var groupInstance = new SensorInstance(this.LedInstanceKey, ProDeviceUtils.GetSensorName(ProDeviceSensorType.LedStrip, default(ProDeviceFanIndexType), default(ProDeviceTempIndexType), ProDeviceVoltageIndexType.Voltage3V, ledIndex, 0));
            var generalSetting = settings.GetLedStripGeneralSettings(groupInstance);

            groups = new List<LedStripGroup>();
            brightness = 0;
            mode = LedStripMode.Off;
            if (generalSetting != null)
            {
                brightness = generalSetting.Brightness;
                mode = generalSetting.LedStripMode;

                int linkedGroupsCount = 1;
                foreach (var stripGroup in generalSetting.StripGroupIdentifiers)
                {
                    // Group sensor names are numbered from 1 in identifier order through
                    // LedStripNamingRule. The same numbering is used by GetColorContainerData and
                    // UpdateExternalTemperatureLed, so all three address the same group settings.
                    var groupSensorInstance = new SensorInstance(this.LedInstanceKey, LedStripNamingRule.GetName(ProDeviceUtils.GetSensorName(ProDeviceSensorType.LedStrip, default(ProDeviceFanIndexType), default(ProDeviceTempIndexType), ProDeviceVoltageIndexType.Voltage3V, ledIndex, 0), linkedGroupsCount++), stripGroup);
                    var groupSetting = settings.GetLedStripGroupSettings(groupSensorInstance);

                    // Keeps the stored group type so SmartDevice length calculations still work.
                    // With no group settings the default type is used.
                    var group = new LedStripGroup() { ColorFirst = color, Mode = LedStripGroupMode.Static, Type = groupSetting != null ? groupSetting.StripGroup.Type : default(LedStripGroupType) };
                    groups.Add(group);
                }
            }
        }

        /// <summary>
        /// Lazily yields a color for each temperature-mode group whose temperature can be looked
        /// up. The color is interpolated from the group's settings at that temperature.
        /// </summary>
        protected virtual IEnumerable<ProDeviceLedColorContainer> GetColorContainerData(IGroupsService groupsService, ProDeviceLedStripIndexType ledIndex)
        {
            var groupInstance = new SensorInstance(this.LedInstanceKey, ProDeviceUtils.GetSensorName(ProDeviceSensorType.LedStrip, default(ProDeviceFanIndexType), default(ProDeviceTempIndexType), ProDeviceVoltageIndexType.Voltage3V, ledIndex, 0));

            var generalSetting = groupsService.Settings.GetLedStripGeneralSettings(groupInstance);
            if (generalSetting != null)
            {
                byte index = 0;
                int linkedGroupsCount = 1;
                foreach (var stripGroup in generalSetting.StripGroupIdentifiers)
                {
                    var name = LedStripNamingRule.GetName(ProDeviceUtils.GetSensorName(ProDeviceSensorType.LedStrip, default(ProDeviceFanIndexType), default(ProDeviceTempIndexType), ProDeviceVoltageIndexType.Voltage3V, ledIndex, 0), linkedGroupsCount++);
                    var groupSensorInstance = new SensorInstance(this.LedInstanceKey, name, stripGroup);
                    var groupSetting = groupsService.Settings.GetLedStripGroupSettings(groupSensorInstance);
                    if (groupSetting != null)
                    {
                        var group = groupSetting.StripGroup;
                        if (group.Mode == LedStripGroupMode.Temperature)
                        {
                            var temp = groupsService.GetGroupSetting(groupSensorInstance);
                            if (temp != null)
                            {
                                var currentTempValue = groupsService.GetGroupTemperature(temp.Temp);
                                yield return new ProDeviceLedColorContainer(ledIndex, (ProDeviceLedGroupIndexType)index, ProDeviceLedColorInterpolator.Interpolate(groupSetting.StripGroup, currentTempValue));
                            }
                        }
                    }

                    // The index advances for every group, including skipped ones, so it always
                    // matches the group's position on the strip. For example, with groups [Static,
                    // Temperature] the second yields index 1.
                    index++;
                }
            }
        }

        /// <summary>
        /// Reruns every group of one strip through its current temperature route. It does nothing
        /// when no groups service exists yet or the strip has no general settings.
        /// </summary>
        protected virtual void UpdateExternalTemperatureLed(ProDeviceLedStripIndexType ledIndex)
        {
            var groupsService = GroupsServiceProvider.Instance.GroupsService;
            if (groupsService == null)
            {
                return;
            }

            var groupInstance = new SensorInstance(this.LedInstanceKey, ProDeviceUtils.GetSensorName(ProDeviceSensorType.LedStrip, default(ProDeviceFanIndexType), default(ProDeviceTempIndexType), ProDeviceVoltageIndexType.Voltage3V, ledIndex, 0));

            var generalSetting = groupsService.Settings.GetLedStripGeneralSettings(groupInstance);
            if (generalSetting != null)
            {
                byte index = 0;
                for (int i = 0; i < generalSetting.StripGroupIdentifiers.Count; i++)
                {
                    index = this.UpdateExternalTemperatureLedGroup(groupsService, ledIndex, index, LedStripNamingRule.GetName(ProDeviceUtils.GetSensorName(ProDeviceSensorType.LedStrip, default(ProDeviceFanIndexType), default(ProDeviceTempIndexType), ProDeviceVoltageIndexType.Voltage3V, ledIndex, 0), i + 1), generalSetting.StripGroupIdentifiers[i], generalSetting.LedStripMode);
                }
            }
        }

        /// <summary>
        /// For temperature-mode groups it reads the linked temperature and passes it to the strip's
        /// current route, so the same value either reaches the device, reaches the effects
        /// controller or is dropped. It returns index + 1 in every case, so the caller's index
        /// stays aligned with group positions.
        /// </summary>
        protected byte UpdateExternalTemperatureLedGroup(IGroupsService groupsService, ProDeviceLedStripIndexType ledIndex, byte index, string name, string stripGroup, LedStripMode mode)
        {
            var groupSensorInstance = new SensorInstance(this.LedInstanceKey, name, stripGroup);
            var groupSetting = groupsService.Settings.GetLedStripGroupSettings(groupSensorInstance);
            if (groupSetting != null)
            {
                var group = groupSetting.StripGroup;
                if (group.Mode == LedStripGroupMode.Temperature)
                {
                    var groupSetting2 = groupsService.GetGroupSetting(groupSensorInstance);
                    if (groupSetting2 != null)
                    {
                        var currentTempValue = groupsService.GetGroupTemperature(groupSetting2.Temp);
                        Action<ProDeviceLedStripIndexType, byte, double> action;
                        if (this.updateChannelTemperatureActions.TryGetValue(ledIndex, out action))
                        {
                            action(ledIndex, index, currentTempValue);
                        }
                    }
                }
            }

            index++;
            return index;
        }

        /// <summary>
        /// Rebuilds a strip's preset from scratch. If any part uses a channel mode, only the first
        /// such part is written, as one group covering the combined length of all parts. Otherwise
        /// each part becomes its own group.
        /// </summary>
        protected virtual void WritePreset(ProDeviceLedStripIndexType ledStripIndex, List<LedStripGroup> parts, byte brightness, LedStripMode mode)
        {
            this.PreparePreset(ledStripIndex, brightness, mode);

            var sequentialParts = parts.Where(p => p.Mode.IsChannelMode()).Take(1).ToList();
            if (sequentialParts.Any())
            {
                this.WriteSequentialLedGroup(ledStripIndex, sequentialParts[0], this.GetLength(parts, mode));
            }
            else
            {
                this.WriteLedGroups(ledStripIndex, parts, mode);
            }

            // Reset direct cache because preset was changed
            this.directLightCache.Clear(ledStripIndex);
        }

        protected virtual void WriteNativePreset(ProDeviceLedStripIndexType ledStripIndex, byte brightness, LedNativeMode mode, LedNativeGroup[] groups)
        {
            // Native Fixed maps to strip mode Fixed and every other native mode to Default. The
            // mapped mode only affects the port type written for protocol VerP02 and above.
            this.PreparePreset(ledStripIndex, brightness, mode == LedNativeMode.Fixed ? LedStripMode.Fixed : LedStripMode.Default);

            if (mode != LedNativeMode.None)
            {
                // Groups are written in StartIndex order. Mode None leaves the strip cleared, with
                // brightness and Preset mode set.
                foreach (var group in groups.OrderBy(g => g.StartIndex))
                {
                    this.DataWriter.WriteLedGroupSet(ledStripIndex, new ProDeviceGroupLedCommand(group));
                }
            }

            this.directLightCache.Clear(ledStripIndex);
        }

        /// <summary>
        /// Order of writes: drop the old groups, clear the LEDs, set brightness, set the port type
        /// (only when the protocol is VerP02 or above), then switch to Preset mode.
        /// </summary>
        protected virtual void PreparePreset(ProDeviceLedStripIndexType ledStripIndex, byte brightness, LedStripMode mode)
        {
            this.DataWriter.WriteLedGroupsClear(ledStripIndex);
            this.DataWriter.WriteLedClear(ledStripIndex);
            this.DataWriter.WriteLedBrightness(ledStripIndex, brightness);
            if (this.protocol >= ProDeviceProtocol.VerP02)
            {
                this.DataWriter.WritePortType(ledStripIndex, mode);
            }

            this.DataWriter.WriteLedMode(ledStripIndex, ProDeviceLedMode.Preset);
        }

        /// <summary>
        /// Adjusts parts to match the strip mode. RainbowInverted returns a new list in which
        /// default-mode parts have their direction flipped: Backward becomes Forward and any other
        /// direction becomes Backward. Other parts are reused. RGBAirflow pads the caller's own
        /// list in place. All other modes return the list unchanged.
        /// </summary>
        protected List<LedStripGroup> FixParts(List<LedStripGroup> parts, LedStripMode mode)
        {
            switch (mode)
            {
                case LedStripMode.RainbowInverted:
                {
                    var fixParts = new List<LedStripGroup>();

                    foreach (var p in parts)
                    {
                        if (p.Mode == default(LedStripGroupMode))
                        {
                            fixParts.Add(new LedStripGroup
                            {
                                ColorFirst = p.ColorFirst,
                                ColorSecond = p.ColorSecond,
                                ColorThird = p.ColorThird,
                                ColorType = p.ColorType,
                                Direction = (p.Direction == LedStripGroupDirection.Backward ? LedStripGroupDirection.Forward : LedStripGroupDirection.Backward),
                                GroupId = p.GroupId,
                                Length = p.Length,
                                Mode = p.Mode,
                                Speed = p.Speed,
                                TempFirst = p.TempFirst,
                                TempSecond = p.TempSecond,
                                TempThird = p.TempThird,
                                TempId = p.TempId,
                                Type = p.Type
                            });
                        }
                        else
                        {
                            fixParts.Add(p);
                        }
                    }

                    return fixParts;
                }

                case LedStripMode.RGBAirflow:
                {
                    // We support only one temperature sensor for channel
                    var needFillCount = LedStripModeHelper.GetLedPartCreationCount(mode);
                    // Appends the same first part until the list reaches the count the mode needs.
                    // For example, one part with a required count of 3 ends as three references to
                    // that part. An empty list is left empty.
                    for (int i = parts.Count; parts.Count > 0 && i < needFillCount; i++)
                    {
                        parts.Add(parts[0]);
                    }

                    return parts;
                }

                default:
                    return parts;
            }
        }

        /// <summary>
        /// Writes parts in GroupId order with consecutive start positions. For example, two parts
        /// of length 10 start at 0 and 10. Positions are bytes, so a total past 255 wraps.
        /// </summary>
        protected virtual void WriteLedGroups(ProDeviceLedStripIndexType ledStripIndex, List<LedStripGroup> parts, LedStripMode mode)
        {
            byte index = 0;
            foreach (var p in parts.OrderBy(p => p.GroupId))
            {
                var lPart = new ProDeviceGroupLedCommand(p) { Index = index, Length = this.GetLength(p, mode) };

                index += lPart.Length;
                this.DataWriter.WriteLedGroupSet(ledStripIndex, lPart);
            }
        }

        protected virtual void WriteSequentialLedGroup(ProDeviceLedStripIndexType ledStripIndex, LedStripGroup sequentialPart, byte length)
        {
            var part = new ProDeviceGroupLedCommand(sequentialPart) { Index = 0, Length = length };
            this.DataWriter.WriteLedGroupSet(ledStripIndex, part);
        }

        /// <summary>
        /// Yields one default-mode command, Backward and Slow, whose length is the mode's LED count
        /// times the number of groups. The product is cast to byte.
        /// </summary>
        protected virtual IEnumerable<ProDeviceGroupLedCommand> GetDefaultPresetModeCommand(ProDeviceLedStripIndexType ledStripIndex, LedStripMode mode, int groupCount)
        {
            yield return new ProDeviceGroupLedCommand(default(LedStripGroupMode))
            {
                Length = (byte)(LedStripModeHelper.GetLedCount(mode) * groupCount),
                Direction = LedStripGroupDirection.Backward,
                Speed = LedStripGroupSpeed.Slow,
            };
        }

        /// <summary>
        /// Sums per-part lengths and casts the total to byte, so sums above 255 wrap.
        /// </summary>
        protected byte GetLength(List<LedStripGroup> parts, LedStripMode mode)
        {
            return (byte)parts.Sum(p => this.GetLength(p, mode));
        }

        /// <summary>
        /// In SmartDevice mode each part's length comes from its own group type. Otherwise every
        /// part has the fixed LED count of the strip mode.
        /// </summary>
        protected byte GetLength(LedStripGroup part, LedStripMode mode)
        {
            if (mode == LedStripMode.SmartDevice)
            {
                return LedStripModeHelper.GetLedCount(part.Type);
            }

            return LedStripModeHelper.GetLedCount(mode);
        }

        /// <summary>
        /// Unlike PreparePreset this does not clear the LEDs or set the mode, so callers such as
        /// WriteDirect do that afterwards.
        /// </summary>
        protected virtual void SetDefaultPresetEffect(ProDeviceLedStripIndexType ledStripIndex, LedStripMode mode, byte brightness, int groupCount)
        {
            this.DataWriter.WriteLedGroupsClear(ledStripIndex);
            this.DataWriter.WriteLedBrightness(ledStripIndex, brightness);

            foreach (var cmd in this.GetDefaultPresetModeCommand(ledStripIndex, mode, groupCount))
            {
                this.DataWriter.WriteLedGroupSet(ledStripIndex, cmd);
            }
        }

        #endregion

        #region ~~~~~ Private ~~~~~

        #region ~~~~~ Events Handle

        private void HandleNativeLed(byte[] bytes)
        {
            var channels = LedNativeChannels.RestoreFromBytes(bytes);
            this.WriteNativeChannels(channels);
        }

        /// <summary>
        /// The packet holds two strip descriptions back to back. The parser returns the offset
        /// after the first so the second is read from there.
        /// </summary>
        private void HandleLed(byte[] bytes)
        {
            int iter = 0;
            this.firstTimeLedInitialized = true;

            byte brightness1, brightness2;

            List<LedStripGroup> firstParts;
            LedStripMode firstMode;
            iter = CyvaVan.Module.ProDevices.Common.Utils.ParseDataHelper.ParseLedStrip(bytes, iter, out firstParts, out firstMode, out brightness1);

            List<LedStripGroup> secondParts;
            LedStripMode secondMode;
            iter = CyvaVan.Module.ProDevices.Common.Utils.ParseDataHelper.ParseLedStrip(bytes, iter, out secondParts, out secondMode, out brightness2);

            this.WriteChannels(firstParts, firstMode, brightness1, secondParts, secondMode, brightness2);
        }

        private void WriteChannel(ProDeviceLedStripIndexType ledStripIndex, List<LedStripGroup> parts, LedStripMode mode, byte brightness)
        {
            // Temperature forwarding is needed only when some group is temperature-driven and the
            // strip is not Off.
            bool isAnyTemp = parts.Any(item => item.Mode == LedStripGroupMode.Temperature) && (mode != LedStripMode.Off);

            // The route is reset before writing so that a strip rewritten without temperature
            // groups stops receiving readings.
            this.updateChannelTemperatureActions[ledStripIndex] = this.updateTemperatureActions[ProDeviceLedMode.Off];
            // The preset path is taken when IsPreset holds for the mode or when the device
            // protocol is older than VerP04. Otherwise the strip is put in direct mode, and the
            // effects controller produces its colors.
            if (this.IsPreset(mode) || this.protocol < ProDeviceProtocol.VerP04)
            {
                this.WritePreset(ledStripIndex, this.FixParts(parts, mode), brightness, mode);
                if (isAnyTemp)
                {
                    this.updateChannelTemperatureActions[ledStripIndex] = this.updateTemperatureActions[ProDeviceLedMode.Preset];
                }
            }
            else
            {
                this.WriteDirect(ledStripIndex, this.FixParts(parts, mode), mode, brightness);
                if (isAnyTemp)
                {
                    this.updateChannelTemperatureActions[ledStripIndex] = this.updateTemperatureActions[ProDeviceLedMode.Direct];
                }
            }
        }

        /// <summary>
        /// Native channels are always written as presets. Temperature values are routed to the
        /// device only when some group is temperature-driven and the mode is not None.
        /// </summary>
        protected virtual void WriteNativeChannel(ProDeviceLedStripIndexType ledStripIndex, LedNativeGroup[] groups, LedNativeMode mode, byte brightness)
        {
            bool isAnyTemp = groups.Any(item => item.Mode == LedStripGroupMode.Temperature) && (mode != LedNativeMode.None);

            this.updateChannelTemperatureActions[ledStripIndex] = this.updateTemperatureActions[ProDeviceLedMode.Off];

            this.WriteNativePreset(ledStripIndex, brightness, mode, groups);
            if (isAnyTemp)
            {
                this.updateChannelTemperatureActions[ledStripIndex] = this.updateTemperatureActions[ProDeviceLedMode.Preset];
            }
        }

        /// <summary>
        /// Prepares a strip for host-driven colors: it writes a default preset effect, sets the
        /// port type (only for VerP02 and above), switches to Direct mode and clears the LEDs. It
        /// clears the direct cache for both strips, so the next frame is sent in full.
        /// </summary>
        protected virtual void WriteDirect(ProDeviceLedStripIndexType ledStripIndex, List<LedStripGroup> parts, LedStripMode mode, byte brightness)
        {
            this.updateChannelTemperatureActions[ledStripIndex] = this.updateTemperatureActions[ProDeviceLedMode.Off];
            this.SetDefaultPresetEffect(ledStripIndex, mode, brightness, parts.Count);

            if (this.protocol >= ProDeviceProtocol.VerP02)
            {
                this.DataWriter.WritePortType(ledStripIndex, mode);
            }

            this.DataWriter.WriteLedMode(ledStripIndex, ProDeviceLedMode.Direct);
            this.DataWriter.WriteLedClear(ledStripIndex);
            this.directLightCache.Clear();
        }

        /// <summary>
        /// The effects controller is suspended before frameSemaphore is taken, so no effect frame
        /// slips in while strips are reconfigured. Both strips are written and then triggered
        /// together.
        /// </summary>
        private void WriteChannels(List<LedStripGroup> firstParts, LedStripMode firstMode, byte firstBrightness, List<LedStripGroup> secondParts, LedStripMode secondMode, byte secondBrightness)
        {
            this.effectsController.Suspend();

            this.frameSemaphore.Wait();
            try
            {
                this.WriteChannel(ProDeviceLedStripIndexType.Index0, firstParts, firstMode, firstBrightness);
                this.WriteChannel(ProDeviceLedStripIndexType.Index1, secondParts, secondMode, secondBrightness);
                this.DataWriter.WriteLedTriggerAll();
            }
            finally
            {
                this.frameSemaphore.Release();
            }

            // The effects controller is stopped only when both modes count as preset. Otherwise it
            // is given both channel settings, seeded with current temperatures and resumed.
            if (this.IsPreset(firstMode) && this.IsPreset(secondMode))
            {
                this.effectsController.Stop();
            }
            else
            {
                this.effectsController.Setup(new ProDeviceChannelColorSettings(firstParts, firstMode, firstBrightness), new ProDeviceChannelColorSettings(secondParts, secondMode, secondBrightness));
                this.UpdateExternalTemperature();
                this.effectsController.Resume();
            }
        }

        private void WriteNativeChannels(LedNativeChannels channels)
        {
            // Native packets are written only as presets, so the effects controller is stopped
            // instead of suspended. Null group arrays are written as empty, which clears that
            // strip's groups.
            this.effectsController.Stop();

            this.frameSemaphore.Wait();
            try
            {
                this.WriteNativeChannel(ProDeviceLedStripIndexType.Index0, channels.FirstChannelGroups ?? new LedNativeGroup[0], channels.FirstMode, channels.FirstBrightness);
                this.WriteNativeChannel(ProDeviceLedStripIndexType.Index1, channels.SecondChannelGroups ?? new LedNativeGroup[0], channels.SecondMode, channels.SecondBrightness);
                this.DataWriter.WriteLedTriggerAll();
            }
            finally
            {
                this.frameSemaphore.Release();
            }
        }

        /// <summary>
        /// Packet layout: an 8-byte tick timestamp, followed by one block per strip. Each block is
        /// a LED count byte, a native mode byte and three RGB bytes per LED. A packet whose
        /// timestamp is not later than the current local time is dropped without writing anything.
        /// </summary>
        private void HandleDirectLight(byte[] bytes)
        {
            this.effectsController.Suspend();
            this.frameSemaphore.Wait();

            try
            {
                int iter = 0;
                long time = BitConverter.ToInt64(bytes, 0);
                iter += 8;
                if (time > DateTime.Now.Ticks)
                {
                    // Counts accepted packets and prints the count each time the wall-clock second
                    // changes.
                    int currentSecond = DateTime.Now.Second;
                    if (this.second != currentSecond)
                    {
                        this.second = currentSecond;
                        Console.WriteLine("===>> " + this.GetType().Name + ": " + this.frames);
                        this.frames = 0;
                    }

                    ++this.frames;

                    // The non-short-circuit | makes sure the second strip's block is parsed and
                    // the offset advances, even when the first strip already changed. The trigger
                    // is sent only if either strip wrote something.
                    if (this.HandleDirectLightChannel(ProDeviceLedStripIndexType.Index0, bytes, ref iter)
                        | this.HandleDirectLightChannel(ProDeviceLedStripIndexType.Index1, bytes, ref iter))
                    {
                        this.DataWriter.WriteLedTriggerAll();
                    }
                }
            }
            catch (Exception e)
            {
                // After a failure the device state is unknown, so the cache is emptied to force
                // full writes next time before the exception is raised again.
                this.directLightCache.Clear();
                throw e;
            }
            finally
            {
                this.frameSemaphore.Release();
            }
        }

        /// <summary>
        /// Parses one strip block and writes it only when the cache reports a change or a resend is
        /// due. Temperature forwarding for the strip is switched off because its colors now come
        /// from the host. It returns whether anything was written.
        /// </summary>
        protected virtual bool HandleDirectLightChannel(ProDeviceLedStripIndexType channelIndex, byte[] bytes, ref int offset)
        {
            this.updateChannelTemperatureActions[channelIndex] = this.updateTemperatureActions[ProDeviceLedMode.Off];

            RgbColor[] colors;
            LedStripMode mode;

            offset = this.FillChannel(bytes, offset, out mode, out colors);

            bool sameSize;
            if (this.directLightCache.IsDifferent(channelIndex, colors, out sameSize))
            {
                this.DataWriter.WriteLedMode(channelIndex, ProDeviceLedMode.Direct);

                // LEDs are cleared when the LED count changed, including the first frame for a
                // strip, so leftovers of a longer frame do not stay lit. They are also cleared
                // when the mode is Off, and then no colors are written.
                if (!sameSize || mode == LedStripMode.Off)
                {
                    this.DataWriter.WriteLedClear(channelIndex);
                }

                if (mode != LedStripMode.Off)
                {
                    this.DataWriter.WritePortType(channelIndex, mode);
                    this.WriteChannel(channelIndex, colors);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads one strip block starting at offset and returns the offset just past it. For
        /// example, a count of 2 consumes 2 + 6 = 8 bytes. Mode Fixed maps to strip mode Fixed and
        /// every other native mode to Default.
        /// </summary>
        private int FillChannel(byte[] bytes, int offset, out LedStripMode mode, out RgbColor[] colors)
        {
            var ledCount = bytes[offset++];
            var nativeMode = (LedNativeMode)bytes[offset++];
            mode = nativeMode == LedNativeMode.Fixed ? LedStripMode.Fixed : LedStripMode.Default;
            colors = new RgbColor[ledCount];
            for (var i = 0; i < ledCount; ++i)
            {
                colors[i] = new RgbColor(bytes[offset++], bytes[offset++], bytes[offset++]);
            }

            return offset;
        }

        private readonly DirectLightCache directLightCache = new DirectLightCache();

        /// <summary>
        /// Remembers the last colors sent to each strip and when they were sent. It is not
        /// synchronized itself, and the callers in this class reach it while holding
        /// frameSemaphore.
        /// </summary>
        private class DirectLightCache
        {
            private readonly Dictionary<ProDeviceLedStripIndexType, DirectLightSetting> cache = new Dictionary<ProDeviceLedStripIndexType, DirectLightSetting>();

            private const int resendInterval = 2000;

            /// <summary>
            /// Returns true and records the new colors on the first frame for a strip or when the
            /// color count changes, with sameSize false in both cases. It returns true with
            /// sameSize true when any color differs. Identical colors return true only when more
            /// than 2000 ms have passed since the last send, which also refreshes the send time.
            /// </summary>
            public bool IsDifferent(ProDeviceLedStripIndexType index, RgbColor[] colors, out bool sameSize)
            {
                if (this.cache.ContainsKey(index))
                {
                    var curVal = this.cache[index];
                    if (curVal.Colors.Length != colors.Length)
                    {
                        this.UpdateCache(index, colors);
                        sameSize = false;
                        return true;
                    }

                    sameSize = true;
                    for (var i = 0; i < colors.Length; ++i)
                    {
                        if (!colors[i].Equals(curVal.Colors[i]))
                        {
                            this.UpdateCache(index, colors);
                            return true;
                        }
                    }

                    // resend color in case command is missing ...
                    if ((DateTime.Now - curVal.LastTimeSent).TotalMilliseconds > resendInterval)
                    {
                        curVal.LastTimeSent = DateTime.Now;
                        return true;
                    }

                    return false;
                }

                this.UpdateCache(index, colors);
                sameSize = false;
                return true;
            }

            public void Clear()
            {
                this.cache.Clear();
            }

            /// <summary>
            /// A new entry gets its send time from the DirectLightSetting constructor, and an
            /// existing entry has its colors and send time replaced.
            /// </summary>
            private void UpdateCache(ProDeviceLedStripIndexType index, RgbColor[] colors)
            {
                if (!this.cache.ContainsKey(index))
                {
                    this.cache[index] = new DirectLightSetting(colors);
                    return;
                }

                this.cache[index].Colors = colors;
                this.cache[index].LastTimeSent = DateTime.Now;
            }

            public void Clear(ProDeviceLedStripIndexType index)
            {
                if (this.cache.ContainsKey(index))
                {
                    this.cache.Remove(index);
                }
            }

            private class DirectLightSetting
            {
                public DirectLightSetting(RgbColor[] colors)
                {
                    this.Colors = colors;
                    this.LastTimeSent = DateTime.Now;
                }

                public RgbColor[] Colors { get; set; }

                public DateTime LastTimeSent { get; set; }
            }
        }

        #endregion

        /// <summary>
        /// Flattens each strip's frame colors into bytes, producing one LedColor data item per
        /// strip for the communicator.
        /// </summary>
        private DeviceCommunicationData[] GetDeviceData(ProDeviceColorEffectFrame frame)
        {
            return new[]
            {
                this.ledDataFactory.CreateData(
                    frame.FirstChannel.SelectMany(item => item.ToByteArray()).ToArray(),
                    ProDeviceSensorType.LedColor,
                    ProDeviceLedStripIndexType.Index0),
                this.ledDataFactory.CreateData(
                    frame.SecondChannel.SelectMany(item => item.ToByteArray()).ToArray(),
                    ProDeviceSensorType.LedColor,
                    ProDeviceLedStripIndexType.Index1)
            };
        }

        /// <summary>
        /// Frames from the effects controller are sent on the thread pool so the controller's
        /// producer is not blocked by device writes.
        /// </summary>
        private void OnNextFrame(ProDeviceColorEffectFrame frame)
        {
            Task.Run(() =>
            {
                this.OnSendFrame(frame);
            });
        }

        private void OnSendFrame(ProDeviceColorEffectFrame frame)
        {
            // The 30 ms deadline is measured from entry. If waiting for frameSemaphore takes
            // longer, the frame is dropped because a newer one is on its way. The finally block
            // still releases the semaphore.
            var deadline = DateTime.Now.AddMilliseconds(30);
            var remappedFrame = this.RemapDeviceDependentFrame(frame);

            this.frameSemaphore.Wait();
            try
            {
                var now = DateTime.Now;
                if (deadline < now)
                {
                    return;
                }

                bool sameSize;
                // The | operator checks both strips so each strip's cache entry is updated. The
                // shared sameSize result is not used here.
                if (this.directLightCache.IsDifferent(ProDeviceLedStripIndexType.Index0, remappedFrame.FirstChannel, out sameSize) | this.directLightCache.IsDifferent(ProDeviceLedStripIndexType.Index1, remappedFrame.SecondChannel, out sameSize))
                {
                    if (!this.IsPreset(remappedFrame.FirstMode))
                    {
                        this.WriteChannel(ProDeviceLedStripIndexType.Index0, this.GetChannel(remappedFrame.FirstChannel, remappedFrame.FirstMode));
                    }

                    if (!this.IsPreset(remappedFrame.SecondMode))
                    {
                        this.WriteChannel(ProDeviceLedStripIndexType.Index1, this.GetChannel(remappedFrame.SecondChannel, remappedFrame.SecondMode));
                    }

                    // The host receives the frame as received, not the remapped one, so its view
                    // keeps the effect's original LED order.
                    this.communicator.SendLedColorData(this.GetDeviceData(frame));
                }

                // The trigger is written even when nothing changed. Errors are only logged, and
                // the cache is cleared so the next frame is written in full.
                this.DataWriter.WriteLedTriggerAll();
            }
            catch (Exception e)
            {
                this.directLightCache.Clear();
                this.logger.Debug(e.Message);
            }
            finally
            {
                this.frameSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the frame unchanged unless either strip is in RGBAirflow mode. In that case each
        /// channel is passed through RemapAirflowFrameChannel, which leaves non-airflow channels as
        /// they are.
        /// </summary>
        private ProDeviceColorEffectFrame RemapDeviceDependentFrame(ProDeviceColorEffectFrame frame)
        {
            var result = frame;
            if (frame.FirstMode == LedStripMode.RGBAirflow || frame.SecondMode == LedStripMode.RGBAirflow)
            {
                result = new ProDeviceColorEffectFrame(
                    this.RemapAirflowFrameChannel(frame.FirstChannel, frame.FirstGroupModes, frame.FirstMode), frame.FirstGroupModes, frame.FirstMode,
                    this.RemapAirflowFrameChannel(frame.SecondChannel, frame.SecondGroupModes, frame.SecondMode), frame.SecondGroupModes, frame.SecondMode);
            }

            return result;
        }

        /// <summary>
        /// Reorders the last 12 colors of an RGBAirflow channel into device order and copies
        /// earlier colors unchanged. Null channels, channels with fewer than 12 colors and other
        /// modes are returned as given. For example, with 14 colors the first 2 stay in place and
        /// positions 2 to 13 are permuted.
        /// </summary>
        private RgbColor[] RemapAirflowFrameChannel(RgbColor[] colors, LedStripGroupMode[] groupModes, LedStripMode mode)
        {
            var result = colors;

            // remap the last 12 colors
            if (mode == LedStripMode.RGBAirflow && colors != null && colors.Length >= 12)
            {
                var prefixCount = colors.Length - 12;
                result = new RgbColor[colors.Length];
                var j = 0;

                for (var i = 0; i < prefixCount; ++i)
                {
                    result[j++] = colors[i];
                }

                // With a channel-mode group the output is offsets 8 down to 0 followed by 11, 10,
                // 9. Otherwise it is 11, 10, 9, then 5 down to 0, then 8, 7, 6.
                if (groupModes.Any(g => g.IsChannelMode()))
                {
                    // RainbowHead
                    result[j++] = colors[prefixCount + 8];
                    result[j++] = colors[prefixCount + 7];
                    result[j++] = colors[prefixCount + 6];
                    result[j++] = colors[prefixCount + 5];
                    result[j++] = colors[prefixCount + 4];
                    result[j++] = colors[prefixCount + 3];
                    result[j++] = colors[prefixCount + 2];
                    result[j++] = colors[prefixCount + 1];
                    result[j++] = colors[prefixCount];
                    // RainbowTail
                    result[j++] = colors[prefixCount + 11];
                    result[j++] = colors[prefixCount + 10];
                    result[j++] = colors[prefixCount + 9];
                }
                else
                {
                    // RainbowTail
                    result[j++] = colors[prefixCount + 11];
                    result[j++] = colors[prefixCount + 10];
                    result[j++] = colors[prefixCount + 9];
                    // RainbowHead
                    result[j++] = colors[prefixCount + 5];
                    result[j++] = colors[prefixCount + 4];
                    result[j++] = colors[prefixCount + 3];
                    result[j++] = colors[prefixCount + 2];
                    result[j++] = colors[prefixCount + 1];
                    result[j++] = colors[prefixCount];
                    result[j++] = colors[prefixCount + 8];
                    result[j++] = colors[prefixCount + 7];
                    result[j++] = colors[prefixCount + 6];
                }
            }

            return result;
        }

        private bool IsPreset(LedStripMode mode)
        {
            return true;
        }

        /// <summary>
        /// RainbowInverted reverses the colors inside each block of the mode's LED count. For
        /// example, with a count of 3, [a,b,c,d,e,f] becomes [c,b,a,f,e,d]. Other modes pass
        /// through unchanged.
        /// </summary>
        private RgbColor[] GetChannel(RgbColor[] colors, LedStripMode mode)
        {
            switch (mode)
            {
                case LedStripMode.RainbowInverted:
                    {
                        var newColors = new RgbColor[colors.Length];

                        var ledCount = LedStripModeHelper.GetLedCount(LedStripMode.RainbowInverted);

                        for (int j = 0; j < colors.Length / ledCount; ++j)
                        {
                            for (int l = 0; l < ledCount; ++l)
                            {
                                newColors[j * ledCount + l] = colors[j * ledCount + (ledCount - 1 - l)];
                            }
                        }

                        return newColors;
                    }

                default:
                    return colors;
            }
        }

        /// <summary>
        /// Sends colors as separate red, green and blue sequence commands for each bunch produced
        /// by Split(50), using the three 50-byte matrices. Each bunch starts where the previous
        /// ones ended. For example, if the first bunch holds 50 colors, the second starts at 50.
        /// </summary>
        protected virtual void WriteChannel(ProDeviceLedStripIndexType index, RgbColor[] colors)
        {
            int ledWasWrittenCount = 0;
            var commandRed = new ProDeviceLedCommand(ProDeviceLedColorType.Red) { ColorMatrix = new byte[50] };
            var commandGreen = new ProDeviceLedCommand(ProDeviceLedColorType.Green) { ColorMatrix = new byte[50] };
            var commandBlue = new ProDeviceLedCommand(ProDeviceLedColorType.Blue) { ColorMatrix = new byte[50] };
            foreach (var colorBunch in colors.Split(50))
            {
                commandRed.IndexStart = commandGreen.IndexStart = commandBlue.IndexStart = (byte)ledWasWrittenCount;
                commandRed.Length = commandGreen.Length = commandBlue.Length = (byte)colorBunch.Length;
                for (int i = 0; i < colorBunch.Length; ++i)
                {
                    commandRed.ColorMatrix[i] = colorBunch[i].Red;
                    commandGreen.ColorMatrix[i] = colorBunch[i].Green;
                    commandBlue.ColorMatrix[i] = colorBunch[i].Blue;
                }

                this.DataWriter.WriteLedSequenceColor(index, commandRed);
                this.DataWriter.WriteLedSequenceColor(index, commandGreen);
                this.DataWriter.WriteLedSequenceColor(index, commandBlue);
                ledWasWrittenCount += colorBunch.Length;
            }
        }

        /// <summary>
        /// The byte at index counts bytes of (enabled, temperature) pairs that follow. Enabled
        /// pairs are passed to the strip's current route with their pair number. For example, at
        /// index 1 the bytes [4, 1, 30, 0, 25] pass 30 for pair 0 and skip pair 1. Strips without a
        /// route ignore the block.
        /// </summary>
        protected void ProcessExternalTemperatureData(byte[] data, ProDeviceLedStripIndexType channel, int index)
        {
            Action<ProDeviceLedStripIndexType, byte, double> action;
            if (this.updateChannelTemperatureActions.TryGetValue(channel, out action))
            {
                for (var i = 0; i < data[index] / 2; ++i)
                {
                    if (Convert.ToBoolean(data[i * 2 + index + 1]))
                    {
                        action(channel, (byte)i, data[i * 2 + index + 2]);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// This method is intended to be implemented by the contracting sub classes.
        /// </summary>
        protected virtual void HandleAutodetect(byte[] bytes)
        {
            // Default implementation is to do nothing.
        }
    }
}
