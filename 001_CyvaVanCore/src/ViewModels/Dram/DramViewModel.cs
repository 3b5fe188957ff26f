/*
 * Presents one DRAM module, identified by serial, whose readings are shown as sensors. ProcessData
 * reads the DRAM sensor type from the packet's path token. The device-name value is decoded into
 * DeviceName, and every other packet is applied to the sensors collection. SensorsExists reports
 * whether the filtered "Main" view holds any sensor, so the module can be hidden while it has
 * none.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using GalaSoft.MvvmLight.CommandWpf;
using CollectionViewSource = System.Windows.Data.CollectionViewSource;
using ICollectionView = System.ComponentModel.ICollectionView;

namespace CyvaVan.Core.ViewModels.Dram
{
    public class DramViewModel : DeviceWithCollectionViewModelBase
    {
        protected readonly IAppCommonServices CommonServices;
        private const string MainViewKey = "Main";
        private IDisposable subscription;

        public DramViewModel(string serial, IAppCommonServices appCommonServices, SensorViewModelFactory sensorFactory) : base(new DeviceInstance("dram", "1b1c",serial), appCommonServices,sensorFactory)
        {
            DeviceNameForSensorPrefix = "DRAM";
            SensorsCollection.AddView(MainViewKey, s => s is ISensorViewModel);
        }
        public ICollectionView Sensors
        {
            get { return SensorsCollection.GetView(MainViewKey); }
        }
        
        private readonly DramPathTokenParser tokenParser = DramPathTokenParser.Instance;
        public override void ProcessData(DeviceCommunicationData data)
        {
            var sensor = tokenParser.GetEnumValue<DramSensorType>(data.DevicePathToken);
            if (sensor == DramSensorType.DeviceName)
            {
                // The name packet is consumed here and never reaches the sensors collection,
                // unlike in DramLedViewModel.
                DeviceName = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            }
            else
            {
                SensorsCollection.ProcessData(data);
            }
        }

        /// <summary>
        /// If a device is present but there are no sensors hide the device.
        /// </summary>
        public bool SensorsExists
        {
            // Enumerates the view and counts its items. The view's filter admits only
            // ISensorViewModel, so the cast holds for every item.
            get { return Sensors.Cast<ISensorViewModel>().Count()>0; }
        }
    }
}
