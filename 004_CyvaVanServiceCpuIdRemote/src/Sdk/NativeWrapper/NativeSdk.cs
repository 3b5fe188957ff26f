using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper.API;
using CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper.Defaults;
 
namespace CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper
{
    /// <summary>
    /// SDKs API Provider
    /// </summary>
    partial class NativeSdk : ISdk
    {
        /// <summary>
        /// Defualt DLL name
        /// </summary>
        public const string dllFilename = "CpuIdWrapper64.dll";
        /// <summary>
        /// Default DLL bits
        /// </summary>
        public const string dllBitRate = "64-bit";
 
        /// <summary>
        /// Dll file neme
        /// </summary>
        public string DllFileName
        {
            // Fixed value used only for logging; it does not pick which library is loaded, because
            // that is set by the DllImport attributes of nativeApi.
            get
            {
                return dllFilename;
            }
        }
        /// <summary>
        /// Dll bit rate
        /// </summary>
        public string DllBitRate
        {
            get
            {
                return dllBitRate;
            }
        }
 
        //
        // These are overridden in order to set DLLSearchPath
        // 
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int AddDllDirectory([MarshalAs(UnmanagedType.LPWStr)] string path);
 
        /// <summary>
        /// Together with AddDllDirectory this makes the native library load from this assembly's
        /// folder instead of the default search path.
        /// </summary>
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool SetDefaultDllDirectories(uint directoryFlags);
 
        /// <summary>
        /// Reference to native implementation of SDK
        ///         
        /// </summary>
        protected INativeAPI nativeApi = new NativeAPIx64();
 
        /// <summary>
        /// Sensor and device class constants and the undefined-value checks are delegated to this
        /// object.
        /// </summary>
        readonly ISdkDefaults defaults = new NativeSdkDefaults();
 
        //
        // ISdk implementation
        //
        /// <summary>
        /// Sdk initialization.
        /// </summary>
        /// <returns>true - is ok, false - has error</returns>
        public bool CreateInstance(bool disableMonitoring)
        {
            try
            {
                // Any non-zero result counts as success. IsInitialized is queried only so it can
                // be logged.
                int init = nativeApi.Init(disableMonitoring);
                Log("Init({0}) = {1}, IsInitialized = {2}", disableMonitoring, init, nativeApi.IsInitialized() == 1);
 
                return init != 0 ? true : false;
            }
            catch (Exception e)
            {
                Log("Cannot initialize SDK library. {0}", e);
                return false;
            }
        }
        /// <summary>
        /// SDK termination
        /// The method must be called manually for the sake of compatibility.
        /// It just calls the Release() method
        /// </summary>
        public void DestroyInstance()
        {
            // Calls the same native release as Release, so a caller must not call both, or the
            // library is released twice.
            Release();
        }
        /// <summary>
        /// Release Cpu as well as inner buffers.
        /// </summary>
        public void Release()
        {
            try
            {
                nativeApi.Release();
            }
            catch (Exception e)
            {
                Log("Release() got an exception {0}", e.ToString());
            }
        }
        /// <summary>
        /// Dummy method
        /// </summary>
        public void Close()
        {
            //
            // Do nothing. Typically for managed implementation,
            // but in this case we don't keep any reference to system resources.
            //
        }
 
        /// <summary> 
        /// Refresh sensors information. Call before requesting GetVcoreTemperature(),
        /// GetCoreTemperature() etc... 
        /// NOTE: Not all proccessors supports data refreshing. 
        /// </summary>
        public void RefreshInformation()
        {
            try
            {
                // The method id is a decimal string; invoke encodes it before passing it to the
                // library.
                invoke("15345");
            }
            catch (Exception e)
            {
                Log("RefreshInformation() got an exception {0}", e.ToString());
            }
        }
 
