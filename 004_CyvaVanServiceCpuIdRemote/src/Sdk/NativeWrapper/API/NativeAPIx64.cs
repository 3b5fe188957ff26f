/*
 * Binds INativeAPI to CpuIdWrapper64.dll through four cdecl imports by ordinal; each public method
 * forwards its arguments and result unchanged.
 */
using System;
using System.Runtime.InteropServices;
 
namespace CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper.API
{
    class NativeAPIx64 : INativeAPI
    {
        //
        // Imports libary functions
        // "#666", "#453", "#51", "#52" - 'Aliases' for functions in CpuIdWrapper.dll library.
        // They are used as entry points in CpuIdWrapper.dll library.
        //
        [DllImport("CpuIdWrapper64.dll", EntryPoint = NativeAPIConstants.InitEntryPoint, CallingConvention = CallingConvention.Cdecl)]
        private static extern int init(bool s);
        [DllImport("CpuIdWrapper64.dll", EntryPoint = NativeAPIConstants.ReleaseEntryPoint, CallingConvention = CallingConvention.Cdecl)]
        private static extern void release();
        [DllImport("CpuIdWrapper64.dll", EntryPoint = NativeAPIConstants.IsInitializedEntryPoint, CallingConvention = CallingConvention.Cdecl)]
        private static extern int isInitialized();
        /// <summary>
        /// The selector pointer and its byte count go in, and the control structure goes by
        /// reference so the native side can write results back into it.
        /// </summary>
        [DllImport("CpuIdWrapper64.dll", EntryPoint = NativeAPIConstants.InvokeEntryPoint, CallingConvention = CallingConvention.Cdecl)]
        private static extern void invoke(IntPtr selector, Int64 sz, ref NativeControl ctrl);
 
 
        /// <summary>
        /// NativeSdk.CreateInstance treats any nonzero return as success.
        /// </summary>
        public int Init(bool s)
        {
            return init(s);
        }
 
        /// <summary>
        /// NativeSdk logs this as initialized only when it equals 1.
        /// </summary>
        public int IsInitialized()
        {
            return isInitialized();
        }
 
        public void Invoke(IntPtr selector, long sz, ref NativeControl ctrl)
        {
            invoke(selector, sz, ref ctrl);
        }
 
        /// <summary>
        /// Any exception here propagates; NativeSdk.Release catches and logs it.
        /// </summary>
        public void Release()
        {
            release();
        }
    }
}
