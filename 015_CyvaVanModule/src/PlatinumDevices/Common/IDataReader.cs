/*
 * Reads device status and the current LED mode and cooling settings. Every read except the
 * parameterless ReadStatus takes an atomic identifier.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    internal interface IDataReader
    {
        IncomingStateSettings ReadStatus();

        IncomingStateSettings ReadStatus(int atomicId);

        OutgoingLedModeSettings ReadLedModeSettings(int atomicId);

        OutgoingPumpFanSettings ReadCoolingSettings(int atomicId);
    }
}
