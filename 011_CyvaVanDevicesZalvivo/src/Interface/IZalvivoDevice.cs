#region Using Directives

using System;
using System.Threading.Tasks;

using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;

#endregion

namespace CyvaVan.Devices.Zalvivo.Interface
{
    /// <summary>
    /// One attached power supply, exposing its readers and writers. It is IDisposable, so the owner
    /// must dispose it when the device is dropped.
    /// </summary>
    public interface IZalvivoDevice : IDisposable
    {
        /// <summary>
        /// Identifies which connected device this object talks to.
        /// </summary>
        DeviceInstance Instance { get; }
        /// <summary>
        /// Sensor values are read through this reader rather than through the device itself.
        /// </summary>
        ISensorReader SensorReader { get; }
        /// <summary>
        /// Settings are changed through this writer; reads of the same settings go through
        /// SensorReader.
        /// </summary>
        IControllerWriter ControllerWriter { get; }

        /// <summary>
        /// A plain property rather than a Task, so it holds the last known value; UpdateInfo
        /// refreshes it from the device.
        /// </summary>
        string Model { get; }

        /// <summary>
        /// Update device info from the device.
        /// </summary>
        Task UpdateInfo(IGroupsService groupsService);

        /// <summary>
        /// Set to 100% all the fan speeds.
        /// </summary>
        /// <param name="value">Value to enable or disable.</param>
        void SetAllFans100Percents(bool value);

        /// <summary>
        /// Process External Temperature data from Commander.
        /// </summary>
        /// <param name="data">Device Communication data.</param>
        Task ProcessExternalTemperatureData(DeviceCommunicationData data);
    }
}
