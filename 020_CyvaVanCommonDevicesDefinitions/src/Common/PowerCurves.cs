/*
 * Estimates how much input power a power supply draws for a given output. It uses a quadratic
 * a*out^2 + b*out + c, with coefficients chosen by model name and by whether the voltage is below
 * 180. The public method only guards the name and calls the private one. The private method picks
 * the curve, then keeps the implied efficiency (output divided by input) between 0.4 and 0.99 by
 * recomputing the input when it falls outside.
 */
namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public static class PowerCurves
    {
        /// <summary>
        /// Returns 0 when psuName is null or empty, without touching the curves. Names are matched
        /// exactly, so AX850i, AX1000i and AX1300i, which FlextronicsDeviceDefinition lists as
        /// supported, have no case of their own and take the default curve.
        /// </summary>
        public static double InterpolatePowerIn(double powerOut, double voltage, string psuName)
        {
            double powerIn = 0;
            if (!string.IsNullOrEmpty(psuName))
            {
                DoInterpolate(ref powerOut, ref powerIn, voltage, psuName);
            }

            return powerIn;
        }

        /// <summary>
        /// Takes both values by reference, but psuPowerOut is written back unchanged; only
        /// psuPowerIn carries the result.
        /// </summary>
        private static void DoInterpolate(ref double psuPowerOut, ref double psuPowerIn, double psuVoltage, string psuName)
        {
            var powerOut = psuPowerOut;
            var powerOutSquared = powerOut * powerOut;
            double powerIn = 0;

            switch (psuName)
            {
                case "AX1500i":
                    // Below 180 uses the first set of coefficients; 180 itself and anything above
                    // use the second.
                    if (psuVoltage < 180)
                        powerIn = 0.00004537257366 * powerOutSquared + 0.9955243792 * powerOut + 17.04103729;
                    else
                        powerIn = 0.00004024154585 * powerOutSquared + 1.002731531 * powerOut + 19.12843137;
                    break;

                // For this model and the next two, the linear term carries an extra factor: 1.05
                // here and 1.035 for AX860i and AX760i.
                case "AX1200i":
                    if (psuVoltage < 180)
                        powerIn = 0.0000539823671 * powerOutSquared + 0.9791845683 * powerOut * 1.05 + 14.75333338;
                    else
                        powerIn = 0.00003724071788 * powerOutSquared + 0.9792161794 * powerOut * 1.05 + 13.21670237;
                    break;

                case "AX860i":
                    if (psuVoltage < 180)
                        powerIn = 0.00007803814 * powerOutSquared + 0.9856293402 * powerOut * 1.035 + 12.32273979;
                    else
                        powerIn = 0.00006501414501 * powerOutSquared + 0.9914831826 * powerOut * 1.035 + 11.86227602;
                    break;

                case "AX760i":
                    if (psuVoltage < 180)
                        powerIn = 0.0000849711 * powerOutSquared + 0.9882958751 * powerOut * 1.035 + 12.28864871;
                    else
                        powerIn = 0.0000694856 * powerOutSquared + 0.9947550756 * powerOut * 1.035 + 12.1406753;
                    break;
                case "AX1600i":
                    if (psuVoltage < 180)
                        powerIn = 0.00003496854841 * powerOutSquared + 1.022097142 * powerOut + 8.288056153;
                    else
                        powerIn = 0.00001896927939 * powerOutSquared + 1.029857857 * powerOut + 5.191779697;
                    break;
                case "HX1200i":
                    if (psuVoltage < 180)
                        powerIn = 0.00007921579 * powerOutSquared + 1.005197428 * powerOut + 15.67664839;
                    else
                        powerIn = 0.00006066185 * powerOutSquared + 1.003964915 * powerOut + 15.69580784;
                    break;
                case "HX1000i":
                    if (psuVoltage < 180)
                        powerIn = 0.0000861436275 * powerOutSquared + 1.013681085 * powerOut + 12.57296893;
                    else
                        powerIn = 0.00006625962879 * powerOutSquared + 1.013373088 * powerOut + 11.67543267;
                    break;
                case "HX850i":
                    if (psuVoltage < 180)
                        powerIn = 0.00009402802296 * powerOutSquared + 1.01567963 * powerOut + 12.40252413;
                    else
                        powerIn = 0.00006333024818 * powerOutSquared + 1.023295154 * powerOut + 9.813914116;
                    break;
                case "HX750i":
                    if (psuVoltage < 180)
                        powerIn = 0.0001011842241 * powerOutSquared + 1.015510612 * powerOut + 12.08921644;
                    else
                        powerIn = 0.00007757324798 * powerOutSquared + 1.015345555 * powerOut + 10.91073261;
                    break;
                case "HX650i":
                    if (psuVoltage < 180)
                        powerIn = 0.0001215054239 * powerOutSquared + 1.015550834 * powerOut + 9.625920015;
                    else
                        powerIn = 0.00008296031942 * powerOutSquared + 1.018957707 * powerOut + 8.41175586;
                    break;
                case "RM1000i":
                    if (psuVoltage < 180)
                        powerIn = 0.0001063425752 * powerOutSquared + 1.009573213 * powerOut + 14.77644362;
                    else
                        powerIn = 0.00007180677569 * powerOutSquared + 1.017443342 * powerOut + 11.48037045;
                    break;
                case "RM850i":
                    if (psuVoltage < 180)
                        powerIn = 0.0001282671953 * powerOutSquared + 1.015599009 * powerOut + 12.41155941;
                    else
                        powerIn = 0.00007752753251 * powerOutSquared + 1.030425404 * powerOut + 9.844185143;
                    break;
                case "RM750i":
                    if (psuVoltage < 180)
                        powerIn = 0.00012289375 * powerOutSquared + 1.0260134 * powerOut + 11.19197876;
                    else
                        powerIn = 0.00006991040731 * powerOutSquared + 1.043711661 * powerOut + 8.06899572;
                    break;
                // No coefficients for RM550i, so powerIn stays 0. For an output of 300 the
                // efficiency is infinite, the clamp to 0.99 applies and powerIn becomes about
                // 303.03. For an output of 0 the efficiency is 0/0, NaN fails both tests, and the
                // result stays 0.
                case "RM550i":
                    break;
                case "RM650i":
                    if (psuVoltage < 180)
                        powerIn = 0.0001119016094 * powerOutSquared + 1.039526234 * powerOut + 8.976442128;
                    else
                        powerIn = 0.0001025685888 * powerOutSquared + 1.024891427 * powerOut + 9.492620164;
                    break;
                // Any other name uses the AX1500i coefficients rounded to fewer digits.
                default:
                    if (psuVoltage < 180)
                        powerIn = 0.00004537257 * powerOutSquared + 0.9955244 * powerOut + 17.04104;
                    else
                        powerIn = 0.00004024154 * powerOutSquared + 1.002732 * powerOut + 19.12843;
                    break;
            }

            // Example: AX1500i at an output of 500 and voltage 230 gives 10.06 + 501.37 + 19.13 =
            // 530.55 in, an efficiency of about 0.942, which needs no repair.
            var psuEfficiency = powerOut / powerIn;
            var repair = false;
            // An output of 0 makes every other curve return just its constant; efficiency 0 is
            // raised to 0.4, and powerIn is recomputed as 0 / 0.4 = 0.
            if (psuEfficiency > 0.99)
            {
                psuEfficiency = 0.99;
                repair = true;
            }
            else if (psuEfficiency < 0.4)
            {
                psuEfficiency = 0.4;
                repair = true;
            }

            if (repair)
            {
                powerIn = powerOut / psuEfficiency;
            }

            psuPowerOut = powerOut;
            psuPowerIn = powerIn;
        }
    }
}
