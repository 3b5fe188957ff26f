/*
 * Groups string keys as public const fields, sorted into regions by the screen, device or setting
 * they serve. Because the fields are const, each value is copied into every compiled caller, so a
 * changed value only takes effect in callers that are rebuilt. Callers that use these fields get a
 * compile error on a mistyped name, where a mistyped string literal would still compile. Lookups
 * use the values, not the field names, and several values carry a prefix that differs from their
 * field name. No two fields here share a value, so each key names one entry.
 */
namespace CyvaVan.Core.Services
{
    /// <summary>
    /// Keys for accessing localized strings.
    /// </summary>
    public static class StringProviderKeys
    {
        #region Colorization and Styling

        /// <summary>
        /// Each value in this region is exactly its field name, with no dotted prefix. Keys with
        /// and without a leading Color, such as ColorAppAccentColor and AppAccentColor, are
        /// separate entries, so swapping one for the other selects a different entry.
        /// </summary>
        public const string ColorAppAccent = "ColorAppAccent";
        public const string AppAccentBrush = "AppAccentBrush";
        public const string AppAccentColorLight = "AppAccentColorLight";
        public const string ColorAppBackgroundBrush = "ColorAppBackgroundBrush";
        public const string AppBackgroundBrush = "AppBackgroundBrush";
        public const string ColorAppAccentColor = "ColorAppAccentColor";
        public const string AppAccentColor = "AppAccentColor";
        public const string ColorAppForegroundBrush = "ColorAppForegroundBrush";
        public const string AppForegroundBrush = "AppForegroundBrush";
        public const string ColorAppSecondaryAccentBrush = "ColorAppSecondaryAccentBrush";
        public const string AppSecondaryAccentBrush = "AppSecondaryAccentBrush";
        public const string AppSemitoneAccentBrush = "AppSemitoneAccentBrush";

        /// <summary>
        /// BackgroundColor and BackgroundColorBrush are separate keys, and each value is its field
        /// name.
        /// </summary>
        public const string BackgroundColor = "BackgroundColor";
        public const string BackgroundColorBrush = "BackgroundColorBrush";
        /// <summary>
        /// The four BgndG keys differ only in their last digit, 1 to 4. A wrong digit still names a
        /// valid neighbouring entry and does not fail to compile.
        /// </summary>
        public const string BgndG1 = "BgndG1";
        public const string BgndG2 = "BgndG2";
        public const string BgndG3 = "BgndG3";
        public const string BgndG4 = "BgndG4";

        /// <summary>
        /// Like the keys above, these have no dot, so they fall outside any Prefix.Suffix grouping.
        /// </summary>
        public const string BackgroundSource = "BackgroundSource";
        public const string ThemeForeground = "ThemeForeground";
        public const string ModalBackground = "ModalBackground";
        public const string MenuBackground = "MenuBackground";
        public const string CellBackground = "CellBackground";
        public const string Border = "Border";
        public const string ShadowColor = "ShadowColor";

        #endregion

        #region Device View Titles ({Devicename}.Title)

        /// <summary>
        /// The first titles follow the View.Title form from the region header, e.g. DriveViewTitle
        /// is "DriveView.Title".
        /// </summary>
        public const string DriveViewTitle = "DriveView.Title";
        public const string MemoryModuleViewTitle = "MemoryModuleView.Title";
        public const string DisplayAdapterViewTitle = "DisplayAdapterView.Title";
        public const string SystemInformationViewTitle = "SystemInformationView.Title";
        public const string PSUViewTitle = "PSUView.Title";
        public const string LiquidCoolerViewTitle = "LiquidCoolerView.Title";
        public const string CoolitCoolerViewTitle = "CoolitCoolerView.Title";
        public const string WhiptailViewTitle = "WhiptailView.Title";
        public const string CoolingNodeViewTitle = "CoolingNodeView.Title";
        public const string WhiptailLedStripViewTitle = "WhiptailLedStripView.Title";
        public const string WhiptailTempSensorsViewTitle = "WhiptailTempSensorsView.Title";
        public const string WhiptailFansViewTitle = "WhiptailFansView.Title";
        public const string LightingNodeViewTitle = "LightingNodeView.Title";
        /// <summary>
        /// From here on, the values drop "View" even though the field names keep it:
        /// BarbudaViewTitle is "Barbuda.Title", not "BarbudaView.Title".
        /// </summary>
        public const string BarbudaViewTitle = "Barbuda.Title";
        public const string AntiguaViewTitle = "Antigua.Title";
        public const string JotunViewTitle = "Jotun.Title";
        public const string RevenantViewTitle = "Revenant.Title";
        public const string SurturViewTitle = "Surtur.Title";
        public const string DramViewTitle = "Dram.Title";
        public const string SpecOmegaViewTitle = "SpecOmega.Title";
        public const string SnarkViewTitle = "Snark.Title";
        public const string CrystalViewTitle = "Crystal.Title";
        public const string LinkControllerViewTitle = "LinkController.Title";
        public const string BootloaderViewTitle = "Bootloader.Title";
        public const string DramRgbProViewTitle = "DramRgbPro.Title";

