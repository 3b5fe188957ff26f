using System;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Module.PlatinumDevices.Common.Firmware
{
    /// <summary>
    /// State of a firmware upload to one cooler; Percent is the share of the image written so far.
    /// </summary>
    public class FirmwareUpdateEventArgs : EventArgs
    {
        public FirmwareUpdateEventArgs(DeviceInstance instanceKey, FirmwareUpdateState state, int percent)
        {
            InstanceKey = instanceKey;
            State = state;
            Percent = percent;
        }

        public DeviceInstance InstanceKey { get; private set; }

        public FirmwareUpdateState State { get; private set; }

        public int Percent { get; private set; }
    }
}
