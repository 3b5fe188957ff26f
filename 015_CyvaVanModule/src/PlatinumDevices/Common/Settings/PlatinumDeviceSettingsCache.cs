/*
 * Merges every OutgoingPumpFanSettings passed to Cache into one settings object, keeping the
 * latest fan, curve, pump and fan-safety values. Type grows as the union of all flags cached.
 * WatchdogTrackingType follows the same union until ScheduleWatchdogTracking narrows it to
 * Watchdog alone. ResetWatchdogTracking then ORs the cached Type back in.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using System.Linq;

namespace CyvaVan.Module.PlatinumDevices.Common.Settings
{
    /// <summary>
    /// Common settings cache
    /// </summary>
    /// <seealso cref="CyvaVan.Module.PlatinumDevices.Common.Settings.OutgoingPumpFanSettings" />
    internal class PlatinumDeviceSettingsCache : OutgoingPumpFanSettings
    {
        public OutgoingSettingsType WatchdogTrackingType { get; private set; }

        public PlatinumDeviceSettingsCache() : base(OutgoingSettingsType.Undefined)
        {
            // Starts equal to Type, which the base constructor receives as Undefined.
            WatchdogTrackingType = Type;
        }

        /// <summary>
        /// Caches device settings.
        /// </summary>
        /// <param name="settings"></param>
        public void Cache(OutgoingPumpFanSettings settings)
        {
            // Flags only accumulate, so caching never clears a section type already seen.
            Type = (OutgoingSettingsType)((byte)Type | (byte)settings.Type);
            WatchdogTrackingType = (OutgoingSettingsType)((byte)WatchdogTrackingType | (byte)settings.Type);

            if (settings.Type.BitwiseEquals(OutgoingSettingsType.Fan))
            {
                foreach (var fanSettings in settings.FanSettings)
                {
                    // Fans are matched by Index, so caching the same fan again updates its entry
                    // rather than adding a duplicate.
                    var cachedFanSettings = FanSettings.FirstOrDefault(s => s.Index == fanSettings.Index);

                    if (cachedFanSettings == null)
                    {
                        cachedFanSettings = new FanOutgoingSettings()
                        {
                            Index = fanSettings.Index,
                            Mode = CyvaVan.Module.PlatinumDevices.Common.Enums.FanMode.NotSet
                        };

                        // Inserting at the fan's index keeps the list ordered when fans arrive out
                        // of order: with only fan 1 cached, fan 0 is inserted at position 0, while
                        // with an empty list fan 1 is appended.
                        var insertIndex = (byte)fanSettings.Index;

                        if (insertIndex >= FanSettings.Count)
                            FanSettings.Add(cachedFanSettings);
                        else
                            FanSettings.Insert(insertIndex, cachedFanSettings);
                    }

                    // Only these four values are copied; Index stays the one the entry was created
                    // with.
                    cachedFanSettings.Mode = fanSettings.Mode;
                    cachedFanSettings.Power = fanSettings.Power;
                    cachedFanSettings.Speed = fanSettings.Speed;
                    cachedFanSettings.ExternalTemperature = fanSettings.ExternalTemperature;
                }

                // Curves are merged only when HaveCustomCurve is set: new ones are added as clones
                // at their index position, and existing ones are updated in place through Copy.
                if (settings.HaveCustomCurve)
                {
                    foreach (var item in settings.FanCurveSettings)
                    {
                        var cachedFanCurveSettings = FanCurveSettings.Where(i => i.Index == item.Index).FirstOrDefault();

                        if (cachedFanCurveSettings == null)
                        {
                            var insertIndex = (byte)item.Index;

                            if (insertIndex >= FanCurveSettings.Count)
                                FanCurveSettings.Add(item.Clone());
                            else
                                FanCurveSettings.Insert(insertIndex, item.Clone());
                        }
                        else
                            cachedFanCurveSettings.Copy(item);
                    }
                }
            }

            if (settings.Type.BitwiseEquals(OutgoingSettingsType.Pump))
            {
                PumpMode = settings.PumpMode;
                PumpExternalTemperature = settings.PumpExternalTemperature;
            }

            if (settings.Type.BitwiseEquals(OutgoingSettingsType.FanSafetyProfile))
            {
                // Replaced as a whole each time the flag is present, unlike fans, which are merged
                // per index.
                FanSafetyProfileSettings = settings.FanSafetyProfileSettings.Clone();
            }
        }

        /// <summary>
        /// Drops all other flags so only Watchdog is tracked. Example: with Type = Fan | Pump,
        /// tracking becomes Watchdog, then Watchdog | Fan | Pump after ResetWatchdogTracking.
        /// </summary>
        public void ScheduleWatchdogTracking() => WatchdogTrackingType = OutgoingSettingsType.Watchdog;

        public void ResetWatchdogTracking() 
            => WatchdogTrackingType = (OutgoingSettingsType)((byte)WatchdogTrackingType | (byte)Type);
    }
}
