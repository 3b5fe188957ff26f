/*
 * Drives a fan controller over HID whose first LED strip has two extra zones, a logo ring and an
 * IO panel, alongside the ordinary LED groups. The constructor builds separate device and LED
 * instance keys, creates the data factories tied to those keys, and reads the protocol version.
 * That version later decides whether port type is written and when temperature LEDs may update.
 * For strip 0, the default groups, default rainbow commands, preset writes and temperature colour
 * containers all put the logo and IO panel zones ahead of the ordinary groups; other strips use
 * the base behaviour. Preset writing places groups back to back by advancing a shared LED offset.
 */
using HidSharp;

using System;
using System.Collections.Generic;
using System.Linq;

using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Module.ProDevices.Common;
using CyvaVan.Module.ProDevices.Common.FanDevice;

namespace CyvaVan.Module.ProDevices.Crystal
{
    /// <summary>
    ///   Defines <see cref="ICrystalDevice"/> interface implementation class.
    /// </summary>
    internal sealed class CrystalDevice : ProFanDevice, ICrystalDevice
    {
        #region Constructors and destructor

        /// <summary>
        ///   <para>Constructor.</para>
        ///   <para>Creates new instance of <see cref="CrystalDevice"/> class.</para>
        /// </summary>
        /// <param name="hidDevice">
        ///   HidDevice used by device.
        /// </param>
        /// <param name="provider">
        ///   Instance of current provider.
        /// </param>
        /// <param name="communicator">
        /// The communicator.
        /// </param>
        internal CrystalDevice(HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator)
            : base(provider, new CrystalDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            // Both keys share the serial and differ only in their distinguish info, so fan data
            // and LED data are addressed as separate instances of one physical device.
            InstanceKey = new DeviceInstance(CrystalDeviceDefinition.DistinguishInfo, Serial);
            LedInstanceKey = new DeviceInstance(CrystalDeviceDefinition.LedDistinguishInfo, Serial);

            // The factories take the instance keys as arguments, so the keys must be assigned
            // before this point.
            this.ledDataFactory = new DeviceCommunicationDataFactory(LedInstanceKey, ProDevicePathTokenParser.Instance);
            this.dataFactory = new DeviceCommunicationDataFactory(InstanceKey, ProDevicePathTokenParser.Instance);

            // Set device protocol
            this.ReadProtocol(InstanceKey.DeviceTypeInfo);
        }

        #endregion Constructors and destructor

        #region Protected methods

        /// <summary>
        /// Yields the LED group colours, then the fan controller readings of ProFanDevice.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            // Concat is lazy, so neither sequence is produced until the result is enumerated; LED
            // colour data always comes before the fan readings.
            return this.GetLedColorData(groupsService).Concat(this.GetFanDeviceData());
        }

        /// <summary>
        /// Gets all defult values for led.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="color">The color.</param>
        /// <param name="groups">The groups.</param>
        /// <param name="brightness">The brightness.</param>
        /// <param name="ledIndex">Index of the led.</param>
        protected override void GetAllLeds(IReadableSettings settings, RgbColor color, ProDeviceLedStripIndexType ledIndex, out List<LedStripGroup> groups, out byte brightness, out LedStripMode mode)
        {
            // The base sets groups, brightness and mode first; only groups is replaced afterwards,
            // so brightness and mode stay as the base set them.
            base.GetAllLeds(settings, color, ledIndex, out groups, out brightness, out mode);

            // Only strip 0 carries the logo and IO panel zones; groups for other strips are
            // returned unchanged.
            if (ledIndex == ProDeviceLedStripIndexType.Index0)
            {
                // Add Ring
                var ring = new LedStripGroup
                                {
                                    ColorFirst = color,
                                    Mode = LedStripGroupMode.Static,
                                    Type = LedStripGroupType.CrystalLogoLed,
                                };

                var illumination = new LedStripGroup
                                       {
                                           ColorFirst = color,
                                           Mode = LedStripGroupMode.Static,
                                           Type = LedStripGroupType.CrystalIoLed
                                       };

                // The ring and illumination go first, so the list reads logo, IO panel, then the
                // base groups in their original order; for example, three base groups give five
                // groups in total.
                var crystals = new List<LedStripGroup> { ring, illumination };

                crystals.AddRange(groups);

                groups = crystals;
            }
        }

