/*
 * Supplies default pump and fan settings for the cooler. GetDefaultFanSettings builds a fan-only
 * setting whose fan mode depends on the cooler mode and which carries the DefaultCurves list.
 * GetDefaultEEPROMSettings extends that for fan 0 with the default pump mode, both type flags and
 * EEPROM storage.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Enums;
using System.Collections.Generic;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Settings
{
    internal class DefaultEEPROMSettings
    {
        public static PumpMode GetDefaultPumpMode()
        {
            return PumpMode.Quiet;
        }
        /// <summary>
        /// Must be assigned before either settings method runs, because AddRange throws on a null
        /// list.
        /// </summary>
        public List<FanCurveSettings> DefaultCurves { get; set; }

        public OutgoingPumpFanSettings GetDefaultEEPROMSettings(CujoCoolerMode coolerMode)
        {
            OutgoingPumpFanSettings setting = GetDefaultFanSettings(coolerMode, PlatinumDeviceFanIndexType.Index0);
            setting.StoreInEEPROM = true;
            setting.PumpMode = GetDefaultPumpMode();
            setting.Type = OutgoingSettingsType.Pump | OutgoingSettingsType.Fan;
            return setting;
        }

        public OutgoingPumpFanSettings GetDefaultFanSettings(CujoCoolerMode coolerMode, PlatinumDeviceFanIndexType fanIndex)
        {
            OutgoingPumpFanSettings setting = new OutgoingPumpFanSettings(OutgoingSettingsType.Fan);
            setting.FanSettings.Add(new FanOutgoingSettings
            {
                Index = (FanIndexType)fanIndex,
                Mode = coolerMode == CujoCoolerMode.LiquidAir ? FanMode.DefaultUsingInternalTemp : FanMode.DefaultCPUGPUInternalTemp
            });
            // Default Curves from EEPROM for Cujo will now be transmitted via hardware.
            setting.FanCurveSettings.AddRange(DefaultCurves);
            return setting;
        }
    }
}
