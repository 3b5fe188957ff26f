using CyvaVan.Module.PlatinumDevices.Common.Classes;

namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Picks the fan/pump packet layout from the firmware version byte of the status packet:
    /// major version 0 is the legacy layout (V01), later firmware uses V02.
    /// </summary>
    internal static class ProtocolVersionHelper
    {
        public static ProtocolVersion GetProtocolVersion(byte firmwareVersion)
        {
            if (firmwareVersion == 0)
            {
                return ProtocolVersion.Unknown;
            }

            return FormatHelper.GetMajorFWVersion(firmwareVersion) == 0 ? ProtocolVersion.V01 : ProtocolVersion.V02;
        }
    }
}
