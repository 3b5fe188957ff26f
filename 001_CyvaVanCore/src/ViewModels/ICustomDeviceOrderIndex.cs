namespace CyvaVan.Core.ViewModels
{
    /// <summary>
    /// Lets a device supply its own place in the device ordering.
    /// </summary>
    public interface ICustomDeviceOrderIndex
    {
        /// <summary>
        /// Gets index of device in order based on attributes (if any).
        /// </summary>
        /// <param name="maxIndex">Max number of devices allowed.</param>
        /// <returns>Device index with possible offset.</returns>
        int GetOrderIndex(int maxIndex);
    }
}