        #endregion

        #region ORDO Page Titles

        /// <summary>
        /// Page title values end in ".Title", with two exceptions below.
        /// </summary>
        public const string GraphingConfigureTitle = "GraphingConfigure.Title";
        /// <summary>
        /// This value breaks the Title pattern: ChooseCaseTitle is "ChooseCaseImage.ChooseCase", so
        /// its entry exists only under that exact text.
        /// </summary>
        public const string ChooseCaseTitle = "ChooseCaseImage.ChooseCase";
        public const string DevicesTitle = "Devices.Title";

        public const string CopyConfigurationTitle = "CopyConfiguration.Title";

        /// <summary>
        /// The value shares the Profile prefix with the profile keys further down, and its suffix
        /// is RenameTitle rather than Title.
        /// </summary>
        public const string ProfileRenameTitle = "Profile.RenameTitle";
        public const string ConfigureFanTypesTitle = "ConfigureFanTypes.Title";
        #endregion

        #region Measurement Units

        /// <summary>
        /// Unit keys join the MeasurementUnit prefix with the unit name, e.g.
        /// "MeasurementUnit.Celsius".
        /// </summary>
        public const string MeasurementUnitCelsius = "MeasurementUnit.Celsius";
        public const string MeasurementUnitFahrenheit = "MeasurementUnit.Fahrenheit";
        /// <summary>
        /// The rpm suffix is lowercase while its siblings are capitalised, so an exact-match lookup
        /// needs "MeasurementUnit.rpm" as written.
        /// </summary>
        public const string MeasurementUnitRpm = "MeasurementUnit.rpm";
        public const string MeasurementUnitPercent = "MeasurementUnit.Percent";
        public const string MeasurementUnitVoltage = "MeasurementUnit.Voltage";
        public const string MeasurementUnitCurrent = "MeasurementUnit.Current";
        public const string MeasurementUnitPower = "MeasurementUnit.Power";

        #endregion

        #region PSU - Tile

        /// <summary>
        /// Rail titles share the PSUExpandedTileTitle prefix, and the suffix is the label itself,
        /// such as 12V or Main.
        /// </summary>
        public const string PSUExpandedTileTitle12V = "PSUExpandedTileTitle.12V";
        public const string PSUExpandedTileTitle5V = "PSUExpandedTileTitle.5V";
        /// <summary>
        /// This value holds a second dot. Splitting "PSUExpandedTileTitle.3.3V" at every dot gives
        /// three parts, PSUExpandedTileTitle, 3 and 3V, while splitting only at the first dot keeps
        /// 3.3V whole.
        /// </summary>
        public const string PSUExpandedTileTitle3dot3V = "PSUExpandedTileTitle.3.3V";
        public const string PSUExpandedTileTitleMain = "PSUExpandedTileTitle.Main";
        public const string PSUExpandedTileTitleTempAndFan = "PSUExpandedTileTitle.TempAndFan";
        public const string PSUExpandedTileTitleMultiRailMode = "PSUExpandedTileTitle.MultiRailMode";
        public const string PSUExpandedTileTitlePCIe = "PSUExpandedTileTitle.PCIe";

        /// <summary>
        /// The field names say ExpandedTileLabel, but the values use the PSUPowerChart prefix, e.g.
        /// PSUExpandedTileLabelPowerOut is "PSUPowerChart.PowerOut".
        /// </summary>
        public const string PSUExpandedTileLabelPowerIn = "PSUPowerChart.PowerIn";
        public const string PSUExpandedTileLabelPowerOut = "PSUPowerChart.PowerOut";

        /// <summary>
        /// These PSUTile keys reuse the PowerIn and PowerOut suffixes from the PSUPowerChart keys
        /// above, but they are separate entries.
        /// </summary>
        public const string PSUTilePowerIn = "PSUTile.PowerIn";
        public const string PSUTilePowerOut = "PSUTile.PowerOut";
        public const string PSUTileEfficiency = "PSUTile.Efficiency";

        #endregion

