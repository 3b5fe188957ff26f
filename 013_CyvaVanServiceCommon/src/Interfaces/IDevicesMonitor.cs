/*
 * Declares a disposable device-monitor contract: start and stop it, pass controller data and
 * device arrivals to it, apply presets, send a run-file request, and drive fans and LEDs,
 * including restoring fans after an alert.
 */
using System;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Service.Common.Interfaces
{
    public interface IDevicesMonitor : IDisposable
    {
        void SetAllFans100Percents();

        void SetAllLedsColor(RgbColor color);

        void RestoreAllFansFromAlert();
        void SendRunFileRequest(string localPath);

        void OnControllerData(DeviceCommunicationData data);

        void Start();
        void Stop();
        void SetDevicesPreset();
        void OnDeviceArrival();
    }
}
