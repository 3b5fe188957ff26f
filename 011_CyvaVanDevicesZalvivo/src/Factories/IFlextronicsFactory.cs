using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Devices.Zalvivo.Interface;

namespace CyvaVan.Devices.Zalvivo.Factories
{
    /// <summary>
    ///     Interface for Zalvivo factory
    /// </summary>
    public interface IFlextronicsFactory
    {
        /// <summary>
        ///     Creates interface for Zalvivo device
        /// </summary>
        /// <param name="instance"> Device instance from which factory can get all required info about device </param>
        /// <returns>
        ///     Initiated interface for Zalvivo if it`s supported. Otherwise return null.
        /// </returns>
        Task<IZalvivoDevice> CreateZalvivoDevice(DeviceInstance instance);
        /// <summary>
        ///     Creates interface for enumerator of Zalvivo devices
        /// </summary>
        /// <returns>
        ///     Interface of Zalvivo enumerator
        /// </returns>
        IDevicesEnumerator CreateZalvivoEnumerator();
    }
}
