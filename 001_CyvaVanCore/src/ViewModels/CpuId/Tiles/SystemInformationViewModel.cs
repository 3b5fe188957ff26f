/*
 * Defines a system information tile that sets a fixed title and claims incoming device data only
 * when CheckThisDeviceinfo matches the mainboard or processor type. Everything else it does comes
 * from the base tile class and the factory it is given.
 */
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.CpuId.Tiles
{
    public class SystemInformationViewModel : CpuIdComplexTileViewModel
    {
        public SystemInformationViewModel(IAppCommonServices appCommonServices, SensorViewModelFactory factory)
            : base(appCommonServices, factory)
        {
            Title = "SystemInformationView.Title";
        }

        public override bool IsThisDeviceData(DeviceCommunicationData data)
        {
            // Accepts processor and mainboard data.
            return CheckThisDeviceinfo(data, CpuIdDeviceType.MainBoard, CpuIdDeviceType.Processor);
        }
    }
}
