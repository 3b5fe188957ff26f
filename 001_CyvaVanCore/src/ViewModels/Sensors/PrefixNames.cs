/*
 * Holds short string prefixes as const fields. Each value is fixed text that is unrelated in form
 * to its field name. Each Led variant is built at compile time by appending " LED" to its base
 * constant, so it stays in step with that base.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    public static class PrefixNames
    {
        public const string Motherboard = "MB";
        public const string CPU = "CPU";
        public const string Drive = "HDD/SSD";
        public const string DRAM = "DRAM";
        public const string GPU = "GPU";
        public const string CommanderMiniBoard = "CM";
        public const string CoolingNodeBoard = "CN";
        public const string LightingNodeBoard = "LN";
        public const string ElmetecCommanderPro = "CP";
        /// <summary>
        /// The value is the base plus " LED", so "CP" becomes "CP LED", and changing the base
        /// changes both constants.
        /// </summary>
        public const string ElmetecCommanderProLed = ElmetecCommanderPro + " LED";
        public const string ElmetecJotun = "1000D";
        public const string ElmetecJotunLed = ElmetecJotun + " LED";
        public const string ElmetecAntigua = "LNP";
        public const string ElmetecRevenant = "500D SE";
        public const string ElmetecRevenantLed = ElmetecRevenant + " LED";
        public const string ElmetecSpecOmega = "SPEC-OMEGA RGB";
        public const string ElmetecSurtur = "680X";
        public const string ElmetecSurturLed = ElmetecSurtur + " LED";
        public const string ElmetecSnark = "280X";
        public const string ElmetecCrystal = "570X";
        public const string ElmetecCrystalLed = ElmetecCrystal + " LED";
        public const string DramRgbPro = "VENGEANCE RGB PRO";
    }
}
