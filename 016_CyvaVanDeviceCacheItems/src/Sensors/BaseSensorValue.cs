/*
 * Holds a typed sensor value with a bounded history and pushes change notifications through an Rx
 * subject. SetCurrentValue records the value and then notifies. Value and the
 * IGetSensorObjectValue members read back from that history.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

namespace CyvaVan.DeviceCache.Items.Sensors
{
    public abstract class BaseSensorValue<T> : BaseSensor, ISetSensorValueNotified<T>, ISensorValue, IOnlyValue<T>, IGetSensorObjectValue
    {
        #region Private Fields

        private readonly SensorValueHistory<T> history = new SensorValueHistory<T>();
        private readonly Subject<ISetSensorValueNotified<T>> onValueChanged = new Subject<ISetSensorValueNotified<T>>();

        #endregion Private Fields

        #region protected constructors

        protected BaseSensorValue(string id, int index) : base(id, index)
        {
        }

        #endregion protected constructors

        #region Public Properties

        [JsonIgnore]
        public IObservable<ISetSensorValueNotified<T>> ValueChanged => this.onValueChanged;

        [JsonProperty("value")]
        public T Value
        {
            get
            {
                var val = this.history.GetCurrentValue();

                // With an empty history the property yields default(T), for example 0 for float or
                // null for string.
                return val != null ? val.Value : default(T);
            }
        }

        #endregion Public Properties

        #region Public Methods

        public void SetCurrentValue(T value)
        {
            this.history.Push(value);
            // The notification follows the push, so subscribers reading Value see the new entry.
            // It fires on every call, even when the value has not changed.
            this.onValueChanged.OnNext(this);
        }

        #endregion Public Methods

        #region IGetSensorObjectValue

        public object GetSensorObjectValue()
        {
            return Value;
        }

        public List<object> GetLastSensorValues()
        {
            // Returns the history entries themselves, newest first, boxed as objects rather than
            // unwrapped to raw values.
            return history.GetHistory().Cast<object>().ToList();
        }

        #endregion IGetSensorObjectValue
    }
}
