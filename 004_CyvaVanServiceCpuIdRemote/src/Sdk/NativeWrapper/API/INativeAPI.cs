using System;

namespace CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper.API
{
    /// <summary>
    /// Invoke passes all arguments and results through one NativeControl by reference, so its
    /// layout must match what the native side expects.
    /// </summary>
    internal interface INativeAPI
    {
        /// <summary>
        /// Initializes the specified s.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <returns>System.Int32.</returns>
        int Init(bool s);

        /// <summary>
        /// Determines whether this instance is initialized.
        /// </summary>
        /// <returns>System.Int32.</returns>
        int IsInitialized();

        /// <summary>
        /// Invokes the specified selector.
        /// </summary>
        /// <param name="selector">The selector.</param>
        /// <param name="sz">The sz.</param>
        /// <param name="ctrl">The control.</param>
        void Invoke(IntPtr selector, long sz, ref NativeControl ctrl);

        /// <summary>
        /// Releases this instance.
        /// </summary>
        void Release();

    }
}
