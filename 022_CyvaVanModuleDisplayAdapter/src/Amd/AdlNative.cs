/*
 * Declares the entry points and structs of AMD's ADL library (atiadlxx.dll). Callers start the
 * library with an allocation callback, count the adapters, fill a native array of AdapterInfo
 * records, and then read the Overdrive5 temperature, fan speed and activity of each adapter. Every
 * call uses cdecl and returns an int status that is compared against AdlOk. The structs use
 * sequential layout to match the native records field for field, and callers set Size before
 * passing one by ref.
 */
using System;
using System.Runtime.InteropServices;

namespace CyvaVan.Module.DisplayAdapter.Amd
{
    /// <summary>
    /// The calls of AMD's display library (ADL) that the component makes.
    /// </summary>
    internal static class AdlNative
    {
        /// <summary>
        /// Status for success; callers treat any other value as a failed read and skip that value.
        /// </summary>
        public const int AdlOk = 0;
        /// <summary>
        /// Length of each inline string buffer in AdapterInfo; changing it changes the record size
        /// and shifts every field after the buffer.
        /// </summary>
        public const int MaxPath = 256;
        /// <summary>
        /// SpeedType that AmdDisplayAdapterComponent requests, so FanSpeed comes back in RPM.
        /// </summary>
        public const int FanSpeedTypeRpm = 2;

        private const string DllName = "atiadlxx.dll";

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr MallocCallback(int size);

        /// <summary>
        /// With CharSet.Ansi each ByValTStr is a 256-byte single-byte buffer, so a record is 9 ints
        /// and 6 buffers: 36 + 1536 = 1572 bytes. GetAdapterInfos steps through the native array by
        /// this size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct AdapterInfo
        {
            public int Size;
            public int AdapterIndex;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string UDID;
            public int BusNumber;
            public int DeviceNumber;
            public int FunctionNumber;
            public int VendorID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string AdapterName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string DisplayName;
            public int Present;
            public int Exist;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string DriverPath;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string DriverPathExt;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            public string PNPString;
            public int OSDisplayIndex;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct Temperature
        {
            public int Size;
            public int Value;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FanSpeedValue
        {
            public int Size;
            public int SpeedType;
            public int FanSpeed;
            public int Flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PMActivity
        {
            public int Size;
            public int EngineClock;
            public int MemoryClock;
            public int Vddc;
            public int ActivityPercent;
            public int CurrentPerformanceLevel;
            public int CurrentBusSpeed;
            public int CurrentBusLanes;
            public int MaximumBusLanes;
            public int Reserved;
        }

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADL_Main_Control_Create(MallocCallback callback, int enumConnectedAdapters);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADL_Adapter_NumberOfAdapters_Get(ref int numAdapters);

        /// <summary>
        /// info is memory the caller allocates, inputSize bytes long, with room for one AdapterInfo
        /// per adapter counted by ADL_Adapter_NumberOfAdapters_Get.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADL_Adapter_AdapterInfo_Get(IntPtr info, int inputSize);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADL_Overdrive5_Temperature_Get(int adapterIndex, int thermalControllerIndex, ref Temperature temperature);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADL_Overdrive5_FanSpeed_Get(int adapterIndex, int thermalControllerIndex, ref FanSpeedValue fanSpeed);

        /// <summary>
        /// Takes no thermal controller index, because activity is reported for the adapter as a
        /// whole.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ADL_Overdrive5_CurrentActivity_Get(int adapterIndex, ref PMActivity activity);

        /// <summary>
        /// ADL allocates its own results through this; kept in a field so the collector never
        /// frees the delegate while the library holds it.
        /// </summary>
        public static readonly MallocCallback Malloc = size => Marshal.AllocCoTaskMem(size);
    }
}
