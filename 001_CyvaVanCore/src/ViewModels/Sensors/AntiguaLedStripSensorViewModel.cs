/*
 * Ties an LED strip sensor to one pro-device LED index, which the base receives as its strip index
 * with order number -1.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <inheritdoc />
    public class AntiguaLedStripSensorViewModel : LedStripSensorViewModelBase
    {
        /// <inheritdoc />
        public AntiguaLedStripSensorViewModel(DeviceViewModelBase parentDevice, string sensorName, IAppCommonServices appServices, ProDeviceLedStripIndexType ledIndex)
            : base(parentDevice, sensorName, appServices, (int)ledIndex, -1)
        {
            // UpdateValue only calls ResetDialogData, so the dialog copies are loaded from saved
            // settings here.
            UpdateValue();
            ResetDialogData();
        }
    }
}