        /// <summary>
        /// Gets the default preset mode results.
        /// </summary>
        /// <param name="ledStripIndex">Index of the led.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="groupCount">The group count.</param>
        /// <returns>Default data for device.</returns>
        protected override IEnumerable<ProDeviceGroupLedCommand> GetDefaultPresetModeCommand(ProDeviceLedStripIndexType ledStripIndex, LedStripMode mode, int groupCount)
        {
            // Strip 0 uses its own default layout, and the yield break below keeps it from also
            // receiving the base commands.
            if (ledStripIndex == ProDeviceLedStripIndexType.Index0)
            {
                yield return new ProDeviceGroupLedCommand(LedStripGroupMode.RainbowCycle)
                    {
                        Index = 0,
                        Length = LedStripModeHelper.CrystalLogoLedCount,
                        Speed = LedStripGroupSpeed.Middle,
                        Direction = LedStripGroupDirection.Clockwise
                    };

                yield return new ProDeviceGroupLedCommand(LedStripGroupMode.RainbowCycle)
                    {
                        Index = 1,
                        Length = LedStripModeHelper.CrystalIoPanelLedCount,
                        Speed = LedStripGroupSpeed.Middle,
                        Direction = LedStripGroupDirection.Clockwise
                    };

                // groupCount includes the logo and IO panel groups, so two are subtracted to count
                // the ordinary groups. For example, groupCount 4 gives 2, and a mode with 8 LEDs
                // per group then gives one Rainbow command of length 16. With groupCount 2 or
                // less, no third command is emitted.
                var crystalsCount = groupCount - 2;
                if (crystalsCount > 0)
                {
                    // All ordinary groups are merged into one Rainbow command starting at LED
                    // offset 6, the same offset WritePreset uses for ordinary groups after the two
                    // zones; the byte cast truncates lengths above 255.
                    yield return new ProDeviceGroupLedCommand(LedStripGroupMode.Rainbow)
                        {
                            Index = 6,
                            Length = (byte)(mode.GetLedCount() * crystalsCount),
                            Direction = LedStripGroupDirection.Clockwise,
                            Speed = LedStripGroupSpeed.Middle
                        };
                }

                yield break;
            }

            // Other strips receive the base default commands unchanged, in the same order.
            foreach (var command in base.GetDefaultPresetModeCommand(ledStripIndex, mode, groupCount))
            {
                yield return command;
            }
        }

        /// <summary>
        /// Writes the preset.
        /// </summary>
        /// <param name="ledStripIndex">Index of the led.</param>
        /// <param name="parts">The strip parts.</param>
        /// <param name="brightness">The brightness.</param>
        protected override void WritePreset(ProDeviceLedStripIndexType ledStripIndex, List<LedStripGroup> parts, byte brightness, LedStripMode mode)
        {
            // If either zone type is present, the two zone groups are written below, ahead of the
            // ordinary groups.
            var isCrystalMode =
                parts.Any(p => p.Type == LedStripGroupType.CrystalLogoLed || p.Type == LedStripGroupType.CrystalIoLed);

            var illumination = parts.FirstOrDefault(p => p.Type == LedStripGroupType.CrystalIoLed);
            var ring = parts.FirstOrDefault(p => p.Type == LedStripGroupType.CrystalLogoLed);

            // The device is reset before the groups are written: groups and LEDs are cleared,
            // brightness is set, port type is written only on VerP02 or later, and preset mode is
            // selected last.
            DataWriter.WriteLedGroupsClear(ledStripIndex);
            DataWriter.WriteLedClear(ledStripIndex);
            DataWriter.WriteLedBrightness(ledStripIndex, brightness);
            if (this.protocol >= ProDeviceProtocol.VerP02)
            {
                DataWriter.WritePortType(ledStripIndex, mode);
            }

            DataWriter.WriteLedMode(ledStripIndex, ProDeviceLedMode.Preset);

            // lenghtSummary is the running LED offset that WriteLedGroup advances after each
            // group, so groups are laid out end to end in call order.
            byte lenghtSummary = 0;
            byte groupsSummary = 0;
            if (isCrystalMode)
            {
                // The ring takes 1 LED starting at offset 0, and the illumination takes 5. The
                // remaining groups therefore start at offset 6.
                this.WriteLedGroup(ledStripIndex, ring, LedStripModeHelper.CrystalLogoLedCount, ref lenghtSummary, ref groupsSummary);
                this.WriteLedGroup(ledStripIndex, illumination, LedStripModeHelper.CrystalIoPanelLedCount, ref lenghtSummary, ref groupsSummary);
            }

            // Parts whose type IsCrystal flags are left out, leaving only the ordinary groups for
            // the layout below.
            var preset = parts.Where(p => !p.Type.IsCrystal()).ToList();

            // Set Led port chanel black out for Pro
            var black = preset.Where(p => p.Mode.IsChannelMode()).Take(1).ToList();
            // If any part is in a channel mode, only the first such part is written. It goes in as
            // one group whose length GetLength computes from the whole preset list, and the other
            // parts are not written.
            if (black.Any())
            {
                this.WriteLedGroup(ledStripIndex, black[0], this.GetLength(preset, mode), ref lenghtSummary, ref groupsSummary);
            }
            else
            {
                // Otherwise, parts are written in GroupId order, each at the offset left by the
                // previous one. For example, with a running offset of 6 and two parts of length 8,
                // they start at 6 and 14.
                foreach (var p in preset.OrderBy(p => p.GroupId))
                {
                    this.WriteLedGroup(ledStripIndex, p, this.GetLength(p, mode), ref lenghtSummary, ref groupsSummary);
                }
            }
        }

