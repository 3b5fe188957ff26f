namespace CyvaVan.Module.ProDevices.Surtur
{
    using CyvaVan.Module.ProDevices.Common.FanDevice;

    /// <summary>
    /// A running Surtur controller: a Pro device with fan ports, so it also takes the full-speed command.
    /// </summary>
    internal interface ISurturDevice : IProFanDevice
    {
    }
}
