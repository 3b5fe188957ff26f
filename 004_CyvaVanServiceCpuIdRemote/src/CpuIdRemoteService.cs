/*
 * Exposes hardware queries over WCF by forwarding each call to the static SdkProvider.Sdk. Most
 * operations go through Send, which returns a per-type undefined sentinel when the SDK is null or
 * throws. Calls with ref parameters use their own try/catch and return false or leave the refs as
 * they were. The byte-array SMBus write becomes a series of two-byte writes, each retried with a
 * delay. Release frees the SDK and then signals the cancel event shared with the creator.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using CyvaVan.Service.CpuIdRemote.Sdk;

namespace CyvaVan.Service.CpuIdRemote
{
    /// <summary>
    /// A single object serves every client, and with Multiple concurrency its calls may run at the
    /// same time on different threads; UseSynchronizationContext=false keeps calls off any captured
    /// context.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class CpuIdRemoteService : ICpuIdRemoteService
    {
        /// <summary>
        /// Sentinel for integer results that could not be read; unsigned types receive it with all
        /// bits set.
        /// </summary>
        public static int I_UNDEFINED_VALUE = -1;
        /// <summary>
        /// Sentinel for float and double results that could not be read.
        /// </summary>
        public static float F_UNDEFINED_VALUE = -1;

        /// <summary>
        /// Event passed in by the creator; Release sets it and then clears the field, so a second
        /// Release does not set it again.
        /// </summary>
        private ManualResetEvent cancelEvent;

        public ManualResetEvent CancelEvent
        {
            get
            {
                return cancelEvent;
            }

            set
            {
                cancelEvent = value;
            }
        }

        /// <summary>
        /// The flag goes to SdkProvider.Init before any operation can run; cancelEvent may be null,
        /// and Release then skips signalling.
        /// </summary>
        public CpuIdRemoteService(bool disableHddMonitoring, ManualResetEvent cancelEvent)
        {
            this.cancelEvent = cancelEvent;
            SdkProvider.Init(disableHddMonitoring);
        }

        /// <summary>
        /// The finalizer calls SdkProvider.Release again, even if Release already did.
        /// </summary>
        ~CpuIdRemoteService()
        {
            SdkProvider.Release();
        }

        /// <summary>
        /// The SDK is released before the event is set, so whoever waits on the event sees the SDK
        /// already freed.
        /// </summary>
        public void Release()
        {
            Console.WriteLine("Releasing...");
            SdkProvider.Release();

            if (cancelEvent != null)
            {
                cancelEvent.Set();
                cancelEvent = null;
            }
        }

        /// <summary>
        /// Recreates the SDK only when the flag changes: if monitoring is already disabled, a
        /// request to disable it does nothing.
        /// </summary>
        public void SetHddMonitoring(bool disableHddMonitoring)
        {
            if (SdkProvider.DisableHddMonitoring != disableHddMonitoring)
            {
                SdkProvider.Recreate(disableHddMonitoring);
            }
        }

        /// <summary>
        /// Through Send, a null SDK or an exception yields I_UNDEFINED_VALUE (-1) here, and null
        /// for the string-returning operations.
        /// </summary>
        public int GetDeviceClass(int deviceIndex) => Send(() => SdkProvider.Sdk.GetDeviceClass(deviceIndex));

        public string GetDeviceName(int deviceIndex) => Send(() => SdkProvider.Sdk.GetDeviceName(deviceIndex));

        public int GetDisplayAdapterID(int adapterIndex) => Send(() => SdkProvider.Sdk.GetDisplayAdapterID(adapterIndex));

        public string GetDisplayAdapterName(int adapterIndex) => Send(() => SdkProvider.Sdk.GetDisplayAdapterName(adapterIndex));

        public float GetMemoryCASLatency() => Send(() => SdkProvider.Sdk.GetMemoryCASLatency());

        public float GetMemoryClockFrequency() => Send(() => SdkProvider.Sdk.GetMemoryClockFrequency());

        public int GetMemoryCommandRate() => Send(() => SdkProvider.Sdk.GetMemoryCommandRate());

        public int GetMemoryRASPrecharge() => Send(() => SdkProvider.Sdk.GetMemoryRASPrecharge());

        public int GetMemoryRAStoCASDelay() => Send(() => SdkProvider.Sdk.GetMemoryRAStoCASDelay());

        /// <summary>
        /// Returns void, so a null SDK or a caught exception shows up only as the ref values left
        /// as the caller sent them.
        /// </summary>
        public void GetMemorySlotsConfig(ref int _nbslots, ref int _nbusedslots, ref long _slotmap, ref int _maxmodulesize)
        {
            try
            {
                if (SdkProvider.Sdk != null)
                {
                    SdkProvider.Sdk.GetMemorySlotsConfig(ref _nbslots, ref _nbusedslots, ref _slotmap, ref _maxmodulesize);
                }
            }
            catch (Exception e)
            {
                LogError(e);
            }
        }

        public int GetMemoryTRAS() => Send(() => SdkProvider.Sdk.GetMemoryTRAS());

        public string GetNorthBridgeModel() => Send(() => SdkProvider.Sdk.GetNorthBridgeModel());

        public int GetNumberOfDevices() => Send(() => SdkProvider.Sdk.GetNumberOfDevices());

        public int GetNumberOfDisplayAdapter() => Send(() => SdkProvider.Sdk.GetNumberOfDisplayAdapter());

        public int GetNumberOfSensors(int _device_index, int _sensor_class) => Send(() => SdkProvider.Sdk.GetNumberOfSensors(_device_index, _sensor_class));

        public int GetNumberOfSPDModules() => Send(() => SdkProvider.Sdk.GetNumberOfSPDModules());

        public string GetProcessorCodeName(int index) => Send(() => SdkProvider.Sdk.GetProcessorCodeName(index));

        /// <summary>
        /// Through Send, an undefined uint result is unchecked((uint)-1), which is 4294967295.
        /// </summary>
        public uint GetProcessorID(int index) => Send(() => SdkProvider.Sdk.GetProcessorID(index));

        /// <summary>
        /// Returns false both when the SDK is null and when it throws; the ref values are only
        /// written by the SDK call itself.
        /// </summary>
        public bool GetSensorInfos(int deviceIndex, int sensor_index, int sensorClass, ref int sensorId, ref string szName, ref int rawValue, ref float value, ref float minValue, ref float maxValue)
        {
            try
            {
                if (SdkProvider.Sdk != null)
                {
                    return SdkProvider.Sdk.GetSensorInfos(deviceIndex, sensor_index, sensorClass, ref sensorId, ref szName, ref rawValue, ref value, ref minValue, ref maxValue);
                }
            }
            catch (Exception e)
            {
                LogError(e);
            }

            return false;
        }

        public string GetSouthBridgeModel() => Send(() => SdkProvider.Sdk.GetSouthBridgeModel());

        public string GetSPDModuleManufacturer(int spdIndex) => Send(() => SdkProvider.Sdk.GetSPDModuleManufacturer(spdIndex));

        public string GetSPDModulePartNumber(int spdIndex) => Send(() => SdkProvider.Sdk.GetSPDModulePartNumber(spdIndex));

        public string GetSPDModuleSerialNumber(int spdIndex) => Send(() => SdkProvider.Sdk.GetSPDModuleSerialNumber(spdIndex));

        public bool ReadSMBus(int smbController, byte address, uint reg, ref byte pValue)
        {
            try
            {
                if (SdkProvider.Sdk != null)
                {
                    return SdkProvider.Sdk.ReadSMBus(smbController, address, reg, ref pValue);
                }
            }
            catch (Exception e)
            {
                LogError(e);
            }

            return false;
        }

        /// <summary>
        /// No try/catch here, so an SDK exception reaches the WCF caller instead of being logged.
        /// </summary>
        public void RefreshInformation()
        {
            if (SdkProvider.Sdk != null)
            {
                SdkProvider.Sdk.RefreshInformation();
            }
        }

        /// <summary>
        /// If the SDK is null, Send returns default(bool), which is false, so a missing SDK reads
        /// the same as a failed write.
        /// </summary>
        public bool WriteSMBus(int smbController, byte address, uint reg, byte value) => Send(() => SdkProvider.Sdk.WriteSMBus(smbController, address, reg, value));

        public bool WriteSMBusMixedBytes(int smbController, byte address, byte[] mixedData) => Send(() => SdkProvider.Sdk.WriteSMBusMixedBytes(smbController, address, mixedData));


        /// <summary>
        /// Writes each byte of data to the same register and stops at the first byte that fails. An
        /// empty array returns true, and a null array throws, is logged, and returns false.
        /// Example: data {0x10, 0x20}, retries 3: it sends [reg, 0x10] up to 3 times, then [reg,
        /// 0x20].
        /// </summary>
        public bool WriteSMBusWithRetries(int smbController, byte address, uint reg, byte[] data, int retries, int delay)
        {
            try
            {
                if (SdkProvider.Sdk != null)
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        // data[i] is a byte, so overload resolution picks the private single-byte
                        // method, not this one.
                        if (!WriteSMBusWithRetries(smbController, address, reg, data[i], retries, delay))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                LogError(e);
            }

            return false;

        }

        /// <summary>
        /// Makes up to retries attempts and waits delay ms after every failed one, including the
        /// last. With retries 0 or less, nothing is written and it returns false. Example: retries
        /// 3, delay 50 gives at most 3 writes and 150 ms of waiting.
        /// </summary>
        private bool WriteSMBusWithRetries(int smbController, byte address, uint register, byte value, int retries, int delay)
        {
            for (var attempt = 0; attempt < retries; attempt++)
            {
                if (WriteSMBusSafe(smbController, address, register, value))
                {
                    return true;
                }

                // Blocks the calling thread for the delay.
                Task.Delay(delay).GetAwaiter().GetResult();
            }

            return false;
        }

        /// <summary>
        /// Sends the register's low byte and then the value as one mixed write; for example,
        /// register 0x1A5 goes out as 0xA5. It does not check the SDK for null and depends on the
        /// caller's check.
        /// </summary>
        private bool WriteSMBusSafe(int smbController, byte address, uint register, byte value = byte.MinValue)
        {
            if (SdkProvider.Sdk.WriteSMBusMixedBytes(smbController, address, new[] { (byte)register, value }))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exceptions are logged and turned into the sentinel, so clients never receive a fault
        /// from these operations.
        /// </summary>
        private T Send<T>(Func<T> func)
        {
            try
            {
                if (SdkProvider.Sdk != null)
                {
                    return func();
                }

                Console.WriteLine("SDK is not initialized yet.");
                return GetUndefinedValue<T>();
            }
            catch (Exception e)
            {
                LogError(e);
            }

            return GetUndefinedValue<T>();
        }

        /// <summary>
        /// float and double map to -1; uint, ushort and byte map to all bits set (4294967295,
        /// 65535, 255); int, short and sbyte map to -1; every other type, such as bool or string,
        /// gets default (false or null).
        /// </summary>
        private T GetUndefinedValue<T>()
        {
            Type t = typeof(T);

            if (t == typeof(float) || t == typeof(double))
            {
                return (T)Convert.ChangeType(F_UNDEFINED_VALUE, t);
            }

            // Unsigned types carry -1 with all bits set (Convert.ChangeType would overflow).
            if (t == typeof(uint)) return (T)(object)unchecked((uint)I_UNDEFINED_VALUE);
            if (t == typeof(ushort)) return (T)(object)unchecked((ushort)I_UNDEFINED_VALUE);
            if (t == typeof(byte)) return (T)(object)unchecked((byte)I_UNDEFINED_VALUE);

            // After the early returns above, only int, short and sbyte reach this check.
            if (t == typeof(int) || t == typeof(uint) || t == typeof(short) || t == typeof(ushort) || t == typeof(sbyte) || t == typeof(byte))
            {
                return (T)Convert.ChangeType(I_UNDEFINED_VALUE, t);
            }

            return default(T);
        }


        /// <summary>
        /// Prints the full exception, with its stack trace, in red and then restores the console
        /// colour.
        /// </summary>
        private void LogError(Exception e)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(e.ToString());
            Console.ResetColor();
        }
    }
}
