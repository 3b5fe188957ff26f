/*
 * Holds the memory-timing readings, which are not tied to a serial, so the device instance uses an
 * empty serial. Every packet goes straight to the sensors collection, and Sensors exposes the
 * "Main" view, filtered to ISensorViewModel items.
 */
using System.ComponentModel;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using GalaSoft.MvvmLight.CommandWpf;

namespace CyvaVan.Core.ViewModels.Dram
{
    public class DramTimingsViewModel : DeviceWithCollectionViewModelBase
    {
        private const string MainViewKey = "Main";

        public DramTimingsViewModel(IAppCommonServices services, SensorViewModelFactory sensorFactory) : base(new DeviceInstance("dramtimings", "1b1c", string.Empty), services, sensorFactory)
        {
            SensorsCollection.AddView(MainViewKey, s => s is ISensorViewModel);
        }

        public ICollectionView Sensors
        {
            get { return SensorsCollection.GetView(MainViewKey); }
        }

        public override void ProcessData(DeviceCommunicationData data)
        {
            // Unlike the other DRAM view models, no path token is parsed here, so a device-name
            // packet is passed on like any other sensor data.
            SensorsCollection.ProcessData(data);
        }
    }
}
