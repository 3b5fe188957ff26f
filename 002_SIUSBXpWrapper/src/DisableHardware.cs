/*
 * Restarts Windows devices by disabling and then re-enabling them through the SetupAPI, choosing
 * them by an exact match of their device instance ID against the given string. RestartDevices
 * opens a device information set for all classes, and GetDeviceData lazily walks it and yields a
 * DeviceData wrapper for each match. Each wrapper attaches a property-change request to its
 * element and applies it. Every wrapper shares the set's handle, so all of them must finish before
 * RestartDevices destroys the set in its finally block. Failures come back as DisableDeviceResult
 * values, not exceptions.
 */
namespace SiUSBXpWrapper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using CyvaVan.Common.Shared.Extensions;
    using CyvaVan.Common.Shared.Logger;

    /// <summary>
    /// Keeps no state between calls except the logger; every SetupAPI handle lives only within one
    /// RestartDevices call.
    /// </summary>
    internal static class DisableHardware
    {
        #region Consts

        /// <summary>
        /// Installer function code put in the class-install header so SetupDiSetClassInstallParams
        /// treats the parameters as a property-change request.
        /// </summary>
        private const uint DIF_PROPERTYCHANGE = 0x00000012;
        /// <summary>
        /// DisableDevice picks this or DICS_DISABLE as StateChange from its bool argument.
        /// </summary>
        private const uint DICS_ENABLE = 0x00000001;
        private const uint DICS_DISABLE = 0x00000002;
        /// <summary>
        /// Scope value that applies the state change to all hardware profiles instead of one.
        /// </summary>
        private const uint DICS_FLAG_GLOBAL = 1;
        /// <summary>
        /// Makes SetupDiGetClassDevsW list devices of every class, so the empty class GUID passed
        /// with it does not filter.
        /// </summary>
        private const uint DIGCF_ALLCLASSES = 0x00000004;
        private const uint DIGCF_PRESENT = 0x00000002;
        private const uint ERROR_INVALID_DATA = 13;
        /// <summary>
        /// Last-error code that ends the enumeration loop in GetDeviceData.
        /// </summary>
        private const uint ERROR_NO_MORE_ITEMS = 259;
        /// <summary>
        /// Last-error code that makes GetDeviceData grow its instance-ID buffer and retry.
        /// </summary>
        private const uint ERROR_INSUFFICIENT_BUFFER = 122;
        private const uint ERROR_ELEMENT_NOT_FOUND = 1168;
        
        #endregion Consts

        #region Fields

        /// <summary>
        /// DisableHardwareCountHelper and DisableHardwareHelper create their loggers under this
        /// same type.
        /// </summary>
        private static ILog logger = typeof(DisableHardware).CreateLogger();

        #endregion Fields

        #region Methods

        /// <summary>
        /// Returns a device information set handle that must be released with
        /// SetupDiDestroyDeviceInfoList; SetLastError lets Marshal.GetLastWin32Error read each
        /// call's error code.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern IntPtr SetupDiGetClassDevsW(
            [In] ref Guid ClassGuid,
            [MarshalAs(UnmanagedType.LPWStr)] string Enumerator,
            IntPtr parent,
            uint flags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiDestroyDeviceInfoList(IntPtr handle);

        /// <summary>
        /// Fills deviceInfoData for the element at memberIndex; once the index passes the last
        /// element, the last error becomes ERROR_NO_MORE_ITEMS.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiEnumDeviceInfo(
            IntPtr deviceInfoSet,
            uint memberIndex,
            out SP_DEVINFO_DATA deviceInfoData);

        /// <summary>
        /// ClassInstallParamsSize must be the size of the whole SP_PROPCHANGE_PARAMS, while the
        /// header inside it holds only the header's own size.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiSetClassInstallParams(
            IntPtr deviceInfoSet,
            [In] ref SP_DEVINFO_DATA deviceInfoData,
            [In] ref SP_PROPCHANGE_PARAMS classInstallParams,
            uint ClassInstallParamsSize);

        /// <summary>
        /// Applies the parameters stored by SetupDiSetClassInstallParams, so it must be called
        /// after that call for the same element.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern bool SetupDiChangeState(IntPtr deviceInfoSet, [In] ref SP_DEVINFO_DATA deviceInfoData);

        /// <summary>
        /// Writes the instance ID into the builder; when the buffer is too small it fails with
        /// ERROR_INSUFFICIENT_BUFFER and reports the needed length in RequiredSize.
        /// </summary>
        [DllImport("setupapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetupDiGetDeviceInstanceId(
            IntPtr DeviceInfoSet,
            [In] ref SP_DEVINFO_DATA DeviceInfoData,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder DeviceInstanceId,
            uint PropertyBufferSize,
            [Out][In] ref uint RequiredSize);

        /// <summary>
        /// Returns Success only if every matching device was both disabled and enabled;
        /// DeviceNotFound if none matched, OneOfDevicesFailed if any step failed, InitialSetupError
        /// if opening the set reported an error, UnknownError on any exception.
        /// </summary>
        internal static DisableDeviceResult RestartDevices(string devicePath)
        {
            var info = IntPtr.Zero;
            // An empty GUID together with DIGCF_ALLCLASSES asks for devices of every class.
            var classGuid = Guid.Empty;

            try
            {
                info = SetupDiGetClassDevsW(
                    ref classGuid,
                    null,
                    IntPtr.Zero,
                    DIGCF_ALLCLASSES);

                // Failure is judged by the thread's last Win32 error, not by the returned handle;
                // a nonzero code stops the method before any enumeration.
                if (Marshal.GetLastWin32Error() != 0)
                {
                    logger.Error($"Restart of device({devicePath}). Initial fails");
                    return DisableDeviceResult.InitialSetupError;
                }

                // ToList runs the lazy enumeration now, while info is still open, and gives a
                // fixed list for the count check and the indexed loop.
                var deviceDataList = GetDeviceData(info, devicePath).ToList();

                if (deviceDataList.Count == 0)
                {
                    return DisableDeviceResult.DeviceNotFound;
                }

                var deviceDataResult = DisableDeviceResult.Success;
                for (var i = 0; i < deviceDataList.Count; i++)
                {
                    logger.Error($"Restart of device({devicePath}). Device #{i + 1} of {deviceDataList.Count}");
                    // Both calls always run, so a device is asked to re-enable even if disabling
                    // it failed. Example: with two matches where the second fails to enable, the
                    // first is still restarted and the result is OneOfDevicesFailed.
                    var disableDeviceResult = deviceDataList[i].Disable(true);
                    var enableDeviceResult = deviceDataList[i].Disable(false);
                    if (disableDeviceResult != DisableDeviceResult.Success
                        || enableDeviceResult != DisableDeviceResult.Success)
                    {
                        deviceDataResult = DisableDeviceResult.OneOfDevicesFailed;
                    }
                }

                return deviceDataResult;
            }
            catch (Exception)
            {
                logger.Error($"Restart of device({devicePath}). Unknown fail");
                return DisableDeviceResult.UnknownError;
            }
            finally
            {
                // Destroyed only after every DeviceData wrapper is done, since they all use this
                // same handle.
                if (info != IntPtr.Zero)
                {
                    SetupDiDestroyDeviceInfoList(info);
                }
            }
        }

        /// <summary>
        /// Iterator that walks set indexes from 0 until ERROR_NO_MORE_ITEMS. It skips elements
        /// whose enumeration reports another error, and reads each instance ID, growing the buffer
        /// once if needed. It yields only IDs equal to devicePath by case-sensitive ordinal
        /// comparison. Because it is lazy, the info handle must stay open for as long as the
        /// sequence is being read.
        /// </summary>
        private static IEnumerable<DeviceData> GetDeviceData(IntPtr info, string devicePath)
        {
            var memberIndex = (uint)0;
            while (true)
            {
                var deviceData = new SP_DEVINFO_DATA();
                // SetupAPI requires cbSize to equal the structure size before it fills the
                // element.
                deviceData.cbSize = (uint)Marshal.SizeOf(deviceData);

                // A one-character buffer holds only the terminator, so any non-empty ID fails the
                // first call; that call serves to learn the needed length in nSize.
                var nDevice = new StringBuilder(1);
                uint nSize = 0;

                var rev = SetupDiEnumDeviceInfo(
                            info,
                            memberIndex,
                            out deviceData);

                // The end of the set is detected from the last error, not from the returned bool.
                if (Marshal.GetLastWin32Error() == ERROR_NO_MORE_ITEMS)
                {
                    break;
                }

                // Any other error skips this index and moves on to the next.
                var lastError = Marshal.GetLastWin32Error();
                if (lastError != 0)
                {
                    memberIndex++;
                    continue;
                }

                var getInstIdRet = SetupDiGetDeviceInstanceId(
                    info,
                    ref deviceData,
                    nDevice,
                    (uint)nDevice.Capacity,
                    ref nSize);

                if (!getInstIdRet
                    && Marshal.GetLastWin32Error() == ERROR_INSUFFICIENT_BUFFER)
                {
                    // The buffer is grown to the reported size and the call is retried once; if
                    // the retry also fails, getInstIdRet stays false and the device is skipped.
                    nDevice.Capacity = (int)nSize;
                    getInstIdRet = SetupDiGetDeviceInstanceId(
                        info,
                        ref deviceData,
                        nDevice,
                        (uint)nDevice.Capacity,
                        ref nSize);
                }

                if (getInstIdRet
                    && nDevice.ToString() == devicePath)
                {
                    // The wrapper keeps the same info handle, so it is usable only until
                    // RestartDevices destroys the set.
                    yield return new DeviceData(info, deviceData, devicePath);
                }

                memberIndex++;
            }
        }

        /// <summary>
        /// Enables the device only if disabling succeeded, and returns the first failing result;
        /// this differs from the loop in RestartDevices, which always runs both steps.
        /// </summary>
        private static DisableDeviceResult RestartDevice(DeviceData deviceData)
        {
            var disableDeviceResult = deviceData.Disable(true);

            if (disableDeviceResult == DisableDeviceResult.Success)
            {
                disableDeviceResult = deviceData.Disable(false);
            }

            return disableDeviceResult;
        }

        #endregion Methods

        #region Nested Classes

        /// <summary>
        /// Header that starts SP_PROPCHANGE_PARAMS; its cbSize is the size of the header alone.
        /// </summary>
        private struct SP_CLASSINSTALL_HEADER
        {
            public uint cbSize;
            public uint InstallFunction;
        }

        /// <summary>
        /// Mirrors the native SP_DEVINFO_DATA; field order and types must keep the native layout
        /// because it is passed by reference to SetupAPI.
        /// </summary>
        private struct SP_DEVINFO_DATA
        {
            public uint cbSize;
            public Guid classGuid;
            public uint devInst;
            public IntPtr reserved;
        }

        /// <summary>
        /// Passed by reference to SetupDiSetClassInstallParams, so its layout must match the native
        /// structure, header first.
        /// </summary>
        private struct SP_PROPCHANGE_PARAMS
        {
            public SP_CLASSINSTALL_HEADER ClassInstallHeader;
            public uint StateChange;
            public uint Scope;
            public uint HwProfile;
        }

        /// <summary>
        /// Pairs one device element with the information set that owns it; the set handle is
        /// borrowed, and RestartDevices releases it.
        /// </summary>
        private class DeviceData
        {
            #region Constructors

            public DeviceData(IntPtr info, SP_DEVINFO_DATA devdata, string devicePath)
            {
                this.Info = info;
                this.DevData = devdata;
                this.DevicePath = devicePath;
            }

            #endregion Constructors

            #region Properties

            public IntPtr Info { get; private set; }

            public SP_DEVINFO_DATA DevData { get; private set; }

            public string DevicePath { get; private set; }

            #endregion Properties

            #region Methods

            /// <summary>
            /// True disables the device and false enables it.
            /// </summary>
            public DisableDeviceResult Disable(bool disable)
            {
                return DisableDevice(this.Info, disable, this.DevicePath, this.DevData);
            }

            private static DisableDeviceResult DisableDevice(
                IntPtr info,
                bool disable,
                string devicePath,
                SP_DEVINFO_DATA dd)
            {
                // The native calls take this copy by reference, so anything they write back stays
                // local to this call.
                var devInfoData = dd;
                var actionStr = disable ? "Disabling" : "Enabling";
                logger.Error($"Restart of device({devicePath}). {actionStr}...");

                var classInstallParams = new SP_CLASSINSTALL_HEADER();
                // The header's cbSize counts only SP_CLASSINSTALL_HEADER, as SetupAPI expects, not
                // the enclosing parameters.
                classInstallParams.cbSize = (uint)Marshal.SizeOf(classInstallParams);
                classInstallParams.InstallFunction = DIF_PROPERTYCHANGE;

                SP_PROPCHANGE_PARAMS propChangeParams = new SP_PROPCHANGE_PARAMS();
                propChangeParams.ClassInstallHeader = classInstallParams;
                propChangeParams.StateChange = disable ? DICS_DISABLE : DICS_ENABLE;
                propChangeParams.Scope = DICS_FLAG_GLOBAL;
                propChangeParams.HwProfile = 0;

                SetupDiSetClassInstallParams(
                    info,
                    ref devInfoData,
                    ref propChangeParams,
                    (uint)Marshal.SizeOf(propChangeParams));

                // Returns before SetupDiChangeState, so no state change is tried without stored
                // parameters.
                if (Marshal.GetLastWin32Error() != 0)
                {
                    logger.Error($"Restart of device({devicePath}). {actionStr} error: {nameof(DisableDeviceResult.SetupDiSetClassInstallParamsError)}");
                    return DisableDeviceResult.SetupDiSetClassInstallParamsError;
                }

                SetupDiChangeState(info, ref devInfoData);

                if (Marshal.GetLastWin32Error() != 0)
                {
                    logger.Error($"Restart of device({devicePath}). {actionStr} error: {nameof(DisableDeviceResult.SetupDiChangeStateError)}");
                    return DisableDeviceResult.SetupDiChangeStateError;
                }

                // Reached only when both native calls left the last error at 0.
                logger.Error($"Restart of device({devicePath}). {actionStr} was successfull!");
                return DisableDeviceResult.Success;
            }

            #endregion Methods
        }

        #endregion Nested Classes
    }
}
