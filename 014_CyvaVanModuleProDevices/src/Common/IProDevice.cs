/*
 * Contract for a connected device: version, serial and protocol strings, a settable connection
 * state, visitor reporting with a groups service, handling of control and external temperature
 * data, and LED and bootloader commands.
 */
using System;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Common
{
    internal interface IProDevice : IDisposable
    {
        string FirmwareVersion { get; }
        string BootloaderVersion { get; }
        string Serial { get; }
        ProDeviceProtocol Protocol { get; }
        ProDeviceConnectionState State { get; set; }
        string DevicePath { get; }

        /// <summary>
        /// SurturDeviceComponent awaits this, then calls UpdateExternalTemperature on the same
        /// device, skipping it when Accept throws.
        /// </summary>
        Task Accept(ISensorVisitor visitor, IGroupsService groupsService);
        void ProcessControlData(DeviceCommunicationData data);
        void ProcessExternalTemperatureData(DeviceCommunicationData data);
        void SetAllLeds(IReadableSettings settings, RgbColor color);
        void UpdateExternalTemperature();
        void EnterBootloader();
        void Close();
    }
}
