/*
 * LED strip sensor selected by a ProDeviceLedStripIndexType. The index is passed to the base as an
 * int, with -1 as the final argument, and the constructor then calls UpdateValue and
 * ResetDialogData in that order.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class SnarkLedStripSensorViewModel : LedStripSensorViewModelBase
    {
        public SnarkLedStripSensorViewModel(DeviceViewModelBase parentDevice, string sensorName, IAppCommonServices appServices, ProDeviceLedStripIndexType ledIndex) 
            : base(parentDevice, sensorName, appServices, (int)ledIndex, -1)
        {
            UpdateValue();
            ResetDialogData();
        }
    }
}
