/*
 * Lists memory modules as a CPU-ID tile and differs from the base only in its title and data
 * filter. Each new module serial number therefore becomes a MemoryModuleViewModel in Components.
 */
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.CpuId.Tiles
{
    public class MemoryModulesTileViewModel : CpuIdComplexTileViewModel
    {
        public MemoryModulesTileViewModel(IAppCommonServices appCommonServices, SensorViewModelFactory factory)
            : base(appCommonServices, factory)
        {
            this.Title = "MemoryModuleView.Title";
        }

        /// <summary>
        /// Accepts only memory module data.
        /// </summary>
        public override bool IsThisDeviceData(DeviceCommunicationData data)
        {
            return this.CheckThisDeviceinfo(data, CpuIdDeviceType.MemoryModule);
        }
    }
}
