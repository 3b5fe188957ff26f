/*
 * Throttles direct-enable commands: a repeat of the last accepted enable flag and brightness is
 * refused for 2000 ms, and any change passes and is recorded.
 */
using System;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    internal class PlatinumDeviceCommandsCache
    {
        private const int resendInterval = 2000;
        private bool? directEnabled;
        private byte? brightness;
        private DateTime lastTimeUpdate = DateTime.Now;

        public bool CanSetDirectEnable(bool enable, byte brightness)
        {
            if ((DateTime.Now - lastTimeUpdate).TotalMilliseconds <= 2000.0 && directEnabled.HasValue && this.brightness.HasValue && directEnabled.Value == enable && this.brightness == brightness)
            {
                return false;
            }

            // Only accepted calls move the timer. With (true, 50) accepted at t=0, repeats at
            // t=1500 fail, and t=2100 passes.
            lastTimeUpdate = DateTime.Now;
            directEnabled = enable;
            this.brightness = brightness;
            return true;
        }

        public void Reset()
        {
            directEnabled = false;
        }
    }
}
