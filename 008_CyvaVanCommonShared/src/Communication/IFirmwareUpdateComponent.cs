using System.Threading.Tasks;
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// A component that updates the firmware of one of its devices; the data names the device and
    /// carries the image path, and progress goes to the visitor.
    /// </summary>
    public interface IFirmwareUpdateComponent
    {
        Task UpdateFirmware(DeviceCommunicationData data, ISensorVisitor progressDataVisitor);
    }

    /// <summary>
    /// A component or device that can be set to the preset its LED and fan settings are stored in.
    /// </summary>
    public interface IPresetable
    {
        void SetDevicePreset();
    }
}
