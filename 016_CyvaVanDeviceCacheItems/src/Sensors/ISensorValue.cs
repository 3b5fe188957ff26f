/*
 * Sensor value contracts, each extending IGetSensorObjectValue, which returns the value as object.
 * ISetSensorValueNotified combines the id and recent values with a typed value, and exposes an
 * observable that emits the sensor itself.
 */
namespace CyvaVan.DeviceCache.Items.Sensors
{
    using System;
    using System.Collections.Generic;

    public interface ISensorValue : IGetSensorObjectValue
    {
        string Id { get; }
        List<object> GetLastSensorValues();
    }

    public interface IOnlyValue<T> : IGetSensorObjectValue
    {
        void SetCurrentValue(T value);
        T Value { get; }
    }

    public interface ISetSensorValueNotified<T> : ISensorValue, IOnlyValue<T>
    {
        IObservable<ISetSensorValueNotified<T>> ValueChanged { get; }
    }

    public interface IGetSensorObjectValue
    {
        object GetSensorObjectValue();
    }
}
