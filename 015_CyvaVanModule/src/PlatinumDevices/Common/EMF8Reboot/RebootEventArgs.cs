using System;

namespace CyvaVan.Module.PlatinumDevices.Common.EMF8Reboot
{
    /// <summary>
    /// Raised after an EFM8/XMC reboot sequence; DeviceRebooted is true when the chips were
    /// reset (step 3 or later), so the device lost the settings it held in RAM.
    /// </summary>
    internal class RebootEventArgs : EventArgs
    {
        public RebootEventArgs(bool deviceRebooted)
        {
            DeviceRebooted = deviceRebooted;
        }

        public bool DeviceRebooted { get; private set; }
    }
}
