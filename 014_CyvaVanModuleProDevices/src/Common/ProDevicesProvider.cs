/*
 * Caches running devices and bootloaders by HID device path for one vendor ID and a product ID
 * pair supplied by subclasses. EnumerateDevices reconciles the device cache with the current HID
 * list. New paths are built through the factory, and vanished paths are either disposed at once or
 * marked disconnected and parked until RemoveDisconnectedDevices. Bootloaders are created on first
 * open and then reused. IgnoreWithTimeout holds one path back for a few minutes, filtering it from
 * enumeration and creation alike, while RemoveFromCache disposes an entry and drops its initial
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.DevicesSharing;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.Common.HID;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Common
{
    internal abstract class ProDevicesProvider<TDevice, TBootloader> : IProDevicesProvider<TDevice, TBootloader>
        where TDevice : IProDevice
        where TBootloader : IProBootloader
    {
        /// <summary>
        /// How long a path passed to IgnoreWithTimeout stays excluded.
        /// </summary>
        private const int IgnoreTimeoutMins = 2;
        /// <summary>
        /// Keyed by device path; GetDevice searches the values by serial instead.
        /// </summary>
        private readonly Dictionary<string, TDevice> devices = new Dictionary<string, TDevice>();
        private readonly Dictionary<string, TBootloader> bootloaders = new Dictionary<string, TBootloader>();
        private readonly IProDeviceFactory<TDevice, TBootloader> factory;
        private readonly IInitialDevicesSettingsMonitor initialDeviceMonitor;
        /// <summary>
        /// Devices found missing by the last preserving enumeration; they are still in devices, in
        /// Disconnected state, until RemoveDisconnectedDevices runs.
        /// </summary>
        private Dictionary<string, TDevice> disconnected = new Dictionary<string, TDevice>();

        /// <summary>
        /// Holds at most one ignored path; null means no path is being ignored.
        /// </summary>
        private UpdateIgnoreTimeout updateIgnoreTimeout;

        protected ProDevicesProvider(IProDeviceFactory<TDevice, TBootloader> factory, IInitialDevicesSettingsMonitor initialDeviceMonitor)
        {
            this.factory = factory;
            this.initialDeviceMonitor = initialDeviceMonitor;
        }

        protected int Vid => int.Parse("1b1c", NumberStyles.AllowHexSpecifier);

        protected abstract int DevicePid { get; }

        protected abstract int BootloaderPid { get; }

        private void UpdateDevices(bool preserveDisconnectedDevices)
        {
            // If the sharing service disallows this product ID, the list is empty and every cached
            // device counts as removed; ToList fixes the result so the filter runs once.
            var allDevices = CyvaVan.Module.Common.HID.HidDeviceCachedProvider.GetDevices(this.Vid, this.DevicePid).Where(d => DevicesSharingService.Instance.IsAllowedToEnumerate(this.DevicePid) && (this.updateIgnoreTimeout == null || this.updateIgnoreTimeout.CanBeUsed(d.DevicePath))).ToList();

            var devicesToAdd = allDevices.Where(ad => !this.devices.ContainsKey(ad.DevicePath)).ToList();

            // Copied into a new dictionary so that removing devices later does not modify the
            // collection being read.
            var removedDevices = this.devices.Where(d => !allDevices.Any(ad => ad.DevicePath == d.Key)).ToDictionary(item => item.Key, item => item.Value);

            foreach (var device in devicesToAdd)
            {
                this.InitDevice(device);
            }

            if (preserveDisconnectedDevices)
            {
                // Rebuilt on each preserving pass, so only devices missing in this pass are
                // pending removal.
                this.disconnected.Clear();
                foreach (var pair in removedDevices)
                {
                    var device = pair.Value;
                    // The device stays in devices and is still returned by GetDevices, only
                    // flagged as disconnected.
                    device.State = ProDeviceConnectionState.Disconnected;
                    this.disconnected.Add(pair.Key, pair.Value);
                }
            }
            else
            {
                // Without preserving, vanished devices are disposed and dropped at once.
                this.RemoveDevices(removedDevices);
            }
        }

        private void InitDevice(HidDevice device)
        {
            // If the factory returns null, nothing is cached and the same path is tried again on
            // the next enumeration.
            if (this.devices.ContainsKey(device.DevicePath) == false &&
                (this.updateIgnoreTimeout == null || this.updateIgnoreTimeout.CanBeUsed(device.DevicePath)))
            {
                var pDevice = this.factory.CreateDevice(this, device);
                if (pDevice != null)
                {
                    this.devices.Add(device.DevicePath, pDevice);
                }
            }
        }

        public IEnumerable<TDevice> EnumerateDevices()
        {
            return this.EnumerateDevices(preserveDisconnectedDevices: false);
        }

        public IEnumerable<TDevice> EnumerateDevices(bool preserveDisconnectedDevices)
        {
            this.UpdateDevices(preserveDisconnectedDevices);
            return this.GetDevices();
        }

        public IEnumerable<TDevice> GetDevices()
        {
            // Returns a copy, so callers may keep iterating while the cache is changed by
            // removals.
            return this.devices.Values.ToList();
        }

        public void RemoveDisconnectedDevices()
        {
            this.RemoveDevices(this.disconnected);
        }

        /// <summary>
        /// Entries no longer in devices are skipped, so a second removal of the same key does
        /// nothing.
        /// </summary>
        private void RemoveDevices(Dictionary<string, TDevice> removedDevices)
        {
            foreach (var device in removedDevices)
            {
                if (this.devices.ContainsKey(device.Key))
                {
                    this.devices[device.Key].Dispose();
                    this.devices.Remove(device.Key);
                }
            }
        }

        public IEnumerable<HidDevice> EnumerateBootloaders()
        {
            // Only lists paths; no bootloader object is created until OpenBootloaderDevice is
            // called.
            return CyvaVan.Module.Common.HID.HidDeviceCachedProvider.GetDevices(this.Vid, this.BootloaderPid).Where(d => DevicesSharingService.Instance.IsAllowedToEnumerate(this.BootloaderPid) && (this.updateIgnoreTimeout == null || this.updateIgnoreTimeout.CanBeUsed(d.DevicePath))).ToList();
        }

        public TDevice GetDevice(string serial)
        {
            // Linear search; returns default(TDevice) when no device has this serial.
            return this.devices.FirstOrDefault(d => d.Value.Serial == serial).Value;
        }

        public ProBootloaderGuardWrapper<TBootloader> OpenBootloaderDevice(HidDevice device)
        {
            var returnValue = new ProBootloaderGuardWrapper<TBootloader>();
            // The first open of a path creates and caches the bootloader; later opens reuse it
            // even while the path is ignored.
            if (!this.bootloaders.ContainsKey(device.DevicePath) &&
                (this.updateIgnoreTimeout == null || this.updateIgnoreTimeout.CanBeUsed(device.DevicePath)))
            {
                var bDevice = this.factory.CreateBootloader(this, device);
                if (bDevice != null)
                {
                    this.bootloaders.Add(device.DevicePath, bDevice);
                    return returnValue.Init(this.bootloaders[device.DevicePath]);
                }
            }
            if (this.bootloaders.ContainsKey(device.DevicePath))
            {
                return returnValue.Init(this.bootloaders[device.DevicePath]);
            }
            // The wrapper holds default(TBootloader) when the path is ignored and uncached or the
            // factory returned null; callers check for null.
            return returnValue.Init(default(TBootloader));
        }

        public void RemoveFromCache(string devicePath, DeviceInstance deviceInstance)
        {
            // A path is looked up in devices first, then in bootloaders; initial settings are
            // removed even if neither cache held it.
            if (this.devices.ContainsKey(devicePath))
            {
                var pDevice = this.devices[devicePath];
                this.devices.Remove(devicePath);
                pDevice.Dispose();
            }
            else if (this.bootloaders.ContainsKey(devicePath))
            {
                var bDevice = this.bootloaders[devicePath];
                this.bootloaders.Remove(devicePath);
                bDevice.Dispose();
            }

            if (this.initialDeviceMonitor != null)
            {
                this.initialDeviceMonitor.RemoveInitialSettings(deviceInstance);
            }
        }

        public void IgnoreWithTimeout(string devicePath)
        {
            // Replaces any earlier entry, so a previously ignored path becomes usable at once.
            this.updateIgnoreTimeout = new UpdateIgnoreTimeout(devicePath);
        }

        private class UpdateIgnoreTimeout
        {
            public UpdateIgnoreTimeout(string devicePath)
            {
                this.DevicePath = devicePath;
                this.Timeout = DateTime.Now.AddMinutes(IgnoreTimeoutMins);
            }

            public string DevicePath { get; private set; }

            public DateTime Timeout { get; private set; }

            public bool CanBeUsed(string devicePath)
            {
                // True for any other path, or once the time has passed; ignoring a path at time T
                // blocks it until T plus two minutes, by local clock.
                return this.DevicePath != devicePath || this.Timeout < DateTime.Now;
            }
        }
    }
}