        #region Sensor Configuration - Dialog

        // configure dialog
        public const string SensorDialogViewConfigure = "SensorDialogView.Configure";
        /// <summary>
        /// Dialog keys share the SensorDialogView prefix. The four Title variants append a sensor
        /// kind after Title: Fan, Led, Temp or Pump.
        /// </summary>
        public const string SensorDialogViewNotifications = "SensorDialogView.Notifications";
        public const string SensorDialogViewTitle = "SensorDialogView.Title";
        public const string SensorDialogViewTitleFan = "SensorDialogView.TitleFan";
        public const string SensorDialogViewTitleLed = "SensorDialogView.TitleLed";
        public const string SensorDialogViewTitleTemp = "SensorDialogView.TitleTemp";
        public const string SensorDialogViewTitlePump = "SensorDialogView.TitlePump";

        #region Configuration Tab - Fans and Pumps

        /// <summary>
        /// Every fan mode value uses the FanModeOptions prefix, not the FanMode of the field names,
        /// e.g. FanModeFixedRpm is "FanModeOptions.FixedRpm".
        /// </summary>
        public const string FanModeDefault = "FanModeOptions.Default";
        public const string FanModeQuiet = "FanModeOptions.Quiet";
        public const string FanModeBalanced = "FanModeOptions.Balanced";
        public const string FanModePerformance = "FanModeOptions.Performance";
        public const string FanModeCustom = "FanModeOptions.Custom";
        public const string FanModeFixed = "FanModeOptions.Fixed";
        public const string FanModeFixedRpm = "FanModeOptions.FixedRpm";
        public const string FanModeMax = "FanModeOptions.Max";
        public const string FanModeZeroRpm = "FanModeOptions.ZeroRpm";

        /// <summary>
        /// Label keys exist only for fan, pump and temperature, while the dialog titles above also
        /// include Led.
        /// </summary>
        public const string SensorLabelFan = "SensorLabel.Fan";
        public const string SensorLabelPump = "SensorLabel.Pump";
        public const string SensorLabelTemperature = "SensorLabel.Temperature";

        #endregion

        #region Configuration Tab - TextBox

        /// <summary>
        /// The field name and the value order their words differently: InvalidSensorNameError maps
        /// to "SensorError.InvalidName".
        /// </summary>
        public const string InvalidSensorNameError = "SensorError.InvalidName";

        #endregion

        #endregion

        #region Sensor Configuration - LEDs

        #region Asetek LED

        /// <summary>
        /// These seven mode keys share one prefix. Blink and Temperature have no counterpart among
        /// the five DramMode keys below.
        /// </summary>
        public const string AsetekProModePulse = "AsetekProMode.Pulse";
        public const string AsetekProModeStatic = "AsetekProMode.Static";
        public const string AsetekProModeColorPulse = "AsetekProMode.ColorPulse";
        public const string AsetekProModeColorShift = "AsetekProMode.ColorShift";
        public const string AsetekProModeRainbow = "AsetekProMode.Rainbow";
        public const string AsetekProModeBlink = "AsetekProMode.Blink";
        public const string AsetekProModeTemperature = "AsetekProMode.Temperature";

        #endregion

        #region DRAM LED

        /// <summary>
        /// DramModule has no dot and no prefix, unlike the DramMode keys that follow it.
        /// </summary>
        public const string DramModule = "DramModule";
        public const string DramModePulse = "DramMode.Pulse";
        public const string DramModeStatic = "DramMode.Static";
        public const string DramModeColorPulse = "DramMode.ColorPulse";
        public const string DramModeColorShift = "DramMode.ColorShift";
        public const string DramModeRainbow = "DramMode.Rainbow";
        /// <summary>
        /// The four sync delay keys share the DramLedSyncDelay prefix, with None listed last. The
        /// order has no effect, since each key is an independent string.
        /// </summary>
        public const string DramLedSyncDelayShort = "DramLedSyncDelay.Short";
        public const string DramLedSyncDelayMedium = "DramLedSyncDelay.Medium";
        public const string DramLedSyncDelayLong = "DramLedSyncDelay.Long";
        public const string DramLedSyncDelayNone = "DramLedSyncDelay.None";

        /// <summary>
        /// The two direction keys share the DramLedSpeedDirection prefix, and their suffixes are
        /// mirror images, LeftToRight and RightToLeft.
        /// </summary>
        public const string DramLedSpeedDirectionLeftToRight = "DramLedSpeedDirection.LeftToRight";
        public const string DramLedSpeedDirectionRightToLeft = "DramLedSpeedDirection.RightToLeft";

