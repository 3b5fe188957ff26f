/*
 * Presents the LED side of one DRAM module, identified by serial, and applies its packets to LED
 * color sensors. ProcessData sorts each packet by DRAM sensor type. The device name is stored and
 * also passed on to the sensors collection, a dialog timestamp is written onto the matching LED
 * color sensor, and everything else goes to the sensors collection. OnProfile walks the LED color
 * sensors in the Sensors view and lets each react to a profile change.
 */
using System;
using System.Collections.Generic;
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
    public class DramLedViewModel : DeviceWithCollectionViewModelBase
    {
        protected readonly IAppCommonServices CommonServices;
        private const string MainViewKey = "Main";

        public DramLedViewModel(string serial, IAppCommonServices appCommonServices, SensorViewModelFactory sensorFactory) : base(new DeviceInstance("dramled", "1b1c", serial), appCommonServices, sensorFactory)
        {
            CommonServices = appCommonServices;
            DeviceNameForSensorPrefix = "DRAM";
            Title = "Dram.Title";

            SensorsCollection.AddView(MainViewKey, s => s is ISensorViewModel);
        }
        public ICollectionView Sensors
        {
            get { return SensorsCollection.GetView(MainViewKey); }
        }

        public override void ProcessData(DeviceCommunicationData data)
        {
            var sensor = DramPathTokenParser.Instance.GetEnumValue<DramSensorType>(data.DevicePathToken);
            if (sensor == DramSensorType.DeviceName)
            {
                DeviceName = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
                SensorsCollection.ProcessData(data); //The below code requires the colors to be processed so do base processing now.
            }
            else if(sensor == DramSensorType.LedDialogTimestamp)
            {
                // Matches the packet's device index against each sensor's order number. If no LED
                // color sensor in the view carries that number, the timestamp is dropped without
                // error.
                var sensorModel = Sensors.OfType<DramBaseLedColorSensorViewModel>().FirstOrDefault(s => s.SensorOrderNumber == data.DeviceInfo.Index);
                if (sensorModel != null)
                {
                    // The bytes are read as a long and passed to the DateTime(long) constructor,
                    // so the value is taken as ticks.
                    sensorModel.DialogTimestamp = new DateTime(ByteDataDeserializer.ConvertLongFromBytes(data.Data));
                }
            }
            else
            {
                SensorsCollection.ProcessData(data);
            }
        }

        /// <summary>
        /// The key thing for sending multiple effect hashdeviceindexled colors.
        /// We keep track of what we send, to only send from each device color indexes once
        /// </summary>
        public virtual void OnProfile()
        {
            List<SensorInstance> normalSensors = new List<SensorInstance>();
            foreach (var sensor in Sensors.OfType<DramBaseLedColorSensorViewModel>())
            {
                // A sensor is skipped when its instance key is already among the instances
                // returned by earlier sensors' OnProfile calls. This way a shared instance is
                // handled only by the first sensor that reports it.
                if (!normalSensors.Contains(sensor.InstanceKey))
                {
                    normalSensors.AddRange(sensor.OnProfile());
                }
            }
        }
    }
}
