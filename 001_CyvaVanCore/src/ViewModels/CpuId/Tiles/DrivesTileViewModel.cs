/*
 * Lists drives as a CPU-ID tile. It sets only the title and the data filter, so the base class
 * builds and collects one DriveViewModel for each new drive serial number it receives.
 */
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.CpuId.Tiles
{
    public class DrivesTileViewModel : CpuIdComplexTileViewModel
    {
        public DrivesTileViewModel(IAppCommonServices appCommonServices, SensorViewModelFactory factory)
            : base(appCommonServices, factory)
        {
            this.Title = "DriveView.Title";
        }

        public override bool IsThisDeviceData(DeviceCommunicationData data)
        {
            return this.CheckThisDeviceinfo(
                data,
                CpuIdDeviceType.Drive);
        }
    }
}
