/*
 * Builds LED settings for a marquee effect from a palette that repeats default color, user color
 * 0, user color 0 in groups of three. It pairs this with an identity index map over the LEDs and
 * one ShiftDown cycle across the whole palette at a speed-dependent rate.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
	internal static class MarqueeEffect
	{
		public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
		{
			var result = new OutgoingLedSettings();

			var paletteSettings = new OutgoingLedPaletteColorSettings();
			var color0 = preferences.GetColor(0);
			var color1 = new RgbColor();
			var maxLedCount = HardwareLedHelper.GetMaxLedCount();
			// Rounding up covers every LED: for 10 LEDs, 10/3 = 3.33 gives 4 groups and 12 palette
			// entries, so slots 10 and 11 are not indexed but still shift through the cycle range.
			var countGroups = (byte)Math.Ceiling((float)maxLedCount / 3);
			for (int i = 0; i < countGroups; i++)
			{
				paletteSettings.Colors.Add(color1);
				paletteSettings.Colors.Add(color0);
				paletteSettings.Colors.Add(color0);
			}
			result.PaletteSettings = paletteSettings;

			var indexSettings = new OutgoingLedPaletteIndexSettings();
			for (byte i = 0; i < maxLedCount; i++)
			{
				indexSettings.Indexes.Add(i);
			}
			result.IndexSettings = indexSettings;

			var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
			modeSettings.EffectType = preferences.EffectType;
			modeSettings.Cycles.Add(new LedCycleSettings()
			{
				Mode = LedCycleMode.ShiftDown,
				Rate = GetLFO(preferences.Speed),
				FirstIndex = 0,
				LastIndex = (byte)(paletteSettings.Colors.Count - 1),
			});
			result.ModeSettings = modeSettings;

			return result;
		}

		private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
		{
			// Each step up in speed halves the rate, 2184, 1092, 546; any other value gives 0.
			switch (speed)
			{
				case PlatinumDeviceLedEffectSpeed.Slow:
					return 2184;
				case PlatinumDeviceLedEffectSpeed.Medium:
					return 1092;
				case PlatinumDeviceLedEffectSpeed.Fast:
					return 546;
				default:
					return 0;
			}
		}
	}
}
