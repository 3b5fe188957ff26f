/*
 * Identifies the board's chipset family from the models reported by an ICpuIdRemote and turns that
 * family into layout facts for memory lighting. GetChipset is the entry point. Its MotherboardInfo
 * is the input to EnumerateControllers, GetAddressOrder and GetSlotOrder, which branch on the
 * chipset family, and to GetDivider, which branches on the CPU manufacturer. GetLedType stands
 * apart and classifies a module by its part-number prefix. The class keeps no state, so once a
 * MotherboardInfo exists the other calls can come in any order.
 */
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Module.Common;
using System;
using System.Collections.Generic;

namespace CyvaVan.Module.Dram
{
    internal static class MotherboardChipsetHelper
    {
        /// <summary>
        /// Returns Unknown with processor id 0 when sdk is null, when the south bridge name matches
        /// no case, or when an X299 board has an unrecognized north bridge. X99 boards with an
        /// unexpected slot count also get Unknown but keep the real processor id.
        /// </summary>
        internal static MotherboardInfo GetChipset(ICpuIdRemote sdk)
        {
            if (sdk != null)
            {
                var southBridge = sdk.GetSouthBridgeModel();
                var cpuId = sdk.GetProcessorID(0);

                // Names are upper-cased before matching, so "z170" and "Z170" hit the same case. A
                // null model becomes an empty string, which matches nothing and falls to the final
                // Unknown return. Several chipset names collapse into one family because they
                // share one layout below.
                switch ((southBridge ?? string.Empty).ToUpper())
                {
                    case "SKYLAKE PCH":
                    case "H110":
                    case "B150":
                    case "Q150":
                    case "H170":
                    case "Q170":
                    case "Z170":
                        return new MotherboardInfo(MotherboardChipset.Z170, cpuId);

                    case "Z270":
                    case "B250":
                    case "Q270":
                    case "Q250":
                    case "H270":
                        return new MotherboardInfo(MotherboardChipset.Z270, cpuId);

                    case "H370":
                    case "B360":
                    case "H310":
                    case "Z370":
                    case "Z390":
                    case "IDA2CA":
                        return new MotherboardInfo(MotherboardChipset.Z370, cpuId);

                    // X99 boards come in two layouts told apart only by slot count: 4 slots give
                    // X99Mini, 8 give X99Full, and any other count gives Unknown.
                    case "X99":
                        {
                            var countOfMemorySlots = GetCountOfMemorySlots(sdk);
                            switch (countOfMemorySlots)
                            {
                                case 4:
                                    return new MotherboardInfo(MotherboardChipset.X99Mini, cpuId);

                                case 8:
                                    return new MotherboardInfo(MotherboardChipset.X99Full, cpuId);

                                default:
                                    return new MotherboardInfo(MotherboardChipset.Unknown, cpuId);
                            }
                        }

                    case "B350":
                    case "A320":
                    case "CARRIZO FCH":
                    case "B450":
                        return new MotherboardInfo(MotherboardChipset.B350, cpuId);

                    case "X370":
                        return new MotherboardInfo(MotherboardChipset.X370, cpuId);

                    case "X470":
                        return new MotherboardInfo(MotherboardChipset.X470, cpuId);

                    case "X570":
                        return new MotherboardInfo(MotherboardChipset.X570, cpuId);

                    case "X299":
                        // X299 needs the north bridge to pick a layout. The name is lower-cased,
                        // and an unrecognized name breaks out of both switches to the final
                        // Unknown return.
                        string northBridge = sdk.GetNorthBridgeModel();
                        switch ((northBridge ?? string.Empty).ToLower())
                        {
                            case "skylake-x":
                                return new MotherboardInfo(MotherboardChipset.X299Skylake, cpuId);

                            case "kaby lake":
                                return new MotherboardInfo(MotherboardChipset.X299Kabylake, cpuId);

                            default:
                                break;
                        }

                        break;
                    case "X399":
                        return new MotherboardInfo(MotherboardChipset.X399, cpuId);
                }
            }
            return new MotherboardInfo(MotherboardChipset.Unknown, 0);
        }

        /// <summary>
        /// Yields controller numbers lazily. The two X99 families and X299Skylake yield 1 then 2,
        /// and every other family, Unknown included, yields only 0.
        /// </summary>
        internal static IEnumerable<byte> EnumerateControllers(MotherboardInfo chipset)
        {
            if (chipset.Chipset == MotherboardChipset.X99Mini ||
                chipset.Chipset == MotherboardChipset.X99Full ||
                chipset.Chipset == MotherboardChipset.X299Skylake)
            {
                yield return 1;

                yield return 2;

                // Ends the sequence here so these families never also yield 0.
                yield break;
            }

            yield return 0;
        }

        /// <summary>
        /// Matches the first three characters ignoring case, so a part number starting "CMW" or
        /// "cmw" gives VengeanceRGBPRO. Null, empty or unmatched part numbers give None.
        /// </summary>
        internal static DramLedType GetLedType(string partNumber)
        {
            if (!string.IsNullOrEmpty(partNumber))
            {
                if (partNumber.StartsWith("cmu", StringComparison.OrdinalIgnoreCase))
                {
                    return DramLedType.Vengeance4LED;
                }

                if (partNumber.StartsWith("cmr", StringComparison.OrdinalIgnoreCase))
                {
                    return DramLedType.Vengeance4RGB;
                }

                if (partNumber.StartsWith("cmw", StringComparison.OrdinalIgnoreCase))
                {
                    return DramLedType.VengeanceRGBPRO;
                }

                if (partNumber.StartsWith("cmt", StringComparison.OrdinalIgnoreCase))
                {
                    return DramLedType.DominatorPlatinumRGB;
                }
            }

            return DramLedType.None;
        }

