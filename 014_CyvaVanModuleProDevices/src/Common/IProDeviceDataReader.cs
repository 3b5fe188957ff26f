/*
 * Read side of the device protocol: identity strings, a numeric device id, per-strip LED state
 * codes and, for a given strip, an autodetection result byte.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;

namespace CyvaVan.Module.ProDevices.Common
{
    internal interface IProDeviceDataReader
    {
        string ReadProtocol();
        string ReadFirmwareVersion();
        string ReadBootloaderVersion();
        uint ReadDeviceId();
        ProDeviceLedStripStateCode[] ReadLedStripState();
        byte ReadLedAutodetectionResults(ProDeviceLedStripIndexType index);
    }
}
