/*
 * Common base for bootloader-mode devices. It captures serial, path and bootloader version from
 * the HID device and opens the HID channel that subclasses use for firmware updates. Accept hands
 * the subclass's data items to a sensor visitor. OnPercentsChanged reacts to a completed update by
 * telling the provider to ignore the device path and evict its cache entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;

using FirmwareUpdateLib.Barbuda;

using HidSharp;

namespace CyvaVan.Module.ProDevices.Common
{
    internal abstract class ProDeviceBootloader : IProBootloader
    {
        protected readonly ProDeviceHidCommunication hidCommunication;
        protected readonly IProDevicesProviderBase devicesProvider;

        public abstract DeviceInstance InstanceKey { get; }

        public abstract Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged, Action<string> onError);

        protected abstract IEnumerable<DeviceCommunicationData> GetDeviceData();

        protected ProDeviceBootloader(HidDevice hidDevice, IProDevicesProviderBase provider)
        {
            Serial = hidDevice.SerialNumber;
            DevicePath = hidDevice.DevicePath;
            devicesProvider = provider;

            hidCommunication = new ProDeviceHidCommunication(hidDevice);

            // The version is split in decimal, not padded. For example, ProductVersion 105 gives
            // "1.5", 150 gives "1.50", and 1012 gives "10.12".
            BootloaderVersion = string.Format("{0}.{1}", hidDevice.ProductVersion / 100, hidDevice.ProductVersion % 100);
        }
        ///// <summary>
        ///// Serial number of device
        ///// </summary>
        public string Serial { get; private set; }
        
        /// <summary>
        /// Path of device
        /// </summary>
        public string DevicePath { get; private set; }
        /// <summary>
        /// Version of bootloader
        /// </summary>
        public string BootloaderVersion { get; private set; }


        public void Accept(ISensorVisitor visitor)
        {
            // The subclass's lazy sequence is materialized into an array before the visitor sees
            // it.
            visitor.Visit(GetDeviceData().ToArray());
        }

        public void Close()
        {
            hidCommunication.CloseConnection();
        }

        public void Dispose()
        {
            hidCommunication.Dispose();
        }

        protected string FirmwareUpdateErrorCodeToString(FirmwareUpdateException.ErrorCode errorCode)
        {
            return errorCode.ToString();
        }

        protected void OnPercentsChanged(int percents)
        {
            // Only an exact value of 100 triggers the cleanup. Intermediate or out-of-range values
            // do nothing.
            if (percents == 100)
            {
                // The path is both ignored for a timeout and removed from the cache keyed by path
                // and instance key.
                devicesProvider.IgnoreWithTimeout(DevicePath);
                devicesProvider.RemoveFromCache(DevicePath, InstanceKey);
            }
        }
    }
}
