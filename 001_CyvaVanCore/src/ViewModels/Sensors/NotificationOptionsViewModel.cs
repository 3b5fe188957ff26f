/*
 * Edits the alert options of one float-valued sensor: low and high thresholds with enable flags,
 * shutdown with an optional delay, running a file, lighting all LEDs and setting all fans to full.
 * RestoreFromSettings loads stored data into the properties and remembers it. SaveToSettings
 * rebuilds the data from the properties, writes it only when it differs, and then resets an active
 * alert. Thresholds are shown in the sensor's display unit and converted to device format on the
 * way out. While both thresholds are enabled, the setters keep the minimum no greater than the
 * maximum.
 */
using System.Windows.Input;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Ninject;

namespace CyvaVan.Core.ViewModels.Sensors
{
    public class NotificationOptionsViewModel : ViewModelBase
    {
        private readonly FloatValueSensorViewModelBase sensor;
        private readonly IAppCommonServices services;

        /// <summary>
        /// Holds the last data loaded or saved. SaveToSettings compares against it, so
        /// RestoreFromSettings has to run before the first save.
        /// </summary>
        private SensorNotificationData savedSettings;

        #region Properties

        public NotificationOptionsViewModel(FloatValueSensorViewModelBase baseSensor, IAppCommonServices appServices)
        {
            this.services = appServices;
            this.sensor = baseSensor;

            Browse = new RelayCommand(BrowseAction);
            Test = new RelayCommand(TestRunFileAction);
        }

        public FloatValueSensorViewModelBase Sensor
        {
            get { return sensor; }
        }

        public ICommand Browse { get; private set; }

        public ICommand Test { get; private set; }

        private bool minValueFlag;
        private int minValue;

        public int MinValue
        {
            get { return minValue; }
            set
            {
                // Set returns true only on a real change. Raising MinValue above an enabled
                // MaxValue pulls the maximum up: 70 against 60 makes MaxValue 70, and that setter
                // then finds nothing left to fix.
                if (Set(ref minValue, value, false))
                {
                    CoerceMaxValue();
                }
            }
        }

        public bool MinValueFlag
        {
            get { return minValueFlag; }
            set
            {
                // Turning the flag on re-checks the pair, lowering MinValue if it exceeds an
                // enabled MaxValue.
                if (Set(ref minValueFlag, value, false))
                {
                    CoerceMinValue();
                }
            }
        }

        private bool maxValueFlag;
        private int maxValue;

