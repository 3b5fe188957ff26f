/*
 * Declares P/Invoke entry points into the SiUSBXp native library, together with the constants and
 * return codes its functions use, plus managed helpers that read product strings. Every import
 * returns an SI_RETURN_CODE, and only SI_SUCCESS means success; USBCommandHandlerExtensions wraps
 * that test as IsError and IsSuccess. Enumeration and product-string functions take a device
 * index. I/O and configuration functions take the handle that SI_Open fills in and SI_Close
 * releases. The string helpers turn any error into an empty string instead of throwing.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SIUSBXpWrapper
{
    public class USBCommandHandler
    {
        #region Constants

        /// <summary>
        /// Every import below resolves against this library name, so the DLL must be loadable from
        /// the process's search path at run time.
        /// </summary>
        private const String DllName = "SiUSBXp.dll";

        /// <summary>
        /// Values for SI_GetProductString's dwFlags; the private helper passes one of them to pick
        /// which string the library returns.
        /// </summary>
        public const byte SI_RETURN_SERIAL_NUMBER = 0x00;

        public const byte SI_RETURN_DESCRIPTION = 0x01;

        public const byte SI_RETURN_LINK_NAME = 0x02;

        public const byte SI_RETURN_VID = 0x03;

        public const byte SI_RETURN_PID = 0x04;

        /// <summary>
        /// Receive-queue status values; SI_RX_NO_OVERRUN and SI_RX_EMPTY share the value 0, so a
        /// status of 0 matches both names.
        /// </summary>
        public const byte SI_RX_NO_OVERRUN = 0x00;

        public const byte SI_RX_EMPTY = 0x00;

        public const byte SI_RX_OVERRUN = 0x01;

        public const byte SI_RX_READY = 0x02;

        /// <summary>
        /// The private string helper allocates four times this length, giving a 1024-byte buffer.
        /// </summary>
        public const Int32 SI_MAX_DEVICE_STRLEN = 256;

        /// <summary>
        /// Size limits for a single SI_Read and SI_Write transfer respectively.
        /// </summary>
        public const Int32 SI_MAX_READ_SIZE = 65536;

        public const Int32 SI_MAX_WRITE_SIZE = 4096;

        /// <summary>
        /// Per-line mask codes for the arguments of SI_SetFlowControl.
        /// </summary>
        public const Byte SI_HELD_INACTIVE = 0x00;

        public const Byte SI_HELD_ACTIVE = 0x01;

        public const Byte SI_FIRMWARE_CONTROLLED = 0x02;

        public const Byte SI_RECEIVE_FLOW_CONTROL = 2;

        public const Byte SI_TRANSMIT_ACTIVE_SIGNAL = 3;

        public const Byte SI_STATUS_INPUT = 0x00;

        public const Byte SI_HANDSHAKE_LINE = 0x01;

        /// <summary>
        /// Each GPIO constant is a distinct bit, so they can be combined with OR for the mask and
        /// latch arguments of SI_WriteLatch.
        /// </summary>
        public const Byte SI_GPIO_0 = 0x01;

        public const Byte SI_GPIO_1 = 0x02;

        public const Byte SI_GPIO_2 = 0x04;

        public const Byte SI_GPIO_3 = 0x08;

        /// <summary>
        /// Values that SI_GetPartNumber can write to lpbPartNum.
        /// </summary>
        public const byte SI_CP2101_VERSION = 0x01;

        public const byte SI_CP2102_VERSION = 0x02;

        public const byte SI_CP2103_VERSION = 0x03;

        public const byte SI_CP2104_VERSION = 0x04;

        #endregion Constants

        #region Methods

        /// <summary>
        /// Writes the number of attached devices to the ref argument.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SI_GetNumDevices")]
        public static extern SI_RETURN_CODE SI_GetNumDevices(
            ref UInt32 lpdwNumDevices);


        /// <summary>
        /// Fills the caller's buffer with the string chosen by dwFlags; the buffer must be large
        /// enough, and the helper below provides 1024 bytes.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SI_GetProductString")]
        public static extern SI_RETURN_CODE SI_GetProductString(
            UInt32 dwDeviceNum,
            [Out] Byte[] lpvDeviceString,
            UInt32 dwFlags);

        /// <summary>
        /// On success cyHandle receives the handle used by every handle-taking call until SI_Close.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SI_Open")]
        public static extern SI_RETURN_CODE SI_Open(
            UInt32 dwDevice,
            ref IntPtr cyHandle);


        [DllImport(DllName, EntryPoint = "SI_Close")]
        public static extern SI_RETURN_CODE SI_Close(
            IntPtr cyHandle);


        /// <summary>
        /// The trailing pointer defaults to IntPtr.Zero so callers may leave it out.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SI_Read")]
        public static extern SI_RETURN_CODE SI_Read(
            IntPtr cyHandle,
            [Out] Byte[] lpBuffer,
            UInt32 dwBytesToRead,
            ref UInt32 lpdwBytesReturned,
            IntPtr o = default(IntPtr));


        [DllImport(DllName, EntryPoint = "SI_Write")]
        public static extern SI_RETURN_CODE SI_Write(
            IntPtr cyHandle,
            [In] Byte[] lpBuffer,
            UInt32 dwBytesToWrite,
            ref UInt32 lpdwBytesWritten,
            IntPtr o = default(IntPtr));


        [DllImport(DllName, EntryPoint = "SI_DeviceIOControl")]
        public static extern SI_RETURN_CODE SI_DeviceIOControl(
            IntPtr cyHandle,
            UInt32 dwIoControlCode,
            [In] Byte[] lpInBuffer,
            UInt32 dwBytesToRead,
            [Out] Byte[] lpOutBuffer,
            UInt32 dwBytesToWrite,
            ref UInt32 lpdwBytesSucceeded);


        [DllImport(DllName, EntryPoint = "SI_FlushBuffers")]
        public static extern SI_RETURN_CODE SI_FlushBuffers(
            IntPtr cyHandle,
            Byte FlushTransmit,
            Byte FlushReceive);


        /// <summary>
        /// Takes no handle, so these timeouts are not tied to one open device.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SI_SetTimeouts")]
        public static extern SI_RETURN_CODE SI_SetTimeouts(
            UInt32 dwReadTimeout,
            UInt32 dwWriteTimeout);


        [DllImport(DllName, EntryPoint = "SI_GetTimeouts")]
        public static extern SI_RETURN_CODE SI_GetTimeouts(
            ref UInt32 lpdwReadTimeout,
            ref UInt32 lpdwWriteTimeout);


        [DllImport(DllName, EntryPoint = "SI_CheckRXQueue")]
        public static extern SI_RETURN_CODE SI_CheckRXQueue(
            IntPtr cyHandle,
            ref UInt32 lpdwNumBytesInQueue,
            ref UInt32 lpdwQueueStatus);


        [DllImport(DllName, EntryPoint = "SI_SetBaudRate")]
        public static extern SI_RETURN_CODE SI_SetBaudRate(
            IntPtr cyHandle,
            UInt32 dwBaudRate);


        [DllImport(DllName, EntryPoint = "SI_SetBaudDivisor")]
        public static extern SI_RETURN_CODE SI_SetBaudDivisor(
            IntPtr cyHandle,
            UInt16 wBaudDivisor);


        [DllImport(DllName, EntryPoint = "SI_SetLineControl")]
        public static extern SI_RETURN_CODE SI_SetLineControl(
            IntPtr cyHandle,
            UInt16 wLineControl);


        /// <summary>
        /// Takes one mask code per modem line; the bool argument uses the default marshaling as a
        /// 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SI_SetFlowControl")]
        public static extern SI_RETURN_CODE SI_SetFlowControl(
            IntPtr cyHandle,
            byte bCTS_MaskCode,
            byte bRTS_MaskCode,
            byte bDTR_MaskCode,
            byte bDSR_MaskCode,
            byte bDCD_MaskCode,
            bool bFlowXonXoff);


        [DllImport(DllName, EntryPoint = "SI_GetModemStatus")]
        public static extern SI_RETURN_CODE SI_GetModemStatus(
            IntPtr cyHandle,
            ref Byte ModemStatus);


        [DllImport(DllName, EntryPoint = "SI_SetBreak")]
        public static extern SI_RETURN_CODE SI_SetBreak(
            IntPtr cyHandle,
            UInt16 wBreakState);


        [DllImport(DllName, EntryPoint = "SI_ReadLatch")]
        public static extern SI_RETURN_CODE SI_ReadLatch(
            IntPtr cyHandle,
            ref Byte lpbLatch);


        [DllImport(DllName, EntryPoint = "SI_WriteLatch")]
        public static extern SI_RETURN_CODE SI_WriteLatch(
            IntPtr cyHandle,
            Byte bMask,
            Byte bLatch);


        [DllImport(DllName, EntryPoint = "SI_GetPartNumber")]
        public static extern SI_RETURN_CODE SI_GetPartNumber(
            IntPtr cyHandle,
            ref Byte lpbPartNum);


        [DllImport(DllName, EntryPoint = "SI_GetDeviceProductString")]
        public static extern SI_RETURN_CODE SI_GetDeviceProductString(
            IntPtr cyHandle,
            [Out] Byte[] lpProduct,
            ref Byte lpbLength,
            Boolean bConvertToASCII);


        [DllImport(DllName, EntryPoint = "SI_GetDLLVersion")]
        public static extern SI_RETURN_CODE SI_GetDLLVersion(
            ref UInt32 HighVersion,
            ref UInt32 LowVersion);


        [DllImport(DllName, EntryPoint = "SI_GetDriverVersion")]
        public static extern SI_RETURN_CODE SI_GetDriverVersion(
            ref UInt32 HighVersion,
            ref UInt32 LowVersion);


        /// <summary>
        /// Any error gives String.Empty. Otherwise the whole buffer is decoded as ASCII and '\0' is
        /// trimmed from both ends; since the buffer starts zero-filled, a 4-character string leaves
        /// 1020 zero bytes that the trim removes.
        /// </summary>
        private static String SI_GetProductString(uint dwDeviceNum, byte dwFlag)
        {
            Byte[] value = new Byte[SI_MAX_DEVICE_STRLEN * 4];
            SI_RETURN_CODE result = SI_GetProductString(dwDeviceNum, value, dwFlag);

            return result.IsError() ? String.Empty : Encoding.ASCII.GetString(value).Trim('\0');
        }

        /// <summary>
        /// Returns the vendor ID as the text the library writes, or empty on error.
        /// </summary>
        public static String SI_GetVID(uint dwDeviceNum)
        {
         return   SI_GetProductString(dwDeviceNum, SI_RETURN_VID);
        }

        /// <summary>
        /// Returns the product ID as text, or empty on error.
        /// </summary>
        public static String SI_GetPID(uint dwDeviceNum)
        {
            return SI_GetProductString(dwDeviceNum, SI_RETURN_PID);
        }

        public static String SI_GetDeviceName(uint dwDeviceNum)
        {
            return SI_GetProductString(dwDeviceNum, SI_RETURN_DESCRIPTION);
        }

        public static String SI_GetDeviceSerialNumber(uint dwDeviceNum)
        {
            return SI_GetProductString(dwDeviceNum, SI_RETURN_SERIAL_NUMBER);
        }


        #endregion Methods

        /// <summary>
        /// Values must equal the native codes because the imports return them directly;
        /// SI_DEVICE_NOT_FOUND is 0xFF, outside the 0x00–0x0F run of the others.
        /// </summary>
        public enum SI_RETURN_CODE
        {
            SI_SUCCESS = 0x00,
            SI_DEVICE_NOT_FOUND = 0xFF,
            SI_INVALID_HANDLE = 0x01,
            SI_READ_ERROR = 0x02,
            SI_RX_QUEUE_NOT_READY = 0x03,
            SI_WRITE_ERROR = 0x04,
            SI_RESET_ERROR = 0x05,
            SI_INVALID_PARAMETER = 0x06,
            SI_INVALID_REQUEST_LENGTH = 0x07,
            SI_DEVICE_IO_FAILED = 0x08,
            SI_INVALID_BAUDRATE = 0x09,
            SI_FUNCTION_NOT_SUPPORTED = 0x0A,
            SI_GLOBAL_DATA_ERROR = 0x0B,
            SI_SYSTEM_ERROR_CODE = 0x0C,
            SI_READ_TIMED_OUT = 0x0D,
            SI_WRITE_TIMED_OUT = 0x0E,
            SI_IO_PENDING = 0x0F
        }
    }

    internal static class USBCommandHandlerExtensions
    {
        /// <summary>
        /// Any value other than SI_SUCCESS counts as an error, SI_IO_PENDING included.
        /// </summary>
        public static bool IsError(this USBCommandHandler.SI_RETURN_CODE code)
        {
            return code != USBCommandHandler.SI_RETURN_CODE.SI_SUCCESS;
        }

        public static bool IsSuccess(this USBCommandHandler.SI_RETURN_CODE code)
        {
            return code == USBCommandHandler.SI_RETURN_CODE.SI_SUCCESS;
        }
    }
}
