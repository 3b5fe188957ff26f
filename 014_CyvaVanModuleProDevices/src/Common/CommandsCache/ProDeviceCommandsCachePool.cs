/*
 * Returns a new, empty cache on every call, whatever path is passed, so separate calls never share
 * state.
 */
namespace CyvaVan.Module.ProDevices.Common.CommandsCache
{
    internal static class ProDeviceCommandsCachePool
    {
        public static ProDeviceCommandsCache GetCache(string devicePath)
        {
            return new ProDeviceCommandsCache();
        }
    }
}
