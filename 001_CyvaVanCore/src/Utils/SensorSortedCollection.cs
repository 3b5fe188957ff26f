/*
 * Keeps one sensor view model per id of type T for a device, creating sensors from incoming
 * DeviceCommunicationData and pushing readings into them. The ISensorCollectionComponent supplies
 * every id, creation and value step. The existingSensors dictionary, handed to it in the
 * constructor, is the lookup that ProcessData and OnItemAdd share. Named, optionally filtered
 * views over the same data are registered with AddView and read with GetView.
 */
namespace CyvaVan.Core.Utils
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Data;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels;
    using CyvaVan.Core.ViewModels.Sensors;
    using CyvaVan.Core.ViewModels.Sensors.Factories;

    public class SensorSortedCollection<T> : CyvaVanSortedCollection<ISensorViewModel>, ISensorCollection
        where T : struct
    {
        private readonly ISensorCollectionComponent<T> component;
        private readonly Dictionary<string, CollectionViewSource> views = new Dictionary<string, CollectionViewSource>();
        private readonly DeviceWithCollectionViewModelBase parent;
        private readonly IAppCommonServices services;
        private Dictionary<T, ISensorViewModel> existingSensors = new Dictionary<T, ISensorViewModel>();

        public SensorSortedCollection(DeviceWithCollectionViewModelBase device, ISensorCollectionComponent<T> collectionComponent, IAppCommonServices appServices)
        {
            this.parent = device;
            this.component = collectionComponent;
            // Runs before any ProcessData call, so whatever the component places in the dictionary
            // is found by the id lookups.
            this.component.CacheExistingSensors(this.existingSensors);
            this.services = appServices;
        }

        /// <summary>
        /// An item whose id is already registered is dropped silently, keeping one sensor per id;
        /// the id is recorded only after the base add.
        /// </summary>
        public override void OnItemAdd(ISensorViewModel item)
        {
            T id = this.component.GetIdFunc(item);

            if (this.existingSensors.ContainsKey(id))
            {
                return;
            }

            base.OnItemAdd(item);
            this.existingSensors[id] = item;
        }

        public void AddView(string key, Predicate<object> predicate = null)
        {
            CollectionViewSource cw = new CollectionViewSource { Source = this.Data };
            if (predicate != null)
            {
                cw.View.Filter = predicate;
            }

            // Dictionary.Add throws for a key that is already used, so each view key can be
            // registered only once.
            this.views.Add(key, cw);
        }

        public ICollectionView GetView(string key)
        {
            if (!this.views.ContainsKey(key))
            {
                // An unknown key gives null rather than an exception.
                return null;
            }

            return this.views[key].View;
        }

        public void ProcessData(DeviceCommunicationData data)
        {
            T id = this.component.CommunicationGetId(data);
            ISensorViewModel sensor;

            if (this.existingSensors.ContainsKey(id))
            {
                sensor = this.existingSensors[id];
            }
            else
            {
                sensor = this.component.CreateSensor(data, this.parent);
                // If CreateSensor returns null, nothing is added and both type checks below fail,
                // so this data is ignored.
                if (sensor != null)
                {
                    this.Add(sensor);
                }
            }

            // A sensor that is both a float sensor and self-parsing first gets its value set, then
            // parses the data itself.
            if (sensor is FloatValueSensorViewModelBase)
            {
                (sensor as FloatValueSensorViewModelBase).Value = this.GetValue(data, sensor);
            }

            if (sensor is ISelfParseCommunicationData)
            {
                (sensor as ISelfParseCommunicationData).Parse(data);
            }
        }

        private double GetValue(DeviceCommunicationData data, ISensorViewModel sensor)
        {
            return this.component.GetValue(data, sensor);
        }
    }
}