        /// <summary>
        /// Invokes only sdk methods with no parameter and no need to read control values.
        /// </summary>
        /// <param name="entryPoint">a valid entry point - method id</param>
        void invoke(string entryPoint)
        {
            // A default control is enough here because none of its result fields are read.
            NativeControl ctrl = new NativeControl();
            invoke(entryPoint, ref ctrl);
        }
 
        /// <summary>
        /// Encodes selector and binds the encoded selector to IntPtr.
        /// The memory is released after the call.
        /// </summary>
        /// <param name="entryPoint">a valid sdk entry point - method id.</param>
        /// <param name="ctrl">control structure.</param>
        void invoke(string entryPoint, ref NativeControl ctrl)
        {
            // The id is converted to ASCII bytes and then encoded in place, so id.Length after
            // encoding is still the byte count passed as the size.
            byte[] id = Encoding.ASCII.GetBytes(entryPoint);
            IntPtr cid = getIntPtr(ref id);
            try
            {
                nativeApi.Invoke(cid, id.Length, ref ctrl);
            }
            finally
            {
                // The selector buffer is freed even if the native call throws.
                Marshal.FreeHGlobal(cid);
            }
        }
 
        #region Cool encryption
        /// <summary>
        /// Encodes selector with simple xor algo
        /// byte must be in format of one 'char' type.
        /// </summary>
        /// <param name="selector">a valid sdk entry point - method id.</param>
        /// <param name="xorKey">some key.</param>
        static void xor(ref byte[] selector, byte xorKey)
        {
            int length = selector.Length;
 
            for (int i = 0; i < length; ++i)
            {
                // Applying XOR with the same key twice restores the input, so the order and keys
                // in encode must match what the library expects.
                selector[i] = (byte)(selector[i] ^ xorKey);
            }
        }
 
        /// <summary>
        /// Encodes selector with simple xor algo
        /// byte must be in format of one 'char' type.
        /// </summary>
        /// <param name="selector">a valid sdk entry point - method id.</param>
        /// <param name="xorKey">some key.</param>
        static void xor(ref byte[] selector, byte[] xorKey)
        {
            int length = selector.Length;
            int xorIndex = 0;
            int xorlength = xorKey.Length;
 
            for (int i = 0; i < length; ++i)
            {
                selector[i] = (byte)(selector[i] ^ xorKey[xorIndex]);
 
                // Cycles the key: with a 3-byte key, selector byte 4 uses key byte 0 again.
                if (++xorIndex == xorlength)
                    xorIndex = 0;
            }
        }
 
        /// <summary>
        /// Encodes cpuid method Ids.
        /// </summary>
        static void encode(ref byte[] selector)
        {
            byte[] v1 = Encoding.ASCII.GetBytes("CpuidWrapper");
            byte[] v2 = Encoding.ASCII.GetBytes("cpuidsdk");
            // The local hour takes part in the encoding, so the library has to derive the same
            // hour; a call made across an hour boundary can be encoded with a different hour than
            // the one the library uses.
            byte hour = (byte)(DateTime.Now.Hour);
            xor(ref selector, hour);
            xor(ref selector, v2);
            // The order is hour byte, then v2, then v1. XOR is commutative, so reordering gives
            // the same bytes, but the set of keys must stay the same.
            xor(ref selector, v1);
        }
 
        /// <summary>
        /// IntPtr is conventional kind of memory pointer
        /// Encode ID
        /// </summary>
        /// <param name="id">control structure.</param>
        /// <returns>encoded ID as an IntPtr.</returns>
        static IntPtr getIntPtr(ref byte[] id)
        {
            encode(ref id);
 
            // Unmanaged copy of the encoded bytes. The caller must free it with FreeHGlobal.
            IntPtr selector = Marshal.AllocHGlobal(id.Length);
            Marshal.Copy(id, 0, selector, id.Length);
 
            return selector;
        }
 
        #endregion
 
