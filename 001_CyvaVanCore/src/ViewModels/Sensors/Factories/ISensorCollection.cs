/*
 * ISensorCollection adds sensor view models, accepts DeviceCommunicationData through ProcessData,
 * and serves ICollectionView views stored under string keys, each with an optional filter
 * predicate. ISensorCollectionComponent<T> supplies the per-kind steps, keyed by a struct id T:
 * reading an id from a sensor or from incoming data, creating a sensor for a device, reading its
 * value, and caching existing sensors by id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    public interface ISensorCollection
    {        
        void OnItemAdd(ISensorViewModel item);
        void AddView(string key, Predicate<object> predicate = null);
        ICollectionView GetView(string key);
        void ProcessData(DeviceCommunicationData data);
        void Add(ISensorViewModel sensor);
    }
    
    /// <summary>
    /// T is restricted to value types, so the id used as a dictionary key cannot be a reference.
    /// </summary>
    public interface ISensorCollectionComponent<T> where T : struct
    {
        T GetIdFunc(ISensorViewModel sensor);
        T CommunicationGetId(DeviceCommunicationData data);
        ISensorViewModel CreateSensor(DeviceCommunicationData data, DeviceWithCollectionViewModelBase device);
        double GetValue(DeviceCommunicationData data, ISensorViewModel sensor);

        void CacheExistingSensors(Dictionary<T, ISensorViewModel> existingSensors);
    }
}