        /// <summary>
        /// Updates external temperature led.
        /// </summary>
        /// <param name="ledIndex">Index of the led.</param>
        protected override void UpdateExternalTemperatureLed(ProDeviceLedStripIndexType ledIndex)
        {
            // The method returns early when there is no groups service, or when the protocol is
            // older than VerP04 and the LEDs have not yet been initialized once.
            var groupsService = GroupsServiceProvider.Instance.GroupsService;
            if (groupsService == null || (this.protocol < ProDeviceProtocol.VerP04 && !this.firstTimeLedInitialized))
            {
                return;
            }

            var ledInstanceKey = this.LedInstanceKey;
            // The strip's external temperature state sensor, keyed under the LED instance, holds
            // the strip's general settings; without those settings nothing is updated.
            var tempInstanceKey = new SensorInstance(ledInstanceKey, ProDeviceUtils.GetSensorName(ProDeviceSensorType.TempState, tempIndex: ProDeviceTempIndexType.External, ledIndex: ledIndex));
            var data = groupsService.Settings.GetLedStripGeneralSettings(tempInstanceKey);
            if (data != null)
            {
                byte groupCount = 0;
                if (ledIndex == ProDeviceLedStripIndexType.Index0)
                {
                    // On strip 0, the two Front groups are updated first with ids "1" and "2", the
                    // same sensor instances GetColorContainerDataForJotun builds for the IO panel
                    // and the logo.
                    groupCount = this.UpdateExternalTemperatureLedGroup(groupsService, ledIndex, groupCount, LedStripNamingRule.GetName("Front", 1), "1", data.LedStripMode);
                    groupCount = this.UpdateExternalTemperatureLedGroup(groupsService, ledIndex, groupCount, LedStripNamingRule.GetName("Front", 2), "2", data.LedStripMode);
                }

                // Each call's returned groupCount is passed into the next, so on strip 0 the
                // ordinary groups continue from the value left by the two Front groups.
                for (int i = 0; i < data.StripGroupIdentifiers.Count; ++i)
                {
                    groupCount = this.UpdateExternalTemperatureLedGroup(groupsService, ledIndex, groupCount, LedStripNamingRule.GetName(ProDeviceUtils.GetSensorName(ProDeviceSensorType.TempState, tempIndex: ProDeviceTempIndexType.External, ledIndex: ledIndex), i + 1), data.StripGroupIdentifiers[i], data.LedStripMode);
                }
            }
        }

