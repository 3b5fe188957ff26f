/*
 * Turns a channel's LED strip groups into an ordered list of per-group effects, along with the
 * strip mode and brightness that the frame generator reads. The constructor first collapses every
 * group whose mode is a channel mode into one group appended at the end. It then rewrites Off or
 * Static port and logo groups for two device families. Only after that does it create one effect
 * per remaining group. Positions in that final list are what temperature updates index into. When
 * no group is merged, the caller's own list is the one later edited in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Common.LedEffects.ProDevices
{
    public class ProDeviceChannelColorSettings
    {
        private readonly List<ProDeviceGroupColorEffect> groupsSettings = new List<ProDeviceGroupColorEffect>();
        private readonly LedStripMode modeSettings;
        private readonly byte brightness;

        public ProDeviceChannelColorSettings(List<LedStripGroup> groups, LedStripMode mode, byte brightness)
        {
            // Merging is chosen by mode, but the removal below is by group type: a group leaves
            // the list only when its Type is Channel.
            var ledGroups = groups.Where(g => g.Mode.IsChannelMode()).ToList();
            if (ledGroups.Count > 0)
            {
                // Colours, temperatures, direction, speed and mode all come from the first merged
                // group; later groups add only their length. The byte cast on the summed length
                // keeps only the low byte, so 150 + 150 becomes 44 unless checked arithmetic is
                // on.
                var first = ledGroups.First();
                var combinedGroup = new LedStripGroup
                {
                    ColorFirst = first.ColorFirst,
                    ColorSecond = first.ColorSecond,
                    ColorThird = first.ColorThird,
                    ColorType = first.ColorType,
                    Direction = first.Direction,
                    GroupId = byte.MaxValue,
                    Mode = first.Mode,
                    Speed = first.Speed,
                    TempFirst = first.TempFirst,
                    TempId = first.TempId,
                    TempSecond = first.TempSecond,
                    TempThird = first.TempThird,
                    Type = first.Type
                };

                // The merged length is the sum of the merged groups' lengths, as the device's own
                // preset spans them.
                combinedGroup.Length = (byte)ledGroups.Sum(g => g.Length);

                // Replaces the local reference with a new list in which non-Channel groups keep
                // their order and the merged group, with GroupId byte.MaxValue, comes last.
                groups = new List<LedStripGroup>(groups.Where(g => g.Type != LedStripGroupType.Channel))
                {
                    combinedGroup
                };
            }

            // Both pairs are checked against the list as the merge left it, and the second call
            // sees any group the first call rebuilt.
            FixObsidianCrystalGroups(groups, LedStripGroupType.DarkHubIo, LedStripGroupType.DarkHubLogo);
            FixObsidianCrystalGroups(groups, LedStripGroupType.CrystalIoLed, LedStripGroupType.CrystalLogoLed);

            groupsSettings = groups.Select(g => new ProDeviceGroupColorEffect(g, mode)).ToList();
            modeSettings = mode;
            this.brightness = brightness;
        }

        public List<ProDeviceGroupColorEffect> GroupsSettings
        {
            get
            {
                return groupsSettings;
            }
        }

        public LedStripMode ModeSettings
        {
            get
            {
                return modeSettings;
            }
        }

        public byte Brightness
        {
            get
            {
                return brightness;
            }
        }

        /// <summary>
        /// When the first non-port, non-logo group is Off or Static, an Off or Static
        /// port or logo group is rebuilt with that group's mode, direction and speed, keeping its
        /// position in the list.
        /// </summary>
        private void FixObsidianCrystalGroups(List<LedStripGroup> groups, LedStripGroupType ioLed, LedStripGroupType logoLed)
        {
            // Nothing changes unless the list holds at least one port or logo group of this pair
            // and at least one group of another type to copy from.
            if (groups.Any(g => g.Type == ioLed || g.Type == logoLed) && groups.Count(g => g.Type != ioLed && g.Type != logoLed) > 0)
            {
                var firstGroup = groups.First(g => g.Type != ioLed && g.Type != logoLed);
                if (firstGroup.Mode == LedStripGroupMode.Off || firstGroup.Mode == LedStripGroupMode.Static)
                {
                    // Only one of the two types may be present; the missing one is a default group of
                    // another type.
                    var ioGroup = groups.FirstOrDefault(g => g.Type == ioLed);
                    var logoGroup = groups.FirstOrDefault(g => g.Type == logoLed);
                    // Both indexes are taken before any edit. Replacing the port group removes and
                    // reinserts at the same index, so the logo index stays valid.
                    var ioIndex = groups.FindIndex(item => item.Equals(ioGroup));
                    var logoIndex = groups.FindIndex(item => item.Equals(logoGroup));
                    if (ioGroup.Type == ioLed && (ioGroup.Mode == LedStripGroupMode.Off || ioGroup.Mode == LedStripGroupMode.Static))
                    {
                        groups.Remove(ioGroup);
                        // The rebuilt group sets only mode, direction, speed and type, so its
                        // colours, length and other fields take their defaults.
                        groups.Insert(ioIndex, new LedStripGroup
                        {
                            Mode = firstGroup.Mode,
                            Direction = firstGroup.Direction,
                            Speed = firstGroup.Speed,
                            Type = ioLed
                        });
                    }

                    if (logoGroup.Type == logoLed && (logoGroup.Mode == LedStripGroupMode.Off || logoGroup.Mode == LedStripGroupMode.Static))
                    {
                        groups.Remove(logoGroup);
                        groups.Insert(logoIndex, new LedStripGroup
                        {
                            Mode = firstGroup.Mode,
                            Direction = firstGroup.Direction,
                            Speed = firstGroup.Speed,
                            Type = logoLed
                        });
                    }
                }
            }
        }
    }
}
