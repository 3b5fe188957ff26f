/*
 * Drives a fan controller with LED strips, extending the fan device so that strip Index0 also
 * carries two built-in lighting zones, a logo zone and an IO panel zone. The constructor builds
 * separate device and LED instance keys and data factories, then reads the protocol. The protocol
 * gates port-type writes and temperature LED updates. On strip Index0, preset writing, default
 * preset commands, temperature-group updates and colour containers all place the logo and IO panel
 * zones ahead of the user's strip groups. Other strips fall through to the base behaviour. While a
 * preset is written, one LED offset is carried from group to group, so each group starts where the
 * previous one ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Module.ProDevices.Common;
using CyvaVan.Module.ProDevices.Common.FanDevice;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Jotun
{
    /// <summary>
    /// Represents Jotun device.
    /// </summary>
    internal sealed class JotunDevice : ProFanDevice, IJotunDevice
    {
        /// <summary>
        /// Passes the HID device to the base wrapped in a communication handler inside a
        /// JotunDataProcessor. The two instance keys share Serial but use different distinguish
        /// info, so LED data and device data are addressed separately.
        /// </summary>
        internal JotunDevice(HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator)
            : base(provider, new JotunDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            InstanceKey = new DeviceInstance(JotunDeviceDefinition.DistinguishInfo, Serial);
            LedInstanceKey = new DeviceInstance(JotunDeviceDefinition.LedDistinguishInfo, Serial);
            ledDataFactory = new DeviceCommunicationDataFactory(LedInstanceKey, ProDevicePathTokenParser.Instance);
            dataFactory = new DeviceCommunicationDataFactory(InstanceKey, ProDevicePathTokenParser.Instance);
            // Runs after InstanceKey is assigned because it reads InstanceKey.DeviceTypeInfo.
            ReadProtocol(InstanceKey.DeviceTypeInfo);
        }

        /// <summary>
        /// Yields the LED group colours, then the fan controller readings of ProFanDevice.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            // Concat is lazy, so LED colour entries are produced, and consumers receive them,
            // before any fan entries are built.
            return GetLedColorData(groupsService).Concat(GetFanDeviceData());
        }

        /// <summary>
        /// On strip Index0, prepends two static groups in the given colour to whatever the base
        /// returned. For example, three base groups become five: IoLed, LogoLed, then the original
        /// three. Other strips keep the base result unchanged.
        /// </summary>
        protected override void GetAllLeds(IReadableSettings settings, RgbColor color, ProDeviceLedStripIndexType ledIndex, out List<LedStripGroup> groups, out byte brightness, out LedStripMode mode)
        {
            base.GetAllLeds(settings, color, ledIndex, out groups, out brightness, out mode);
            if (ledIndex != ProDeviceLedStripIndexType.Index0)
            {
                return;
            }
            var item = new LedStripGroup
            {
                ColorFirst = color,
                Mode = LedStripGroupMode.Static,
                Type = LedStripGroupType.IoLed
            };
            var item2 = new LedStripGroup
            {
                ColorFirst = color,
                Mode = LedStripGroupMode.Static,
                Type = LedStripGroupType.LogoLed
            };
            var list = new List<LedStripGroup>
            {
                item,
                item2
            };
            // The built-in zones must lead the list, because later code counts the first two
            // groups as the zones.
            list.AddRange(groups);
            groups = list;
        }

        /// <summary>
        /// On strip Index0, the default preset is a slow rainbow wave on the logo at offset 0 and
        /// on the IO panel at offset 4. It is followed by one Direct command at offset 22 covering
        /// the remaining groups. Any other strip uses the base commands.
        /// </summary>
        protected override IEnumerable<ProDeviceGroupLedCommand> GetDefaultPresetModeCommand(ProDeviceLedStripIndexType ledStripIndex, LedStripMode mode, int groupCount)
        {
            if (ledStripIndex == ProDeviceLedStripIndexType.Index0)
            {
                yield return new ProDeviceGroupLedCommand(LedStripGroupMode.RainbowWave)
                {
                    Index = 0,
                    Length = LedStripModeHelper.JotunLogoLedCount,
                    Speed = LedStripGroupSpeed.Slow,
                    Direction = LedStripGroupDirection.Forward
                };
                yield return new ProDeviceGroupLedCommand(LedStripGroupMode.RainbowWave)
                {
                    Index = 4,
                    Length = LedStripModeHelper.JotunIoPanelLedCount,
                    Speed = LedStripGroupSpeed.Slow,
                    Direction = LedStripGroupDirection.Forward
                };
                // Subtracts the two built-in zones from groupCount. For example, groupCount 5 with
                // mode LED count 8 gives a Length of 8 × 3 = 24. The byte cast wraps once the
                // product exceeds 255.
                if (groupCount - 2 > 0)
                {
                    yield return new ProDeviceGroupLedCommand(LedStripGroupMode.Direct)
                    {
                        Index = 22,
                        Length = (byte)(LedStripModeHelper.GetLedCount(mode) * (groupCount - 2)),
                        Direction = LedStripGroupDirection.Forward,
                        Speed = LedStripGroupSpeed.Slow
                    };
                }
                yield break;
            }
            foreach (ProDeviceGroupLedCommand item in base.GetDefaultPresetModeCommand(ledStripIndex, mode, groupCount))
            {
                yield return item;
            }
        }

        /// <summary>
        /// Rewrites a strip from scratch in this order: clear groups, clear LEDs, set brightness,
        /// set port type (protocol VerP02 and later only), then switch to Preset mode. After that
        /// it sends group definitions at increasing LED offsets.
        /// </summary>
        protected override void WritePreset(ProDeviceLedStripIndexType ledStripIndex, List<LedStripGroup> parts, byte brightness, LedStripMode mode)
        {
            var extParts = parts.Any((LedStripGroup p) => p.Type == LedStripGroupType.IoLed || p.Type == LedStripGroupType.LogoLed);
            var ext = parts.FirstOrDefault((LedStripGroup p) => p.Type == LedStripGroupType.IoLed);
            var ext2 = parts.FirstOrDefault((LedStripGroup p) => p.Type == LedStripGroupType.LogoLed);
            DataWriter.WriteLedGroupsClear(ledStripIndex);
            DataWriter.WriteLedClear(ledStripIndex);
            DataWriter.WriteLedBrightness(ledStripIndex, brightness);
            if (protocol >= ProDeviceProtocol.VerP02)
            {
                DataWriter.WritePortType(ledStripIndex, mode);
            }
            DataWriter.WriteLedMode(ledStripIndex, ProDeviceLedMode.Preset);
            byte ledIndex = 0;
            byte ledGroupIndex = 0;
            // Whenever either built-in zone is present, the logo is written first and then the IO
            // panel. This is the same order the default preset uses.
            if (extParts)
            {
                WriteLedGroup(ledStripIndex, ext2, LedStripModeHelper.JotunLogoLedCount, ref ledIndex, ref ledGroupIndex);
                WriteLedGroup(ledStripIndex, ext, LedStripModeHelper.JotunIoPanelLedCount, ref ledIndex, ref ledGroupIndex);
            }
            // Strip groups are separated from the built-in zones using IsJotun, not by checking
            // the two types directly.
            List<LedStripGroup> list = parts.Where((LedStripGroup p) => !LedStripModeHelper.IsJotun(p.Type)).ToList();
            List<LedStripGroup> list2 = (from p in list
                                         where LedStripGroupModeProvider.IsChannelMode(p.Mode)
                                         select p).Take(1).ToList();
            // If any strip group uses a channel mode, only the first such group is written,
            // spanning the summed length of all strip groups. The others are not sent.
            if (list2.Any())
            {
                WriteLedGroup(ledStripIndex, list2[0], GetLength(list, mode), ref ledIndex, ref ledGroupIndex);
                return;
            }
            // Ordering by GroupId makes LED offsets follow group ids, not list order.
            foreach (LedStripGroup item in list.OrderBy((LedStripGroup p) => p.GroupId))
            {
                WriteLedGroup(ledStripIndex, item, GetLength(item, mode), ref ledIndex, ref ledGroupIndex);
            }
        }

        /// <summary>
        /// Skips when there is no groups service. It also skips when the protocol is older than
        /// VerP04 and the first LED initialisation has not yet happened.
        /// </summary>
        protected override void UpdateExternalTemperatureLed(ProDeviceLedStripIndexType ledIndex)
        {
            var groupsService = GroupsServiceProvider.Instance.GroupsService;
            if (groupsService == null || (protocol < ProDeviceProtocol.VerP04 && !firstTimeLedInitialized))
            {
                return;
            }
            var key = new SensorInstance(LedInstanceKey, ProDeviceUtils.GetSensorName(ProDeviceSensorType.LedStrip, ProDeviceFanIndexType.Index0, ProDeviceTempIndexType.Index0, ProDeviceVoltageIndexType.Voltage12V, ledIndex, 0));
            var ledStripGeneralSettings = groupsService.Settings.GetLedStripGeneralSettings(key);
            if (ledStripGeneralSettings != null)
            {
                byte groupCount = 0;
                if (ledIndex == ProDeviceLedStripIndexType.Index0)
                {
                    // The two Front groups (ids "1" and "2") are updated before the strip groups.
                    // groupCount is threaded through every call so each group receives the next
                    // index.
                    groupCount = UpdateExternalTemperatureLedGroup(groupsService, ledIndex, groupCount, LedStripNamingRule.GetName("Front", 1), "1", ledStripGeneralSettings.LedStripMode);
                    groupCount = UpdateExternalTemperatureLedGroup(groupsService, ledIndex, groupCount, LedStripNamingRule.GetName("Front", 2), "2", ledStripGeneralSettings.LedStripMode);
                }
                for (int i = 0; i < ledStripGeneralSettings.StripGroupIdentifiers.Count; i++)
                {
                    groupCount = UpdateExternalTemperatureLedGroup(groupsService, ledIndex, groupCount, LedStripNamingRule.GetName(ProDeviceUtils.GetSensorName(ProDeviceSensorType.LedStrip, ProDeviceFanIndexType.Index0, ProDeviceTempIndexType.Index0, ProDeviceVoltageIndexType.Voltage12V, ledIndex, 0), i + 1), ledStripGeneralSettings.StripGroupIdentifiers[i], ledStripGeneralSettings.LedStripMode);
                }
            }
        }

        /// <summary>
        /// Yields nothing when the strip has no general settings. On strip Index0, the logo and IO
        /// panel containers are yielded before the base containers, and each one is included only
        /// when it is not null.
        /// </summary>
        protected override IEnumerable<ProDeviceLedColorContainer> GetColorContainerData(IGroupsService groupsService, ProDeviceLedStripIndexType ledIndex)
        {
            var key = new SensorInstance(LedInstanceKey, ProDeviceUtils.GetSensorName(ProDeviceSensorType.LedStrip, ProDeviceFanIndexType.Index0, ProDeviceTempIndexType.Index0, ProDeviceVoltageIndexType.Voltage12V, ledIndex, 0));
            var ledStripGeneralSettings = groupsService.Settings.GetLedStripGeneralSettings(key);
            if (ledStripGeneralSettings == null)
            {
                yield break;
            }
            if (ledIndex == ProDeviceLedStripIndexType.Index0)
            {
                ProDeviceLedColorContainer dataForJotun = GetColorContainerDataForJotun(groupsService, ledIndex, ProDeviceLedGroupIndexType.Logo);
                ProDeviceLedColorContainer dataForJotun2 = GetColorContainerDataForJotun(groupsService, ledIndex, ProDeviceLedGroupIndexType.IoPanel);
                if (dataForJotun != null)
                {
                    yield return dataForJotun;
                }
                if (dataForJotun2 != null)
                {
                    yield return dataForJotun2;
                }
            }
            foreach (ProDeviceLedColorContainer colorContainerData in base.GetColorContainerData(groupsService, ledIndex))
            {
                yield return colorContainerData;
            }
        }

        /// <summary>
        /// Builds a command for the group at the current LED offset and advances the offset by
        /// length. For example, a logo of length L at offset 0 puts the IO panel at offset L. The
        /// byte addition wraps past 255.
        /// </summary>
        private void WriteLedGroup(ProDeviceLedStripIndexType ledStripIndex, LedStripGroup part, byte length, ref byte ledIndex, ref byte ledGroupIndex)
        {
            var command = new ProDeviceGroupLedCommand(part)
            {
                Index = ledIndex,
                Length = length
            };
            ledIndex += length;
            DataWriter.WriteLedGroupSet(ledStripIndex, command);
        }

        private ProDeviceLedColorContainer GetColorContainerDataForJotun(IGroupsService groupsService, ProDeviceLedStripIndexType ledIndex, ProDeviceLedGroupIndexType type)
        {
            // Logo maps to 1 and every other type maps to 2. These match the "Front" 1 and 2
            // groups updated in UpdateExternalTemperatureLed.
            int tempValue = (type == ProDeviceLedGroupIndexType.Logo) ? 1 : 2;
            var key = new SensorInstance(LedInstanceKey, LedStripNamingRule.GetName("Front", tempValue), tempValue.ToString());
            var ledStripGroupSettings = groupsService.Settings.GetLedStripGroupSettings(key);
            // A container is produced only for a group in Temperature mode that has a group
            // setting. Its colour is interpolated from the temperature of that setting's Temp
            // source, and otherwise the method returns null.
            if (ledStripGroupSettings != null && ledStripGroupSettings.StripGroup.Mode == LedStripGroupMode.Temperature)
            {
                var groupSetting = groupsService.GetGroupSetting(key);
                if (groupSetting != null)
                {
                    double groupTemperature = groupsService.GetGroupTemperature(groupSetting.Temp);
                    return new ProDeviceLedColorContainer(ledIndex, type, ProDeviceLedColorInterpolator.Interpolate(ledStripGroupSettings.StripGroup, groupTemperature));
                }
            }
            return null;
        }
    }
}
