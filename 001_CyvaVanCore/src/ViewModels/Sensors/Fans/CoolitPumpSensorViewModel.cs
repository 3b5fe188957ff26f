/*
 * Pump sensor belonging to a Coolit cooler and identified by a CoolitSensorID. Its model is read
 * from the parent cooler on each access, and that model decides whether custom profiles may be
 * copied. Only H80i_V2 and H100i_V2 pumps allow it, as the source through CopyConfigurationMode
 * and as the target through CanCopyToSensor. Grouping is reported as not available.
 */
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Coolit;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Module.HidDevices.Coolit;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class CoolitPumpSensorViewModel : ConfigurablePumpSensorViewModel, ICoolitSensor
    {
        private CoolitCoolerViewModel coolit;
        public CoolitPumpSensorViewModel(CoolitSensorID sensorId, CoolitCoolerViewModel parent, string sensorName, IAppCommonServices appCommonServices) 
            : base(parent, sensorName, appCommonServices)
        {
            SensorId = sensorId;
            coolit = parent;
        }

        public override GroupSupportType GroupSupportType
        {
            get
            {
                return GroupSupportType.NotAvailable;
            }
        }

        public CoolitSensorID SensorId { get; private set; }

        /// <summary>
        /// Not cached: it follows the parent cooler's current Model.
        /// </summary>
        public CoolitModel Model { get { return this.coolit.Model; } }

        public override CopyConfigurationMode CopyConfigurationMode
        {
            get
            {
                if (Model == CoolitModel.H80i_V2  || Model == CoolitModel.H100i_V2)
                {
                    return CopyConfigurationMode.CustomProfiles;
                }

                return CopyConfigurationMode.None;
            }
        }

        protected override FanPumpType FanPumpType
        {
            get
            {
                return FanPumpType.CoolitPump;
            }
        }

        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            var castedDevice = device as CoolitPumpSensorViewModel;

            // Only the target's model is checked here; any other sensor type, or null, fails the
            // cast and yields false.
            return castedDevice != null
                && (castedDevice.Model == CoolitModel.H80i_V2 || castedDevice.Model == CoolitModel.H100i_V2);
        }
    }
}
