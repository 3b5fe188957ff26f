/*
 * Drives a dialog that configures a single sensor. LoadSensor sets the sensor, resets its dialog
 * data and builds tabs based on its type. The Title property is picked from the same type checks.
 * Apply goes through a Reactive subject that saves only when presses are spaced far enough apart.
 * CopyTo forwards to the sensor's own command. The Apply path dereferences the sensor, so
 * LoadSensor must run first.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Windows.Input;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    using System.Reactive.Subjects;
    using Common.Shared.Extensions;

    /// <summary>
    /// One dialog tab: Name is its header text and Content is what it shows. Every tab built here
    /// uses the sensor itself as content.
    /// </summary>
    public class SensorDialogTabViewModel
    {
        public string Name { get; set; }

        public object Content { get; set; }
    }

    public class SensorDialogViewModel : ViewModelBase, IParentDeviceViewModel
    {
        private IAppCommonServices services;
        private ISensorViewModel sensor;
        private ILog logger;
        /// <summary>
        /// Receives one item per Apply press. The constructor's subscription reads it to decide
        /// whether to save.
        /// </summary>
        private readonly Subject<object> okAction = new Subject<object>();

        public SensorDialogViewModel(IAppCommonServices appServices)
        {
            this.logger = this.CreateLogger();
            this.services = appServices;
            this.Tabs = new ObservableCollection<SensorDialogTabViewModel>();

            this.Apply = new RelayCommand(this.OkAction);
            this.CopyTo = new RelayCommand(this.OnCopyTo);

            // TimeInterval pairs each press with the time since the previous press, or since
            // subscription for the first press. A save happens only when that gap exceeds 1488 ms,
            // so a second press 500 ms after a save is ignored.
            this.okAction.TimeInterval().Subscribe(t =>
            {
                if (t.Interval.TotalMilliseconds > 1488)
                {
                    this.sensor.SaveWithNotification();
                }
            });
        }

        public ObservableCollection<SensorDialogTabViewModel> Tabs { get; set; }

        /// <summary>
        /// The sensor that is currenty configured
        /// </summary>
        public ISensorViewModel Sensor
        {
            get
            {
                return this.sensor;
            }

            private set
            {
                this.Set(ref this.sensor, value);
            }
        }

        #region Commands

        /// <summary>
        /// Null until a sensor is loaded; afterwards it is the sensor's parent device.
        /// </summary>
        public DeviceViewModelBase ParentDevice
        {
            get
            {
                if (this.sensor == null)
                {
                    return null;
                }

                return this.sensor.ParentDevice;
            }
        }

        /// <summary>
        /// Gets command for return OK
        /// </summary>
        public ICommand Apply { get; private set; }

        /// <summary>
        /// Gets the copy to command.
        /// </summary>
        public ICommand CopyTo { get; private set; }

        /// <summary>
        /// Gets title of the dialog window
        /// </summary>
        public string Title
        {
            // Checks are tried in order and the first match wins. Any other sensor type, or no
            // sensor, gets the generic title.
            get
            {
                if (this.sensor is ConfigurablePumpSensorViewModel)
                {
                    return this.services.StringProvider.GetString("SensorDialogView.TitlePump");
                }

                if (this.sensor is FanSpeedSensorViewModel)
                {
                    return this.services.StringProvider.GetString("SensorDialogView.TitleFan");
                }

                if (this.sensor is LedColorSensorViewModelBase)
                {
                    return this.services.StringProvider.GetString("SensorDialogView.TitleLed");
                }

                if (this.sensor is TemperatureSensorViewModel)
                {
                    return this.services.StringProvider.GetString("SensorDialogView.TitleTemp");
                }

                return this.services.StringProvider.GetString("SensorDialogView.Title");
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Returns true once tabs are built. LED sensors get one tab, temperature and fan sensors
        /// get two. For any other type it returns false with Tabs empty, but Sensor is still set
        /// and its dialog data reset.
        /// </summary>
        public bool LoadSensor(ISensorViewModel sensor)
        {
            this.logger.Trace("LoadSensor, sensor.Name = {0}", sensor.Name);

            // Cleared first so tabs from a previously loaded sensor do not remain.
            this.Tabs.Clear();

            this.Sensor = sensor;

            this.Sensor.ResetDialogData();

            if (this.sensor is LedColorSensorViewModelBase)
            {
                this.Tabs.Add(new SensorDialogTabViewModel { Content = this.Sensor, Name = this.services.StringProvider.GetString("SensorDialogView.Configure") });
                return true;
            }

            if (this.Sensor is TemperatureSensorViewModel || this.Sensor is FanSpeedSensorViewModel)
            {
                this.Tabs.Add(new SensorDialogTabViewModel { Content = this.Sensor, Name = this.services.StringProvider.GetString("SensorDialogView.Configure") });
                this.Tabs.Add(new SensorDialogTabViewModel { Content = this.Sensor, Name = this.services.StringProvider.GetString("SensorDialogView.Notifications") });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pushes through the subject rather than saving directly, so the interval check applies.
        /// </summary>
        public void OkAction()
        {
            this.okAction.OnNext(null);
        }

        private void OnCopyTo()
        {
            // Does nothing when no sensor has been loaded.
            if (this.sensor != null)
            {
                this.sensor.CopyTo.Execute(null);
            }
        }

        #endregion
    }
}
