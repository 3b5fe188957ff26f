/*
 * Collects AMD GPU readings for the sensor visitor. ReadAdapters holds a static lock, starts ADL
 * once per process, lists the adapter records, and keeps one present record per bus number.
 * ReadAdapter then turns each kept record into name, temperature, fan and load entries, numbered
 * 0, 1, 2 and so on in listing order. A failed read of one value leaves out only that entry. A
 * missing DLL is remembered, so later passes return an empty list without calling the library
 * again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization.Gpu;
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Module.DisplayAdapter.Amd
{
    /// <summary>
    /// Reads AMD display adapters through AMD's display library: name, temperature, fan speed and
    /// load of each GPU. Where the library is missing or does not start (as in a service session),
    /// it reports no adapter.
    /// </summary>
    public class AmdDisplayAdapterComponent : IDisplayAdapterComponent
    {
        #region Fields

        /// <summary>
        /// Static, like the flags below, because the library's state belongs to the process and
        /// every instance shares it.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Becomes true once Create succeeds and never goes back to false.
        /// </summary>
        private static bool initialized;

        /// <summary>
        /// Becomes true when the DLL or an entry point cannot be found; after that, Initialize
        /// stops trying.
        /// </summary>
        private static bool libraryMissing;

        private readonly GpuSerializationHelper serializationHelper = new GpuSerializationHelper("GPU");

        #endregion

        #region Public methods

        public Task Accept(ISensorVisitor visitor)
        {
            visitor.Visit(ReadAdapters().ToArray());
            return Task.FromResult(0);
        }

        #endregion

        #region Private methods

        private List<DeviceCommunicationData> ReadAdapters()
        {
            var result = new List<DeviceCommunicationData>();

            // The library is process-wide state, so one reader at a time.
            lock (locker)
            {
                if (!Initialize())
                {
                    return result;
                }

                // gpuIndex counts only the adapters that are kept, so indices have no gaps:
                // records on buses 1, 1 and 3 give GPUs 0 and 1.
                var gpuIndex = 0;
                var buses = new HashSet<int>();
                foreach (var info in GetAdapterInfos())
                {
                    // The library lists one entry per display output; a GPU is one bus number.
                    if (info.Present == 0 || !buses.Add(info.BusNumber))
                    {
                        continue;
                    }

                    // ReadAdapter is lazy, and AddRange enumerates it here, so its native calls
                    // also run inside the lock.
                    result.AddRange(ReadAdapter(info, gpuIndex++));
                }
            }

            return result;
        }

        private IEnumerable<DeviceCommunicationData> ReadAdapter(AdlNative.AdapterInfo info, int gpuIndex)
        {
            yield return serializationHelper.CreateDeviceNameData(info.AdapterName, gpuIndex);

            // Size is set to the struct's marshaled byte size before each call, as ADL expects of
            // these records.
            var temperature = new AdlNative.Temperature { Size = Marshal.SizeOf(typeof(AdlNative.Temperature)) };
            // For example, a reading of 52000 is reported as 52.0.
            if (AdlNative.ADL_Overdrive5_Temperature_Get(info.AdapterIndex, 0, ref temperature) == AdlNative.AdlOk)
            {
                // The library gives millidegrees.
                yield return serializationHelper.CreateData(temperature.Value / 1000f, CpuIdDeviceSensorType.Temperature, gpuIndex);
            }

            var fan = new AdlNative.FanSpeedValue { Size = Marshal.SizeOf(typeof(AdlNative.FanSpeedValue)), SpeedType = AdlNative.FanSpeedTypeRpm };
            if (AdlNative.ADL_Overdrive5_FanSpeed_Get(info.AdapterIndex, 0, ref fan) == AdlNative.AdlOk)
            {
                // Reported as returned, in RPM, because SpeedType requested RPM.
                yield return serializationHelper.CreateData(fan.FanSpeed, CpuIdDeviceSensorType.Fan, gpuIndex);
            }

            var activity = new AdlNative.PMActivity { Size = Marshal.SizeOf(typeof(AdlNative.PMActivity)) };
            if (AdlNative.ADL_Overdrive5_CurrentActivity_Get(info.AdapterIndex, ref activity) == AdlNative.AdlOk)
            {
                yield return serializationHelper.CreateData(activity.ActivityPercent, CpuIdDeviceSensorType.Load, gpuIndex);
            }
        }

        private static List<AdlNative.AdapterInfo> GetAdapterInfos()
        {
            var result = new List<AdlNative.AdapterInfo>();
            var count = 0;
            // If the count fails or is zero, an empty list is returned and no buffer is allocated.
            if (AdlNative.ADL_Adapter_NumberOfAdapters_Get(ref count) != AdlNative.AdlOk || count <= 0)
            {
                return result;
            }

            var size = Marshal.SizeOf(typeof(AdlNative.AdapterInfo));
            // One buffer holds count records, for example 3 × 1572 = 4716 bytes; PtrToStructure
            // copies the strings into managed memory, so freeing the buffer afterwards leaves the
            // result intact.
            var buffer = Marshal.AllocHGlobal(size * count);
            try
            {
                // If the library cannot fill the buffer, the list stays empty.
                if (AdlNative.ADL_Adapter_AdapterInfo_Get(buffer, size * count) == AdlNative.AdlOk)
                {
                    for (var i = 0; i < count; i++)
                    {
                        result.Add((AdlNative.AdapterInfo)Marshal.PtrToStructure(buffer + i * size, typeof(AdlNative.AdapterInfo)));
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

            return result;
        }

        private static bool Initialize()
        {
            // Once either flag is set, the cached result is returned without calling the library;
            // neither flag is ever reset.
            if (initialized || libraryMissing)
            {
                return initialized;
            }

            try
            {
                // A failed start (no AMD driver, or a session without display access) is tried
                // again on the next pass.
                initialized = AdlNative.ADL_Main_Control_Create(AdlNative.Malloc, 1) == AdlNative.AdlOk;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // A missing DLL or entry point counts as permanent: every later call returns false
                // without loading the library again.
                libraryMissing = true;
            }

            return initialized;
        }

        #endregion
    }
}
