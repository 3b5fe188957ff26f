using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Settings;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.BarbudaAntigua;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using CyvaVan.Core.ViewModels.Sensors.LedStrips;
using GalaSoft.MvvmLight.Command;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// View model for a group of LEDs on an LED strip.
    /// </summary>
    public class LedStripGroupViewModel :
        AlertStateNotifiableSensorViewModel<LedStripGroup>,
        IAnimatable
    {
        #region Private Members

        private readonly string identifier;

        private LedStripSensorViewModelBase parentViewModel;

        private LedStripGroupMode dialogLedStripGroupMode;

        private LedStripGroupSpeed dialogLedStripGroupSpeed;

        private LedStripGroupDirection dialogLedStripGroupDirection;

        private LedStripColorType dialogLedStripColorType;

        private RgbColor dialogLedStripColorFirst;

        private RgbColor dialogLedStripColorSecond;

        private RgbColor dialogLedStripColorThird;

        private ushort dialogLedStripTempFirst;

        private ushort dialogLedStripTempSecond;

        private ushort dialogLedStripTempThird;

        private byte index;

        private byte dialogIndex;

        private RgbColor dialogRandomColorFirst;

        private RgbColor dialogRandomColorSecond;

        private RgbColor tempControllableColor;

        private bool isAnimationEnabled;

        private TemperatureType currentTemperatureType;

        private ushort minTemperature;

        private ushort maxTemperature;

        private LedStripGroupSettings currentSettings;

        private List<RgbColor> directColors;

        private bool isDirty;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LedStripGroupViewModel" /> class.
        /// </summary>
        /// <param name="parentDevice">The parent device.</param>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="sensorName">Name of the sensor.</param>
        /// <param name="appServices">Common services and settings</param>
        /// <param name="index">The index.</param>
        public LedStripGroupViewModel(DeviceViewModelBase parentDevice, LedStripSensorViewModelBase parentViewModel, string sensorName, IAppCommonServices appServices, int index) :
            this(parentDevice, parentViewModel, DateTime.Now.Ticks.ToString(), sensorName, appServices, index)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LedStripGroupViewModel" /> class.
        /// </summary>
        /// <param name="parentDevice">The parent device.</param>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="identifier">Unique identifier for this sensor</param>
        /// <param name="sensorName">Name of the sensor.</param>
        /// <param name="appServices">Common services and settings</param>
        /// <param name="index">The index.</param>
        public LedStripGroupViewModel(DeviceViewModelBase parentDevice, LedStripSensorViewModelBase parentViewModel, string identifier, string sensorName, IAppCommonServices appServices, int index = -1) :
            base(parentDevice, string.Empty, sensorName, appServices)
        {
            this.parentViewModel = parentViewModel;
            this.identifier = identifier;

            // A negative index leaves the field at zero. An index above 255 would wrap when cast
            // to byte.
            if (index >= 0)
            {
                this.index = (byte)index;
            }

            // SetName runs before the dialog data is reset. It reads dialogIndex, which at this
            // point is still its default of zero.
            this.SetName();

            this.SetTemperatureAttributes();

            this.ExpandCommand = new RelayCommand(this.Expand, this.CanExpand);

            // ResetDialogData has to come after SetTemperatureAttributes. The device temperatures
            // loaded here are converted with the currentTemperatureType chosen there.
            this.ResetDialogData();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the type of the grou.
        /// </summary>
        /// <value>
        /// The type of the group.
        /// </value>
        public virtual LedStripGroupType GroupType
        {
            // The base class reports Fan, and subclasses may override this type.
            get { return LedStripGroupType.Channel; }
        }

        /// <summary>
        /// Gets the instance key.
        /// </summary>
        /// <value>
        /// The instance key.
        /// </value>
        public override SensorInstance InstanceKey
        {
            // The key combines the parent device, the original name and the identifier, so several
            // groups with the same name still get different settings keys.
            get { return new SensorInstance(this.ParentDevice.InstanceKey, this.OriginalSensorName, this.Identifier); }
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Identifier
        {
            get { return this.identifier; }
        }

        /// <summary>
        /// Gets the current settings.
        /// </summary>
        /// <value>
        /// The current settings.
        /// </value>
        public LedStripGroupSettings CurrentSettings
        {
            get { return this.currentSettings; }
        }

        /// <summary>
        /// Gets the expand command.
        /// </summary>
        /// <value>
        /// The expand command.
        /// </value>
        public RelayCommand ExpandCommand { get; private set; }

        /// <summary>
        /// Gets the parent view model.
        /// </summary>
        /// <value>
        /// The parent view model.
        /// </value>
        public LedStripSensorViewModelBase ParentViewModel
        {
            get { return this.parentViewModel; }
        }

        #region Internal Settings

        /// <summary>
        /// Gets the color strip mode.
        /// </summary>
        /// <value>
        /// The color strip mode.
        /// </value>
        public LedStripGroupMode LedStripGroupMode
        {
            get { return this.CurrentSettings.StripGroup.Mode; }
        }

        /// <summary>
        /// Gets the color strip speed.
        /// </summary>
        /// <value>
        /// The color strip speed.
        /// </value>
        public LedStripGroupSpeed LedStripGroupSpeed
        {
            get { return this.CurrentSettings.StripGroup.Speed; }
        }

        /// <summary>
        /// Gets the color strip direction.
        /// </summary>
        /// <value>
        /// The color strip direction.
        /// </value>
        public LedStripGroupDirection LedStripGroupDirection
        {
            get { return this.CurrentSettings.StripGroup.Direction; }
        }

        /// <summary>
        /// Gets the color strip color type.
        /// </summary>
        /// <value>
        /// The color strip color type.
        /// </value>
        public LedStripColorType LedStripColorType
        {
            get { return this.CurrentSettings.StripGroup.ColorType; }
        }

        /// <summary>
        /// Gets the color of LED strip first.
        /// </summary>
        /// <value>
        /// The color of LED strip first.
        /// </value>
        public RgbColor LedStripColorFirst
        {
            get { return this.CurrentSettings.StripGroup.ColorFirst; }
        }

        /// <summary>
        /// Gets the color of LED strip second.
        /// </summary>
        /// <value>
        /// The color of LED strip second.
        /// </value>
        public RgbColor LedStripColorSecond
        {
            get { return this.CurrentSettings.StripGroup.ColorSecond; }
        }

        /// <summary>
        /// Gets the color of LED strip third.
        /// </summary>
        /// <value>
        /// The color of LED strip third.
        /// </value>
        public RgbColor LedStripColorThird
        {
            get { return this.CurrentSettings.StripGroup.ColorThird; }
        }

        /// <summary>
        /// Gets the temperature of LED strip first.
        /// </summary>
        /// <value>
        /// The temperature of LED strip first.
        /// </value>
        public ushort LedStripTempFirst
        {
            get { return this.CurrentSettings.StripGroup.TempFirst; }
        }

        /// <summary>
        /// Gets the temperature of LED strip second.
        /// </summary>
        /// <value>
        /// The temperature of LED strip second.
        /// </value>
        public ushort LedStripTempSecond
        {
            get { return this.CurrentSettings.StripGroup.TempSecond; }
        }

        /// <summary>
        /// Gets the temperature of LED strip third.
        /// </summary>
        /// <value>
        /// The temperature of LED strip third.
        /// </value>
        public ushort LedStripTempThird
        {
            get { return this.CurrentSettings.StripGroup.TempThird; }
        }

        #endregion

        #region Dialog Properties

        /// <summary>
        /// Gets or sets the dialog color strip mode.
        /// </summary>
        /// <value>
        /// The dialog color strip mode.
        /// </value>
        public LedStripGroupMode DialogLedStripGroupMode
        {
            get
            {
                return this.dialogLedStripGroupMode;
            }

            set
            {
                LedStripGroupMode oldLedGroupMode = this.dialogLedStripGroupMode;

                // The requested mode is first filtered against what the parent strip mode and
                // protocol allow. The side effects run only if the filtered value actually differs
                // from the current one.
                if (this.Set(ref this.dialogLedStripGroupMode, this.FilterLedMode(this.ParentViewModel.DialogLedStripMode, value)))
                {
                    // ToggleChannelMode receives the mode that was active before the change, so it
                    // can handle leaving and entering channel modes.
                    ToggleChannelMode(this, oldLedGroupMode);
                    this.OnDialogLedStripGroupMode();
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Called when [dialog LED strip group mode].
        /// </summary>
        protected virtual void OnDialogLedStripGroupMode()
        {
        }

        /// <summary>
        /// Filters the type of modes based on mode.
        /// </summary>
        /// <param name="groupMode">The mode.</param>
        private LedStripGroupMode FilterLedMode(LedStripMode stripMode, LedStripGroupMode groupMode)
        {
            // A parent device that is not a BarbudaAntiguaLedDeviceViewModelBase is treated as
            // Jotun, and for Jotun no filtering is applied.
            ProDeviceProtocol protocol = (this.ParentDevice as BarbudaAntiguaLedDeviceViewModelBase) != null ? ((BarbudaAntiguaLedDeviceViewModelBase)this.ParentDevice).Protocol : ProDeviceProtocol.Unknown;

            if (protocol != ProDeviceProtocol.Unknown)
            {
                // A mode outside the allowed list falls back by strip mode. ThreePinCommon falls
                // back to Meeh from Jutul onward and to Off otherwise, HUB falls back to Meeh, and
                // every other strip mode falls back to Off.
                if (!this.GetLedStripGroupModes(stripMode, protocol).Contains(groupMode))
                {
                    if (stripMode == LedStripMode.ThreePinCommon)
                    {
                        // This relies on the numeric order of ProDeviceProtocol values, so
                        // reordering that enum changes the result.
                        groupMode = (int)protocol >= (int)ProDeviceProtocol.VerP04 ? LedStripGroupMode.Meeh : LedStripGroupMode.Off;
                    }
                    else if (stripMode == LedStripMode.RGBAirflow)
                    {
                        groupMode = LedStripGroupMode.Meeh;
                    }
                    else
                    {
                        groupMode = LedStripGroupMode.Off;
                    }
                }
            }

            return groupMode;
        }

        /// <summary>
        /// Gets the protocol mapper for control modes.
        /// </summary>
        /// <param name="stripMode">The strip mode.</param>
        /// <param name="protocol">The protocol.</param>
        /// <returns>
        /// The list of the allowed strip modes
        /// </returns>
        private List<LedStripGroupMode> GetLedStripGroupModes(LedStripMode stripMode, ProDeviceProtocol protocol)
        {
            // Jotun and Crystal groups always use their special mode list, whatever the strip mode
            // or protocol.
            if (this is JotunLedStripGroupViewModel ||
                this is CrystalLedStripGroupViewModel)
            {
                return LedStripGroupModeProvider.GetJotunSpecialModes(); 
            }
            return LedStripGroupModeProvider.GetModes(stripMode, protocol);
        }

        /// <summary>
        /// Gets or sets the dialog color strip speed.
        /// </summary>
        /// <value>
        /// The dialog color strip speed.
        /// </value>
        public LedStripGroupSpeed DialogLedStripGroupSpeed
        {
            get
            {
                return this.dialogLedStripGroupSpeed;
            }

            set
            {
                if (this.Set(ref this.dialogLedStripGroupSpeed, value))
                {
                    this.OverrideChannelParameters(this);
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialog color strip direction.
        /// </summary>
        /// <value>
        /// The dialog color strip direction.
        /// </value>
        public LedStripGroupDirection DialogLedStripGroupDirection
        {
            get
            {
                return this.dialogLedStripGroupDirection;
            }

            set
            {
                if (this.Set(ref this.dialogLedStripGroupDirection, value))
                {
                    this.OverrideChannelParameters(this);
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialog color strip color type.
        /// </summary>
        /// <value>
        /// The dialog color strip color type.
        /// </value>
        public LedStripColorType DialogLedStripColorType
        {
            get
            {
                return this.dialogLedStripColorType;
            }

            set
            {
                if (this.Set(ref this.dialogLedStripColorType, value))
                {
                    // Random colours are regenerated only for multi-colour modes, and only when
                    // the new colour type is Random.
                    this.GenerateRandomColorFirst();
                    this.GenerateRandomColorSecond();
                    this.OverrideChannelParameters(this);
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the dialog color strip first.
        /// </summary>
        /// <value>
        /// The color of the dialog color strip first.
        /// </value>
        public RgbColor DialogLedStripColorFirst
        {
            get
            {
                return this.dialogLedStripColorFirst;
            }

            set
            {
                if (this.Set(ref this.dialogLedStripColorFirst, value))
                {
                    this.OverrideChannelParameters(this);
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the dialog color strip second.
        /// </summary>
        /// <value>
        /// The color of the dialog color strip second.
        /// </value>
        public RgbColor DialogLedStripColorSecond
        {
            get
            {
                return this.dialogLedStripColorSecond;
            }

            set
            {
                if (this.Set(ref this.dialogLedStripColorSecond, value))
                {
                    this.OverrideChannelParameters(this);
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the dialog color strip third.
        /// </summary>
        /// <value>
        /// The color of the dialog color strip third.
        /// </value>
        public RgbColor DialogLedStripColorThird
        {
            get
            {
                return this.dialogLedStripColorThird;
            }

            set
            {
                if (this.Set(ref this.dialogLedStripColorThird, value))
                {
                    this.OverrideChannelParameters(this);
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialog temperature of LED strip first.
        /// </summary>
        /// <value>
        /// The dialog temperature of LED strip first.
        /// </value>
        public ushort DialogLedStripTempFirst
        {
            get
            {
                return this.dialogLedStripTempFirst;
            }

            set
            {
                if (this.Set(ref this.dialogLedStripTempFirst, value))
                {
                    // The three thresholds are kept in the order first ≤ second ≤ third. Raising
                    // the first threshold pushes the later ones up to the same value.
                    if (this.DialogLedStripTempFirst > this.DialogLedStripTempSecond)
                    {
                        // Assigning through the property re-enters its setter. That recursion ends
                        // because Set returns false once the values agree.
                        this.DialogLedStripTempSecond = this.DialogLedStripTempFirst;
                    }

                    if (this.DialogLedStripTempFirst > this.DialogLedStripTempThird)
                    {
                        this.DialogLedStripTempThird = this.DialogLedStripTempFirst;
                    }

                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialog temperature of LED strip second.
        /// </summary>
        /// <value>
        /// The dialog temperature of LED strip second.
        /// </value>
        public ushort DialogLedStripTempSecond
        {
            get
            {
                return this.dialogLedStripTempSecond;
            }

            set
            {
                if (this.Set(ref this.dialogLedStripTempSecond, value))
                {
                    // Moving the second threshold drags first down or third up, so the order first
                    // ≤ second ≤ third holds.
                    if (this.DialogLedStripTempSecond < this.DialogLedStripTempFirst)
                    {
                        this.DialogLedStripTempFirst = this.DialogLedStripTempSecond;
                    }

                    if (this.DialogLedStripTempSecond > this.DialogLedStripTempThird)
                    {
                        this.DialogLedStripTempThird = this.DialogLedStripTempSecond;
                    }

                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialog temperature of LED strip third.
        /// </summary>
        /// <value>
        /// The dialog temperature of LED strip third.
        /// </value>
        public ushort DialogLedStripTempThird
        {
            get
            {
                return this.dialogLedStripTempThird;
            }

            set
            {
                if (this.Set(ref this.dialogLedStripTempThird, value))
                {
                    // Lowering the third threshold pulls the first and second down to it.
                    if (this.DialogLedStripTempThird < this.DialogLedStripTempFirst)
                    {
                        this.DialogLedStripTempFirst = this.DialogLedStripTempThird;
                    }

                    if (this.DialogLedStripTempThird < this.DialogLedStripTempSecond)
                    {
                        this.DialogLedStripTempSecond = this.DialogLedStripTempThird;
                    }

                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialog random color first.
        /// </summary>
        /// <value>
        /// The dialog random color first.
        /// </value>
        public RgbColor DialogRandomColorFirst
        {
            get
            {
                return this.dialogRandomColorFirst;
            }

            set
            {
                if (this.Set(ref this.dialogRandomColorFirst, value))
                {
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the dialog random color second.
        /// </summary>
        /// <value>
        /// The dialog random color second.
        /// </value>
        public RgbColor DialogRandomColorSecond
        {
            get
            {
                return this.dialogRandomColorSecond;
            }

            set
            {
                if (this.Set(ref this.dialogRandomColorSecond, value))
                {
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets the actual color first.
        /// </summary>
        /// <value>
        /// The actual color first.
        /// </value>
        public RgbColor ActualColorFirst
        {
            get
            {
                // With colour type Random, the displayed colours come from the generated random
                // pair instead of the chosen colours.
                if (this.DialogLedStripColorType == LedStripColorType.Random)
                {
                    return this.dialogRandomColorFirst;
                }

                return this.dialogLedStripColorFirst;
            }
        }

        /// <summary>
        /// Gets the actual color second.
        /// </summary>
        /// <value>
        /// The actual color second.
        /// </value>
        public RgbColor ActualColorSecond
        {
            get
            {
                if (this.DialogLedStripColorType == LedStripColorType.Random)
                {
                    return this.dialogRandomColorSecond;
                }

                return this.dialogLedStripColorSecond;
            }
        }

        /// <summary>
        /// Gets the open sensor dialog.
        /// </summary>
        /// <value>
        /// The open sensor dialog.
        /// </value>
        public new ICommand OpenSensorDialog 
        {
            get { return this.ExpandCommand; }
        }
        
        /// <summary>
        /// Gets or sets the index of the dialog.
        /// </summary>
        /// <value>
        /// The index of the dialog.
        /// </value>
        public byte DialogIndex
        {
            get
            {
                return this.dialogIndex;
            }

            set
            {
                // The name is recomputed on every assignment, even when the value is unchanged.
                this.Set(ref this.dialogIndex, value);
                this.SetName();
            }
        }

        /// <summary>
        /// Gets or sets the dialog group.
        /// </summary>
        /// <value>
        /// The dialog group.
        /// </value>
        public new ISensorViewModel DialogGroup
        {
            get
            {
                // A null base DialogGroup triggers the base reset, so the first read returns
                // initialised data.
                if (base.DialogGroup == null)
                {
                    base.InternalResetDialogData();
                }

                return base.DialogGroup;
            }

            set
            {
                base.DialogGroup = value;
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Gets or sets the direct color values
        /// </summary>
        public List<RgbColor> DirectColors
        {
            get
            {
                return directColors;
            }
            set
            {
                this.Set(ref directColors, value);
            }
        }

        /// <summary>
        /// Gets the directions.
        /// </summary>
        /// <value>
        /// The directions.
        /// </value>
        public virtual List<ComboboxItemBase<LedStripGroupDirection>> Directions
        {
            get
            {
                return new List<ComboboxItemBase<LedStripGroupDirection>>
                {
                    new ComboboxTitledItem<LedStripGroupDirection>(SensorHelper.ToString(LedStripGroupDirection.CounterClockwise, AppServices.StringProvider), this.AppServices.StringProvider.GetString("LedStripGroupDirection.CounterClockwise"), LedStripGroupDirection.CounterClockwise),
                    new ComboboxTitledItem<LedStripGroupDirection>(SensorHelper.ToString(LedStripGroupDirection.Clockwise, AppServices.StringProvider), this.AppServices.StringProvider.GetString("LedStripGroupDirection.Clockwise"), LedStripGroupDirection.Clockwise)
                };
            }
        }

        /// <summary>
        /// Gets the heart beat directions.
        /// </summary>
        public List<ComboboxItemBase<LedStripGroupDirection>> HeartbeatDirections
        {
            get
            {
                return new List<ComboboxItemBase<LedStripGroupDirection>>
                {
                    new ComboboxItemBase<LedStripGroupDirection>(this.AppServices.StringProvider.GetString("LedStripGroupDirection.OuterToInner"), LedStripGroupDirection.CounterClockwise),
                    new ComboboxItemBase<LedStripGroupDirection>(this.AppServices.StringProvider.GetString("LedStripGroupDirection.InnerToOuter"), LedStripGroupDirection.Clockwise)
                };
            }
        }

        /// <summary>
        /// Gets or sets the type of the current temperature.
        /// </summary>
        /// <value>
        /// The type of the current temperature.
        /// </value>
        public TemperatureType CurrentTemperatureType
        {
            get
            {
                return this.currentTemperatureType;
            }

            set
            {
                this.Set(ref this.currentTemperatureType, value);
            }
        }

        /// <summary>
        /// Gets or sets the minimum temperature.
        /// </summary>
        /// <value>
        /// The minimum temperature.
        /// </value>
        public virtual ushort MinTemperature
        {
            get
            {
                return this.minTemperature;
            }

            set
            {
                this.Set(ref this.minTemperature, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum temperature.
        /// </summary>
        /// <value>
        /// The maximum temperature.
        /// </value>
        public virtual ushort MaxTemperature
        {
            get
            {
                return this.maxTemperature;
            }

            set
            {
                this.Set(ref this.maxTemperature, value);
            }
        }

        /// <summary>
        /// Gets the type of the group support.
        /// </summary>
        /// <value>
        /// The type of the group support.
        /// </value>
        public override GroupSupportType GroupSupportType
        {
            get { return GroupSupportType.ReadWrite; }
        }

        /// <summary>
        /// Gets the type of the copy configuration.
        /// </summary>
        /// <value>
        /// The type of the copy configuration.
        /// </value>
        public override CopyConfigurationMode CopyConfigurationMode
        {
            get { return CopyConfigurationMode.AllProfiles; }
        }

        /// <summary>
        /// Gets or sets the temporary controllable color.
        /// </summary>
        /// <value>
        /// The temporary controllable color.
        /// </value>
        public RgbColor TempControllableColor
        {
            get
            {
                return this.tempControllableColor;
            }

            set
            {
                this.Set(ref this.tempControllableColor, value);
            }
        }

        #endregion Dialog Properties

        #region internal settings
        /// <summary>
        /// Gets or sets a value indicating whether this instance is animation enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is animation enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsAnimationEnabled
        {
            get
            {
                return this.isAnimationEnabled;
            }

            set
            {
                if (this.Set(ref this.isAnimationEnabled, value))
                {
                    this.IsDirty = true;
                }
            }
        }
        #endregion

        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Sets the type of the current temperature.
        /// </summary>
        /// <param name="isCelsius">if set to <c>true</c> [is celsius].</param>
        public void SetCurrentTemperatureType(bool isCelsius)
        {
            // The isCelsius argument is ignored, because the unit is re-read from the application
            // settings.
            this.SetTemperatureAttributes();
        }

        /// <summary>
        /// Copy LedStrip parameters from source to this instance.
        /// </summary>
        /// <param name="source">The source to copy from.</param>
        public void CopyChannelParametersFrom(LedStripGroupViewModel source)
        {
            // Fields are copied directly to bypass filtering, channel overriding and IsDirty. Only
            // one notification is raised, for the mode.
            this.dialogLedStripGroupMode = source.DialogLedStripGroupMode;
            this.dialogLedStripGroupSpeed = source.DialogLedStripGroupSpeed;
            this.dialogLedStripGroupDirection = source.DialogLedStripGroupDirection;
            this.dialogLedStripColorType = source.DialogLedStripColorType;
            this.dialogLedStripColorFirst = source.DialogLedStripColorFirst;
            this.dialogLedStripColorSecond = source.DialogLedStripColorSecond;
            this.dialogLedStripColorThird = source.DialogLedStripColorThird;

            this.RaisePropertyChanged(() => this.DialogLedStripGroupMode);
        }

        #endregion Public Methods

        #region IsDirty changed

        /// <summary>
        /// Occurs when [is dirty changed].
        /// </summary>
        public virtual event EventHandler<bool> IsDirtyChanged;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is dirty; otherwise, <c>false</c>.
        /// </value>
        public bool IsDirty
        {
            get
            {
                return this.isDirty;
            }

            set
            {
                // IsDirty only latches: value is OR-ed with the current flag, so assigning false
                // never clears it once set. IsDirtyChanged still fires on every assignment, even
                // when the stored value did not change.
                this.Set(ref this.isDirty, value | this.isDirty);
                
                if (this.IsDirtyChanged != null)
                {
                    this.IsDirtyChanged(this, this.IsDirty);
                }
            }
        }

        #endregion IsDirty changed

        #region Protected Methods        
        protected override void InternalResetDialogData()
        {
            // The dialog index is restored first, which also renames the group through the
            // DialogIndex setter.
            this.DialogIndex = this.index;
            // If no stored settings exist for this instance, a new settings object keyed by
            // InstanceKey is used, so CurrentSettings is never null after a reset.
            this.currentSettings = ((IReadableSettings)this.AppServices.AppSettings).GetLedStripGroupSettings(this.InstanceKey) ?? new LedStripGroupSettings(this.InstanceKey);

            base.InternalResetDialogData();

            // Assigning through the dialog properties runs their side effects: mode filtering,
            // channel overrides, random colours and IsDirty. A reset therefore marks the group
            // dirty whenever a value differs.
            this.DialogLedStripGroupMode = this.LedStripGroupMode;
            this.DialogLedStripGroupSpeed = this.LedStripGroupSpeed;
            this.DialogLedStripGroupDirection = this.LedStripGroupDirection;
            this.DialogLedStripColorType = this.LedStripColorType;
            this.DialogLedStripColorFirst = this.LedStripColorFirst;
            this.DialogLedStripColorSecond = this.LedStripColorSecond;
            this.DialogLedStripColorThird = this.LedStripColorThird;
            // Temperatures are stored in Celsius and shown in the current unit. They are assigned
            // in the order first, second, third, so the clamping setters can adjust the later
            // thresholds.
            this.DialogLedStripTempFirst = this.ConvertFromDeviceDataFormat(this.LedStripTempFirst);
            this.DialogLedStripTempSecond = this.ConvertFromDeviceDataFormat(this.LedStripTempSecond);
            this.DialogLedStripTempThird = this.ConvertFromDeviceDataFormat(this.LedStripTempThird);

            this.InitInternalSettings();
        }

        protected override void InternalSaveDialogData()
        {
            // The dialog index becomes the committed index before the base save runs.
            this.index = this.DialogIndex;

            base.InternalSaveDialogData();
            // The new settings are built from the dialog state and become CurrentSettings before
            // they are written, so the read-only properties match what was saved.
            this.currentSettings = this.CreateSettingsFromCurrentState();
            ((IWriteableSettings)this.AppServices.AppSettings).SaveLedStripGroupSettings(this.currentSettings);
        }

        #region Random Colors
        /// <summary>
        /// Generates the random color first.
        /// </summary>
        public void GenerateRandomColorFirst()
        {
            if (this.DialogLedStripColorType == LedStripColorType.Random)
            {
                // The first and second random colours use the same list of modes. The list must be
                // kept identical in both methods.
                if (this.DialogLedStripGroupMode == LedStripGroupMode.ThreeColor ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.TwoColor ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.Near ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.Wave ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.Lava ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.Heartbeat ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.NearTrail)
                {
                    // The field is set directly, so no change notification is raised for
                    // DialogRandomColorFirst.
                    this.dialogRandomColorFirst = RgbColorRandomizer.Next();
                }
            }
        }

        /// <summary>
        /// Generates the random color second.
        /// </summary>
        public void GenerateRandomColorSecond()
        {
            if (this.DialogLedStripColorType == LedStripColorType.Random)
            {
                if (this.DialogLedStripGroupMode == LedStripGroupMode.ThreeColor ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.TwoColor ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.Near ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.Wave ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.Lava ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.Heartbeat ||
                    this.DialogLedStripGroupMode == LedStripGroupMode.NearTrail)
                {
                    this.dialogRandomColorSecond = RgbColorRandomizer.Next();
                }
            }
        }
        #endregion

        #region Copy Configuration
        /// <summary>
        /// Determines whether this instance can copy to the specified device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can copy to the specified device]; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            LedStripGroupViewModel source = device as LedStripGroupViewModel;

            // The target must be an LedStripGroupViewModel that is neither a Jotun nor a Crystal
            // group.
            if (source != null &&
                !(device is JotunLedStripGroupViewModel) &&
                !(device is CrystalLedStripGroupViewModel))
            {
                // Both groups must have the same special strip mode, or both must use none of the
                // special modes. For FourPinCommon, SingleColor is copyable only when the target
                // parent has more than one group.
                if ((source.ParentViewModel.DialogLedStripMode == LedStripMode.ThreePinCommon && this.ParentViewModel.DialogLedStripMode == LedStripMode.ThreePinCommon) ||
                    (source.ParentViewModel.DialogLedStripMode == LedStripMode.FourPinCommon && this.ParentViewModel.DialogLedStripMode == LedStripMode.FourPinCommon &&
                     (this.DialogLedStripGroupMode != LedStripGroupMode.Static || source.ParentViewModel.DialogLedStripGroups.Count > 1)) ||
                     (source.ParentViewModel.DialogLedStripMode == LedStripMode.RGBAirflow && this.ParentViewModel.DialogLedStripMode == LedStripMode.RGBAirflow) ||
                     (source.ParentViewModel.DialogLedStripMode == LedStripMode.ThreePinLed && this.ParentViewModel.DialogLedStripMode == LedStripMode.ThreePinLed) ||
                     (source.ParentViewModel.DialogLedStripMode == LedStripMode.ChassisStrip && this.ParentViewModel.DialogLedStripMode == LedStripMode.ChassisStrip) ||
                     (source.ParentViewModel.DialogLedStripMode != LedStripMode.ThreePinCommon && this.ParentViewModel.DialogLedStripMode != LedStripMode.ThreePinCommon &&
                      source.ParentViewModel.DialogLedStripMode != LedStripMode.FourPinCommon && this.ParentViewModel.DialogLedStripMode != LedStripMode.FourPinCommon &&
                      source.ParentViewModel.DialogLedStripMode != LedStripMode.RGBAirflow && this.ParentViewModel.DialogLedStripMode != LedStripMode.RGBAirflow &&
                      source.ParentViewModel.DialogLedStripMode != LedStripMode.ThreePinLed && this.ParentViewModel.DialogLedStripMode != LedStripMode.ThreePinLed &&
                      source.ParentViewModel.DialogLedStripMode != LedStripMode.ChassisStrip && this.ParentViewModel.DialogLedStripMode != LedStripMode.ChassisStrip))
                {
                    // The arguments are passed as this and source, which here means target then
                    // copy source.
                    return this.IsProtocolCompatible(this, source);
                }
            }

            return false;
        }

        #endregion Copy Configuration

        #region Virtual Methods
        /// <summary>
        /// Gets the name of the actual.
        /// </summary>
        /// <returns>Returns sensor name</returns>
        public virtual string GetActualName()
        {
            string name = string.Empty;

            switch (this.ParentViewModel.DialogLedStripMode)
            {
                case LedStripMode.RGBLedStrip:
                    // The displayed numbers are one-based: parent index 0 and group index 0 give
                    // "LED #1" plus item 1.
                    name = LedStripNamingRule.GetName(string.Format("{0} #{1}", "LED", this.ParentViewModel.Index + 1), this.dialogIndex + 1);
                    break;

                case LedStripMode.RGBAirflow:
                    name = LedStripNamingRule.GetName(string.Format("{0} #{1}", "Airflow RGB", this.ParentViewModel.Index + 1), this.dialogIndex + 1);
                    break;

                case LedStripMode.ChassisStrip:
                    // Chassis strips always use one fixed name, whatever the index.
                    name = "Chassis RGB";
                    break;

                case LedStripMode.DramRGBPro:
                    name = string.Format("{0} #{1}", "DIMM", this.dialogIndex + 1);
                    break;

                case LedStripMode.ThreePinCommon:
                case LedStripMode.FourPinCommon:
                default:
                    name = LedStripNamingRule.GetName(string.Format("{0} #{1}", "Fan", this.ParentViewModel.Index + 1), this.dialogIndex + 1);
                    break;
            }

            return name;
        }

        /// <summary>
        /// Parses the direct colors.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        /// <returns>The returns max index of data</returns>
        internal virtual int ParseDirectColors(RgbColor[] data, int index)
        {
            List<RgbColor> colors = new List<RgbColor>();

            // Ensure available colors in frame not exceeded protocol declared colors number
            int numOfLeds = LedStripModeHelper.GetLedCount(this.ParentViewModel.DialogLedStripMode);
            // At most as many colours are taken as the strip mode declares, and never past the end
            // of the frame.
            for (int i = 0; i < numOfLeds && index < data.Length; i++)
            {
                colors.Add(data[index++]);
            }

            this.DirectColors = this.RemapColorFrame(colors);

            // The returned index is the next unread position in the frame, so the next group can
            // continue parsing from there.
            return index;
        }

        /// <summary>
        /// Remaps the color frame.
        /// </summary>
        /// <param name="colors">The colors.</param>
        /// <returns>List of colors in remapped order</returns>
        internal List<RgbColor> RemapColorFrame(List<RgbColor> colors)
        {
            List<RgbColor> result = colors;

            switch (this.ParentViewModel.DialogLedStripMode)
            {
                case LedStripMode.ThreePinLed:
                    if (this.DialogLedStripGroupMode == LedStripGroupMode.Heartbeat)
                    {
                        // This reverses the list in place, so the caller's list is also reversed.
                        result.Reverse();
                    }

                    break;

                case LedStripMode.RGBAirflow:

                    // For a HUB channel mode, the second group swaps the two halves of a
                    // six-colour frame. For example, 0–5 becomes 3,4,5,0,1,2.
                    if (LedStripGroupModeProvider.IsChannelMode(this.DialogLedStripGroupMode) &&
                        this.DialogIndex == 1 &&
                        colors != null &&
                        colors.Count >= 6)
                    {
                        result = new List<RgbColor> { colors[3], colors[4], colors[5], colors[0], colors[1], colors[2] };
                    }

                    break;
            }

            return result;
        }

        #endregion Virtual Methods

        #region Private Members

        /// <summary>
        /// Determines whether [is protocol compatible] [the specified source].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        /// <returns>
        ///   <c>true</c> if [is protocol compatible] [the specified source]; otherwise, <c>false</c>.
        /// </returns>
        protected bool IsProtocolCompatible(LedStripGroupViewModel source, LedStripGroupViewModel target)
        {
            return BarbudaAntiguaLedDeviceViewModelBase.IsProtocolCompatible(source.ParentDevice as BarbudaAntiguaLedDeviceViewModelBase,
                                                                       target.ParentDevice as BarbudaAntiguaLedDeviceViewModelBase);
        }

        /// <summary>
        /// Called when [copy to].
        /// </summary>
        protected override void OnCopyTo()
        {
            // Copying proceeds only for BarbudaAntiguaLedDeviceViewModelBase parents whose
            // protocol compatibility check passes.
            if (this.ParentDevice is BarbudaAntiguaLedDeviceViewModelBase && ((BarbudaAntiguaLedDeviceViewModelBase)this.ParentDevice).VerifyProtocolCompatibility())
            {
                base.OnCopyTo();
            }
        }

        /// <summary>
        /// Called when [copy to sensor].
        /// </summary>
        /// <param name="device">The device.</param>
        protected override void OnCopyToSensor(ISensorViewModel device)
        {
            Stopwatch sw = Stopwatch.StartNew();
            
            LedStripGroupViewModel target = device as LedStripGroupViewModel;

            // The target's mode is captured before it is overwritten, so ToggleChannelMode can
            // compare the old and new modes.
            LedStripGroupMode oldLedGroupMode = target.DialogLedStripGroupMode;

            // Committed values are copied for mode, speed, direction and colours, but dialog
            // values are copied for temperatures. Temperatures stay in this group's display unit.
            target.DialogLedStripGroupMode = this.LedStripGroupMode;
            target.DialogLedStripGroupSpeed = this.LedStripGroupSpeed;
            target.DialogLedStripGroupDirection = this.LedStripGroupDirection;
            target.DialogLedStripColorType = this.LedStripColorType;
            target.DialogLedStripColorFirst = this.LedStripColorFirst;
            target.DialogLedStripColorSecond = this.LedStripColorSecond;
            target.DialogLedStripColorThird = this.LedStripColorThird;
            target.DialogLedStripTempFirst = this.DialogLedStripTempFirst;
            target.DialogLedStripTempSecond = this.DialogLedStripTempSecond;
            target.DialogLedStripTempThird = this.DialogLedStripTempThird;

            // The call is forced and does not select the first item in the channel.
            ToggleChannelMode(target, oldLedGroupMode, true, false);

            sw.Stop();
            Console.WriteLine("Led.Properties " + sw.ElapsedMilliseconds);
            sw.Restart();

            // The temperature source group is assigned last, which marks the target dirty.
            target.DialogGroup = this.Group;

            sw.Stop();
            Console.WriteLine("Led.DialogGroup " + sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// Toggles the channel mode.
        /// </summary>
        /// <param name="ledGroup">The led group.</param>
        /// <param name="oldLedGroupMode">The old led group mode.</param>
        /// <param name="force">if set to <c>true</c> [force].</param>
        /// <param name="selectFirstItemInChannel">if set to <c>true</c> [select first item in channel].</param>
        private static void ToggleChannelMode(LedStripGroupViewModel ledGroup, LedStripGroupMode oldLedGroupMode, bool force = false, bool selectFirstItemInChannel = true)
        {
            // if old mode is a channel mode, sets as Apply mode
            if (LedStripGroupModeProvider.IsChannelMode(oldLedGroupMode))
            {
                if (oldLedGroupMode == LedStripGroupMode.Static && ledGroup.DialogLedStripGroupMode != LedStripGroupMode.Static)
                {
                    // Leaving SingleColor restores the default second colour. Entering
                    // SingleColor, as below, clears it instead.
                    ledGroup.dialogLedStripColorSecond = LedStripGroup.Default.ColorSecond;
                }

                if (LedStripChannelController.OverrideChannelParameters(ledGroup, force))
                {
                    // The first channel item is selected only when the override reports a change
                    // and the caller asked for selection.
                    if (selectFirstItemInChannel)
                    {
                        LedStripChannelController.SelectFirstItemInChannel(ledGroup);
                    }
                }
            }

            // if new mode is a channel mode, sets as Enabled mode
            if (LedStripGroupModeProvider.IsChannelMode(ledGroup.DialogLedStripGroupMode))
            {
                // Entering SingleColor from any other mode clears the second colour.
                if (oldLedGroupMode != LedStripGroupMode.Static && ledGroup.DialogLedStripGroupMode == LedStripGroupMode.Static)
                {
                    ledGroup.dialogLedStripColorSecond = default(RgbColor);
                }

                LedStripChannelController.OverrideChannelParameters(ledGroup, force);
            }
        }

        /// <summary>
        /// Overrides the channel parameters.
        /// </summary>
        /// <param name="ledGroup">The led group.</param>
        /// <param name="force">if set to <c>true</c> [force].</param>
        protected virtual void OverrideChannelParameters(LedStripGroupViewModel ledGroup, bool force = false)
        {
            if (LedStripGroupModeProvider.IsChannelMode(ledGroup.DialogLedStripGroupMode))
            {
                LedStripChannelController.OverrideChannelParameters(ledGroup, force);
            }
        }

        /// <summary>
        /// Called when [copied to device].
        /// </summary>
        /// <param name="sensors">The sensors.</param>
        /// <param name="profiles">The profiles.</param>
        protected override void OnCopiedToSensors(List<ISensorViewModel> sensors, List<ProfileViewModel> profiles)
        {
            Stopwatch sw = Stopwatch.StartNew();

            // Only sensors that pass CanCopyToSensor are used. The filter runs before the type
            // cast.
            List<LedStripGroupViewModel> ledStripGroupViewModels = sensors.Where(s => this.CanCopyToSensor(s))
                                                                          .OfType<LedStripGroupViewModel>()
                                                                          .ToList();
            
            // The current profile is skipped here, because the live view models save it below.
            foreach (ProfileViewModel profile in profiles.Where(p => p.Id != AppServices.AppSettings.CurrentProfile))
            {
                List<LedStripGroupSettings> ledGroupSettings = new List<LedStripGroupSettings>();
                List<GroupSetting> groupSettings = new List<GroupSetting>();
                foreach (LedStripGroupViewModel itemViewModel in ledStripGroupViewModels)
                {
                    ledGroupSettings.Add(itemViewModel.CreateSettingsFromCurrentState());
					// Every group setting points to this group's DialogGroup, not the target's own
					// group.
					if (itemViewModel.GroupSupportType == GroupSupportType.ReadWrite && this.DialogGroup != null)
                    {
                        groupSettings.Add(new GroupSetting()
                        {
                            Instance = itemViewModel.InstanceKey,
                            Temp = this.DialogGroup.InstanceKey
                        });
                    }
                }

                ((IWriteableSettings)AppServices.AppSettings).SaveLedStripGroupProfile(ledGroupSettings, profile.Id);
                ((IWriteableSettings)AppServices.AppSettings).SaveGroupProfileSettings(groupSettings, profile.Id);
            }

            sw.Stop();
            Console.WriteLine("profiles " + sw.ElapsedMilliseconds);
            sw.Restart();

            foreach (LedStripGroupViewModel itemViewModel in ledStripGroupViewModels)
            {
				itemViewModel.SaveWithNotification();
            }

			sw.Stop();
            Console.WriteLine("sensor.SaveWithNotification " + sw.ElapsedMilliseconds);
			sw.Restart();

			// Each distinct parent device is saved once. The Cast throws if a parent is of another
			// type.
			foreach (BarbudaAntiguaLedDeviceViewModelBase parent in ledStripGroupViewModels.Select(s => s.ParentViewModel.ParentDevice).Distinct().Cast<BarbudaAntiguaLedDeviceViewModelBase>())
            {
                parent.SaveCommand.Execute(null);
            }

			sw.Stop();
            Console.WriteLine("parent.SaveCommand.Execute " + sw.ElapsedMilliseconds);
		}

        /// <summary>
        /// Does the get unique identifier.
        /// </summary>
        /// <returns>Returns unique identifier</returns>
        protected override UniqueIdentifier DoGetUniqueIdentifier()
        {
            UniqueIdentifier uid = base.DoGetUniqueIdentifier();
            // The identifier makes each group's unique id distinct within the sensor.
            uid.Minor = this.Identifier;
            return uid;
        }

        /// <summary>
        /// Expands this instance.
        /// </summary>
        protected virtual void Expand()
        {
            // Expandable parents handle expansion themselves. Any other parent opens the base
            // sensor dialog.
            if (this.ParentDevice is ExpandableDeviceViewModelBase)
            {
                ((ExpandableDeviceViewModelBase)this.ParentDevice).ExpandParametrizedCommand.Execute(this);
            }
            else
            {
                base.OpenSensorDialog.Execute(null);
            }
        }

        /// <summary>
        /// Determines whether this instance can expand.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can expand; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool CanExpand()
        {
            return true;
        }

        /// <summary>
        /// Gets the name of the original sensor.
        /// </summary>
        /// <returns>Returns sensor name</returns>
        protected override string GetOriginalSensorName()
        {
            // The group name gets the one-based dialog index, so index 0 yields item 1.
            return LedStripNamingRule.GetName(this.originalName, this.dialogIndex + 1);
        }

        /// <summary>
        /// Sets the name.
        /// </summary>
        protected void SetName()
        {
            // The name is refreshed only when it has not been edited in the dialog, because the
            // dialog name still equals the stored name.
            if (this.DialogViewName == this.Name)
            {
                // A user name saved for the unique identifier takes precedence over the generated
                // one.
                string name = this.Name = this.AppServices.AppSettings.GetSensorViewName(this.GetUniqueIdentifier()) ?? this.GetActualName();
                this.DialogViewName = name;
            }
        }

        /// <summary>
        /// Creates the settings from current state.
        /// </summary>
        private LedStripGroupSettings CreateSettingsFromCurrentState()
        {
            LedStripGroupSettings saveData = new LedStripGroupSettings(this.InstanceKey)
            {
                StripGroup = this.ToLedStripGroup()
            };

            return saveData;
        }
        #endregion

        public LedStripGroup ToLedStripGroup()
        {
            LedStripGroup items = new LedStripGroup();
            items.Type = this.GroupType;
            items.Mode = this.DialogLedStripGroupMode;
            items.Speed = this.DialogLedStripGroupSpeed;
            items.Direction = this.DialogLedStripGroupDirection;
            items.ColorType = this.DialogLedStripColorType;
            items.ColorFirst = this.DialogLedStripColorFirst;
            items.ColorSecond = this.DialogLedStripColorSecond;
            items.ColorThird = this.DialogLedStripColorThird;
            // Thresholds are converted back to Celsius before storage.
            items.TempFirst = this.ConvertToDeviceDataFormat(this.DialogLedStripTempFirst);
            items.TempSecond = this.ConvertToDeviceDataFormat(this.DialogLedStripTempSecond);
            items.TempThird = this.ConvertToDeviceDataFormat(this.DialogLedStripTempThird);
            // The sensor id is stored only when the group is a temperature sensor on the same
            // device. In every other case 255 is stored.
            items.TempId = this.DialogGroup != null && this.DialogGroup is ProDeviceTempSensorViewModel && ((ProDeviceTempSensorViewModel)this.DialogGroup).ParentDevice.InstanceKey.SerialNumber == this.ParentDevice.InstanceKey.SerialNumber ? (byte)((ProDeviceTempSensorViewModel)this.DialogGroup).SensorId.TempIndex : (byte)255;
            return items;
        }

        /// <summary>
        /// Converts to device data format.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Returns converted value</returns>
        private ushort ConvertToDeviceDataFormat(ushort value)
        {
            // Converting back to Celsius truncates without rounding. For example, 99 F gives 37.2,
            // which is stored as 37.
            return this.currentTemperatureType != TemperatureType.Celsius ? (ushort)MeasurementUnitConvertUtil.ConvertFromFahrenheit((double)value) : value;
        }

        /// <summary>
        /// Converts from device data format.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Returns converted value</returns>
        private ushort ConvertFromDeviceDataFormat(ushort value)
        {
            // Converting to Fahrenheit rounds before the cast. For example, 37 C gives 98.6, which
            // becomes 99.
            return this.currentTemperatureType != TemperatureType.Celsius ? (ushort)MathUtil.Round(MeasurementUnitConvertUtil.ConvertToFahrenheit((double)value)) : value;
        }

        /// <summary>
        /// Initializes the internal settings.
        /// </summary>
        private void InitInternalSettings()
        {
            // Get default values
            this.IsAnimationEnabled = this.AppServices.AppSettings.ClinkSettings.EnableMimicAnimation;
        }
        
        /// <summary>
        /// Sets the temperature attributes.
        /// </summary>
        private void SetTemperatureAttributes()
        {
            // The previous unit is captured before CurrentTemperatureType is overwritten, because
            // the comparison below needs both the old and the new unit.
            var currentTemperatureType = this.currentTemperatureType;
            this.CurrentTemperatureType = this.AppServices.AppSettings.ClinkSettings.IsInCelcius ? TemperatureType.Celsius : TemperatureType.Fahrenheit;
            // Min and max are device values of 20 and 100 Celsius, converted into the display
            // unit. In Fahrenheit they become 68 and 212.
            this.minTemperature = this.ConvertFromDeviceDataFormat(20);
            this.maxTemperature = this.ConvertFromDeviceDataFormat(100);

            // The stored dialog temperatures are converted only when the unit actually changes.
            // Calling this twice with the same unit leaves them untouched, so values are never
            // converted twice.
            if (currentTemperatureType != this.CurrentTemperatureType)
            {
                // Convert
                if (this.CurrentTemperatureType == TemperatureType.Celsius)
                {
                    // The backing fields are written directly rather than through the properties.
                    // That skips the ordering clamps and the IsDirty flag, and the notifications
                    // are raised together after both branches.
                    this.dialogLedStripTempFirst = (ushort)MeasurementUnitConvertUtil.ConvertFromFahrenheit(this.dialogLedStripTempFirst);
                    this.dialogLedStripTempSecond = (ushort)MeasurementUnitConvertUtil.ConvertFromFahrenheit(this.dialogLedStripTempSecond);
                    this.dialogLedStripTempThird = (ushort)MeasurementUnitConvertUtil.ConvertFromFahrenheit(this.dialogLedStripTempThird);
                }
                else
                {
                    // The Fahrenheit branch rounds before truncating to ushort, but the Celsius
                    // branch only truncates. For example, 100 F gives 37.77 C, which is stored as
                    // 37.
                    this.dialogLedStripTempFirst = (ushort)MathUtil.Round(MeasurementUnitConvertUtil.ConvertToFahrenheit(this.dialogLedStripTempFirst));
                    this.dialogLedStripTempSecond = (ushort)MathUtil.Round(MeasurementUnitConvertUtil.ConvertToFahrenheit(this.dialogLedStripTempSecond));
                    this.dialogLedStripTempThird = (ushort)MathUtil.Round(MeasurementUnitConvertUtil.ConvertToFahrenheit(this.dialogLedStripTempThird));
                }

                this.RaisePropertyChanged("MinTemperature");
                this.RaisePropertyChanged("MaxTemperature");
                this.RaisePropertyChanged("DialogLedStripTempFirst");
                this.RaisePropertyChanged("DialogLedStripTempSecond");
                this.RaisePropertyChanged("DialogLedStripTempThird");
            }
        }

        #endregion Protected Methods
    }
}
