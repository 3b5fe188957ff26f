/*
 * Mirrors the 64-bit binding with the same ordinals and signatures, but loads the 32-bit
 * CpuIdWrapper.dll, so only the DLL name differs.
 */
using System;
using System.Runtime.InteropServices;
 
namespace CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper.API
{
    class NativeAPIx86 : INativeAPI
    {
        // Wrapper for CpuidWrapper.dll. This is only native (unmanaged) part called via DLLImport attribute.
 
        //
        // Required functions of CpuIdWrapper.dll library.
        // They are addressing by entry point / alias
        //
        [DllImport("CpuIdWrapper.dll", EntryPoint = NativeAPIConstants.InitEntryPoint, CallingConvention = CallingConvention.Cdecl)]
        private static extern int init(bool s);
        [DllImport("CpuIdWrapper.dll", EntryPoint = NativeAPIConstants.ReleaseEntryPoint, CallingConvention = CallingConvention.Cdecl)]
        private static extern void release();
        [DllImport("CpuIdWrapper.dll", EntryPoint = NativeAPIConstants.IsInitializedEntryPoint, CallingConvention = CallingConvention.Cdecl)]
        private static extern int isInitialized();
        /// <summary>
        /// sz is the length of the encoded selector in bytes; NativeSdk frees that memory right
        /// after this call returns, so the pointer is valid only during the call.
        /// </summary>
        [DllImport("CpuIdWrapper.dll", EntryPoint = NativeAPIConstants.InvokeEntryPoint, CallingConvention = CallingConvention.Cdecl)]
        private static extern void invoke(IntPtr selector, Int64 sz, ref NativeControl ctrl);
 
 
        /// <summary>
        /// The flag is the value NativeSdk.CreateInstance receives as disableMonitoring; a nonzero
        /// result counts as success there.
        /// </summary>
        public int Init(bool s)
        {
            return init(s);
        }
 
        public int IsInitialized()
        {
            return isInitialized();
        }
 
        /// <summary>
        /// Results come back only through ctrl, since the native function returns nothing.
        /// </summary>
        public void Invoke(IntPtr selector, long sz, ref NativeControl ctrl)
        {
            invoke(selector, sz, ref ctrl);
        }
 
        /// <summary>
        /// Freeing Cpuid
        /// </summary>
        public void Release()
        {
            // Exceptions are not caught here; NativeSdk.Release catches and logs them.
            release();
        }
    }
}
