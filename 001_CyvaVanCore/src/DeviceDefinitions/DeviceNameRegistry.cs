/*
 * Static lookup tables that map a DeviceDistinguishInfo key to a firmware file prefix and to a
 * display name plus title key. Keys are built from two code strings. Some first codes carry an
 * "led" suffix or are plain words such as "dram", which gives a device's LED part or memory
 * timings their own entry. Both tables are plain dictionaries, so each lookup relies on
 * DeviceDistinguishInfo's equality and hashing. Unknown keys yield null from GetFirmwareFilePrefix
 * and an empty string from GetDeviceName and GetTitle.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using System.Collections.Generic;

namespace CyvaVan.Core.DeviceDefinitions
{
    /// <summary>
    /// Immutable pair of a display name and a title key; the private setters mean only the
    /// constructor assigns them.
    /// </summary>
    public class DeviceTitles
    {
        public DeviceTitles(string deviceName, string titleKey)
        {
            DeviceName = deviceName;
            TitleKey = titleKey;
        }

        public string DeviceName { get; private set; }

        public string TitleKey { get; private set; }

    }

    public static class DeviceNameRegistry
    {
        /// <summary>
        /// Most entries come in pairs whose keys sit side by side in Data: one entry with a normal
        /// title key and one with "Bootloader.Title". Both keys map to the same prefix, so a device
        /// resolves to the same firmware files in either state. For example, "0c10" and "0c11" both
        /// give "CommanderPRO". A key missing here, such as "0c0437", has no firmware prefix.
        /// </summary>
        private static readonly Dictionary<DeviceDistinguishInfo, string> firmwareData = new Dictionary<DeviceDistinguishInfo, string>
        {
            { new DeviceDistinguishInfo("0c12", "1b1c"), "H150iPRO" },
            { new DeviceDistinguishInfo("0c13", "1b1c"), "H115iPRO" },
            { new DeviceDistinguishInfo("0c15", "1b1c"), "H100iPRO" },
            { new DeviceDistinguishInfo("0c16", "1b1c"), "H80iPRO" },

            { new DeviceDistinguishInfo("0c10", "1b1c"), "CommanderPRO" },
            { new DeviceDistinguishInfo("0c11", "1b1c"), "CommanderPRO" },

            { new DeviceDistinguishInfo("0c0b", "1b1c"), "Antigua" },
            { new DeviceDistinguishInfo("0c0c", "1b1c"), "Antigua" },

            { new DeviceDistinguishInfo("1d00", "1b1c"), "1000D" },
            { new DeviceDistinguishInfo("1d01", "1b1c"), "1000D"},

            { new DeviceDistinguishInfo("1d02", "1b1c"), "Obsidian500DSE" },
            { new DeviceDistinguishInfo("1d03", "1b1c"), "Obsidian500DSE"},

            { new DeviceDistinguishInfo("1d04", "1b1c"), "SpecOmega" },
            { new DeviceDistinguishInfo("1d05", "1b1c"), "SpecOmega"},

            { new DeviceDistinguishInfo("1d08", "1b1c"), "Crystal680XRGB" },
            { new DeviceDistinguishInfo("1d09", "1b1c"), "Crystal680XRGB"},

            { new DeviceDistinguishInfo("1d06", "1b1c"), "Crystal280XRGB" },
            { new DeviceDistinguishInfo("1d07", "1b1c"), "Crystal280XRGB"},

            { new DeviceDistinguishInfo("1d0a", "1b1c"), "570XRgbSE" },
            { new DeviceDistinguishInfo("1d0b", "1b1c"), "570XRgbSE"},

            { new DeviceDistinguishInfo("dramled", "1b1c"), "Falcata" },
        };

        /// <summary>
        /// The collection initializer calls Add, so a duplicate key throws during static
        /// initialization and makes every member of the class unusable; keys must stay unique.
        /// Several keys may share a name or title key. For example, "0c10" and "0c11" are both
        /// "Commander PRO", and only the title key tells them apart. The second DeviceTitles
        /// argument is a key, not text to display.
        /// </summary>
        private static readonly Dictionary<DeviceDistinguishInfo, DeviceTitles> Data = new Dictionary<DeviceDistinguishInfo, DeviceTitles>
        {
            { new DeviceDistinguishInfo("0c03", "1b1c"), new DeviceTitles("H100iGTX", "LiquidCoolerView.Title") },
            { new DeviceDistinguishInfo("0c07", "1b1c"), new DeviceTitles("H110iGTX", "LiquidCoolerView.Title") },
            { new DeviceDistinguishInfo("0c02", "1b1c"), new DeviceTitles("H80iGT", "LiquidCoolerView.Title") },
            { new DeviceDistinguishInfo("0c09", "1b1c"), new DeviceTitles("H100i v2", "LiquidCoolerView.Title") },
            { new DeviceDistinguishInfo("0c0a", "1b1c"), new DeviceTitles("H115i", "LiquidCoolerView.Title") },
            { new DeviceDistinguishInfo("0c08", "1b1c"), new DeviceTitles("H80i v2", "LiquidCoolerView.Title") },
            { new DeviceDistinguishInfo("0c12", "1b1c"), new DeviceTitles("H150i PRO","LiquidCoolerView.Title") },
            { new DeviceDistinguishInfo("0c13", "1b1c"), new DeviceTitles("H115i PRO", "LiquidCoolerView.Title") },
            { new DeviceDistinguishInfo("0c15", "1b1c"), new DeviceTitles("H100i PRO", "LiquidCoolerView.Title") },
            { new DeviceDistinguishInfo("0c16", "1b1c"), new DeviceTitles("H80i PRO", "LiquidCoolerView.Title") },

            { new DeviceDistinguishInfo("0c0437", "1b1c"), new DeviceTitles("H80", "LinkController.Title") },
            { new DeviceDistinguishInfo("0c0438", "1b1c"), new DeviceTitles("Cooling Node", "LinkController.Title") },
            { new DeviceDistinguishInfo("0c0439", "1b1c"), new DeviceTitles("Lighting Node", "LinkController.Title") },
            { new DeviceDistinguishInfo("0c043a", "1b1c"), new DeviceTitles("H100", "LinkController.Title") },
            { new DeviceDistinguishInfo("0c043b", "1b1c"), new DeviceTitles("H80i", "CoolitCoolerView.Title") },
            { new DeviceDistinguishInfo("0c043c", "1b1c"), new DeviceTitles("H100i", "CoolitCoolerView.Title") },
            { new DeviceDistinguishInfo("0c043d", "1b1c"), new DeviceTitles("Commander MINI", "LinkController.Title") },
            { new DeviceDistinguishInfo("0c0440", "1b1c"), new DeviceTitles("H100iGT", "CoolitCoolerView.Title") },
            { new DeviceDistinguishInfo("0c0441", "1b1c"), new DeviceTitles("H110iGT", "CoolitCoolerView.Title") },
            { new DeviceDistinguishInfo("0c0442", "1b1c"), new DeviceTitles("H110i", "CoolitCoolerView.Title") },
            { new DeviceDistinguishInfo("0c06", "1b1c"), new DeviceTitles("RM", "PSUView.Title") },

            { new DeviceDistinguishInfo("0c10", "1b1c"), new DeviceTitles("Commander PRO", "LinkController.Title") },
            { new DeviceDistinguishInfo("0c11", "1b1c"), new DeviceTitles("Commander PRO", "Bootloader.Title") },
            { new DeviceDistinguishInfo("0c10led", "1b1c"), new DeviceTitles("Commander PRO LED", "LinkController.Title") },

            { new DeviceDistinguishInfo("0c0b", "1b1c"), new DeviceTitles("Lighting Node PRO", "LinkController.Title") },
            { new DeviceDistinguishInfo("0c0c", "1b1c"), new DeviceTitles("Lighting Node PRO", "Bootloader.Title") },

            { new DeviceDistinguishInfo("1d00", "1b1c"), new DeviceTitles("1000D", "LinkController.Title") },
            { new DeviceDistinguishInfo("1d01", "1b1c"), new DeviceTitles("1000D","Bootloader.Title")},
            { new DeviceDistinguishInfo("1d00led", "1b1c"), new DeviceTitles("1000D LED", "LinkController.Title") },
            { new DeviceDistinguishInfo("1d02", "1b1c"), new DeviceTitles("500D SE", "LinkController.Title") },
            { new DeviceDistinguishInfo("1d03", "1b1c"), new DeviceTitles("500D SE","Bootloader.Title")},
            { new DeviceDistinguishInfo("1d02led", "1b1c"), new DeviceTitles("500D SE LED","LinkController.Title") },

            { new DeviceDistinguishInfo("1d04", "1b1c"), new DeviceTitles("SPEC-OMEGA RGB", "LinkController.Title") },
            { new DeviceDistinguishInfo("1d05", "1b1c"), new DeviceTitles("SPEC-OMEGA RGB","Bootloader.Title")},

            { new DeviceDistinguishInfo("1d08", "1b1c"), new DeviceTitles("680X RGB", "LinkController.Title") },
            { new DeviceDistinguishInfo("1d09", "1b1c"), new DeviceTitles("680X RGB","Bootloader.Title")},
            { new DeviceDistinguishInfo("1d08led", "1b1c"), new DeviceTitles("680X RGB LED","LinkController.Title") },

            { new DeviceDistinguishInfo("1d06", "1b1c"), new DeviceTitles("280X RGB", "LinkController.Title") },
            { new DeviceDistinguishInfo("1d07", "1b1c"), new DeviceTitles("280X RGB","Bootloader.Title")},
            
            { new DeviceDistinguishInfo("1d0a", "1b1c"), new DeviceTitles("570X RGB SE", "LinkController.Title") },
            { new DeviceDistinguishInfo("1d0b", "1b1c"), new DeviceTitles("570X RGB SE","Bootloader.Title")},
            { new DeviceDistinguishInfo("1d0aled", "1b1c"), new DeviceTitles("570X RGB SE LED","LinkController.Title") },

            { new DeviceDistinguishInfo("dramled", "1b1c"), new DeviceTitles("DRAM LED", "Dram.Title") },

            { new DeviceDistinguishInfo("dram", "1b1c"), new DeviceTitles("DRAM", "Dram.Title") },
            { new DeviceDistinguishInfo("dramtimings", "1b1c"), new DeviceTitles("DRAM", "Dram.Title") },

            { new DeviceDistinguishInfo("1c00", "1b1c"), new DeviceTitles("AX 1500i/1200i/860i/760i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c02", "1b1c"), new DeviceTitles("AX1500i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c11", "1b1c"), new DeviceTitles("AX1600i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c10", "1b1c"), new DeviceTitles("AX1300i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c0f", "1b1c"), new DeviceTitles("AX1000i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c0e", "1b1c"), new DeviceTitles("AX850i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c09", "1b1c"), new DeviceTitles("RM550i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c0a", "1b1c"), new DeviceTitles("RM650i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c0b", "1b1c"), new DeviceTitles("RM750i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c0c", "1b1c"), new DeviceTitles("RM850i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c0d", "1b1c"), new DeviceTitles("RM1000i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c03", "1b1c"), new DeviceTitles("HX550i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c04", "1b1c"), new DeviceTitles("HX650i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c05", "1b1c"), new DeviceTitles("HX750i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c06", "1b1c"), new DeviceTitles("HX850i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c07", "1b1c"), new DeviceTitles("HX1000i", "PSUView.Title") },
            { new DeviceDistinguishInfo("1c08", "1b1c"), new DeviceTitles("HX1200i", "PSUView.Title") },
        };

        /// <summary>
        /// Unlike the two methods below, there is no Pid/Vid guard; the key goes straight to the
        /// dictionary.
        /// </summary>
        public static string GetFirmwareFilePrefix(DeviceDistinguishInfo info)
        {
            string prefix = null;
            // TryGetValue writes null into prefix on a miss, so an unknown key returns null and
            // not an empty string.
            firmwareData.TryGetValue(info, out prefix);
            return prefix;
        }

        public static string GetDeviceName(DeviceDistinguishInfo info)
        {
            // An empty or null Pid or Vid short-circuits to string.Empty before any lookup. For
            // example, ("0c12", "1b1c") returns "H150i PRO", while ("0c12", "") returns "" even
            // though "0c12" is a known code.
            if (!string.IsNullOrEmpty(info.Pid) && !string.IsNullOrEmpty(info.Vid) && Data.ContainsKey(info))
            {
                return Data[info].DeviceName;
            }
            return string.Empty;
        }

        public static string GetTitle(DeviceDistinguishInfo info)
        {
            // Same guard as GetDeviceName. For example, ("0c11", "1b1c") gives "Bootloader.Title",
            // while GetDeviceName gives "Commander PRO" for the same key.
            if (!string.IsNullOrEmpty(info.Pid) && !string.IsNullOrEmpty(info.Vid) && Data.ContainsKey(info))
            {
                return Data[info].TitleKey;
            }
            return string.Empty;
        }
    }
}