        #endregion

        #endregion

        #region Sensor Configuration - Profiles

        /// <summary>
        /// ProfilesMainMenuRoot uses the MainMenu prefix, while the other profile keys use Profile.
        /// </summary>
        public const string ProfilesMainMenuRoot = "MainMenu.Profile";
        public const string ProfilePerformance = "Profile.Performance";
        public const string ProfileBalanced = "Profile.Balanced";
        public const string ProfileQuiet = "Profile.Quiet";
        /// <summary>
        /// The value "Profile.Profile1" repeats its first word because the Profile prefix is joined
        /// with a suffix that also begins with Profile.
        /// </summary>
        public const string ProfileProfile1 = "Profile.Profile1";
        public const string ProfileManageProfiles = "Profile.ManageProfiles";

        #endregion

        #region Settings Window

        /// <summary>
        /// Every key in the settings window region uses the Settings prefix, covering the title,
        /// languages, themes and font sizes.
        /// </summary>
        public const string SettingsTitle = "Settings.Title";

        #region Languages

        /// <summary>
        /// There are seven language keys, and each suffix is the language name in English, e.g.
        /// "Settings.German".
        /// </summary>
        public const string SettingsEnglish = "Settings.English";
        public const string SettingsFrench = "Settings.French";
        public const string SettingsSpanish = "Settings.Spanish";
        public const string SettingsItalian = "Settings.Italian";
        public const string SettingsGerman = "Settings.German";
        public const string SettingsRussian = "Settings.Russian";
        public const string SettingsChinese = "Settings.Chinese";

        #endregion

        #region Stying - Color Themes

        /// <summary>
        /// There are five theme keys. Light1 and Light2 differ only in their trailing digit.
        /// </summary>
        public const string SettingsDark = "Settings.Dark";
        public const string SettingsLight1 = "Settings.Light1";
        public const string SettingsLight2 = "Settings.Light2";
        public const string SettingsPlainDark = "Settings.PlainDark";
        public const string SettingsPlainLight = "Settings.PlainLight";

        #endregion

        #region Styling - Font Sizes

        /// <summary>
        /// "Settings.Medium" is a different key from "DramLedSyncDelay.Medium"; only the suffix is
        /// shared.
        /// </summary>
        public const string SettingsSmall = "Settings.Small";
        public const string SettingsMedium = "Settings.Medium";
        public const string SettingsLarge = "Settings.Large";

        #endregion

        #endregion

        #region Color Selection

        /// <summary>
        /// This is the only key in its region: the Color prefix with the suffix SelectColorTitle.
        /// </summary>
        public const string ColorSelectColorTitle = "Color.SelectColorTitle";

        #endregion

        /// <summary>
        /// This key sits outside any region, and its value uses the Firmware prefix.
        /// </summary>
        public const string FirmwareNotApplicableLabel = "Firmware.NotApplicableLabel";

        #region Devices

        /// <summary>
        /// These two keys share the Devices prefix with DevicesTitle above, but they are separate
        /// entries.
        /// </summary>
        public const string DevicesSuccessStoreSettings = "Devices.SuccessStoreSettings";
        public const string DevicesFailStoreSettings = "Devices.FailStoreSettings";

        #endregion

        #region Coolit

        /// <summary>
        /// The LED keys use the CoolitLed prefix. Cycle2 and Cycle4 differ only in their digit.
        /// </summary>
        public const string CoolitLedStatic = "CoolitLed.Static";
        public const string CoolitLedCycle2 = "CoolitLed.Cycle2";
        public const string CoolitLedCycle4 = "CoolitLed.Cycle4";
        public const string CoolitLedTempBased = "CoolitLed.TempBased";

        /// <summary>
        /// The field names say TempType but the values omit it: CoolitTempTypeCurrent is
        /// "CoolitTemp.Current".
        /// </summary>
        public const string CoolitTempTypeCurrent = "CoolitTemp.Current";
        public const string CoolitTempTypeTemp = "CoolitTemp.Temp";

        #endregion

        #region Whiptail

        /// <summary>
        /// Both keys put the type name in the suffix, FanType and PumpType.
        /// </summary>
        public const string WhiptailFanType = "Whiptail.FanType";
        public const string WhiptailPumpType = "Whiptail.PumpType";

        #endregion

        #region LedStrip