        public int MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                // Mirrors MinValue: lowering MaxValue below an enabled MinValue pushes the minimum
                // down to it.
                if (Set(ref maxValue, value, false))
                {
                    CoerceMinValue();
                }
            }
        }

        public bool MaxValueFlag
        {
            get
            {
                return maxValueFlag;
            }
            set
            {
                // Turning the flag on raises MaxValue if it lies below an enabled MinValue.
                if (Set(ref maxValueFlag, value, false))
                {
                    CoerceMaxValue();
                }
            }
        }

        private bool shutdownPc;
        private bool afterTime;
        private int shutdownDelay;
        private bool runFile;
        private string filepath;
        private bool triggerLeds;
        private RgbColor ledColor;
        private bool setFans100;

        public bool ShutdownPc
        {
            get
            {
                return shutdownPc;
            }
           
            set
            {
                if (Set(ref shutdownPc, value, false))
                {
                    // Switching shutdown off also clears the delay option; switching it on leaves
                    // AfterTime as it was.
                    if (!value)
                    {
                        this.AfterTime = false;
                    }
                }
            }
        }

        public bool AfterTime
        {
            get
            {
                return afterTime;
            }
            set
            {
                Set(ref afterTime, value, false);
            }
        }

        public int ShutdownDelay
        {
            get
            {
                return shutdownDelay;
            }
            set
            {
                Set(ref shutdownDelay, value, false);
            }
        }

        public bool RunFile
        {
            get
            {
                return runFile;
            }
            set
            {
                Set(ref runFile, value, false);
            }
        }

        public string Filepath
        {
            get
            {
                return filepath;
            }
            set
            {
                Set(ref filepath, value, false);
            }
        }

        public bool TriggerLeds
        {
            get
            {
                return triggerLeds;
            }
            set
            {
                Set(ref triggerLeds, value, false);
            }
        }

        public RgbColor LedColor
        {
            get
            {
                return ledColor;
            }
            set
            {
                Set(ref ledColor, value, false);
            }
        }

        public bool SetFans100
        {
            get
            {
                return setFans100;
            }
            set
            {
                Set(ref setFans100, value, false);
            }
        }

        #endregion

        public void SaveToSettings()
        {
            var actualNotificationData = ToNotificationSettings();
            // Unchanged settings cause no write and leave any active alert alone.
            if (!savedSettings.EqualByFields(actualNotificationData))
            {
                this.services.AppSettings.SaveNotificationSettings(actualNotificationData);
                savedSettings = actualNotificationData;
                this.ResetActualState();
            }
        }

        public void RestoreFromSettings()
        {
            savedSettings = services.AppSettings.GetNotificationSettings(sensor.InstanceKey);
            SetFromNotificationSettings(savedSettings);
        }

        private SensorNotificationData ToNotificationSettings()
        {
            var result = new SensorNotificationData(sensor.InstanceKey);

            // The integer display values are converted to the device format before being stored.
            double actualMinValue = sensor.ConvertToDeviceDataFormat(MinValue);
            double actualMaxValue = sensor.ConvertToDeviceDataFormat(MaxValue);

            // For a Regular scale the fields map straight across. For any other scale type, the
            // minimum and maximum are swapped together with their flags, and
            // SetFromNotificationSettings swaps them back the same way.
            if (sensor.UnitScaleType == SensorUnitScaleType.Regular)
            {
                result.IsMinEnabled = MinValueFlag;
                result.IsMaxEnabled = MaxValueFlag;
                result.MinValue = actualMinValue;
                result.MaxValue = actualMaxValue;
            }
            else
            {
                result.IsMinEnabled = MaxValueFlag;
                result.IsMaxEnabled = MinValueFlag;
                result.MinValue = actualMaxValue;
                result.MaxValue = actualMinValue;
            }

            result.IsShutdownPC = ShutdownPc;
            result.IsShutdownDelayEnabled = AfterTime;
            result.ShutdownDelay = ShutdownDelay;
            result.IsRunFile = RunFile;
            result.FilePath = Filepath;
            result.IsTriggerAllLeds = TriggerLeds;
            result.LedColor = LedColor;
            result.IsSetAllFans100Percents = SetFans100;

            return result;
        }

        private void SetFromNotificationSettings(SensorNotificationData data)
        {
            // Stored values are converted to display format and rounded to whole numbers by
            // MathUtil.Round, so a fractional threshold loses its fraction here.
            int actualMinValue = MathUtil.Round(sensor.ConvertFromDeviceDataFormat(data.MinValue));
            int actualMaxValue = MathUtil.Round(sensor.ConvertFromDeviceDataFormat(data.MaxValue));

            // Flags are assigned before values, so coercion already applies while values load.
            // With both flags on, stored min 70 and max 60 end as 60 and 60, because setting
            // MaxValue to 60 drags MinValue down.
            if (sensor.UnitScaleType == SensorUnitScaleType.Regular)
            {
                MinValueFlag = data.IsMinEnabled;
                MaxValueFlag = data.IsMaxEnabled;
                MinValue = actualMinValue;
                MaxValue = actualMaxValue;
            }
            else
            {
                MinValueFlag = data.IsMaxEnabled;
                MaxValueFlag = data.IsMinEnabled;
                MinValue = actualMaxValue;
                MaxValue = actualMinValue;
            }

            // ShutdownPc is set before AfterTime, so the stored delay flag wins over any clearing
            // done by the shutdown setter.
            ShutdownPc = data.IsShutdownPC;
            AfterTime = data.IsShutdownDelayEnabled;
            ShutdownDelay = data.ShutdownDelay;
            RunFile = data.IsRunFile;
            Filepath = data.FilePath;
            TriggerLeds = data.IsTriggerAllLeds;
            LedColor = data.LedColor;
            SetFans100 = data.IsSetAllFans100Percents;
        }

        private void BrowseAction()
        {
            // The current path is handed to the dialog, and its result replaces Filepath.
            Filepath = this.services.DialogService.OpenFileDialog(Filepath);
        }

        private void TestRunFileAction()
        {
            // When TryRunFile reports failure, the FileNotAvailable dialog is shown.
            if (!OperatingSystemUtil.TryRunFile(this.Filepath))
            {
                this.services.DialogService.ShowDialog("FileNotAvailable");
            }
        }

        private void CoerceMaxValue()
        {
            if (this.MinValueFlag
                && this.MaxValueFlag
                && this.MinValue > this.MaxValue)
            {
                this.MaxValue = this.MinValue;
            }
        }

        private void CoerceMinValue()
        {
            if (this.MinValueFlag
                && this.MaxValueFlag
                && this.MaxValue < this.MinValue)
            {
                this.MinValue = this.MaxValue;
            }
        }

        private void ResetActualState()
        {
            // Resolves the alert service from the Ninject container; the reset command runs only
            // when a reset tile exists and its alert state is on.
            AlertStateService service = ViewModelLocator.Container.Get<AlertStateService>();
            if (service != null)
            {
                AlertStateResetTileViewModel resetTile = service.ResetAlertStateTile;

                if (resetTile != null
                    && resetTile.IsAlertStateOn)
                {
                    resetTile.ResetCommand.Execute(null);
                }
            }
        }
    }
}
