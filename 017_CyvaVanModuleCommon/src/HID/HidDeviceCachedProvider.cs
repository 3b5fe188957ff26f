using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using HidSharp;

namespace CyvaVan.Module.Common.HID
{
    /// <summary>
    /// Enumerating HID devices is comparatively slow, so the supported-device list is refreshed at
    /// most every 900 ms and filtering is done against that snapshot.
    /// </summary>
    public class HidDeviceCachedProvider
    {
        private static int validityPeriodMs = 900;
        private static DeviceList deviceList = Watched(ConfiguredDeviceList() ?? DeviceList.Local);
        private static List<Tuple<int, int>> supportedDevicesCredentials;
        private static SemaphoreSlim internalSemaphore = new SemaphoreSlim(1);
        private static DateTime timestamp = DateTime.MinValue;
        private static ConcurrentDictionary<string, HidDevice> devices = new ConcurrentDictionary<string, HidDevice>();

        /// <summary>
        /// The supported VID/PID list is fixed when the type first loads. Changes to the
        /// credentials provider need a restart to take effect.
        /// </summary>
        static HidDeviceCachedProvider()
        {
            supportedDevicesCredentials = HidDeviceCredentialsProvider.GetHidDeviceCredentials();
        }

        /// <summary>
        /// The device list read on each refresh: HidSharp's list of this machine's devices, or a
        /// list of stand-in devices where the devices are missing. Setting it drops the cached scan.
        /// </summary>
        public static DeviceList DeviceList
        {
            get
            {
                return deviceList;
            }

            set
            {
                deviceList = Watched(value);
                timestamp = DateTime.MinValue;
            }
        }

        /// <summary>
        /// A change the list tells of (a device come or gone) drops the cached scan too, so the
        /// arrival handlers that follow it see the devices as they are now.
        /// </summary>
        private static DeviceList Watched(DeviceList list)
        {
            list.Changed += (sender, e) => timestamp = DateTime.MinValue;
            return list;
        }

        /// <summary>
        /// The device list the program's configuration names ("HidDeviceList": a DeviceList type, such
        /// as a list of stand-in devices where the devices are missing), or null.
        /// </summary>
        private static DeviceList ConfiguredDeviceList()
        {
            var typeName = ConfigurationManager.AppSettings["HidDeviceList"];
            return typeName == null ? null : (DeviceList)Activator.CreateInstance(Type.GetType(typeName, true));
        }

        public static IEnumerable<HidDevice> GetDevices(int vid, int pid)
        {
            return GetDevices(new List<Tuple<int, int>> { new Tuple<int, int>(vid, pid) });
        }

        public static IEnumerable<HidDevice> GetDevices(List<Tuple<int, int>> credentials)
        {
            var result = new List<HidDevice>();

            // Double-checked refresh: only one caller re-enumerates, and others waiting on the
            // semaphore see the new timestamp and skip a second scan.
            if (DateTime.UtcNow - timestamp > TimeSpan.FromMilliseconds(validityPeriodMs))
            {
                internalSemaphore.Wait();

                try
                {
                    if (DateTime.UtcNow - timestamp > TimeSpan.FromMilliseconds(validityPeriodMs))
                    {
                        // Clear then refill leaves the dictionary briefly empty or partial. A
                        // concurrent reader that skips the lock can get fewer devices during that
                        // moment.
                        devices.Clear();
                        foreach (var item in GetSupportedDevices())
                        {
                            // Keyed by DevicePath, so a device reported twice by the enumeration
                            // appears once.
                            devices.AddOrUpdate(item.DevicePath, item, (oldkey, oldvalue) => item);
                        }

                        timestamp = DateTime.UtcNow;
                    }
                }
                finally
                {
                    internalSemaphore.Release();
                }
            }

            if (devices != null)
            {
                // Results follow the order of the credentials. A VID/PID pair listed twice adds
                // its devices twice, and an empty list gives an empty result.
                foreach (var item in credentials)
                {
                    result.AddRange(devices.Where(d => d.Value.VendorID == item.Item1 && d.Value.ProductID == item.Item2).Select(d => d.Value).ToList());
                }
            }

            return result;
        }

        /// <summary>
        /// Enumerates live devices without using the cache.
        /// </summary>
        public static IEnumerable<HidDevice> GetSupportedDevices()
        {
            return deviceList.GetHidDevices().Where(d => supportedDevicesCredentials.Any(c => c.Item1 == d.VendorID && c.Item2 == d.ProductID));
        }
    }
}
