/*
 * LED strip sensor selected by a ProDeviceLedStripIndexType, built like the other strip sensors,
 * with UpdateValue and then ResetDialogData run in the constructor. Its default general settings
 * come from LedStripGeneralSettings.CreateSpecOmegaDefault for this instance key and strip index.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class SpecOmegaLedStripSensorViewModel : LedStripSensorViewModelBase
    {
        public SpecOmegaLedStripSensorViewModel(DeviceViewModelBase parentDevice, string sensorName, IAppCommonServices appServices, ProDeviceLedStripIndexType ledIndex) 
            : base(parentDevice, sensorName, appServices, (int)ledIndex, -1)
        {
            UpdateValue();
            ResetDialogData();
        }

        protected override LedStripGeneralSettings GetDefaultGeneralSettings()
        {
            return LedStripGeneralSettings.CreateSpecOmegaDefault(InstanceKey, Index);
        }
    }
}
