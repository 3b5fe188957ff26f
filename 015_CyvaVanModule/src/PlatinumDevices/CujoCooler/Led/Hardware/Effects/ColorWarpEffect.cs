/*
 * Builds the outgoing LED settings for the color-warp effect from the user's preferences. It
 * combines a fixed 72-entry color palette, a palette index map produced by
 * HardwareLedHelper.ExpandIndexes, and mode settings holding brightness, effect type and one
 * blend-shift cycle. Only brightness, effect type, direction and speed are read from the
 * preferences; the palette colors are fixed and user colors play no part. GetSettings is the
 * single entry point and calls the two private helpers.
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
	internal static class ColorWarpEffect
	{
		public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences)
		{
			var result = new OutgoingLedSettings();

			var paletteSettings = new OutgoingLedPaletteColorSettings();
			// Fixed palette of 72 entries (0–71) that steps from red through yellow, green, cyan
			// and blue, then through violet back toward red, so the last entry sits close in hue
			// to the first.
			paletteSettings.Colors.AddRange(new RgbColor[]
			{
				new RgbColor(255, 0, 0), // 0
				new RgbColor(255, 12, 0), // 1
				new RgbColor(255, 24, 0), // 2
				new RgbColor(255, 37, 0), // 3
				new RgbColor(255, 49, 0), // 4
				new RgbColor(255, 61, 0), // 5
				new RgbColor(255, 74, 0), // 6
				new RgbColor(255, 86, 0), // 7
				new RgbColor(255, 98, 0), // 8
				new RgbColor(255, 111, 0), // 9
				new RgbColor(255, 123, 0), // 10
				new RgbColor(255, 135, 0), // 11
				new RgbColor(255, 148, 0), // 12
				new RgbColor(255, 160, 0), // 13
				new RgbColor(255, 173, 0), // 14
				new RgbColor(255, 185, 0), // 15
				new RgbColor(255, 198, 0), // 16
				new RgbColor(255, 210, 0), // 17
				new RgbColor(255, 223, 0), // 18
				new RgbColor(255, 235, 0), // 19
				new RgbColor(255, 247, 0), // 20
				new RgbColor(244, 255, 0), // 21
				new RgbColor(219, 255, 0), // 22
				new RgbColor(194, 255, 0), // 23
				new RgbColor(170, 255, 0), // 24
				new RgbColor(145, 255, 0), // 25
				new RgbColor(120, 255, 0), // 26
				new RgbColor(95, 255, 0), // 27
				new RgbColor(70, 255, 0), // 28
				new RgbColor(46, 255, 0), // 29
				new RgbColor(21, 255, 0), // 30
				new RgbColor(0, 251, 3), // 31
				new RgbColor(0, 226, 28), // 32
				new RgbColor(0, 201, 53), // 33
				new RgbColor(0, 177, 77), // 34
				new RgbColor(0, 152, 102), // 35
				new RgbColor(0, 127, 127), // 36
				new RgbColor(0, 102, 152), // 37
				new RgbColor(0, 77, 177), // 38
				new RgbColor(0, 53, 201), // 39
				new RgbColor(0, 28, 226), // 40
				new RgbColor(0, 3, 251), // 41
				new RgbColor(6, 0, 250), // 42
				new RgbColor(13, 0, 245), // 43
				new RgbColor(20, 0, 240), // 44
				new RgbColor(28, 0, 235), // 45
				new RgbColor(35, 0, 229), // 46
				new RgbColor(42, 0, 224), // 47
				new RgbColor(50, 0, 219), // 48
				new RgbColor(57, 0, 214), // 49
				new RgbColor(64, 0, 209), // 50
				new RgbColor(71, 0, 204), // 51
				new RgbColor(77, 0, 204), // 52
				new RgbColor(82, 0, 210), // 53
				new RgbColor(88, 0, 215), // 54
				new RgbColor(93, 0, 220), // 55
				new RgbColor(98, 0, 255), // 56
				new RgbColor(103, 0, 230), // 57
				new RgbColor(108, 0, 235), // 58
				new RgbColor(113, 0, 241), // 59
				new RgbColor(118, 0, 246), // 60
				new RgbColor(123, 0, 251), // 61
				new RgbColor(130, 0, 247), // 62
				new RgbColor(143, 0, 223), // 63
				new RgbColor(155, 0, 198), // 64
				new RgbColor(167, 0, 173), // 65
				new RgbColor(180, 0, 148), // 66
				new RgbColor(192, 0, 123), // 67
				new RgbColor(205, 0, 99), // 68
				new RgbColor(217, 0, 74), // 69
				new RgbColor(230, 0, 49), // 70
				new RgbColor(242, 0, 24), // 71
			});
			result.PaletteSettings = paletteSettings;
			// The index map is built separately from the palette; its base indexes refer only to
			// entries 6 to 9.
			result.IndexSettings = GetIndexes();

			var modeSettings = new OutgoingLedModeSettings(preferences.Brightness);
			modeSettings.EffectType = preferences.EffectType;
			// One cycle covers the whole palette. Forward selects BlendShiftUp and every other
			// direction value selects BlendShiftDown. LastIndex follows the palette size, so with
			// 72 colors it is 71, and it must stay below 256 to fit the byte.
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
			// Eight base palette indexes, which HardwareLedHelper.ExpandIndexes turns into the
			// full index list sent to the device.
			var baseIndexes = new byte[] { 6, 7, 7, 6, 8, 9, 9, 8 };

			var indexes = HardwareLedHelper.ExpandIndexes(baseIndexes);

			var result = new OutgoingLedPaletteIndexSettings(indexes);

			return result;
		}

		/// <summary>
		/// Maps the speed preference to the cycle rate: Slow gives 7300, Medium 3800 and Fast 1900,
		/// so a larger value goes with a slower speed.
		/// </summary>
		private static ushort GetLFO(PlatinumDeviceLedEffectSpeed speed)
		{
			switch (speed)
			{
				case PlatinumDeviceLedEffectSpeed.Slow:
					return 7300;
				case PlatinumDeviceLedEffectSpeed.Medium:
					return 3800;
				case PlatinumDeviceLedEffectSpeed.Fast:
					return 1900;
				// Any other speed value yields a rate of 0.
				default:
					return 0;
			}
		}
	}
}
