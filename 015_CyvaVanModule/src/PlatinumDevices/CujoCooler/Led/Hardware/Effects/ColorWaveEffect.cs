/*
 * Builds LED settings for the color-wave effect in one of two layouts chosen by the color mode:
 * Alternating, or a random layout for every other mode. Both layouts place the user's first two
 * colors into a palette of default colors, with 16 entries for Alternating and 17 for random. Both
 * share one index map from GetIndexes and add a blend-shift cycle over entries 0–15 whose rate
 * comes from GetLFO.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
	internal static class ColorWaveEffect
	{
		public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
		{
			// Only Alternating is tested, so any other color mode takes the random layout.
			if (preferences.ColorMode == PlatinumDeviceLedColorMode.Alternating)
			{
				return GetAlternatingSettings(preferences);
			}
			else
			{
				return GetRandomSettings(preferences);
			}
		}

		public static OutgoingLedSettings GetAlternatingSettings(PlatinumDeviceLedPreferences preferences)
		{
			var result = new OutgoingLedSettings();

			var paletteSettings = new OutgoingLedPaletteColorSettings();
			var rgbColor = new RgbColor();
			for (int i = 0; i < 16; i++)
			{
				paletteSettings.Colors.Add(rgbColor);
			}
			// The user colors sit eight slots apart, at 0 and 8, with default entries between
			// them.
			paletteSettings.Colors[0] = preferences.GetColor(0);
			paletteSettings.Colors[8] = preferences.GetColor(1);

			result.PaletteSettings = paletteSettings;
			result.IndexSettings = GetIndexes(preferences.Direction);

			var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
			modeSettings.EffectType = preferences.EffectType;
			// Direction affects only the index map here, so the cycle mode is always BlendShiftUp.
			modeSettings.Cycles.Add(new LedCycleSettings()
			{
				Mode = LedCycleMode.BlendShiftUp,
				Rate = GetLFO(preferences.Speed),
				FirstIndex = 0,
				LastIndex = 15,
			});
			result.ModeSettings = modeSettings;

			return result;
		}

		private static OutgoingLedPaletteIndexSettings GetIndexes(PlatinumDeviceLedEffectDirection direction)
		{
			var baseIndexes = new byte[] { 0, 2, 4, 6, 8, 10, 12, 14 };
			// Non-Forward directions pass the base indexes through HardwareLedHelper.Mirror before
			// expansion.
			baseIndexes = direction == PlatinumDeviceLedEffectDirection.Forward ? baseIndexes : HardwareLedHelper.Mirror(baseIndexes);

			var indexes = HardwareLedHelper.ExpandIndexes(baseIndexes);

			var result = new OutgoingLedPaletteIndexSettings(indexes);

			return result;
		}

		private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
		{		
			switch (speed)
			{
				case PlatinumDeviceLedEffectSpeed.Slow:
					return 1166;
				case PlatinumDeviceLedEffectSpeed.Medium:
					return 724;
				case PlatinumDeviceLedEffectSpeed.Fast:
					return 436;
				default:
					return 0;
			}
		}

		public static OutgoingLedSettings GetRandomSettings(PlatinumDeviceLedPreferences preferences)
		{
			var result = new OutgoingLedSettings();

			var paletteSettings = new OutgoingLedPaletteColorSettings();
			var rgbColor = new RgbColor();
			// The <= bound adds 17 entries, 0 to 16, so entry 16 lies outside the first cycle's
			// 0–15 range.
			for (int i = 0; i <= 16; i++)
			{
				paletteSettings.Colors.Add(rgbColor);
			}
			paletteSettings.Colors[7] = preferences.GetColor(0);
			paletteSettings.Colors[15] = preferences.GetColor(1);

			result.PaletteSettings = paletteSettings;
			result.IndexSettings = GetIndexes(preferences.Direction);

			var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
			modeSettings.EffectType = preferences.EffectType;
			modeSettings.Cycles.Add(new LedCycleSettings()
			{
				Mode = LedCycleMode.BlendShiftUp,
				Rate = GetLFO(preferences.Speed),
				FirstIndex = 0,
				LastIndex = 15,
			});
			// Entry 16 is set as RandomColorIndex0. The second cycle, CopyAllDown at rate 8 over
			// entries 15–16, links it to the shifted range.
			modeSettings.RandomColorIndex0 = 16;
			modeSettings.Cycles.Add(new LedCycleSettings()
			{
				Mode = LedCycleMode.CopyAllDown,
				Rate = 8,
				FirstIndex = 15,
				LastIndex = 16,
			});
			result.ModeSettings = modeSettings;

			return result;
		}
	}
}
