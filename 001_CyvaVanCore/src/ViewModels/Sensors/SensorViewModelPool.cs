/*
 * Keeps one process-wide collection of sensor view models, reached through Instance, and pushes
 * each newly registered sensor to subscribers of OnNewSensorRegistered. Removing a sensor raises
 * no notification, and UnregisterSensors removes each sensor the collection returns for one device
 * instance.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.Utils;
using System.Reactive.Subjects;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// ViewModel pool container
    /// </summary>
    public class SensorViewModelPool
    {
        /// <summary>
        /// Created when the type is first used; the private constructor stops any other instance
        /// being made.
        /// </summary>
        private static readonly SensorViewModelPool InstanceField = new SensorViewModelPool();

        /// <summary>
        /// A plain Subject keeps no history, so a subscriber sees only sensors registered after it
        /// subscribes.
        /// </summary>
        private Subject<ISensorViewModel> onNewSensorRegistered = new Subject<ISensorViewModel>();

        private SensorViewModelPool()
        {
            this.Sensors = new CyvaVanSensorsCollection();
        }

        public static SensorViewModelPool Instance
        {
            get
            {
                return InstanceField;
            }
        }

        public IObservable<ISensorViewModel> OnNewSensorRegistered
        {
            get
            {
                return this.onNewSensorRegistered;
            }
        }

        public CyvaVanSensorsCollection Sensors { get; private set; }

        public void RegisterSensor(ISensorViewModel sensor)
        {
            this.Sensors.Add(sensor);
            // The notification comes after Add, so subscribers already find the new sensor in
            // Sensors.
            this.onNewSensorRegistered.OnNext(sensor);
        }

        public void UnregisterSensor(ISensorViewModel sensor)
        {
            this.Sensors.Remove(sensor);
        }

        public void UnregisterSensors(DeviceInstance deviceInstance)
        {
            foreach (var sensor in this.Sensors.GetSensors(deviceInstance))
            {
                this.UnregisterSensor(sensor);
            }
        }
    }
}
