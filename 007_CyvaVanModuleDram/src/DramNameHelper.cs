namespace CyvaVan.Module.Dram
{
    using CyvaVan.Common.DevicesDefinitions;
    using CyvaVan.Common.DevicesDefinitions.Dram;
    using CyvaVan.Module.Common;

    /// <summary>Dram Name Helper class.</summary>
    public static class DramNameHelper
    {
        /// <summary>Vengeance RGB Pro Name.</summary>
        public const string VengeanceRgbProName = "VENGEANCE RGB PRO";

        /// <summary>Vengeance RGB Pro Serial.</summary>
        public const string VengeanceRgbProSerial = "VENGEANCERGBPRO";

        /// <summary>Dominator RGB Pro Name.</summary>
        public const string DominatorRgbProName = "DOMINATOR PLATINUM RGB";

        /// <summary>Dominator RGB Pro Serial.</summary>
        public const string DominatorRgbProSerial = "DOMINATORPLATINUMRGB";

        /// <summary>Gets the name of the dram.</summary>
        /// <param name="manufacturer">The manufacturer.</param>
        /// <param name="partNumber">The part number.</param>
        /// <returns>DRAM Name.</returns>
        public static string GetDramName(string manufacturer, string partNumber)
        {
            // The LED type is worked out from the part number, so known kits get a fixed name
            // whatever manufacturer is passed.
            var type = MotherboardChipsetHelper.GetLedType(partNumber);
            return DramNameHelper.GetDramName(type, manufacturer, partNumber);
        }

        /// <summary>Gets the name of the dram.</summary>
        /// <param name="type">The led type.</param>
        /// <param name="manufacturer">The manufacturer.</param>
        /// <param name="partNumber">The part number.</param>
        /// <returns>DRAM Name.</returns>
        public static string GetDramName(DramLedType type, string manufacturer = "", string partNumber = "")
        {
            // Both RGB PRO kinds share one fixed product name per kind, so kits of the same model
            // show the same label.
            switch (type)
            {
                case DramLedType.VengeanceRGBPRO:
                    return VengeanceRgbProName;

                case DramLedType.DominatorPlatinumRGB:
                    return DominatorRgbProName;

                default:
                    // For any other type the name is the manufacturer and part number joined by a
                    // space; both default to empty, giving " " when neither is passed.
                    return $"{manufacturer} {partNumber}";
            }
        }

        /// <summary>Gets the dram serial.</summary>
        /// <param name="partNumber">The part number.</param>
        /// <returns>DRAM Serial.</returns>
        public static string GetDramSerial(string partNumber)
        {
            var type = MotherboardChipsetHelper.GetLedType(partNumber);
            return DramNameHelper.GetDramSerial(type, partNumber);
        }

        /// <summary>Gets the dram serial.</summary>
        /// <param name="type">The led type.</param>
        /// <param name="partNumber">The part number.</param>
        /// <returns>DRAM Serial.</returns>
        public static string GetDramSerial(DramLedType type, string partNumber = "")
        {
            // The fixed serials have no spaces; the other types return the part number unchanged,
            // so two identical kits of those types share a serial.
            switch (type)
            {
                case DramLedType.VengeanceRGBPRO:
                    return VengeanceRgbProSerial;

                case DramLedType.DominatorPlatinumRGB:
                    return DominatorRgbProSerial;

                default:
                    return partNumber;
            }
        }
    }
}
