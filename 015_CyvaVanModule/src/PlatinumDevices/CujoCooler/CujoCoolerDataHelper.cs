/*
 * Manages a cooler's cooling mode, default fan curves and tracking fan PWM on top of the shared
 * device data helper. The mode is read lazily from device status and remembered, so it can remap
 * later readings and choose which curves apply. VerifyDefaultCurve fills defaults.DefaultCurves
 * from a per-PC curve file, or from the device's current curve; SetDefaultFanMode and
 * LimitPWMValue read from it. FillAttributes stores the CPU and GPU temperatures that
 * LimitPWMValue converts into a minimum PWM. UpdateTrackingValues refreshes that PWM and throttles
 * watchdog scheduling.
 */
namespace CyvaVan.Module.PlatinumDevices.CujoCooler
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Log;
    using Common.Settings;
    using Common.Settings.Entity;
    using Common.Classes;
    using Common;
    using Common.Enums;
    using DefaultCurves;
    using Enums;
    using Settings;
    using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
    using CyvaVan.Common.DevicesDefinitions.Common;

    internal class CujoCoolerDataHelper : PlatinumDeviceDataHelper
    {
        /// <summary>
        /// Set once LiquidLiquid has been seen, and nothing in this class clears it, so a later
        /// LiquidAir reading is reported as a GPU pump and thermistor failure.
        /// </summary>
        private bool LLModePreserved;

        /// <summary>
        /// ScheduleWatchdog fires at most once per this many milliseconds; because the last time
        /// starts at MinValue, the first call always fires.
        /// </summary>
        private readonly int WatchdogUpdatePeriodMs = 4500;
        private DateTime watchdogLastSchedulingTime = DateTime.MinValue;

        public CujoModel Model { get; private set; }

        private CujoCoolerMode coolerMode = CujoCoolerMode.Unknown;
        public CujoCoolerMode CoolerMode
        {
            get
            {
                // While the mode is Unknown, every get reads the device status again; a null read
                // leaves it Unknown, so the next get retries.
                if (this.coolerMode == CujoCoolerMode.Unknown)
                {
                    var settings = this.ReadDeviceStatus();

                    if (settings != null)
                    {
                        this.CoolerMode = CujoCoolerModeDetector.GetCoolerMode(settings);
                    }
                }

                return this.coolerMode;
            }

            set
            {
                var oldValue = this.coolerMode;
                this.coolerMode = value;

                // Example: LiquidLiquid followed by LiquidAir is stored as
                // GPUPumpAndTermistorFail, not LiquidAir.
                if (this.coolerMode == CujoCoolerMode.LiquidLiquid)
                {
                    this.LLModePreserved = true;
                }
                else if ((this.coolerMode == CujoCoolerMode.LiquidAir) && this.LLModePreserved)
                {
                    this.coolerMode = CujoCoolerMode.GPUPumpAndTermistorFail;
                }

                // The remapped value is compared with the previous one, so the mode is logged only
                // when it actually changes.
                if (this.coolerMode != oldValue)
                {
                    this.ReportCoolerMode(this.coolerMode);
                }
            }
        }

        public bool IsDefaultCurveInitialized { get; private set; }

        private DefaultEEPROMSettings defaults = new DefaultEEPROMSettings();

        public float CPUTemperature { get; set; }

        public float GPUTemperature { get; set; }

        private bool TrackingPWMModeEnabled { get; set; }

        private byte TrackingPWMBase { get; set; }

        /// <summary>
        /// The -1 start can never equal a byte, so the first tracking update always sends a PWM
        /// value.
        /// </summary>
        private int legacyLimitedPWMValue = -1;

        private CoolingLogger logger;

        private List<string> ProcessorNames;

        private List<string> DisplayAdapterNames;

        public CujoCoolerDataHelper(PlatinumDeviceDataProcessor processor, DeviceInstance instanceKey)
            : base(processor, instanceKey)
        {
            this.logger = new CoolingLogger(instanceKey);
            this.IsDefaultCurveInitialized = false;

            this.DetectPCConfiguration();
        }

        /// <summary>
        /// Only the first processor name and the first display adapter name are later used, as the
        /// key for the default curve file.
        /// </summary>
        public void DetectPCConfiguration()
        {
            this.logger.Info("Detect PC configuration...");

            this.ProcessorNames = PCPartsDetector.GetProcessorNames(this.logger);
            this.DisplayAdapterNames = PCPartsDetector.GetDisplayAdapterNames(this.logger);

            this.Model = CujoModelHelper.GetModel();
            logger.Info("Model = {0}", this.Model);
        }

        public void VerifyDefaultCurve()
        {
            // Reading CoolerMode here may trigger a device status read. Curves are handled only
            // for the two healthy modes, so failure modes leave IsDefaultCurveInitialized
            // unchanged.
            if ((this.CoolerMode != CujoCoolerMode.LiquidAir) && (this.CoolerMode != CujoCoolerMode.LiquidLiquid))
            {
                return;
            }

            if ((this.ProcessorNames == null) || (this.ProcessorNames.Count == 0))
            {
                return;
            }

            if ((this.DisplayAdapterNames == null) || (this.DisplayAdapterNames.Count == 0))
            {
                return;
            }

            var header = new CurveHeader(this.CoolerMode, this.ProcessorNames[0], this.DisplayAdapterNames[0]);
            var curve = CurveFileController.Read(header);
            OutgoingPumpFanSettings saved = null;

            // The whole read, compare and validate runs inside one device sequence, which the
            // finally block always ends.
            int atomicId = this.processor.StartSequence();
            try
            {
                var current = this.processor.ReadCoolingSettings(atomicId);

                // When no curve file exists, or the service last stopped before the system last
                // shut down, the curve currently on the device becomes the stored default. The
                // file is then re-read, so the defaults always come from the file format.
                if ((curve == null) || (CujoCoolerLifecycleHelper.GetLastServiceShutdown() < CujoCoolerLifecycleHelper.GetLastSystemShutdown()))
                {
                    CurveFileController.Save(header, current.FanCurveSettings);
                    DefaultCurveLogger.DebugCujoSettings(
                        this.logger,
                        "Write default curve to configuration file",
                        current);

                    curve = CurveFileController.Read(header);
                    this.defaults.DefaultCurves = curve.ToFanCurveSettings();
                    saved = this.defaults.GetDefaultFanSettings(this.CoolerMode, PlatinumDeviceFanIndexType.Index0);
                }
                else
                {
                    this.defaults.DefaultCurves = curve.ToFanCurveSettings();
                    saved = this.defaults.GetDefaultFanSettings(this.CoolerMode, PlatinumDeviceFanIndexType.Index0);
                    DefaultCurveLogger.DebugCujoSettings(
                        this.logger,
                        "Read default curve from configuration file",
                        saved);

                    // This comparison is only logged; the EEPROM decision is made by the
                    // validation below.
                    bool isEqual = current.Equals(saved, CoolingSettingsComparisonMode.CurveOnly);
                    this.logger.Info("Default curves {0}", isEqual ? "are the same." : "are different.");
                }

                // The curve-only comparison sets WasPumpFanSettingsChanged when the saved defaults
                // differ from the device's current curve.
                this.eepromSaver.ValidateCoolingSettings(
                    saved,
                    current,
                    atomicId,
                    CoolingSettingsComparisonMode.CurveOnly);

                this.logger.Info(
                    "Flag for storing default curves to EEPROM: {0}",
                    this.eepromSaver.WasPumpFanSettingsChanged ? "ON" : "OFF");

                this.IsDefaultCurveInitialized = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                this.IsDefaultCurveInitialized = false;
            }
            finally
            {
                this.processor.EndSequence(atomicId);
            }
        }

        public void FillAttributes(IncomingStateSettings settings)
        {
            this.CoolerMode = CujoCoolerModeDetector.GetCoolerMode(settings);
            // Pump entry 0 holds the CPU temperature and entry 1 the GPU temperature; if the list
            // is shorter, the previous values are kept.
            if (settings.PumpSettings.Count > 0)
            {
                this.CPUTemperature = settings.PumpSettings[0].Temperature;
            }

            if (settings.PumpSettings.Count > 1)
            {
                this.GPUTemperature = settings.PumpSettings[1].Temperature;
            }
        }

        public void SetDefaultFanMode(PlatinumDeviceFanIndexType fanIndex)
        {
            // Turning tracking off first stops UpdateTrackingValues from recomputing the PWM over
            // the default curve.
            this.TrackingPWMModeEnabled = false;
            this.SetDefaultFanMode(fanIndex, this.CoolerMode);
        }

        private void SetDefaultFanMode(PlatinumDeviceFanIndexType fanIndex, CujoCoolerMode coolerMode)
        {
            this.logger.Info("Set Default curve mode for Fan #{0}", (byte)fanIndex);
            OutgoingPumpFanSettings options = this.defaults.GetDefaultFanSettings(this.CoolerMode, fanIndex);
            // Only a set with exactly two curve entries is written; otherwise nothing is sent to
            // the device.
            if ((options.FanCurveSettings != null) && (options.FanCurveSettings.Count == 2))
            {
                this.SetFanAndPumpSettings(options);
            }
            else
            {
                this.logger.Info("Default curves are not found for current configuration and not stored.");
            }
        }

        public void SetFanMode(PlatinumDeviceFanIndexType fanIndex, FanMode mode, byte power, ushort speed, bool trackingEnabled)
        {
            this.TrackingPWMModeEnabled = trackingEnabled;
            this.TrackingPWMBase = power;

            // Tracking sends the larger of the requested power and the curve-derived minimum, with
            // speed 0. Example: power 30 and a curve value of 45 send 45. The sent value is
            // remembered so that later updates resend only on change.
            if (trackingEnabled)
            {
                var targetPWM = Math.Max(power, this.LimitPWMValue(this.CoolerMode, this.CPUTemperature, this.GPUTemperature));
                this.SetFanMode(fanIndex, mode, targetPWM, (ushort)0);
                this.legacyLimitedPWMValue = targetPWM;
            }
            else
            {
                this.SetFanMode(fanIndex, mode, power, speed);
            }
        }

        public override void UpdateTrackingValues()
        {
            // Only the first cached fan in FixedPWMWithFallback mode is tracked; without one,
            // nothing happens.
            var watchdogLinkedFanSettings = this.settingsCache.FanSettings.FirstOrDefault(
                f => f.Mode == FanMode.FixedPWMWithFallback);

            if (watchdogLinkedFanSettings != null)
            {
                var shouldScheduleOnFanPumpSettingsChanged = true;

                if (this.TrackingPWMModeEnabled)
                {
                    // A successful PWM resend already refreshes the fan settings, so the watchdog
                    // is scheduled only when no new value was sent.
                    shouldScheduleOnFanPumpSettingsChanged = !this.UpdateTrackingPWMValue(watchdogLinkedFanSettings, this.TrackingPWMBase);
                }

                if (shouldScheduleOnFanPumpSettingsChanged)
                {
                    this.ScheduleWatchdog();
                }
            }
        }

        private void ScheduleWatchdog()
        {
            // Throttles the settings-changed notification; calls within 4500 ms of the last one
            // are dropped.
            if (DateTime.Now.Subtract(this.watchdogLastSchedulingTime).TotalMilliseconds > this.WatchdogUpdatePeriodMs)
            {
                this.onFanPumpSettingsChanged.OnNext(null);
                this.watchdogLastSchedulingTime = DateTime.Now;
            }
        }

        private bool UpdateTrackingPWMValue(FanOutgoingSettings fanSettings, byte baseValue)
        {
            var newPWMValue = Math.Max(baseValue, this.LimitPWMValue(this.CoolerMode, this.CPUTemperature, this.GPUTemperature));
            // Returns true only when a different value was actually written to the device.
            if (newPWMValue != this.legacyLimitedPWMValue)
            {
                this.SetFanMode((PlatinumDeviceFanIndexType)fanSettings.Index, FanMode.FixedPWMWithFallback, newPWMValue, (ushort)0);
                this.legacyLimitedPWMValue = newPWMValue;
                return true;
            }

            return false;
        }

        private byte LimitPWMValue(CujoCoolerMode coolerMode, float CPUTemperature, float GPUTemperature)
        {
            byte result = 0;

            // LiquidAir maps the CPU temperature on curve 0. LiquidLiquid takes the higher of the
            // CPU temperature on curve 0 and the GPU temperature on curve 1; for example, 40 and
            // 55 give 55. Other modes, or too few curves, give 0, so callers fall back to the base
            // power.
            if ((coolerMode == CujoCoolerMode.LiquidAir) && (this.defaults.DefaultCurves.Count >= 1))
            {
                result = CurveInterpolator.Interpolate(CPUTemperature, this.defaults.DefaultCurves[0]);
            }
            else if ((coolerMode == CujoCoolerMode.LiquidLiquid) && (this.defaults.DefaultCurves.Count >= 2))
            {
                result = CurveInterpolator.Interpolate(CPUTemperature, this.defaults.DefaultCurves[0]);
                result = Math.Max(result, CurveInterpolator.Interpolate(GPUTemperature, this.defaults.DefaultCurves[1]));
            }

            return result;
        }

        public override void StoreInEEPROM()
        {
            base.StoreInEEPROM();
        }

        public void StoreDefaultSettings()
        {
            // Wraps the atomic-id overload in its own sequence; callers already inside a sequence
            // should use that overload directly.
            int atomicId = this.processor.StartSequence();
            try
            {
                this.StoreDefaultSettings(atomicId);
            }
            finally
            {
                this.processor.EndSequence(atomicId);
            }
        }

        public void StoreDefaultSettings(int atomicId)
        {
            // Writes the mode-specific default settings to the device first and then saves them to
            // EEPROM in the same sequence.
            this.processor.SetFanAndPumpSettings(this.defaults.GetDefaultEEPROMSettings(this.CoolerMode), atomicId);
            this.eepromSaver.Save(atomicId, true);
        }

        protected override void InternalUpdateTemperature(float temperature)
        {
            // Temperature updates always use the default pump mode from the EEPROM defaults.
            this.UpdateTemperature(temperature, DefaultEEPROMSettings.GetDefaultPumpMode());
        }

        private void ReportCoolerMode(CujoCoolerMode mode)
        {
            switch (mode)
            {
                case CujoCoolerMode.LiquidAir:
                    this.logger.Info("Cooling mode: Liquid Cooled CPU and Air Cooled GPU");
                    break;

                case CujoCoolerMode.LiquidLiquid:
                    this.logger.Info("Cooling mode: Liquid Cooled CPU and Liquid Cooled GPU");
                    break;

                case CujoCoolerMode.GPUTermistorFail:
                    this.logger.Info("Malfunction: GPU thermistor fail");
                    break;

                case CujoCoolerMode.GPUPumpFail:
                    this.logger.Info("Malfunction: GPU pump fail");
                    break;

                case CujoCoolerMode.GPUPumpAndTermistorFail:
                    this.logger.Info("Malfunction: GPU pump and thermistor fail");
                    break;

                // Unknown and any unlisted mode are logged as an undetectable cooling mode.
                default:
                    this.logger.Info("Malfunction: cannot detect cooling mode");
                    break;
            }
        }
    }
}
