/*
 * Builds LED settings for the disabled state from a palette of HardwareLedHelper.MaxLedCount
 * default colors. The index map is an identity map where LED i reads palette entry i, and the mode
 * settings keep the preference brightness but add no cycles. The effect type comes from the
 * parameter, not from the preferences.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects
{
	internal static class DisabledEffect
	{
		public static OutgoingLedSettings GetSettings(PlatinumDeviceLedEffectType effectType, PlatinumDeviceLedPreferences preferences)
		{
			var result = new OutgoingLedSettings();

			var paletteSettings = new OutgoingLedPaletteColorSettings();
			var rgb = new RgbColor();
			for (int i = 0; i < HardwareLedHelper.MaxLedCount; i++)
			{
				paletteSettings.Colors.Add(rgb);
			}
			result.PaletteSettings = paletteSettings;

			var indexSettings = new OutgoingLedPaletteIndexSettings();
			// A byte counter matches the element type of the index list.
			for (byte i = 0; i < HardwareLedHelper.MaxLedCount; i++)
			{
				indexSettings.Indexes.Add(i);
			}
			result.IndexSettings = indexSettings;

			result.ModeSettings = new OutgoingLedModeSettings(preferences.Brightness);

			result.ModeSettings.EffectType = effectType;

			return result;
		}
	}
}
