/*
 * Edits the settings used for sensor logging and graphing: the output file path, the interval, and
 * the set of selected sensors stored by unique identifier. The constructor loads these values from
 * AppSettings and then snapshots them into cached fields. HasSettingsUpdates compares the current
 * values against that snapshot, and SaveConfig writes back to AppSettings only when something
 * differs, then asks the logging service to update its settings. When no sensor list has been
 * saved, every sensor in the view starts selected, and sensors added to the view later are
 * selected automatically until the user makes an explicit choice.
 */
namespace CyvaVan.Core.ViewModels.ModalDialog
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;

    using CyvaVan.Common.Shared.Extensions;
    using CyvaVan.Common.Shared.Logger;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.Utils;
    using CyvaVan.Core.ViewModels.Sensors;
    using CyvaVan.Core.ViewModels.Sensors.SensorCollectionViews;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    public class GraphingConfigureViewModel : ViewModelBase
    {
        /// <summary>
        /// The interval used until LoadConfig runs. If the stored interval is not positive, the
        /// setter ignores it and this value stays.
        /// </summary>
        private const int DefaultInterval = 5;

        private readonly IAppCommonServices services;

        private readonly FloatValueSensorsCollectionViewProvider viewProvider;

        /// <summary>
        /// Assigned once in the constructor and compared against by HasSettingsUpdates.
        /// </summary>
        private readonly string cachedFilePath;

        private readonly int cachedInterval;

        /// <summary>
        /// Filled in the constructor and refilled by SaveConfig.
        /// </summary>
        private readonly List<UniqueIdentifier> cachedSelectedSensors;

        private int interval = DefaultInterval;

        private string filePath;

        /// <summary>
        /// While true, sensors added to the view are selected automatically. LoadConfig clears it
        /// when a saved list exists, and every select, unselect, select-all or deselect-all action
        /// clears it too.
        /// </summary>
        private bool selectByDefault = true;

        private ILog logging;

        public GraphingConfigureViewModel(IAppCommonServices appServices)
        {
            this.logging = this.CreateLogger();

            this.logging.Trace("GraphingConfigureViewModel.ctor+");

            this.services = appServices;
            this.Title = this.services.StringProvider.GetString("GraphingConfigure.Title");

            this.viewProvider = new FloatValueSensorsCollectionViewProvider();

            // Must exist before LoadConfig runs, because LoadConfig clears and fills this list.
            this.SelectedSensors = new List<UniqueIdentifier>();
            this.LoadConfig();

            // The snapshot is taken after loading, so a freshly opened dialog reports no changes.
            this.cachedFilePath = this.FilePath;
            this.cachedInterval = this.Interval;
            this.cachedSelectedSensors = new List<UniqueIdentifier>(this.SelectedSensors);

            this.SelectAll = new RelayCommand(this.SelectAllAction);
            this.DeselectAll = new RelayCommand(this.DeselectAllAction);

            this.logging.Trace("GraphingConfigureViewModel.ctor-");
        }

        public string Title { get; set; }

        public ICollectionView Sensors
        {
            get
            {
                return this.viewProvider.CollectionView;
            }
        }

        public ICommand SelectSensor
        {
            get
            {
                // A new command instance is created on every read of this property.
                return new RelayCommand<ISensorViewModel>(this.OnSelectSensor);
            }
        }

        public ICommand UnselectSensor
        {
            get
            {
                return new RelayCommand<ISensorViewModel>(this.OnUnselectSensor);
            }
        }

        public ICommand SelectAll { get; private set; }

        public ICommand DeselectAll { get; private set; }

        /// <summary>
        /// A plain list whose changes raise no notification. Only SelectAll and DeselectAll raise
        /// PropertyChanged for it.
        /// </summary>
        public List<UniqueIdentifier> SelectedSensors { get; private set; }

        public string FilePath
        {
            get
            {
                return this.filePath;
            }

            set
            {
                this.Set(ref this.filePath, value);
            }
        }

        public int Interval
        {
            get
            {
                return this.interval;
            }

            set
            {
                // Non-positive values are ignored. Setting 0 or -3 keeps the current value, and
                // Set then raises nothing because the value is unchanged.
                this.Set(ref this.interval, value > 0 ? value : this.interval);
            }
        }

        public void SaveConfig()
        {
            this.logging.Trace("SaveConfig+");

            if (this.HasSettingsUpdates() == false)
            {
                this.logging.Trace("SaveConfig-(Exit)");
                return;
            }

            // Refreshing the sensor snapshot means a repeated save with an unchanged selection
            // exits early.
            this.cachedSelectedSensors.Clear();
            this.cachedSelectedSensors.AddRange(this.SelectedSensors);

            this.services.AppSettings.LogFilePath = this.FilePath;
            this.services.AppSettings.LoggingInterval = this.Interval;
            // Only sensors currently in the view are saved. Selected identifiers with no matching
            // sensor in the view are dropped. Cast throws if any item is not a
            // FloatValueSensorViewModelBase.
            this.services.AppSettings.GraphingSensors =
                this.Sensors.Cast<FloatValueSensorViewModelBase>()
                    .Where(s => this.SelectedSensors.Contains(s.GetUniqueIdentifier()))
                    .Select(s => new Data.SensorSettingsForLogging()
                    {
                        Title = SensorHelper.GetTitle(s),
                        UniqueId = s.GetUniqueIdentifier()
                    })
                    .ToList();
            this.services.Logging.UpdateSettings();

            this.logging.Trace("SaveConfig-(Save)");
        }

        public void LoadConfig()
        {
            this.logging.Trace("LoadConfig+");

            this.FilePath = this.services.AppSettings.LogFilePath;
            this.Interval = this.services.AppSettings.LoggingInterval;
            this.SelectedSensors.Clear();

            // The handler is detached before the list is rebuilt and reattached afterwards, so
            // repeated LoadConfig calls never attach it twice. Removing a handler that is not
            // attached does nothing.
            this.Sensors.CollectionChanged -= this.OnSensorsCollectionChanged;
            var sensorsForLogging = this.services.AppSettings.GraphingSensors;

            // Only null triggers select-all. A saved but empty list means nothing is selected, and
            // later additions are not auto-selected.
            if (sensorsForLogging != null)
            {
                this.selectByDefault = false;
                this.SelectedSensors.AddRange(sensorsForLogging.Select(s => s.UniqueId));
            }
            else
            {
                this.selectByDefault = true;
                this.SelectedSensors.AddRange(this.Sensors.Cast<ISensorViewModel>().Select(s => s.GetUniqueIdentifier()));
            }

            this.Sensors.CollectionChanged += this.OnSensorsCollectionChanged;

            this.logging.Trace("LoadConfig-");
        }

        /// <summary>
        /// Check if there are changes made by the user
        /// </summary>
        /// <returns>True - there are changes, false - there wasn't any changes</returns>
        public bool HasSettingsUpdates()
        {
            // Comparison ignores order. For example, a cached {A,B} and a selected {B,A} count as
            // unchanged. A cached {A,B} and a selected {A,A} have equal counts, but B is missing,
            // so they count as a change.
            var hasUpdates = this.cachedFilePath != this.FilePath
                             || this.cachedInterval != this.Interval
                             || this.cachedSelectedSensors.Count != this.SelectedSensors.Count
                             || this.cachedSelectedSensors.Any(cs => this.SelectedSensors.All(ss => ss != cs));

            this.logging.Trace("HasSettingsUpdates, result = {0}", hasUpdates);

            return hasUpdates;
        }

        private void OnSelectSensor(ISensorViewModel sensor)
        {
            this.logging.Trace("OnSelectSensor, sensor.Name = {0}", sensor.Name);

            this.selectByDefault = false;

            var identifier = sensor.GetUniqueIdentifier();

            // This guard keeps identifiers unique in the list.
            if (this.SelectedSensors.Contains(identifier) == false)
            {
                this.SelectedSensors.Add(identifier);
            }
        }

        private void OnUnselectSensor(ISensorViewModel sensor)
        {
            this.logging.Trace("OnUnselectSensor, sensor.Name = {0}", sensor.Name);

            this.selectByDefault = false;

            var identifier = sensor.GetUniqueIdentifier();

            if (this.SelectedSensors.Contains(identifier))
            {
                this.SelectedSensors.Remove(identifier);
            }
        }

        private void OnSensorsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.logging.Trace("OnSensorsCollectionChanged");

            // Only Add actions are handled. Removed sensors keep their identifiers in the list,
            // but the filter in SaveConfig drops them.
            if (this.selectByDefault && e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                this.SelectedSensors.AddRange(e.NewItems.Cast<ISensorViewModel>().Select(s => s.GetUniqueIdentifier()));
            }
        }

        private void SelectAllAction()
        {
            this.logging.Trace("SelectAllAction");

            this.selectByDefault = false;
            this.SelectedSensors.Clear();
            this.SelectedSensors.AddRange(this.Sensors.Cast<ISensorViewModel>().Select(s => s.GetUniqueIdentifier()));
            // Raised explicitly because the list instance itself never changes.
            this.RaisePropertyChanged(() => this.SelectedSensors);
        }

        private void DeselectAllAction()
        {
            this.logging.Trace("DeselectAllAction");

            this.selectByDefault = false;
            this.SelectedSensors.Clear();
            this.RaisePropertyChanged(() => this.SelectedSensors);
        }
    }
}
