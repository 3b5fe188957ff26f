using CyvaVan.Module.Common.CpuIdRemote.Defaults;

namespace CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper.Defaults
{
    /// <summary>
    /// Class codes of the CPUID SDK. A value is undefined when it holds the SDK's "undefined"
    /// marker, -1 (all bits set for the unsigned types), which CpuIdRemoteService also answers
    /// while the SDK is not loaded. The codes are the ones the service side reads them with
    /// (017 CpuIdDefaults, compiled into this program too).
    /// </summary>
    public class NativeSdkDefaults : CpuIdDefaults, ISdkDefaults
    {
    }
}