        /// <summary>
        /// Converts a device address into its order number by finding the address's position in the
        /// family's table. For example, on X99Full 8285 sits at index 4, so the result is 4, and on
        /// X99Mini 8284 gives 2. Families without a table use 88 and 90 when maxSlots is 2, and the
        /// eight addresses 88 to 95 otherwise, so maxSlots matters only there.
        /// </summary>
        internal static byte GetAddressOrder(MotherboardInfo chipset, int addressOrder, int maxSlots)
        {
            int[] rgbAddress = null;

            switch (chipset.Chipset)
            {
                case MotherboardChipset.X99Full:
                    rgbAddress = new[] { 4184, 4185, 4188, 4189, 8285, 8284, 8281, 8280 };
                    break;

                case MotherboardChipset.X99Mini:
                    rgbAddress = new[] { 4184, 4188, 8284, 8280 };
                    break;

                case MotherboardChipset.B350:
                case MotherboardChipset.X370:
                case MotherboardChipset.X470:
                case MotherboardChipset.X570:
                    rgbAddress = new[] { 88, 90, 89, 91 };
                    break;

                case MotherboardChipset.X299Skylake:
                    rgbAddress = new[] { 4186, 4187, 4184, 4185, 8281, 8280, 8283, 8282 };
                    break;

                case MotherboardChipset.X299Kabylake:
                    rgbAddress = new[] { 89, 88, 91, 90 };
                    break;

                case MotherboardChipset.X399:
                    rgbAddress = new[] { 95, 94, 93, 92, 88, 89, 90, 91 };
                    break;

                default:
                    if (maxSlots == 2)
                    {
                        rgbAddress = new[] { 88, 90 };
                    }
                    else
                    {
                        rgbAddress = new[] { 88, 89, 90, 91, 92, 93, 94, 95 };
                    }

                    break;
            }

            // An address absent from the table yields -1 here, which becomes an exception instead
            // of being cast to a byte.
            int index = Array.IndexOf(rgbAddress, addressOrder);
            if (index >= 0)
            {
                return (byte)index;
            }
            else
            {
                throw new Exception("GetAddressOrder. Can't find index " + addressOrder);
            }
        }

        /// <summary>
        /// Maps a slot index to its physical order. X99Full keeps slots 0-3 and reverses 4-7
        /// through 11 - slotIndex, so 4 gives 7 and 7 gives 4. X99Mini does the same on its second
        /// pair through 5 - slotIndex, so 2 gives 3 and 3 gives 2.
        /// </summary>
        internal static byte GetSlotOrder(MotherboardInfo chipset, int slotIndex)
        {
            if (chipset.Chipset == MotherboardChipset.X99Full)
            {
                if (slotIndex < 4)
                {
                    return (byte)(slotIndex);
                }

                return (byte)(11 - slotIndex);
            }

            if (chipset.Chipset == MotherboardChipset.X99Mini)
            {
                if (slotIndex < 2)
                {
                    return (byte)(slotIndex);
                }

                return (byte)(5 - slotIndex);
            }

            // These families use fixed tables, so slotIndex must stay below the table length (4 or
            // 8) or the lookup throws IndexOutOfRangeException. For example, on X370 slot 1 maps
            // to 2.
            if (chipset.Chipset == MotherboardChipset.X370 ||
                chipset.Chipset == MotherboardChipset.X470 ||
                chipset.Chipset == MotherboardChipset.X570 ||
                chipset.Chipset == MotherboardChipset.B350)
            {
                var result = new byte[] { 0x00, 0x02, 0x01, 0x03 };
                return result[slotIndex];
            }

            if (chipset.Chipset == MotherboardChipset.X299Skylake)
            {
                var result = new byte[] { 0x02, 0x03, 0x00, 0x01, 0x05, 0x04, 0x07, 0x06 };
                return result[slotIndex];
            }

            if (chipset.Chipset == MotherboardChipset.X299Kabylake)
            {
                var result = new byte[] { 0x01, 0x00, 0x03, 0x02 };
                return result[slotIndex];
            }

            if (chipset.Chipset == MotherboardChipset.X399)
            {
                var result = new byte[] { 0x04, 0x05, 0x06, 0x07, 0x03, 0x02, 0x01, 0x00 };
                return result[slotIndex];
            }

            // Families without a rule, Unknown included, keep the index unchanged.
            return (byte)(slotIndex);
        }

        /// <summary>
        /// Chooses by CPU manufacturer only, not by chipset family: AMD gets 0x4B and anything else
        /// gets 2.
        /// </summary>
        internal static byte GetDivider(MotherboardInfo chipset)
        {
            if (chipset.CpuManufacturer == CpuManufacturer.AMD)
            {
                return 0x4B;
            }
            else
            {
                return 2;
            }
        }

        /// <summary>
        /// Only the slot count is kept; the other values exist because the SDK call's ref signature
        /// needs them, and they are discarded. They start at 0 because ref arguments must be
        /// assigned before the call.
        /// </summary>
        private static int GetCountOfMemorySlots(ICpuIdRemote sdk)
        {
            int countOfMemorySlots = 0;
            int memoryInfo = 0;
            int memoryType = 0;
            long memoryClock = 0;
            sdk.GetMemorySlotsConfig(ref countOfMemorySlots, ref memoryInfo, ref memoryClock, ref memoryType);
            return countOfMemorySlots;
        }
    }
}
