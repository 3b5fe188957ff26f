/*
 * Fixed byte positions inside a Pro command buffer: the command code at 0, the LUID at 1 and the
 * payload from 3. Several names share index 4 because each belongs to a different command, so only
 * the offsets for the command being built apply.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekPro
{
    public static class DataOffset
    {
        /// <summary>
        /// These are const, so their values are compiled into every caller, and changing one means
        /// rebuilding the code that uses it.
        /// </summary>
        public const int Command = 0;

        public const int LUID = 1;

        public const int Data = 3;

        public const int FanIndex = 3;

        public const int FanSpeed = 4;

        public const int LedBreathingPeriod = 4;

        public const int LedColorShiftLength = 4;

        public const int LedColorShiftSetitngs = 5;
        
        public const int LedStrobeSpeed = 4;

        public const int LedStrobeColor = 5;

        public const int LedTempWarningIntensity = 4;

        public const int LedTempModeActualTemp = 4;

        public const int LedTempModeTemperature = 6;

        public const int LedTempModeIntensity = 12;
        
        public const int WarningTemperature = 4;
    }
}
