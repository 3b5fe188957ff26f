/*
 * Lists two playback modes. Hardware is zero, so it is the default value.
 */
namespace CyvaVan.Core.ViewModels.ProDevices
{
    public enum ProDevicePlaybackMode
    {
        Hardware,
        Software
    }
}
