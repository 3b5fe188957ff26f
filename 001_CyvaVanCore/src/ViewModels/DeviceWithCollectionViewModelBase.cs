/*
 * Adds a sorted sensor collection, built by the factory for this device, to the base view model,
 * and by default passes every incoming message for the device to that collection.
 */
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels
{
    #region using


    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Core.DeviceDefinitions;
    using CyvaVan.Core.ViewModels.Sensors;

    using GalaSoft.MvvmLight.Command;
    #endregion

    public abstract class DeviceWithCollectionViewModelBase : DeviceViewModelBase
    {
        readonly SensorViewModelFactory sensorFactory;

        protected DeviceWithCollectionViewModelBase(DeviceInstance instance, IAppCommonServices services, SensorViewModelFactory factory)
            : base(instance, services)
        {
            // The collection exists before any subclass constructor runs, so subclasses can add
            // views to it.
            this.SensorsCollection = factory.InitSensorSortedCollection(this);
            sensorFactory = factory;
        }

        public ISensorCollection SensorsCollection { get; protected set; }

        public override void ProcessData(DeviceCommunicationData data)
        {
            base.ProcessData(data);
            // Subclasses that override ProcessData without calling base stop this routing and must
            // feed the collection themselves.
            SensorsCollection.ProcessData(data);
        }
    }
}