        /// <summary>
        /// Initializes an instance of NativeSdk class with default dll
        /// </summary>
        /// <returns>an inistance of NativeSdk.</returns>
        internal static ISdk InitializeInstance(bool disableMonitoring)
        {
            NativeSdk sdk = new NativeSdk();
            // CodeBase is a URI; LocalPath turns it into a file path, so the folder is where this
            // assembly lives, not the working directory.
            string exeLocation = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
            string folder = Path.GetDirectoryName(exeLocation);
            // Must run before CreateInstance because the first native call is what loads the
            // library.
            SetDefaultDllDirectory(folder);
 
            bool success = sdk.CreateInstance(disableMonitoring);
 
            if (success)
            {
                Log("Using of {0} SDK ({1})", sdk.DllBitRate, sdk.DllFileName);
                return sdk;
            }
 
            Log("Cannot initialize SDK library.");
            return null;
        }
 
        private static void Log(string message, params object[] args)
        {
            Log(string.Format(message, args));
        }
 
        private static void Log(string message)
        {
            Console.WriteLine(message);
        }
 
        private static void SetDefaultDllDirectory(string dllPath)
        {
            try
            {
                // Path Windows 7 to add DLL path
                // SEE ALSO: https://msdn.microsoft.com/en-us/library/windows/desktop/ms684175%28v=vs.85%29.aspx
                SetDefaultDllDirectories(0xC00);
                // 0xC00 combines the application-directory, user-directories and System32 search
                // flags, so directories added by AddDllDirectory are searched.
                AddDllDirectory(dllPath);
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
                // No kernel32 to set the search path with (or an old one without these functions)
                // Path Windows XP/Vista (unlikely)
                const string pathVarName = "PATH";
                // Fallback when these kernel32 functions are not exported: the folder is prepended
                // to this process's PATH, and only once.
                var oldPathVarValue = Environment.GetEnvironmentVariable(pathVarName);
                if (!oldPathVarValue.Contains(dllPath))
                {
                    Environment.SetEnvironmentVariable(pathVarName, dllPath + ";" + oldPathVarValue, EnvironmentVariableTarget.Process);
                }
            }
        }
 
 
        #region ISDKs Methods Implementation
 
        /// <summary>
        /// Reads from device
        /// </summary>
        /// <param name="_index"></param>
        /// <param name="_address"></param>
        /// <param name="_reg"></param>
        /// <param name="_pValue"></param>
        /// <returns></returns>
        public bool m424213(int _index, byte _address, uint _reg, ref byte _pValue)
        {
            // One byte of unmanaged memory receives the value read. It is read back only when the
            // call reports success.
            IntPtr cValue = Marshal.AllocHGlobal(1);
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index,
                ui8_control1 = _address,
                i_control2 = (int)_reg,
                buffer = cValue
            };
 
            invoke("424213", ref ctrl);
            if (ctrl.i_res != 0)
            {
                _pValue = Marshal.ReadByte(cValue);
            }
            Marshal.FreeHGlobal(cValue);
            // Non-zero i_res means success; _pValue is left unchanged on failure.
            return ctrl.i_res != 0;
        }
 
