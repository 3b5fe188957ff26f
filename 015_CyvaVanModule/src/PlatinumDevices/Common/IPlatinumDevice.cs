using System;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    /// <summary>
    /// Update sequence: PrepareForUpdate returns the atomic id later passed to PostUpdate and
    /// EndSequence.
    /// </summary>
    internal interface IPlatinumDevice : IDisposable
    {
        DeviceInstance InstanceKey { get; }

        Task Accept(ISensorVisitor visitor);

        void ProcessControlData(DeviceCommunicationData data, IPlatinumDeviceProvider devicesProvider);

        void ProcessExternalTemperatureData(DeviceCommunicationData data);

        void SetAllLeds(IReadableSettings settings, RgbColor color);
        /// <summary>
        /// Sets every fan to full duty.
        /// </summary>
        void SetAllFans100Percents();

        void OnFirmwareUpdateBegin();

        void OnFirmwareUpdateEnd();

        /// <summary>
        /// Prepares device for packet processing
        /// </summary>
        /// <returns>Atomic identifier</returns>
        int PrepareForUpdate();

        /// <summary>
        /// Finalizes current device reset procedure as atomic process
        /// </summary>
        /// <param name="atomicId">Atomic identifier</param>
        void PostUpdate(int atomicId);

        /// <summary>
        /// Finalizes current device reset procedure
        /// </summary>
        void EndSequence(int atomicId);
    }
}
