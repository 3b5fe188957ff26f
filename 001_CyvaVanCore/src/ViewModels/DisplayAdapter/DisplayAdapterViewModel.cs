/*
 * Presents one display adapter, identified by its serial, as a device view model whose sensors
 * live in the shared sensors collection of its base class. Each incoming packet is classified by
 * its device path token. The device-name token sets DeviceName from the packet bytes, and every
 * other token is handed to the sensors collection. The Sensors property exposes that collection
 * through a named, filtered view.
 */
using System.ComponentModel;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using GalaSoft.MvvmLight.CommandWpf;
using CollectionViewSource = System.Windows.Data.CollectionViewSource;
using ICollectionView = System.ComponentModel.ICollectionView;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Core.ViewModels.DisplayAdapter
{
    public class DisplayAdapterViewModel : DeviceWithCollectionViewModelBase
    {
        protected readonly IAppCommonServices CommonServices;
        private const string MainViewKey = "Main";

        public DisplayAdapterViewModel(string serial, IAppCommonServices appCommonServices, SensorViewModelFactory sensorFactory) : base(new DeviceInstance("display", "1b1c", serial), appCommonServices, sensorFactory)
        {
            DeviceNameForSensorPrefix = "GPU";
            // Registers the "Main" view that Sensors reads back. Its filter admits only
            // ISensorViewModel items, so any other entries in the collection stay out of the bound
            // view.
            SensorsCollection.AddView(MainViewKey, s => s is ISensorViewModel);
        }
        public ICollectionView Sensors
        {
            get { return SensorsCollection.GetView(MainViewKey); }
        }

        private readonly CpuIdDevicePathTokenParser tokenParser = CpuIdDevicePathTokenParser.Instance;

        public override void ProcessData(DeviceCommunicationData data)
        {
            var sensor = tokenParser.GetEnumValue<CpuIdDeviceSensorType>(data.DevicePathToken);
            if (sensor == CpuIdDeviceSensorType.DeviceName)
            {
                DeviceName = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            }
            else
            {
                SensorsCollection.ProcessData(data);
            }
        }
    }
}