        /// <summary>
        /// Writes to device
        /// </summary>
        /// <param name="_index"></param>
        /// <param name="_address"></param>
        /// <param name="_reg"></param>
        /// <param name="_value"></param>
        /// <returns></returns>
        public bool m142434(int _index, byte _address, uint _reg, byte _value)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index,
                ui8_control1 = _address,
                i_control2 = (int)_reg,
                ui8_control2 = _value
            };
 
            invoke("142434", ref ctrl);
            return ctrl.i_res != 0;
        }
 
        public bool m5723(int _index, byte _address, byte[] _mixedData)
        {
            // The data is copied to unmanaged memory for the call. i_control2 is half the byte
            // count, so a 6-byte array passes a count of 3.
            IntPtr cMixedData = Marshal.AllocHGlobal(_mixedData.Length);
            Marshal.Copy(_mixedData, 0, cMixedData, _mixedData.Length);
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index,
                ui8_control1 = _address,
                buffer = cMixedData,
                i_control2 = _mixedData.Length / 2
            };
 
            invoke("5723", ref ctrl);
 
            //
            // Frees data
            //
            Marshal.FreeHGlobal(cMixedData);
            return ctrl.i_res != 0;
        }
 
        /// <summary>
        /// Get device class
        /// </summary>
        /// <param name="_index"></param>
        /// <returns></returns>
        public int m746(int _index, int _class)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index,
                i_control2 = _class
            };
 
            invoke("746", ref ctrl);
            // The result comes from the 64-bit field l_res and is narrowed to int.
            return (int)ctrl.l_res;
        }
 
        public bool m45623(int _index, int _address, int _class, ref int _id, ref string _szName, ref int _raw_value, ref float _value, ref float _min_value, ref float _max_value)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index,
                i_control2 = _address,
                i_control3 = _class
            };
 
            invoke("45623", ref ctrl);
 
            // The outputs are written only when b_res is true; otherwise the ref arguments keep
            // the caller's values.
            if (ctrl.b_res)
            {
                _id = ctrl.i_control4;
                _raw_value = ctrl.i_control5;
                _value = ctrl.f_control1;
                _min_value = ctrl.f_control2;
                _max_value = ctrl.f_control3;
                // The name arrives as a BSTR owned by the caller. It is read as ANSI and then
                // freed here, so the pointer must not be used again.
                _szName = Marshal.PtrToStringAnsi(ctrl.sw_control1);
                Marshal.FreeBSTR(ctrl.sw_control1);
            }
 
            return ctrl.b_res;
        }
 
 
        /// <summary>
        /// Collects processor description
        /// </summary>
        /// <returns></returns>
        public string m778334()
        {
            NativeControl ctrl = new NativeControl();
            invoke("778334", ref ctrl);
            // sw_res is read as an ANSI string and freed as a BSTR; every string getter below
            // follows this same read-then-free pattern.
            string value = Marshal.PtrToStringAnsi(ctrl.sw_res);
            Marshal.FreeBSTR(ctrl.sw_res);
            return value;
        }
 
        /// <summary>
        /// Collects vendor name
        /// </summary>
        /// <returns></returns>
        public string m543935()
        {
            NativeControl ctrl = new NativeControl();
            invoke("543935", ref ctrl);
            string value = Marshal.PtrToStringAnsi(ctrl.sw_res);
            Marshal.FreeBSTR(ctrl.sw_res);
            return value;
        }
 
        /// <summary>
        /// Collects description of memory slots and module parameters
        /// </summary>
        /// <returns></returns>
        public void m174089(ref int _nbslots, ref int _nbusedslots, ref long _slotmap, ref int _maxmodulesize)
        {
            NativeControl ctrl = new NativeControl();
            invoke("174089", ref ctrl);
 
            _nbslots = ctrl.i_control1;
            _nbusedslots = ctrl.i_control2;
            int slot0 = ctrl.i_control3;
            int slot32Hi = ctrl.i_control4;
            // The low half fills bits 0..31, the high half bits 32..63.
            _slotmap = (uint)slot0 | ((long)slot32Hi << 32);
            _maxmodulesize = ctrl.i_control5;
        }
 
        /// <summary>
        /// Collects description of memory slots and module parameters
        /// </summary>
        /// <param name="_index"></param>
        /// <returns></returns>
        public int m918271(int _index)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index
            };
 
            invoke("918271", ref ctrl);
 
            return ctrl.i_res;
        }
 
        /// <summary>
        /// Collects description of memory slots and module parameters
        /// </summary>
        /// <param name="_index"></param>
        /// <returns></returns>
        public string m129451(int _index)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index
            };
            invoke("129451", ref ctrl);
            string value = Marshal.PtrToStringAnsi(ctrl.sw_res);
            Marshal.FreeBSTR(ctrl.sw_res);
 
            return value;
        }
 
        /// <summary>
        /// Gets processor count
        /// </summary>
        /// <returns></returns>
        public int m2057892()
        {
            NativeControl ctrl = new NativeControl();
            invoke("2057892", ref ctrl);
            return ctrl.i_res;
        }
 
        /// <summary>
        /// Gets drive count
        /// </summary>
        /// <returns></returns>
        public int m722385()
        {
            NativeControl ctrl = new NativeControl();
            invoke("722385", ref ctrl);
            return ctrl.i_res;
        }
 
        /// <summary>
        /// Gets drive dessription
        /// </summary>
        /// <returns></returns>
        public string m323478(int _index)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index
            };
            invoke("323478", ref ctrl);
            string value = Marshal.PtrToStringAnsi(ctrl.sw_res);
            Marshal.FreeBSTR(ctrl.sw_res);
 
            return value;
        }
 
        /// <summary>
        /// Gets drive dessription
        /// </summary>
        /// <returns></returns>
        public string m423837(int _index)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index
            };
            invoke("423837", ref ctrl);
            string value = Marshal.PtrToStringAnsi(ctrl.sw_res);
            Marshal.FreeBSTR(ctrl.sw_res);
 
            return value;
        }
 
        /// <summary>
        /// Gets drive dessription
        /// </summary>
        /// <returns></returns>
        public string m329546(int _index)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index
            };
            invoke("329546", ref ctrl);
            string value = Marshal.PtrToStringAnsi(ctrl.sw_res);
            Marshal.FreeBSTR(ctrl.sw_res);
 
            return value;
        }
 
        /// <summary>
        /// Gets mainboard classes count
        /// </summary>
        /// <returns></returns>
        public int m723812()
        {
            NativeControl ctrl = new NativeControl();
            invoke("723812", ref ctrl);
            return ctrl.i_res;
        }
 
        /// <summary>
        /// Gets mainboard class
        /// </summary>
        /// <param name="_index"></param>
        /// <returns></returns>
        public int m478439(int _index)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index
            };
            invoke("478439", ref ctrl);
            return ctrl.i_res;
        }
 
        /// <summary>
        /// Gets mainboard name
        /// </summary>
        /// <returns></returns>
        public string m348641(int _index)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index
            };
            invoke("348641", ref ctrl);
            string value = Marshal.PtrToStringAnsi(ctrl.sw_res);
            Marshal.FreeBSTR(ctrl.sw_res);
 
            return value;
        }
 
        /// <summary>
        /// Gets mainboard name
        /// </summary>
        /// <returns></returns>
        public string m586790(int _index)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index
            };
            invoke("586790", ref ctrl);
            string value = Marshal.PtrToStringAnsi(ctrl.sw_res);
            Marshal.FreeBSTR(ctrl.sw_res);
 
            return value;
        }
 
        /// <summary>
        /// Gets mainboard name
        /// </summary>
        /// <returns></returns>
        public uint m567593(int _index)
        {
            NativeControl ctrl = new NativeControl()
            {
                i_control1 = _index
            };
            invoke("567593", ref ctrl);
            // Unlike the other getters this one reads the unsigned result field ui_res.
            return ctrl.ui_res;
        }
 
        /// <summary>
        /// TJ Max temperature
        /// </summary>
        /// <returns></returns>
        public float m123331()
        {
            NativeControl ctrl = new NativeControl();
            invoke("123331", ref ctrl);
            // Float results come from f_res. Callers can use IsDefined to tell whether a value was
            // actually reported.
            return ctrl.f_res;
        }
 
        /// <summary>
        /// Gets Vcore
        /// </summary>
        /// <returns></returns>
        public float m572128()
        {
            NativeControl ctrl = new NativeControl();
            invoke("572128", ref ctrl);
            return ctrl.f_res;
        }
 
        /// <summary>
        /// Is CpuIdSDK dll has been initialized
        /// </summary>
        /// <returns></returns>
        public int m633486()
        {
            NativeControl ctrl = new NativeControl();
            invoke("633486", ref ctrl);
            return ctrl.i_res;
        }
 
        /// <summary>
        /// Checks if motherboard is slave
        /// </summary>
        /// <returns></returns>
        public int m913742()
        {
            NativeControl ctrl = new NativeControl();
            invoke("913742", ref ctrl);
            return ctrl.i_res;
        }
 
        /// <summary>
        /// Checks if HDD sensor has been created
        /// </summary>
        /// <returns></returns>
        public int m275892()
        {
            NativeControl ctrl = new NativeControl();
            invoke("275892", ref ctrl);
            return ctrl.i_res;
        }
 
        /// <summary>
        /// Returns processor classes amount
        /// </summary>
        /// <returns></returns>
        public int m493752()
        {
            NativeControl ctrl = new NativeControl();
            invoke("493752", ref ctrl);
            return ctrl.i_res;
        }
 
        /// <summary>
        /// Some classes describe processor, some classes describe other devices.
        /// Sensor is attached to device. So sensor receives device class when created.  
        /// </summary>
        /// <returns></returns>
        public int SensorClassFan
        {
            // The sensor and device class values come from NativeSdkDefaults and are passed to
            // methods such as m746 and m45623 as class arguments.
            get
            {
                return defaults.SensorClassFan;
            }
        }
        public int SensorClassFanPwm
        {
            get
            {
                return defaults.SensorClassFanPwm;
            }
        }
        public int SensorClassTemperature
        {
            get
            {
                return defaults.SensorClassTemperature;
            }
        }
        public int SensorClassVoltage
        {
            get
            {
                return defaults.SensorClassVoltage;
            }
        }
        public int SensorClassUtilization
        {
            get
            {
                return defaults.SensorClassUtilization;
            }
        }
        public int SensorClassLevel
        {
            get
            {
                return defaults.SensorClassLevel;
            }
        }
 
        /// <summary>
        /// Device types
        /// </summary>
        public uint ClassDeviceProcessor
        {
            get
            {
                return defaults.ClassDeviceProcessor;
            }
        }
        public uint ClassDeviceDrive
        {
            get
            {
                return defaults.ClassDeviceDrive;
            }
        }
        public uint ClassDeviceMainboard
        {
            get
            {
                return defaults.ClassDeviceMainboard;
            }
        }
        public uint ClassDeviceBattery
        {
            get
            {
                return defaults.ClassDeviceBattery;
            }
        }
        public uint ClassDeviceDisplayAdapter
        {
            get
            {
                return defaults.ClassDeviceDisplayAdapter;
            }
        }
        public uint ClassDeviceMemoryModule
        {
            get
            {
                return defaults.ClassDeviceMemoryModule;
            }
        }
        #endregion
 
        #region IDefaults implementation
 
        /// <summary>
        /// These overloads forward to the defaults object, which decides which values count as
        /// unset for each numeric type.
        /// </summary>
        public bool IsDefined(float value)
        {
            return defaults.IsDefined(value);
        }
 
        public bool IsDefined(double value)
        {
            return defaults.IsDefined(value);
        }
 
        public bool IsDefined(int value)
        {
            return defaults.IsDefined(value);
        }
 
        public bool IsDefined(uint value)
        {
            return defaults.IsDefined(value);
        }
 
        public bool IsDefined(short value)
        {
            return defaults.IsDefined(value);
        }
 
        public bool IsDefined(ushort value)
        {
            return defaults.IsDefined(value);
        }
 
        public bool IsDefined(sbyte value)
        {
            return defaults.IsDefined(value);
        }
 
        public bool IsDefined(byte value)
        {
            return defaults.IsDefined(value);
        }
 
        #endregion
    }
}
