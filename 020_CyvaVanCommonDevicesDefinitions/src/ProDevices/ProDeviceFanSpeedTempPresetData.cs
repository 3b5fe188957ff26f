/*
 * Holds a six-point fan curve, six temperatures and six fan speeds, that callers cannot change
 * after construction, since both getters hand out fresh copies.
 */
using System;
using System.Linq;

namespace CyvaVan.Common.DevicesDefinitions.ProDevices
{
    public class ProDeviceFanSpeedTempPresetData
    {
        private readonly int[] tempValues = new int[6];

        private readonly int[] fanSpeedValues = new int[6];

        /// <summary>
        /// Copies the first six values of each array; a null or shorter array makes Array.Copy
        /// throw, and extra elements are ignored.
        /// </summary>
        public ProDeviceFanSpeedTempPresetData(int[] temp, int[] rpm)
        {
            Array.Copy(temp, tempValues, 6);
            Array.Copy(rpm, fanSpeedValues, 6);
        }

        public int[] TempValues
        {
            get
            {
                var tempCopy = tempValues.ToArray();
                return tempCopy;
            }
        }

        public int[] FanPoints
        {
            get
            {
                var fanSpeedCopy = fanSpeedValues.ToArray();
                return fanSpeedCopy;
            }
        }
    }
}
