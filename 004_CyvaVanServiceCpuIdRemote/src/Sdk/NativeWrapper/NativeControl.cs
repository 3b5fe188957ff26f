/*
 * Holds the inputs and results exchanged with native code through INativeAPI.Invoke, which takes
 * this struct by ref.
 */
using System;

namespace CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper
{
    internal struct NativeControl
    {
        /// <summary>
        /// Fields are laid out in declaration order, so reordering or retyping any field changes
        /// what native code reads and writes.
        /// </summary>
        public System.Int32 i_control1;
        public System.Int32 i_control2;
        public System.Int32 i_control3;
        public System.Int32 i_control4;
        public System.Int32 i_control5;
        public System.Int32 i_control6;
        public System.Byte ui8_control1;
        public System.Byte ui8_control2;
        public System.UInt32 ui32_control1;
        public System.Single f_control1;
        public System.Single f_control2;
        public System.Single f_control3;
        public IntPtr s_control1;
        public IntPtr s_control2;
        public IntPtr s_control3;
        public IntPtr sw_control1;
        public IntPtr sw_control2;
        public IntPtr sw_control3;
        public System.Single f_res;
        public System.Int32 i_res;
        /// <summary>
        /// The b_res field that follows is marshalled as a single byte because of the I1 attribute.
        /// </summary>
        public System.Int64 l_res;
        /// Boolean
        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.I1)]
        public bool b_res;
        /// <summary>
        /// Pointer fields stay IntPtr, so callers must convert them to managed strings or buffers
        /// themselves.
        /// </summary>
        public IntPtr s_res;
        public IntPtr sw_res;
        public System.UInt32 ui_res;
        public IntPtr buffer;
    }
}
