/*
 * Builds LED settings for a rainbow-wave effect from a fixed 14-entry palette and an index map
 * expanded from eight base indexes. It adds one blend-shift cycle over the whole palette whose
 * direction follows the preference. Brightness, effect type, direction and speed are the only
 * preferences read.
 */
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
	internal static class RainbowWaveEffect
	{
		public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
		{
			var result = new OutgoingLedSettings();

			var paletteSettings = new OutgoingLedPaletteColorSettings();
			// Entries 7–13 repeat entries 0–6 exactly, so the seven-color sequence appears twice
			// across the 14 slots.
			paletteSettings.Colors.AddRange(new RgbColor[]
			{
				new RgbColor(255, 0, 0), // 0
				new RgbColor(128, 0, 255), // 1
				new RgbColor(0, 0, 255), // 2
				new RgbColor(0, 128, 255), // 3
				new RgbColor(0, 255, 0), // 4
				new RgbColor(255, 255, 0), // 5
				new RgbColor(255, 128, 0), // 6
				new RgbColor(255, 0, 0), // 7
				new RgbColor(128, 0, 255), // 8
				new RgbColor(0, 0, 255), // 9
				new RgbColor(0, 128, 255), // 10
				new RgbColor(0, 255, 0), // 11
				new RgbColor(255, 255, 0), // 12
				new RgbColor(255, 128, 0), // 13
			});
			result.PaletteSettings = paletteSettings;
			result.IndexSettings = GetIndexes();

			var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
			modeSettings.EffectType = preferences.EffectType;
			// Forward selects BlendShiftUp and any other direction selects BlendShiftDown.
			// LastIndex is 13 for 14 colors.
			modeSettings.Cycles.Add(new LedCycleSettings()
			{
				Mode = preferences.Direction == PlatinumDeviceLedEffectDirection.Forward ? LedCycleMode.BlendShiftUp : LedCycleMode.BlendShiftDown,
				Rate = GetLFO(preferences.Speed),
				FirstIndex = 0,
				LastIndex = (byte)(paletteSettings.Colors.Count - 1),
			});
			result.ModeSettings = modeSettings;
			return result;
		}

		private static OutgoingLedPaletteIndexSettings GetIndexes()
		{
			// The base indexes step by 2 up to 12 and then by 1 to 13, so the last one stays
			// within the 14-entry palette.
			var baseIndexes = new byte[] { 0, 2, 4, 6, 8, 10, 12, 13 };

			var indexes = HardwareLedHelper.ExpandIndexes(baseIndexes);

			var result = new OutgoingLedPaletteIndexSettings(indexes);

			return result;
		}

		private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
		{
			// Slow gives 1023, Medium 682 and Fast 375; any other speed gives 0.
			switch (speed)
			{
				case PlatinumDeviceLedEffectSpeed.Slow:
					return 1023;
				case PlatinumDeviceLedEffectSpeed.Medium:
					return 682;
				case PlatinumDeviceLedEffectSpeed.Fast:
					return 375;
				default:
					return 0;
			}
		}
	}
}
