/*
 * Backs the settings dialog with two groups of properties. The plain ones read the stored settings
 * from services.AppSettings, and the Dialog* ones hold the user's edits until Apply.
 * ResetDialogProperties must run before the dialog is used, because it takes the snapshots that
 * Save compares against and fills the edit fields from them. Save, bound to Apply, builds new
 * settings objects from the edit fields and stores them. It then compares them with the snapshots
 * so that only the changed parts are pushed to the skin, colors, sensors and logging, or trigger a
 * restart. Skin is the one mirror property that can be written; the constructor seeds it from the
 * stored settings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Ninject;

namespace CyvaVan.Core.ViewModels.ModalDialog
{
    public class SettingsViewModel : ViewModelBase
    {
        #region private data

        private readonly IAppCommonServices services;

        private readonly ILog logger;

        /// <summary>
        /// Edit buffer for the dialog. ResetDialogProperties fills it, and Save reads the fields
        /// directly, so nothing typed here reaches AppSettings until Apply.
        /// </summary>
        private bool dialogIsInCelcius;
        private bool dialogIsInFahrenheit;
        private bool dialogSnapToGrid;
        private bool dialogEnableDebugLogging;
        private string dialogLoggingFolder;
        private bool dialogRunAtWindowsStartUp;
        private bool dialogEnableMimicAnimation;
        private bool dialogDisableStorageMonitoring;
        private ClinkLanguage dialogLanguage;
        private Skin dialogSkin;
        private TileSize dialogSensorTileSize;
        private RgbColor dialogTextColor;
        private RgbColor dialogAccentColor;

        /// <summary>
        /// Settings as they were at ResetDialogProperties time. Save compares its new values
        /// against these to decide which side effects to run; Save dereferences them without a null
        /// check.
        /// </summary>
        private ClinkSettings linkSettingsSnapshot;
        private IDebugLoggingSettings debugLoggingSettingsSnapshot;
        private IStorageMonitoringSettings storageMonitoringSettingsSnapshot;
        /// <summary>
        /// Backing field for Skin, kept apart from the stored setting so that bindings only see the
        /// new skin once Apply copies DialogSkin into it.
        /// </summary>
        private Skin skin;

        #endregion
        #region ctor

        public SettingsViewModel( IAppCommonServices appCommonServices )
        {
            logger = this.CreateLogger();
            logger.Trace( "SettingsViewModel.ctor+" );

            services = appCommonServices;

            Title = services.StringProvider.GetString( "Settings.Title" );

            ChooseCaseImage = new RelayCommand( OnChooseCaseImage );
            Apply = new RelayCommand( Save );

            // Writes the field directly, so no PropertyChanged is raised during construction.
            this.skin = CurrentClinkSettings.Skin;

            logger.Trace( "SettingsViewModel.ctor-" );
        }
        #endregion
        #region Public properties

        public string Title { get; set; }

        /// <summary>
        /// Each read goes back to services.AppSettings. After Save replaces ClinkSettings, the
        /// read-only mirrors below return the new values, but views only refresh when Save raises
        /// PropertyChanged for them.
        /// </summary>
        public ClinkSettings CurrentClinkSettings
        {
            get { return services.AppSettings.ClinkSettings; }
        }

        public IDebugLoggingSettings CurrentDebugLoggingSettings
        {
            get { return services.AppSettings.DebugLogging; }
        }

        public IStorageMonitoringSettings CurrentStorageMonitoringSettings
        {
            get { return services.AppSettings.StorageMonitoring; }
        }

        public bool ShowTemperatureInCelcius
        {
            get { return CurrentClinkSettings.IsInCelcius; }
        }

        /// <summary>
        /// Always the complement of the Celsius flag. Save raises change notifications for both
        /// when the unit flips.
        /// </summary>
        public bool ShowTemperatureInFahrenheit
        {
            get { return !CurrentClinkSettings.IsInCelcius; }
        }

        public bool SnapToGrid
        {
            get { return CurrentClinkSettings.SnapToGrid; }
        }

        public bool RunAtWindowsStartUp
        {
            get { return CurrentClinkSettings.RunAtWindowsStartUp; }
        }

        public ClinkLanguage Language
        {
            get { return CurrentClinkSettings.Language; }
        }

        public RgbColor TextColor
        {
            get { return CurrentClinkSettings.TextColor; }
        }

        public RgbColor AccentColor
        {
            get { return CurrentClinkSettings.AccentColor; }
        }

        public TileSize SensorTileSize
        {
            get { return CurrentClinkSettings.SensorTileSize; }
        }

        public Skin Skin
        {
            get { return this.skin; }
            set { Set(() => Skin, ref this.skin, value); }
        }

        public bool DialogShowTemperatureInCelcius
        {
            get { return dialogIsInCelcius; }
            // The second Set keeps the pair exclusive for radio-button binding: setting Celsius to
            // true forces Fahrenheit to false. It runs even when the first Set found no change.
            set
            {
                Set(() => DialogShowTemperatureInCelcius, ref dialogIsInCelcius, value);
                Set(() => DialogShowTemperatureInFahrenheit, ref dialogIsInFahrenheit, !value);
            }
        }

        public bool DialogShowTemperatureInFahrenheit
        {
            get { return dialogIsInFahrenheit; }
            // Mirror of the Celsius setter, so whichever radio button is bound, both flags stay
            // opposite.
            set
            {
                Set(() => DialogShowTemperatureInFahrenheit, ref dialogIsInFahrenheit, value);
                Set(() => DialogShowTemperatureInCelcius, ref dialogIsInCelcius, !value);
            }
        }

        public bool DialogSnapToGrid
        {
            get { return dialogSnapToGrid; }
            set { Set(() => DialogSnapToGrid, ref dialogSnapToGrid, value); }
        }

        public bool DialogRunAtWindowsStartUp
        {
            get { return dialogRunAtWindowsStartUp; }
            set { Set(() => DialogRunAtWindowsStartUp, ref dialogRunAtWindowsStartUp, value); }
        }

        public bool DialogEnableDebugLogging
        {
            get { return dialogEnableDebugLogging; }
            set { Set(() => DialogEnableDebugLogging, ref dialogEnableDebugLogging, value); }
        }

        public string DialogLoggingFolder
        {
            get { return dialogLoggingFolder; }
            set { Set(() => DialogLoggingFolder, ref dialogLoggingFolder, value); }
        }

        public bool DialogEnableMimicAnimation
        {
            get { return dialogEnableMimicAnimation; }
            set { Set(() => DialogEnableMimicAnimation, ref dialogEnableMimicAnimation, value); }
        }

        public bool DialogDisableStorageMonitoring
        {
            get { return dialogDisableStorageMonitoring; }
            set { Set(() => DialogDisableStorageMonitoring, ref dialogDisableStorageMonitoring, value); }
        }

        public ClinkLanguage DialogLanguage
        {
            get { return dialogLanguage; }
            set { Set(() => DialogLanguage, ref dialogLanguage, value); }
        }

        public Skin DialogSkin
        {
            get { return dialogSkin; }
            set
            {
                // The text color is reset only when the skin really changes, since Set returns
                // false for an equal value. Dark and PlainDark get white (255,255,255) and every
                // other skin gets black. This overwrites any text color chosen earlier.
                if( Set( () => DialogSkin, ref dialogSkin, value ) )
                {
                    //Set the appropriate text color
                    DialogTextColor = ( value == Skin.Dark || value == Skin.PlainDark ) ? new RgbColor( 255 , 255 , 255 ) : new RgbColor( 0 , 0 , 0 );
                }
            }
        }

        public RgbColor DialogTextColor
        {
            get { return dialogTextColor; }
            set { Set( () => DialogTextColor , ref dialogTextColor , value ); }
        }

        public RgbColor DialogAccentColor
        {
            get { return dialogAccentColor; }
            set { Set( () => DialogAccentColor , ref dialogAccentColor , value ); }
        }

        public TileSize DialogSensorTileSize
        {
            get { return dialogSensorTileSize; }
            set { Set(() => DialogSensorTileSize, ref dialogSensorTileSize, value); }
        }

        /// <summary>
        /// A new list is built on every read, pairing each localized label from the string provider
        /// with its enum value. Skins and SensorTileSizes below work the same way.
        /// </summary>
        public List<ComboboxItemBase<ClinkLanguage>> Languages
        {
            get
            {
                var clinkLanguages = new List<ComboboxItemBase<ClinkLanguage>>()
                {
                    new ComboboxItemBase<ClinkLanguage>( services.StringProvider.GetString( "Settings.English" ), ClinkLanguage.English ),
                    new ComboboxItemBase<ClinkLanguage>( services.StringProvider.GetString( "Settings.French" ), ClinkLanguage.French ),
                    new ComboboxItemBase<ClinkLanguage>( services.StringProvider.GetString( "Settings.Spanish" ), ClinkLanguage.Spanish ),
                    new ComboboxItemBase<ClinkLanguage>( services.StringProvider.GetString( "Settings.Italian" ), ClinkLanguage.Italian ),
                    new ComboboxItemBase<ClinkLanguage>( services.StringProvider.GetString( "Settings.German" ), ClinkLanguage.German ),
                    new ComboboxItemBase<ClinkLanguage>( services.StringProvider.GetString( "Settings.Russian" ), ClinkLanguage.Russian ),
                    new ComboboxItemBase<ClinkLanguage>( services.StringProvider.GetString( "Settings.Chinese" ), ClinkLanguage.Chinese ),
                };

                return clinkLanguages;
            }
        }

        public List<ComboboxItemBase<Skin>> Skins
        {
            get
            {
                var skins = new List<ComboboxItemBase<Skin>>
                {
                    new ComboboxItemBase<Skin>( services.StringProvider.GetString( "Settings.Dark" ), Skin.Dark ),
                    new ComboboxItemBase<Skin>( services.StringProvider.GetString( "Settings.Light1" ), Skin.Light1 ),
                    new ComboboxItemBase<Skin>( services.StringProvider.GetString( "Settings.Light2" ), Skin.Light2 ),
                    new ComboboxItemBase<Skin>( services.StringProvider.GetString( "Settings.PlainDark" ), Skin.PlainDark ),
                    new ComboboxItemBase<Skin>( services.StringProvider.GetString( "Settings.PlainLight" ), Skin.PlainLight ),
                };

                return skins;
            }
        }

        public List<ComboboxItemBase<TileSize>> SensorTileSizes
        {
            get
            {
                var tileSizes = new List<ComboboxItemBase<TileSize>>
                {
                    new ComboboxItemBase<TileSize>( services.StringProvider.GetString( "Settings.Small" ), TileSize.Small ),
                    new ComboboxItemBase<TileSize>( services.StringProvider.GetString( "Settings.Medium" ), TileSize.Medium ),
                    new ComboboxItemBase<TileSize>( services.StringProvider.GetString( "Settings.Large" ), TileSize.Large ),
                };

                return tileSizes;
            }
        }

        public ICommand ChooseCaseImage { get; private set; }
        public ICommand Apply { get; private set; }

        #endregion

        /// <summary>
        /// Takes fresh snapshots of the three stored settings groups and copies every value into
        /// the edit fields, discarding any unapplied edits. The setters raise PropertyChanged only
        /// for values that differ.
        /// </summary>
        public void ResetDialogProperties()
        {
            logger.Trace("ResetDialogProperties+");
            this.linkSettingsSnapshot = CurrentClinkSettings;
            this.debugLoggingSettingsSnapshot = CurrentDebugLoggingSettings;
            this.storageMonitoringSettingsSnapshot = this.CurrentStorageMonitoringSettings;

            this.DialogLanguage = linkSettingsSnapshot.Language;
            this.DialogRunAtWindowsStartUp = linkSettingsSnapshot.RunAtWindowsStartUp;
            this.DialogSensorTileSize = linkSettingsSnapshot.SensorTileSize;
            // Goes through the Celsius setter, so the Fahrenheit flag is set to its complement as
            // well.
            this.DialogShowTemperatureInCelcius = linkSettingsSnapshot.IsInCelcius;
            this.DialogSkin = linkSettingsSnapshot.Skin;
            this.DialogSnapToGrid = linkSettingsSnapshot.SnapToGrid;
            this.DialogEnableDebugLogging = debugLoggingSettingsSnapshot.EnableDebugLogging;
            this.DialogLoggingFolder = debugLoggingSettingsSnapshot.LoggingFolder;
            // Must come after DialogSkin. Setting a different skin resets DialogTextColor to black
            // or white, and this line restores the stored text color over that default.
            this.DialogTextColor = linkSettingsSnapshot.TextColor;
            this.DialogAccentColor = linkSettingsSnapshot.AccentColor;
            this.DialogEnableMimicAnimation = linkSettingsSnapshot.EnableMimicAnimation;
            this.DialogDisableStorageMonitoring = storageMonitoringSettingsSnapshot.DisableStorageMonitoring;
            // Also resyncs the Skin mirror, which may have drifted if Apply was used earlier.
            this.Skin = linkSettingsSnapshot.Skin;

            logger.Trace("ResetDialogProperties-");
        }
        /// <summary>
        /// Persists the edit fields and then applies their effects. The settings store, startup
        /// registration and logging configuration are updated on every call, while colors, units,
        /// grid, skin, tile size and restart only act when the new value differs from the snapshot.
        /// </summary>
        public void Save()
        {
            logger.Trace("Save+");
            // Updates the Skin mirror before anything else, so its bindings see the chosen skin.
            this.Skin = this.DialogSkin;

            // The new object is built from the backing fields rather than the properties; only the
            // listed members are set.
            var newLinkSettings = new ClinkSettings
            {
                IsInCelcius = dialogIsInCelcius,
                Language = dialogLanguage,
                RunAtWindowsStartUp = dialogRunAtWindowsStartUp,
                SensorTileSize = dialogSensorTileSize,
                Skin = dialogSkin,
                SnapToGrid = dialogSnapToGrid,
                TextColor = dialogTextColor,
                AccentColor = dialogAccentColor,
                EnableMimicAnimation = this.dialogEnableMimicAnimation,
            };

            var newDebugLoggingSettings = new DebugLoggingSettings()
            {
                EnableDebugLogging = this.dialogEnableDebugLogging,
                LoggingFolder = this.dialogLoggingFolder,
            };

            var newStorageMonitoringSettings = new StorageMonitoringSettings()
            {
                DisableStorageMonitoring = this.dialogDisableStorageMonitoring,
            };

            // Replaces the stored link settings. From here on, CurrentClinkSettings and the mirror
            // properties read the new values.
            services.AppSettings.ClinkSettings = newLinkSettings;

            services.AppSettings.SaveDebugLoggingSettings( newDebugLoggingSettings );
            services.AppSettings.SaveStorageMonitoringSettings( newStorageMonitoringSettings );

            // These three steps run on every Apply, whether or not the related values changed.
            services.Utils.SetupApplicationRunAtStartup(newLinkSettings.RunAtWindowsStartUp);
            ViewModelLocator.Container.Get<NLogConfigurator>().ChangeSettings();
            services.DataService.DebugLoggingChanged();

            // The text color is pushed only when Equals reports a difference from the snapshot.
            // The accent color below follows the same rule.
            if( !linkSettingsSnapshot.TextColor.Equals( newLinkSettings.TextColor ) )
            {
                services.Utils.ChangeTextColor(newLinkSettings.TextColor);
            }

            if( !linkSettingsSnapshot.AccentColor.Equals( newLinkSettings.AccentColor ) )
            {
                services.Utils.ChangeAccentColor(newLinkSettings.AccentColor);
            }

            // A unit change has to rewrite every temperature-aware sensor in the shared
            // SensorViewModelPool, and then refresh the unit mirrors and logging.
            if (linkSettingsSnapshot.IsInCelcius != newLinkSettings.IsInCelcius)
            {
                var sens = SensorViewModelPool.Instance.Sensors.Data;

                foreach( var tempSensor in sens.OfType<TemperatureSensorViewModel>() )
                {
                    // The sensor may be either of two generic sensor types. The as-casts pick the
                    // one whose Type can be read, and any other type is treated as not Current.
                    var coolitSens = tempSensor as TempOrCurrentSensorViewModel<CoolitSensorID>;
                    var prodevSens = tempSensor as TempOrCurrentSensorViewModel<ProDeviceSensorID>;

                    bool isCurrent = false;
                    if( coolitSens != null )
                    {
                        isCurrent = coolitSens.Type == TemperatureSensorType.Current;
                    }
                    else if( prodevSens != null )
                    {
                        isCurrent = prodevSens.Type == TemperatureSensorType.Current;
                    }

                    double oldTemperatureValue = 0;

                    if( !isCurrent )
                    {
                        // Normalizes the reading before the unit switch. If the sensor is in
                        // Celsius, its Value is used as is; otherwise it goes through
                        // ConvertFromFahrenheit.
                        oldTemperatureValue = tempSensor.IsCelsius ? tempSensor.Value : MeasurementUnitConvertUtil.ConvertFromFahrenheit( tempSensor.Value );
                    }

                    // Current-type sensors skip the save and restore around this call, so their
                    // Value is whatever UnitChange leaves.
                    tempSensor.UnitChange(newLinkSettings.IsInCelcius);

                    if( !isCurrent )
                    {
                        // Writes the normalized reading back after UnitChange has switched the
                        // sensor's unit.
                        tempSensor.Value = oldTemperatureValue;
                    }
                }

                foreach( var customFanSensor in sens.OfType<Sensors.Fans.ConfigurableCustomFanSensorViewModel>() )
                {
                    customFanSensor.SetCurrentTemperatureType( newLinkSettings.IsInCelcius );
                }

                foreach( var ledstrip in sens.OfType<LedStripGroupViewModel>() )
                {
                    ledstrip.SetCurrentTemperatureType( newLinkSettings.IsInCelcius );
                }

                RaisePropertyChanged( () => ShowTemperatureInCelcius );
                RaisePropertyChanged( () => ShowTemperatureInFahrenheit );

                // Logging is restarted only if it is running, so it picks up the new unit.
                services.Logging.RestartIfWorking();
            }

            if( linkSettingsSnapshot.SnapToGrid != newLinkSettings.SnapToGrid )
            {
                RaisePropertyChanged( () => SnapToGrid );
            }

            if( linkSettingsSnapshot.Skin != newLinkSettings.Skin )
            {
                services.Utils.ChangeSkin(newLinkSettings.Skin);
            }

            if( linkSettingsSnapshot.SensorTileSize != newLinkSettings.SensorTileSize )
            {
                RaisePropertyChanged( () => SensorTileSize );
            }

            // A change in storage monitoring or language needs a restart. The restart dialog is
            // shown first, and RestartApplication is told whether the storage monitoring setting
            // was the one that changed.
            if( ( storageMonitoringSettingsSnapshot.DisableStorageMonitoring != newStorageMonitoringSettings.DisableStorageMonitoring ) || ( linkSettingsSnapshot.Language != newLinkSettings.Language ) )
            {
                this.services.DialogService.ShowDialog( "Restart" );
                this.services.Utils.RestartApplication( storageMonitoringSettingsSnapshot.DisableStorageMonitoring != newStorageMonitoringSettings.DisableStorageMonitoring );
            }

            // Every IAnimatable in the pool receives the animation flag on each Apply, changed or
            // not.
            var animatables = SensorViewModelPool.Instance.Sensors.Data.OfType< Interfaces.IAnimatable >();
            foreach( var animatable in animatables )
            {
                animatable.IsAnimationEnabled = this.dialogEnableMimicAnimation;
            }

            // Refreshes the link snapshot so that a later Apply without a reset compares against
            // what was just saved.
            linkSettingsSnapshot = CurrentClinkSettings;

            logger.Trace("Save-");
        }

        #region Commands
        private void OnChooseCaseImage()
        {
            // Opens the dialog registered under the key "ChooseCaseImage".
            services.DialogService.ShowDialog( "ChooseCaseImage" );
        }
        #endregion
    }
}