        /// <summary>
        /// This is a lazy iterator, so the settings lookup runs only on enumeration. Nothing is
        /// yielded, not even base containers, when the strip has no external temperature general
        /// settings; otherwise strip 0 yields the logo and IO panel containers first, followed by
        /// the base ones.
        /// </summary>
        protected override IEnumerable<ProDeviceLedColorContainer> GetColorContainerData(IGroupsService groupsService, ProDeviceLedStripIndexType ledIndex)
        {
            var sensorInstance = new SensorInstance(this.LedInstanceKey, ProDeviceUtils.GetSensorName(ProDeviceSensorType.TempState, tempIndex: ProDeviceTempIndexType.External, ledIndex: ledIndex));
            var data = groupsService.Settings.GetLedStripGeneralSettings(sensorInstance);
            if (data != null)
            {
                if (ledIndex == ProDeviceLedStripIndexType.Index0)
                {
                    var ringColorContainer = this.GetColorContainerDataForJotun(groupsService, ledIndex, ProDeviceLedGroupIndexType.Logo);
                    var illuminationColorContainer = this.GetColorContainerDataForJotun(groupsService, ledIndex, ProDeviceLedGroupIndexType.IoPanel);

                    // Each of these containers is null unless its group is in Temperature mode and
                    // has a group setting, so either one may be skipped on its own.
                    if (ringColorContainer != null)
                    {
                        yield return ringColorContainer;
                    }

                    if (illuminationColorContainer != null)
                    {
                        yield return illuminationColorContainer;
                    }
                }

                foreach (var container in base.GetColorContainerData(groupsService, ledIndex))
                {
                    yield return container;
                }
            }
        }

        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// Writes the led group.
        /// </summary>
        /// <param name="ledStripIndex"> Index of the led. </param>
        /// <param name="part"> The part. </param>
        /// <param name="length"> The length. </param>
        /// <param name="ledIndex"> Index of the led. </param>
        /// <param name="ledGroupIndex"> Index of the led group. </param>
        private void WriteLedGroup(ProDeviceLedStripIndexType ledStripIndex, LedStripGroup part, byte length, ref byte ledIndex, ref byte ledGroupIndex)
        {
            // The command takes its other properties from part and is placed at the current LED
            // offset.
            var fanLedData = new ProDeviceGroupLedCommand(part)
            {
                Index = ledIndex,
                Length = length,
            };

            // Advancing the offset through the ref parameter is what lets consecutive calls lay
            // groups end to end. For example, an offset of 0 and length L places the group at 0
            // and leaves the offset at L; the byte addition wraps past 255.
            ledIndex += length;

            DataWriter.WriteLedGroupSet(ledStripIndex, fanLedData);
        }

        /// <summary>
        /// Gets the color container data for Jotun.
        /// </summary>
        /// <param name="ledIndex">Index of the led.</param>
        /// <param name="type">The group index.</param>
        /// <returns>Returns the color container data for Jotun.</returns>
        private ProDeviceLedColorContainer GetColorContainerDataForJotun(
            IGroupsService groupsService,
            ProDeviceLedStripIndexType ledIndex,
            ProDeviceLedGroupIndexType type)
        {
            // IoPanel maps to Front 1, and every other type, including Logo, maps to Front 2; the
            // same number serves as the group id.
            var tempValue = type == ProDeviceLedGroupIndexType.IoPanel ? 1 : 2;

            var sensorInstance = new SensorInstance(this.LedInstanceKey, LedStripNamingRule.GetName("Front", tempValue), tempValue.ToString());

            var currnetGroupSettings = groupsService.Settings.GetLedStripGroupSettings(sensorInstance);

            // Only a group in Temperature mode gets a container; any other mode, or missing
            // settings, returns null.
            if (currnetGroupSettings != null && currnetGroupSettings.StripGroup.Mode == LedStripGroupMode.Temperature)
            {
                var groupSettings = groupsService.GetGroupSetting(sensorInstance);
                if (groupSettings != null)
                {
                    // The colour is interpolated from the strip group's settings at the
                    // temperature GetGroupTemperature returns for the group's Temp value.
                    var temp = groupsService.GetGroupTemperature(groupSettings.Temp);
                    return new ProDeviceLedColorContainer(ledIndex, type, ProDeviceLedColorInterpolator.Interpolate(currnetGroupSettings.StripGroup, temp));
                }
            }

            return null;
        }
        #endregion
    }
}
