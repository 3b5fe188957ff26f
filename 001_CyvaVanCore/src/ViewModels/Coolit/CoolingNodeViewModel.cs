/*
 * Shows one cooling node device. It filters the shared data stream down to this device's messages
 * and handles them in ProcessData: a FirmwareVersion message sets FirmwareVersion, and every other
 * message goes to the sensor collection. The collection exposes three keyed, filtered views, for
 * fans, for temperature/current sensors and for all sensors. NotEmpty follows the "All" view's
 * count. On a profile change, each fan's current settings are sent back to the device as control
 * data.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Data;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Coolit;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.DeviceDefinitions;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Core.ViewModels.Sensors.Fans;

namespace CyvaVan.Core.ViewModels.Coolit
{
    public class CoolingNodeViewModel : DeviceWithCollectionViewModelBase, IContainsFirmwareVersion, IReactProfileChanging
    {
        public CoolingNodeViewModel(DeviceInstance instance, IAppCommonServices appCommonServices, SensorViewModelFactory factory) : base(instance, appCommonServices, factory)
        {
            commonServices = appCommonServices;
            Title = "CoolingNodeView.Title";
            // Only messages accepted by IsThisDeviceData reach ProcessData; the returned
            // subscription is not kept.
            commonServices.DataService.Data.Where(IsThisDeviceData).Subscribe(ProcessData);
            DeviceNameForSensorPrefix = "CN";

            SensorsCollection.AddView(FansKey, o => o is CoolingNodeFanSensorViewModel);
            SensorsCollection.AddView(TempsKey, o => o is CoolitTempOrCurrentSensorViewModel);
            SensorsCollection.AddView(AllKey, o => true);
            // NotEmpty changes only when this view reports a collection change, so it stays false
            // until the first sensor is added.
            SensorsCollection.GetView(AllKey).CollectionChanged += OnSensorCollectionChanged;
        }

        public ICollectionView Fans
        {
            get { return SensorsCollection.GetView(FansKey); }
        }

        public ICollectionView Temps
        {
            get { return SensorsCollection.GetView(TempsKey); }
        }

        public bool NotEmpty
        {
            get { return notEmpty; }
            set { Set(ref notEmpty, value); }
        }

        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            private set { Set(ref firmwareVersion, value); }
        }

        protected override bool UseNumberInTitle
        {
            get { return true; }
        }


        public void OnProfileChange(string s)
        {
            // The explicit loop type casts each element; the Fans view's filter admits only
            // CoolingNodeFanSensorViewModel, which keeps that cast valid.
            foreach (CoolingNodeFanSensorViewModel fan in Fans)
            {
                UpdateFanState(fan);
            }
        }

        public override void ProcessData(DeviceCommunicationData data)
        {
            // The path token tells which kind of sensor the message is about.
            var sensorAddress = tokenParser.GetEnumValue<CoolitSensorType>(data.DevicePathToken);

            if (sensorAddress == CoolitSensorType.FirmwareVersion)
            {
                FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            }
            else
            {
                SensorsCollection.ProcessData(data);
            }
        }

        internal void UpdateFanState(CoolingNodeFanSensorViewModel fan)
        {
            // The control packet targets the fan's port and carries its current settings.
            var fanData = CoolitCommunicationDataHelper.CreateFanCommunicationDataFromSettings(fan.SensorId.PortIndex, fan.CurrentFanSettings);
            commonServices.DataService.SendControlData(fanData);
        }

        #region EventHandlers

        private void OnSensorCollectionChanged(object o, NotifyCollectionChangedEventArgs e)
        {
            // The cast assumes the "All" view is a ListCollectionView.
            NotEmpty = (o as ListCollectionView).Count > 0;
        }

        #endregion

        #region Data members

        private const string FansKey = "Fans";
        private const string TempsKey = "Temps";
        private const string AllKey = "All";

        private readonly IAppCommonServices commonServices;
        private readonly CoolitPathTokenParser tokenParser = CoolitPathTokenParser.Instance;
        private string firmwareVersion;
        private bool notEmpty;

        #endregion
    }
}
