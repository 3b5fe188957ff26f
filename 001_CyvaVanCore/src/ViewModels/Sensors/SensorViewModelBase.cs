namespace CyvaVan.Core.ViewModels.Sensors
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reactive.Subjects;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Core.Data;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.Settings;
    using CyvaVan.Core.Utils;
    using CyvaVan.Core.ViewModels.Interfaces;
    using CyvaVan.Core.ViewModels.ModalDialog;
    using CyvaVan.Core.ViewModels.Sensors.Fans;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;

    /// <summary>
    /// View model base for sensors.
    /// </summary>
    /// <typeparam name="T">The type of the value of this sensor.</typeparam>
    public abstract class SensorViewModelBase<T> : ViewModelBase, ISensorViewModel, IUniqueObject, IComparable<ISensorViewModel>, IComparable, ISensorConfigurationSupport, IParentDeviceViewModel, IDataErrorInfo, IVisible
    {
        /// <summary>
        /// The max sensor name length.
        /// </summary>
        public const int MaxSensorNameLength = 255;

        /// <summary>
        /// The app services.
        /// </summary>
        protected readonly IAppCommonServices AppServices;

        /// <summary>
        /// The original name.
        /// </summary>
        protected string originalName;

        /// <summary>
        /// The parent.
        /// </summary>
        private readonly DeviceViewModelBase parent;

        /// <summary>
        /// The sensor order number in device definition.
        /// </summary>
        private readonly int sensorOrderNumber;

        /// <summary>
        /// The name.
        /// </summary>
        private string name;

        /// <summary>
        /// The dialog name.
        /// </summary>
        private string dialogViewName;

        /// <summary>
        /// The group setting for dialog.
        /// </summary>
        private GroupSetting dialogGroupSetting;

        /// <summary>
        /// The value.
        /// </summary>
        private T val;

        /// <summary>
        /// The unit key.
        /// </summary>
        private string unitKey;

        /// <summary>
        /// Order in configuration tab.
        /// </summary>
        private int order = -1;

        /// <summary>
        /// The position in configuration tab. 
        /// </summary>
        private ConfigurationTabSensorPosition position;

        /// <summary>
        /// The group instance ID.
        /// </summary>
        private GroupSetting groupSetting;

        /// <summary>
        /// This sensor should be in a Group.
        /// </summary>
        private ISensorViewModel groupSensor;

        /// <summary>
        /// The dialog group.
        /// </summary>
        private ISensorViewModel dialogGroup;

        /// <summary>
        /// The changed subject for notificating.
        /// </summary>
        protected readonly Subject<object> SensorChangedSubject = new Subject<object>();

        /// <summary>
        /// The on property changed subject.
        /// </summary>
        private Subject<string> onPropertyChanged = new Subject<string>();

        /// <summary>
        /// Value subject.
        /// </summary>
        private readonly Subject<T> valueSubject = new Subject<T>();

        /// <summary>
        /// Ctor for all.
        /// </summary>
        /// <param name="parentDevice">The parent.</param>
        /// <param name="measurementUnitKey">The unit Key.</param>
        /// <param name="sensorName">The original sensor name.</param>
        /// <param name="appServices">The app services.</param>
        /// <param name="sensorOrderNumber">The order number in device definition.</param>
        protected SensorViewModelBase(DeviceViewModelBase parentDevice, string measurementUnitKey, string sensorName, IAppCommonServices appServices, int sensorOrderNumber)
        {
            this.AppServices = appServices;
            this.unitKey = measurementUnitKey;
            this.originalName = sensorName;
            this.parent = parentDevice;

            this.OpenSensorDialog = new RelayCommand(this.SensorDialog);
            this.sensorOrderNumber = sensorOrderNumber;
            // The saved view name wins over the original name; a missing entry falls back to the
            // original. This runs before any subclass constructor body, so GetUniqueIdentifier
            // sees only base-class state.
            this.name = this.AppServices.AppSettings.GetSensorViewName(this.GetUniqueIdentifier()) ?? this.OriginalSensorName;

            this.CopyTo = new RelayCommand(this.OnCopyTo);
            // Every sensor subscribes to the shared pool, so a fan can refresh its temperature
            // choices as temperature sensors arrive later.
            SensorViewModelPool.Instance.Sensors.OnData.Subscribe(new Action<ISensorViewModel>(this.OnData));
        }

        /// <inheritdoc/>
        public ICommand CopyTo { get; private set; }

        /// <inheritdoc/>
        public string OriginalSensorName
        {
            get { return this.GetOriginalSensorName(); }
        }

        /// <inheritdoc/>
        public DeviceViewModelBase ParentDevice
        {
            get { return this.parent; }
        }

        /// <inheritdoc/>
        public virtual SensorInstance InstanceKey
        {
            get { return new SensorInstance(this.ParentDevice.InstanceKey, this.OriginalSensorName); }
        }

        /// <inheritdoc/>
        public virtual string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.Set(ref this.name, value);
            }
        }

        /// <inheritdoc/>
        public string DialogViewName
        {
            get
            {
                return this.dialogViewName;
            }

            set
            {
                this.Set(ref this.dialogViewName, value);
            }
        }

        /// <inheritdoc/>
        public int Order
        {
            get
            {
                return this.order;
            }

            set
            {
                this.Set(ref this.order, value);
            }
        }

        /// <summary>
        /// Gets GroupSupportType.
        /// </summary>
        public virtual GroupSupportType GroupSupportType
        {
            get { return GroupSupportType.NotAvailable; }
        }

        /// <summary>
        /// Gets or sets GroupSetting.
        /// </summary>
        public GroupSetting GroupSetting
        {
            get
            {
                // Loaded lazily once and cached; ResetProfileSettings clears the cache so the next
                // read goes back to settings. A null result is not cached and is fetched again on
                // every read.
                return this.groupSetting ?? (this.groupSetting = this.AppServices.AppSettings.GetGroupSetting(this.GroupInstanceKey));
            }

            set
            {
                // Persisted straight away, with no change notification raised.
                this.groupSetting = value;
                this.AppServices.AppSettings.SaveGroupSetting(value);
            }
        }

        /// <summary>
        /// Gets the key for store Group setting.
        /// </summary>
        protected virtual SensorInstance GroupInstanceKey
        {
            get { return this.InstanceKey; }
        }

        /// <summary>
        /// Gets Groups for Combobox.
        /// </summary>
        public List<ComboboxItemBase<ISensorViewModel>> Groups
        {
            get { return GroupsCache.Instance.Groups; }
        }

        /// <summary>
        /// Gets or sets the group for <see cref="IFanSensorViewModel"/>.
        /// </summary>
        public virtual ISensorViewModel Group
        {
            get
            {
                // Recomputed on every read so a pairing picks up sensors registered in the pool
                // later. The field keeps whether a real match exists, apart from the fallback.
                this.groupSensor = this.GetGroupSensor();

                return this.groupSensor ?? this.GetDefaultGroup();
            }

            protected set
            {
                // Only the temperature source's key is stored, not the view model, so the pairing
                // survives sensors being recreated. A null value throws here.
                this.GroupSetting = new GroupSetting { Instance = this.GroupInstanceKey, Temp = value.InstanceKey };
            }
        }

        /// <summary>
        /// Gets or sets the group for dialog.
        /// </summary>
        public ISensorViewModel DialogGroup
        {
            get
            {
                return this.dialogGroup;
            }

            set
            {
                this.Set(ref this.dialogGroup, value);
            }
        }

        /// <inheritdoc/>
        public virtual T Value
        {
            get { return this.val; }

            set
            {
                this.Set(ref this.val, value);
                // Subscribers are pushed every assignment, even when Set found the value
                // unchanged.
                this.valueSubject.OnNext(value);
            }
        }

        /// <inheritdoc/>
        public string MeasurementUnitKey
        {
            get
            {
                return this.unitKey;
            }

            set
            {
                this.Set(ref this.unitKey, value);
            }
        }

        /// <summary>
        /// Position in configuration tab.
        /// </summary>
        public ConfigurationTabSensorPosition Position
        {
            get
            {
                if (this.position == null)
                {
                    this.ReadPosition();
                }

                return this.position;
            }

            set
            {
                UniqueIdentifier uid;
                // The tile key may be shared with a default index, and the flag tells the settings
                // store which key form to use.
                var useDefaultIndex = SensorsOrderDefinitions.GetTileUid(this, out uid);
                // The current order is saved together with the position, so both must be set
                // before the tile is placed.
                this.AppServices.AppSettings.SaveSensorSettingsForConfigure(new SensorSettingsForConfigure { UniqueId = uid, Position = value, Order = this.order }, useDefaultIndex);
                this.Set(ref this.position, value);
            }
        }

        /// <inheritdoc/>
        public ICommand OpenSensorDialog { get; private set; }

        /// <inheritdoc/>
        public virtual string TypeLabel
        {
            get { return string.Empty; }
        }

        /// <inheritdoc/>
        public bool IsDialogViewNameValid
        {
            // Empty and over-255-character names are both rejected; the same check feeds the error
            // shown by IDataErrorInfo.
            get { return !string.IsNullOrEmpty(this.DialogViewName) && this.DialogViewName.Length <= MaxSensorNameLength; }
        }

        /// <inheritdoc/>
        public IObservable<T> OnValue
        {
            get { return this.valueSubject; }
        }

        /// <inheritdoc/>
        public IObservable<object> SensorChangedObservable
        {
            get { return this.SensorChangedSubject; }
        }

        /// <inheritdoc/>
        public IObservable<string> OnPropertyChanged
        {
            get { return this.onPropertyChanged; }
        }

        /// <inheritdoc/>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// Gets CopyConfigurationMode.
        /// </summary>
        public virtual CopyConfigurationMode CopyConfigurationMode
        {
            get { return CopyConfigurationMode.None; }
        }

        /// <summary>
        /// Gets the sensor order nuber in device definition.
        /// </summary>
        public int SensorOrderNumber
        {
            get
            {
                return this.sensorOrderNumber;
            }
        }

        /// <summary>
        /// Gets IsVisible.
        /// </summary>
        public virtual bool IsVisible
        {
            get { return true; }
        }

        /// <inheritdoc/>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                // The property name comes from an expression rather than a literal, so renaming
                // DialogViewName keeps validation attached.
                if (columnName == ReflectionUtil.GetPropertyInfo<SensorViewModelBase<T>, string>(this, s => s.DialogViewName).Name)
                {
                    if (!this.IsDialogViewNameValid)
                    {
                        return this.AppServices.StringProvider.GetString("SensorError.InvalidName");
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Check if copying is availabe for given device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>True if copying is availabe, false if not.</returns>
        public virtual bool CanCopyToSensor(ISensorViewModel device)
        {
            return false;
        }

        /// <summary>
        /// Copy sensors to this Sensor.
        /// </summary>
        /// <param name="sensors">To copy into this device view model sensors.</param>
        /// <param name="profiles">Profiles into which to copy as active.</param>
        public void CopyToSensors(List<ISensorViewModel> sensors, List<ProfileViewModel> profiles)
        {
            // Each phase is timed separately and written to the console.
            var w = Stopwatch.StartNew();
            // Unsaved dialog edits are saved first so the copied configuration is the one shown in
            // the dialog.
            this.OnBeforeCopyToSensors();
            w.Stop();
            Console.WriteLine("OnBeforeCopyToSensors " + w.ElapsedMilliseconds);
            w.Restart();
            foreach (var sensor in sensors)
            {
                // The source itself is skipped even when it appears in the target list.
                if (this.CanCopyToSensor(sensor) && !ReferenceEquals(sensor, this))
                {
                    this.OnCopyToSensor(sensor);
                }
            }

            w.Stop();
            Console.WriteLine("OnCopyToSensor " + w.ElapsedMilliseconds);
            w.Restart();
            this.OnCopiedToSensors(sensors, profiles);

            w.Stop();
            Console.WriteLine("OnCopiedToSensors " + w.ElapsedMilliseconds);
        }

        /// <inheritdoc/>
        public UniqueIdentifier GetUniqueIdentifier()
        {
            return this.DoGetUniqueIdentifier();
        }

        /// <inheritdoc/>
        public virtual int CompareTo(ISensorViewModel other)
        {
            if (other == null)
            {
                // A null other sorts after this sensor, and Equals treats null as unequal.
                return -1;
            }

            // Ordering, equality and hashing all use the unique identifier, so two instances for
            // the same sensor compare equal.
            return this.GetUniqueIdentifier().CompareTo(other.GetUniqueIdentifier());
        }

        /// <inheritdoc/>
        public int CompareTo(object other)
        {
            return this.CompareTo(other as ISensorViewModel);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return this.CompareTo(obj as ISensorViewModel) == 0;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return this.GetUniqueIdentifier().GetHashCode();
        }

        /// <inheritdoc/>
        public void ResetDialogData()
        {
            this.InternalResetDialogData();
        }

        /// <inheritdoc/>
        public void SaveDialogData()
        {
            this.InternalSaveDialogData();
        }

        /// <inheritdoc/>
        public virtual bool HasUnsavedProfileSettings()
        {
            // Only read-write groups can be unsaved, and only when no group setting has ever been
            // stored for this sensor.
            return this.GroupSupportType == GroupSupportType.ReadWrite && this.AppServices.AppSettings.GetGroupSetting(this.InstanceKey) == null;
        }

        /// <summary>
        /// Notificate about sensor changed by difference between actual and default setting.
        /// </summary>
        public void NotificateSensorChanged()
        {
            this.SensorChangedSubject.OnNext(null);
        }

        /// <summary>
        /// Save dialog data and notificate about sensor changed by difference between actual and default setting.
        /// </summary>
        public void SaveWithNotification()
        {
            this.SaveDialogData();
            this.NotificateSensorChanged();
        }

        /// <inheritdoc/>
        public virtual void Accept(ISensorViewModelVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <inheritdoc/>
        public virtual ISensorViewModel GetDefaultGroup()
        {
            return this.GetCpuTemp();
        }

        /// <inheritdoc/>
        public void ResetProfileSettings()
        {
            // Dropping the cache makes the reset read the group again from settings.
            this.groupSetting = null;
            this.ResetDialogData();
        }

        /// <summary>
        /// Raise property changed.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        public override void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.RaisePropertyChanged(propertyName);
            // Every property change is also pushed to the observable, so reactive listeners see
            // the same names as bindings.
            this.onPropertyChanged.OnNext(propertyName);
        }

        /// <summary>
        /// Unregister in pool.
        /// </summary>
        protected void UnregisterFromPool()
        {
            SensorViewModelPool.Instance.UnregisterSensor(this);
        }

        /// <summary>
        /// Register in pool.
        /// </summary>
        protected void RegisterInPool()
        {
            SensorViewModelPool.Instance.RegisterSensor(this);
        }

        /// <summary>
        /// Gets the original name.
        /// </summary>
        /// <returns>The original sensor name.</returns>
        protected virtual string GetOriginalSensorName()
        {
            return this.originalName;
        }

        /// <summary>
        /// Gets unique identifier to use as a key.
        /// </summary>
        /// <returns>Unique Item.</returns>
        protected virtual UniqueIdentifier DoGetUniqueIdentifier()
        {
            // A negative order number means the definition gave none, so the index is looked up
            // from the order definitions.
            return new UniqueIdentifier(this.SensorOrderNumber >= 0 ? this.SensorOrderNumber : SensorsOrderDefinitions.GetSensorOrderIndex(this), null, this.originalName, this.parent.GetUniqueIdentifier());
        }

        /// <summary>
        /// Gets the CPU package temperature sensor, or the first CPU <see cref="TemperatureSensorViewModel"/> if there is none.
        /// </summary>
        /// <returns>The item.</returns>
        protected ISensorViewModel GetCpuTemp()
        {
            ISensorViewModel firstCpu = null;
            // Only temperature sensors whose device prefix is exactly "CPU" are candidates.
            List<ISensorViewModel> cpuTemps = SensorViewModelPool.Instance.Sensors.Data.Where(s => s.ParentDevice.DeviceNameForSensorPrefix == "CPU" && s is TemperatureSensorViewModel).ToList();
            // The lowest-sorting name starting with "Package" is preferred. With no such sensors
            // Min over strings returns null, so no name matches.
            var packageTempName = cpuTemps.FindAll(item => item.Name.StartsWith("Package")).Min(item => item.Name);
            foreach (ISensorViewModel cpuTempSensor in cpuTemps)
            {
                if (cpuTempSensor.Name == packageTempName)
                {
                    firstCpu = cpuTempSensor;
                }
                else
                {
                    // Without a package sensor the first CPU temperature in pool order is used;
                    // null when there is none at all.
                    firstCpu = firstCpu ?? cpuTempSensor;
                }
            }

            return firstCpu;
        }

        /// <summary>
        /// Method for handle states before copy action.
        /// </summary>
        protected virtual void OnBeforeCopyToSensors()
        {
            this.SaveDialogData();
        }

        /// <summary>
        /// On copy to sensor.
        /// </summary>
        /// <param name="sensor">The sensor.</param>
        protected virtual void OnCopyToSensor(ISensorViewModel sensor)
        {
        }

        /// <summary>
        /// Method for handle states after copy action.
        /// </summary>
        /// <param name="sensors">Collection of sensors.</param>
        /// <param name="profiles">The sensor profiles.</param>
        protected virtual void OnCopiedToSensors(List<ISensorViewModel> sensors, List<ProfileViewModel> profiles)
        {
        }

        /// <summary>
        /// Internal save dialog data.
        /// </summary>
        protected virtual void InternalSaveDialogData()
        {
            // Settings and logging are only touched when the name really changed.
            if (this.Name != this.DialogViewName)
            {
                this.Name = this.DialogViewName;
                this.AppServices.AppSettings.SaveSensorViewName(this.GetUniqueIdentifier(), this.Name);
                this.AppServices.Logging.UpdateSettings();
            }

            // A null dialog group never clears the stored pairing.
            if (this.GroupSupportType == GroupSupportType.ReadWrite && this.DialogGroup != null)
            {
                this.Group = this.DialogGroup;
            }
        }

        /// <summary>
        /// Internal reset dialog data.
        /// </summary>
        protected virtual void InternalResetDialogData()
        {
            this.DialogViewName = this.Name;
            this.DialogGroup = this.Group;
        }

        /// <summary>
        /// Open sensor dialog.
        /// </summary>
        private void SensorDialog()
        {
            this.AppServices.DialogService.ShowDialog("SensorView", this);
        }

        /// <summary>
        /// Open copy configuration dialog.
        /// </summary>
        protected virtual void OnCopyTo()
        {
            var copyConfiguration = new CopyConfigurationViewModel(this.AppServices, this);
            this.AppServices.DialogService.ShowDialog("CopyConfiguration", copyConfiguration);
        }

        /// <summary>
        /// Read position from configuration file.
        /// </summary>
        private void ReadPosition()
        {
            UniqueIdentifier uid;
            var useDefaultIndex = SensorsOrderDefinitions.GetTileUid(this, out uid);
            SensorSettingsForConfigure sensorSettings = this.AppServices.AppSettings.GetSensorSettingsForConfigure(uid, useDefaultIndex);
            this.order = sensorSettings.Order;
            this.position = sensorSettings.Position;
            // A tile saved mid-drag would reopen stuck, so it goes back to the list.
            if (this.position.Location == ConfigurationTabSensorLocation.InDrag)
            {
                this.position.Location = ConfigurationTabSensorLocation.List;
            }
        }

        /// <summary>
        /// Gets Group for <see cref="IFanSensorViewModel"/>.
        /// </summary>
        /// <returns>Correct group if available, or <value>null</value>.</returns>
        private ISensorViewModel GetGroupSensor()
        {
            switch (this.GroupSupportType)
            {
                case GroupSupportType.ReadWrite:
                    // A stored pairing whose temperature sensor is not in the pool yields null,
                    // and Group then shows the default.
                    return this.GroupSetting == null ? this.GetDefaultGroup() : SensorViewModelPool.Instance.Sensors.Data.FirstOrDefault(s => s.InstanceKey.Equals(this.GroupSetting.Temp));
                case GroupSupportType.ReadOnly:
                    return this.GetDefaultGroup();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Handles data when available.
        /// </summary>
        /// <param name="sensor">A sensor.</param>
        private void OnData(ISensorViewModel sensor)
        {
            if (sensor is TemperatureSensorViewModel && this.GroupSupportType == GroupSupportType.ReadWrite)
            {
                this.RaisePropertyChanged(() => this.Groups);
                // While no real pairing exists and the dialog still shows the old default, it is
                // moved to the current group; a user's other choice is left alone.
                if (this.groupSensor == null && ReferenceEquals(this.DialogGroup, this.GetDefaultGroup()))
                {
                    this.DialogGroup = this.Group;
                }
            }
        }
    }
}
