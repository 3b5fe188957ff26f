/*
 * Stores a fan curve as parallel temperature and fan arrays, copied on construction and cloned on
 * read, so callers cannot change a curve after it is built. Interpolate hands both arrays and the
 * temperature to the shared interpolation helper.
 */
using System.Linq;

namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    public class CoolerFanProfile
    {
        public class SetPoints
        {
            public const int MaxSetSize = 7;
            readonly byte[] tempSetpoints;
            readonly int[] fanSetpoints;
            /// <summary>
            /// The loop runs over temp.Length and indexes fan with the same index. If fan is
            /// shorter it throws; if fan is longer, its extra slots stay 0.
            /// </summary>
            public SetPoints(byte[] temp, int[] fan)
            {
                tempSetpoints = new byte[temp.Length];
                fanSetpoints = new int[fan.Length];
                for (int i = 0; i < temp.Length; i++)
                {
                    tempSetpoints[i] = temp[i];
                    fanSetpoints[i] = fan[i];
                }
            }
            public byte[] Temp
            {
                get
                {
                    // A clone is returned so a caller editing the array cannot change a shared
                    // preset.
                    return (byte[])tempSetpoints.Clone();
                }
            }

            public int[] Fan
            {
                get
                {
                    return (int[])fanSetpoints.Clone();
                }
            }
            /// <summary>
            /// The double is cut toward zero by the cast, so 33.9 is looked up as 33. Bytes are
            /// widened to int for the helper.
            /// </summary>
            public int Interpolate(double value)
            {
                return TwoArraysInterpolationHelper.Interpolate(tempSetpoints.Select(t => (int)t).ToArray(), fanSetpoints.ToArray(), (int)value);
            }
        }
    }
}
