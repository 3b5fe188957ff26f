/*
 * Tracks whether variable pump speed is enabled and when it last acted, and maps a CPU load to a
 * pump mode. SetTimestamp records the current milliseconds, and IsReady tells whether more than
 * 9750 ms have passed since then. Enable and Disable both reset that timestamp to zero before
 * setting the flag.
 */
using System;

using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common;

namespace CyvaVan.Module.PlatinumDevices.Tamriel.Common {
    internal class PumpVariableSpeedStateHolder {

        #region Private Fields

        private Int64 timestamp;

        #endregion

        #region Public Properties

        public void SetTimestamp() {
            this.timestamp = DateTime.UtcNow.GetCurrentMilliseconds();
        }

        public Boolean IsEnabled { get; private set; }

        public void Enable() {
            ClearInternals();
            IsEnabled = true;
        }

        public void Disable() {
            ClearInternals();
            IsEnabled = false;
        }

        private void ClearInternals() {
            this.timestamp = default(Int64);
        }
        #endregion

        #region Public Methods

        public Boolean IsReady() {
            // The comparison is strict, so exactly 9750 ms after SetTimestamp is still not ready.
            return DateTime.UtcNow.GetCurrentMilliseconds() - this.timestamp > 9750;
        }

        public static PlatinumDevicePumpMode GetModeByCpuLoad(Int32 value) {
            // Ranges are tested in the order Quiet, Balanced, Performance with inclusive bounds,
            // so the first match wins; a value outside all three falls back to Balanced.
            var mode = PlatinumDevicePumpMode.Balanced;
            if (value >= TamrielVariableSpeedDefinitions.QuietRange[0] && value <= TamrielVariableSpeedDefinitions.QuietRange[1]) {
                mode = PlatinumDevicePumpMode.Quiet;
            } else if (value >= TamrielVariableSpeedDefinitions.BalancedRange[0] && value <= TamrielVariableSpeedDefinitions.BalancedRange[1]) {
                mode = PlatinumDevicePumpMode.Balanced;
            } else if (value >= TamrielVariableSpeedDefinitions.PerformanceRange[0] && value <= TamrielVariableSpeedDefinitions.PerformanceRange[1]) {
                mode = PlatinumDevicePumpMode.Performance;
            }
            return mode;
        }
        #endregion

    }
}
