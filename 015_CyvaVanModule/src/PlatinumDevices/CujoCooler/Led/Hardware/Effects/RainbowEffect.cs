/*
 * Builds LED settings for a rainbow effect from a fixed seven-color palette, an index map created
 * from 0 and HardwareLedHelper.GetMaxLedCount(), and one BlendShiftDown cycle across all seven
 * entries. Only brightness, effect type and speed come from the preferences; direction and user
 * colors are not read.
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
	internal static class RainbowEffect
	{
		public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
		{
			var result = new OutgoingLedSettings();
			var paletteSettings = new OutgoingLedPaletteColorSettings();

			paletteSettings.Colors.AddRange(new RgbColor[]
			{
				new RgbColor(255, 0, 0), // Red
				new RgbColor(255, 127, 0), // Orange
				new RgbColor(255, 255, 0), // Yellow
				new RgbColor(0, 255, 0), // Green
				new RgbColor(0, 0, 255), // Blue
				new RgbColor(75, 0, 202), // Indigo
				new RgbColor(127, 0, 255), // Violet
			});
			result.PaletteSettings = paletteSettings;
			// The index constructor takes 0 and the LED count directly; unlike the other effects,
			// no ExpandIndexes step is used.
			result.IndexSettings = new OutgoingLedPaletteIndexSettings(0, HardwareLedHelper.GetMaxLedCount());

			var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
			modeSettings.EffectType = preferences.EffectType;
			// The mode is fixed at BlendShiftDown whatever the direction preference. LastIndex is
			// 6 for the seven colors.
			modeSettings.Cycles.Add(new LedCycleSettings()
			{
				Mode = LedCycleMode.BlendShiftDown,
				Rate = GetLFO(preferences.Speed),
				FirstIndex = 0,
				LastIndex = (byte)(paletteSettings.Colors.Count - 1),
			});
			result.ModeSettings = modeSettings;

			return result;
		}

		private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
		{
			// The rate halves with each faster step, 244, 122, 61; any other speed gives 0.
			switch (speed)
			{
				case PlatinumDeviceLedEffectSpeed.Slow:
					return 244;
				case PlatinumDeviceLedEffectSpeed.Medium:
					return 122;
				case PlatinumDeviceLedEffectSpeed.Fast:
					return 61;
				default:
					return 0;
			}
		}
	}
}
