/*
 * Fixed settings for a two-fan cooler: safety thresholds fall from 65 to 45, and a countdown
 * default of 20 is a mutable static, not const.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
    public class PlatinumCoolerDefinition
    {
        public const int FansCount = 2;

        public const byte FanSafetyProfileTMax = 65;
        public const byte FanSafetyProfileTRamp = 55;
        public const byte FanSafetyProfileTAct = 50;
        public const byte FanSafetyProfileTDeact = 45;

        public static byte DefaultCountdownTimer = 20;


        public PlatinumCoolerDefinition()
        {

        }
    }
}
