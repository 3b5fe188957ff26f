/*
 * Builds each frame for both channels from the settings last given to Setup, all under one lock so
 * that Setup and temperature updates never interleave with frame building. For each channel it
 * sizes an array from the strip mode and group kinds. It then lays each group's colours end to end
 * from slot zero and scales every slot by the channel brightness. The per-group modes and the
 * strip mode are copied into the frame beside the colours.
 */
using System;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.LedEffects.ProDevices.Effects;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Common.LedEffects.ProDevices
{
    internal class ProDevicesColorEffectsGenerator
    {
        private readonly object locker = new object();
        private ProDeviceChannelColorSettings firstChannelSettings;
        private ProDeviceChannelColorSettings secondChannelSettings;

        public ProDevicesColorEffectsGenerator()
        {
        }

        internal ProDeviceColorEffectFrame GetNextFrame()
        {
            lock (locker)
            {
                return new ProDeviceColorEffectFrame(
                    FrameForChannel(firstChannelSettings), firstChannelSettings.GroupsSettings.Select(g => g.Group.Mode).ToArray(), firstChannelSettings.ModeSettings,
                    FrameForChannel(secondChannelSettings), secondChannelSettings.GroupsSettings.Select(g => g.Group.Mode).ToArray(), secondChannelSettings.ModeSettings);
            }
        }

        internal void Setup(ProDeviceChannelColorSettings firstChannelSettings, ProDeviceChannelColorSettings secondChannelSettings)
        {
            lock (locker)
            {
                this.firstChannelSettings = firstChannelSettings;
                this.secondChannelSettings = secondChannelSettings;
            }
        }

        /// <summary>
        /// The index is a position in the channel's final effect list, after merged groups were
        /// moved to the end, not a group id.
        /// </summary>
        public void UpdateTemperature(ProDeviceLedStripIndexType ledIndex, byte index, double temp)
        {
            lock (locker)
            {
                // Any index other than Index0 selects the second channel.
                var channel = ledIndex == ProDeviceLedStripIndexType.Index0 ? firstChannelSettings : secondChannelSettings;

                if (channel != null && channel.GroupsSettings != null && index < channel.GroupsSettings.Count)
                {
                    channel.GroupsSettings[index].UpdateTemperature(temp);
                }
            }
        }

        private RgbColor[] FrameForChannel(ProDeviceChannelColorSettings settings)
        {
            // The lock is taken again inside GetNextFrame's lock; Monitor locks are re-entrant, so
            // this does not block.
            lock (locker)
            {
                if (settings == null)
                {
                    return new RgbColor[0];
                }
                RgbColor[] frame = new RgbColor[GetMaxLength(settings)];
                int offset = 0;
                foreach (ProDeviceGroupColorEffect group in settings.GroupsSettings)
                {
                    RgbColor[] groupFrame = group.GetNextFrame();
                    // A group that would overrun is skipped but still advances the offset. With 10
                    // slots, offset 8 and a 4-LED group, 12 > 10, so the group is dropped and
                    // every later non-empty group is dropped too. Slots that no group reaches keep
                    // their default value.
                    if (frame.Length >= offset + groupFrame.Length)
                    {
                        Array.Copy(groupFrame, 0, frame, offset, groupFrame.Length);
                    }

                    offset += groupFrame.Length;
                }

                return frame.Select(c => ApplyBrightness(c, settings.Brightness)).ToArray();
            }
        }

        private int GetMaxLength(ProDeviceChannelColorSettings settings)
        {
            // The slot count is LEDs per part times parts for the strip mode; an Airflow group in
            // RainbowWaveSequential mode replaces that product with the effect's fixed count.
            var length = settings.ModeSettings.GetLedCount() * settings.ModeSettings.GetLedPartCount();
            if (settings.ModeSettings == LedStripMode.RainbowWaveSequential)
            {
                if (settings.GroupsSettings.Any(g => g.Group.Mode == LedStripGroupMode.Airflow))
                {
                    length = RainbowWaveSequentialEffect.AirflowFixedLedCount;
                }
            }

            // At most one extra block is added; DarkHubIo wins when both port types are present.
            if (settings.GroupsSettings.Any(g => g.Group.Type == LedStripGroupType.DarkHubIo))
            {
                length += 22;
            }
            else if (settings.GroupsSettings.Any(g => g.Group.Type == LedStripGroupType.CrystalIoLed))
            {
                length += 6;
            }

            return length;
        }

        private RgbColor ApplyBrightness(RgbColor color, byte brightness)
        {
            byte shiftings = 0;
            // Only these four brightness values shift. Any other value leaves the shift at 0 and
            // colours at full strength.
            switch (brightness)
            {
                case 100:
                    shiftings = 0;
                    break;
                case 66:
                    shiftings = 1;
                    break;
                case 33:
                    shiftings = 2;
                    break;
                case 0:
                    shiftings = 8;
                    break;
            }

            // Each component is shifted as an int, so red 200 gives 200 at 100, 100 at 66, 50 at
            // 33 and 0 at 0, where the shift by 8 clears all bits.
            return new RgbColor((byte)(color.Red >> shiftings), (byte)(color.Green >> shiftings), (byte)(color.Blue >> shiftings));
        }
    }
}
