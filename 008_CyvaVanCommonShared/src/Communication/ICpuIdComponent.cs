namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// The component that reports the CPU, mainboard and drive sensors read through the CPUID helper
    /// (006's CpuIdAvailabilityStateComponent in production, 010's CpuIdComponentMock in test mode).
    /// </summary>
    public interface ICpuIdComponent : IDeviceComponent
    {
    }
}
