/*
 * Two groups of label strings. Both classes set FrontIdentifier to "Front" and FrontLogoName to
 * "Logo"; they differ only in ShroudName versus FrontIoName.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices
{
    public static class CrystalConstants
    {
        public const string FrontIdentifier = "Front";
        public const string FrontLogoName   = "Logo";
        public const string ShroudName      = "Shroud";
    }

    public static class JotunConstants
    {
        public const string FrontIdentifier = "Front";
        public const string FrontLogoName   = "Logo";
        public const string FrontIoName     = "Front IO";
    }
}