        /// <summary>
        /// The field names drop the RGB part that every suffix except Disconnected carries:
        /// LedStripModeLlFan is "LedStripMode.RGBLedLlFan" and LedStripModeAirflow is
        /// "LedStripMode.RGBAirflow".
        /// </summary>
        public const string LedStripModeStrip = "LedStripMode.RGBLedStrip";
        public const string LedStripModeFan = "LedStripMode.RGBLedFan";
        public const string LedStripModeLlFan = "LedStripMode.RGBLedLlFan";
        public const string LedStripModeMlFan = "LedStripMode.RGBLedMlFan";
        public const string LedStripModeSpFan = "LedStripMode.RGBLedSpFan";
        public const string LedStripModeAirflow = "LedStripMode.RGBAirflow";
        public const string LedStripModeDisconnected = "LedStripMode.Disconnected";

        /// <summary>
        /// The fields shorten Group to Gr, but each value spells out LedStripGroupMode, e.g.
        /// LedStripGrModePong is "LedStripGroupMode.Pong".
        /// </summary>
        public const string LedStripGrModeRainbowWave = "LedStripGroupMode.RainbowWave";
        public const string LedStripGrModeColorShift = "LedStripGroupMode.ColorShift";
        public const string LedStripGrModeColorPulse = "LedStripGroupMode.ColorPulse";
        public const string LedStripGrModeColorWarp = "LedStripGroupMode.ColorWarp";
        public const string LedStripGrModeColorWave = "LedStripGroupMode.ColorWave";
        public const string LedStripGrModeStatic = "LedStripGroupMode.Static";
        public const string LedStripGrModeTemperature = "LedStripGroupMode.Temperature";
        public const string LedStripGrModeVisor = "LedStripGroupMode.Visor";
        public const string LedStripGrModeMarquee = "LedStripGroupMode.Marquee";
        public const string LedStripGrModeStrobing = "LedStripGroupMode.Strobing";
        public const string LedStripGrModeSequential = "LedStripGroupMode.Sequential";
        /// <summary>
        /// Rainbow, RainbowWave, RainbowWaveSequential and SpiralRainbow are four distinct keys.
        /// Matching must be exact, because "LedStripGroupMode.Rainbow" is also the start of
        /// "LedStripGroupMode.RainbowWave".
        /// </summary>
        public const string LedStripGrModeRainbow = "LedStripGroupMode.Rainbow";
        public const string LedStripGrModeArc = "LedStripGroupMode.Arc";
        public const string LedStripGrModeHeartbeat = "LedStripGroupMode.Heartbeat";
        public const string LedStripGrModePong = "LedStripGroupMode.Pong";
        public const string LedStripGrModeRainbowWaveSequential = "LedStripGroupMode.RainbowWaveSequential";
        public const string LedStripGrModeColorWaveSequential = "LedStripGroupMode.ColorWaveSequential";
        public const string LedStripGrModeSpiralRainbow = "LedStripGroupMode.SpiralRainbow";

        /// <summary>
        /// The ten direction keys form five opposing pairs: Forward and Backward, Clockwise and
        /// CounterClockwise, InnerToOuter and OuterToInner, Up and Down, Left and Right.
        /// </summary>
        public const string LedStripGroupDirectionForward = "LedStripGroupDirection.Forward";
        public const string LedStripGroupDirectionBackward = "LedStripGroupDirection.Backward";
        public const string LedStripGroupDirectionClockwise = "LedStripGroupDirection.Clockwise";
        public const string LedStripGroupDirectionCounterClockwise = "LedStripGroupDirection.CounterClockwise";
        public const string LedStripGroupDirectionInnerToOuter = "LedStripGroupDirection.InnerToOuter";
        public const string LedStripGroupDirectionOuterToInner = "LedStripGroupDirection.OuterToInner";
        public const string LedStripGroupDirectionUp = "LedStripGroupDirection.Up";
        public const string LedStripGroupDirectionDown = "LedStripGroupDirection.Down";
        public const string LedStripGroupDirectionLeft = "LedStripGroupDirection.Left";
        public const string LedStripGroupDirectionRight = "LedStripGroupDirection.Right";
        #endregion

        /// <summary>
        /// These keys sit after the last region. Forced3Pin and Forced4Pin differ only in their
        /// digit.
        /// </summary>
        public const string ProDeviceFanDetectionTypeAuto = "ProDeviceFanDetectionType.Auto";
        public const string ProDeviceFanDetectionTypeForced3Pin = "ProDeviceFanDetectionType.Forced3Pin";
        public const string ProDeviceFanDetectionTypeForced4Pin = "ProDeviceFanDetectionType.Forced4Pin";
        public const string ProDeviceFanDetectionTypeDisconnected = "ProDeviceFanDetectionType.Disconnected";
    }
}
