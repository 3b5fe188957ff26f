 
/*
 * Holds the wrapper DLL names and the ordinal entry points that the x86 and x64 native API classes
 * both import.
 */
namespace CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper.API
{
    class NativeAPIConstants
    {
        public const string DllFileName32bit = "CpuIdWrapper.dll";
        public const string DllFileName64bit = "CpuIdWrapper64.dll";
 
        public const string InitEntryPoint = "#666";
        public const string ReleaseEntryPoint = "#453";
        public const string IsInitializedEntryPoint = "#51";
        public const string InvokeEntryPoint = "#52";
    }
}
