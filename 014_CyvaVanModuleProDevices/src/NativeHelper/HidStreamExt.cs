/*
 * Gets the native Windows handle behind a HidSharp stream by reading, through reflection, the
 * private _handle field of HidSharp's Windows stream type. Any failure, such as a stream from
 * another platform, gives IntPtr.Zero.
 */
using System;
using System.Reflection;
using HidSharp;

namespace CyvaVan.Module.ProDevices.NativeHelper
{
    public static class HidStreamExt
    {
        public static IntPtr GetHandle(this HidStream stream)
        {
            try
            {
                var assembly = Assembly.GetAssembly(typeof(HidStream));
                var winHidStreamType = assembly.GetType("HidSharp.Platform.Windows.WinHidStream");
                var handleField = winHidStreamType.GetField("_handle", BindingFlags.NonPublic | BindingFlags.Instance);
                return (IntPtr)handleField.GetValue(stream);
            }
            catch { }
            return IntPtr.Zero;
        }
    }
}
