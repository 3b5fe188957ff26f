/*
 * Turns a device data stream into a display name and a sensor collection for one hardware unit.
 * The constructor subscribes to the shared data service, keeps only this device's items and sends
 * each one to ProcessData. ProcessData updates DeviceName from the device-name token and hands
 * every other token to SensorsCollection. The four subclasses differ only in the prefix they set
 * on DeviceNameForSensorPrefix.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.CpuId
{
    public class  CpuIdUnitViewModel: DeviceWithCollectionViewModelBase
    {
        /// <summary>
        /// Key of the filtered view registered on SensorsCollection; Sensors reads the same key, so
        /// the two must stay equal.
        /// </summary>
        private const string MainViewKey = "Main";
        private readonly CpuIdDevicePathTokenParser tokenParser = CpuIdDevicePathTokenParser.Instance;
        private IDisposable subscription;

        /// <summary>
        /// Builds the DeviceInstance from two fixed type strings and the given serial, so all
        /// subclasses share that device type and differ only by serial.
        /// </summary>
        public CpuIdUnitViewModel(string serial, IAppCommonServices appCommonServices, SensorViewModelFactory factory) : this(new DeviceInstance("cpuid", "1b1c", serial), appCommonServices, factory) { }

        public CpuIdUnitViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory)
            :base(instance, appCommonServices, factory)
        {
            // The view keeps only items that implement ISensorViewModel; any other kind of item
            // added to SensorsCollection stays hidden from Sensors.
            SensorsCollection.AddView(MainViewKey, (s) => s is ISensorViewModel);

            // The subscription starts in the constructor, so data can arrive as soon as the base
            // constructor has finished.
            subscription = appCommonServices.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);
        }

        #region Public

        public ICollectionView Sensors
        {
            get
            {
                return SensorsCollection.GetView(MainViewKey);
            }
        }

        #endregion

        #region Overrides of ViewModelBase

        public override void ProcessData(DeviceCommunicationData data)
        {
            // Reads the sensor type from the path token to choose between the name update and the
            // sensor update.
            var cpuIdDeviceType = tokenParser.GetEnumValue<CpuIdDeviceSensorType>(data.DevicePathToken);

            if(cpuIdDeviceType == CpuIdDeviceSensorType.DeviceName)
            {
                // The payload is the raw bytes of the name, turned into a string by the shared
                // deserializer.
                DeviceName = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            }else
            {
                // Every token other than the device name is passed on to the collection, which
                // decides which sensor it updates.
                SensorsCollection.ProcessData(data);
            }
        }

        #endregion
    }

    public class  ProcessorViewModel: CpuIdUnitViewModel
    {
        #region Constructor

        public ProcessorViewModel(string serial, IAppCommonServices appCommonServices, SensorViewModelFactory sensorFactory)
            :base(serial, appCommonServices, sensorFactory)
        {
            DeviceNameForSensorPrefix = "CPU";
        }

        #endregion
    }

    public class MainBoardViewModel : CpuIdUnitViewModel
    {
        #region Constructor

        public MainBoardViewModel(string serial, IAppCommonServices appCommonServices, SensorViewModelFactory sensorFactory)
            : base(serial, appCommonServices, sensorFactory)
        {
            DeviceNameForSensorPrefix = "MB";
        }

        #endregion
    }

    public class DriveViewModel : CpuIdUnitViewModel
    {
        #region Constructor

        public DriveViewModel(string serial, IAppCommonServices appCommonServices, SensorViewModelFactory sensorFactory)
            : base(serial, appCommonServices, sensorFactory)
        {
            DeviceNameForSensorPrefix = "HDD/SSD";
        }

        #endregion
    }

    public class MemoryModuleViewModel : CpuIdUnitViewModel
    {
        #region Constructor

        public MemoryModuleViewModel(string serial, IAppCommonServices appCommonServices, SensorViewModelFactory sensorFactory)
            : base(serial, appCommonServices, sensorFactory)
        {
            DeviceNameForSensorPrefix = "DRAM";
        }

        #endregion
    }
}
