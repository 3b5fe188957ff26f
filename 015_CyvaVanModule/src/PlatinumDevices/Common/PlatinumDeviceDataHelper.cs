using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.EMF8Reboot;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Led.Direct;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.Common.Utils;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    /// <summary>
    /// Class PlatinumDeviceDataHelper.
    /// Implements the <see cref="System.IDisposable" />
    /// </summary>
    internal abstract class PlatinumDeviceDataHelper : IDisposable
    {
        #region Variables

        /// <summary>
        /// The desired frames per second
        /// </summary>
        private const int DesiredFrameRate = 10;

        /// <summary>
        /// The processor
        /// </summary>
        protected readonly PlatinumDeviceDataProcessor processor;

        /// <summary>
        /// The eeprom saver
        /// </summary>
        protected readonly EepromSaver eepromSaver;

        /// <summary>
        /// The led controller mode
        /// </summary>
        protected PlatinumDeviceLedControllerMode ledControllerMode;

        /// <summary>
        /// The tmp logging service
        /// </summary>
        protected CoolingLogger logger;

        /// <summary>
        /// The settings cache
        /// </summary>
        protected PlatinumDeviceSettingsCache settingsCache = new PlatinumDeviceSettingsCache();

        /// <summary>
        /// The on fan pump settings changed
        /// </summary>
        protected readonly System.Reactive.Subjects.Subject<object> onFanPumpSettingsChanged = new System.Reactive.Subjects.Subject<object>();

        /// <summary>
        /// The subscription
        /// </summary>
        protected readonly IDisposable subscription;

        /// <summary>
        /// The temperature
        /// </summary>
        private float temperature = float.MinValue;

        /// <summary>
        /// The temperature timer
        /// </summary>
        private Timer temperatureTimer;

        /// <summary>
        /// The temperature to
        /// </summary>
        private float temperatureTo;

        /// <summary>
        /// The step
        /// </summary>
        private float step;

        /// <summary>
        /// The direct light cache
        /// </summary>
        private DirectLedCache directLightCache = new DirectLedCache();

        /// <summary>
        /// The enabled
        /// </summary>
        private bool enabled;

        /// <summary>
        /// The second
        /// </summary>
        private int second = -1;

        /// <summary>
        /// The frames
        /// </summary>
        private int frames;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type of the led controller.
        /// </summary>
        /// <value>The type of the led controller.</value>
        protected PlatinumDeviceLedControllerMode LedControllerMode
        {
            get
            {
                return ledControllerMode;
            }

            private set
            {
                ledControllerMode = value;
                // Switching to direct mode stops the temperature animation, so hardware
                // temperature writes cannot interleave with per-LED frames.
                if (ledControllerMode == PlatinumDeviceLedControllerMode.Direct)
                {
                    ReleaseTemperatureTimer();
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatinumDeviceDataHelper"/> class.
        /// </summary>
        /// <param name="processor">The processor.</param>
        /// <param name="instanceKey">The instance key.</param>
        public PlatinumDeviceDataHelper(PlatinumDeviceDataProcessor processor, DeviceInstance instanceKey)
        {
            this.processor = processor;
            this.processor.EFM8RebootPerformed += ProcessorEFM8RebootPerformed;

            eepromSaver = new EepromSaver(processor, instanceKey);
            ledControllerMode = PlatinumDeviceLedControllerMode.Hardware;
            logger = new CoolingLogger(instanceKey);
            
            // Every setter only caches its values and pings this subject; a burst of calls within
            // 200 ms collapses into a single WriteFanAndPumpSettings of the whole cache, run on
            // the Rx scheduler thread rather than the caller's.
            subscription = onFanPumpSettingsChanged.Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(s => WriteFanAndPumpSettings());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the tracking values.
        /// </summary>
        public abstract void UpdateTrackingValues();

        /// <summary>
        /// Reads the device status.
        /// </summary>
        /// <returns>IncomingStateSettings</returns>
        public IncomingStateSettings ReadDeviceStatus()
        {
            return processor.ReadStatus();
        }

        /// <summary>
        /// Sets the pump mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        public void SetPumpMode(PlatinumDevicePumpMode mode)
        {
            OutgoingPumpFanSettings settings = new OutgoingPumpFanSettings(OutgoingSettingsType.Pump);
            settings.PumpMode = (PumpMode)mode;
            SetFanAndPumpSettings(settings);
        }

        /// <summary>
        /// Sets the fan mode.
        /// </summary>
        /// <param name="fanIndex">Index of the fan.</param>
        /// <param name="mode">The mode.</param>
        /// <param name="power">The power.</param>
        /// <param name="speed">The speed.</param>
        public void SetFanMode(PlatinumDeviceFanIndexType fanIndex, FanMode mode, byte power, ushort speed)
        {
            OutgoingPumpFanSettings settings = new OutgoingPumpFanSettings(OutgoingSettingsType.Fan);
            settings.FanSettings.Add(new FanOutgoingSettings { Index = (FanIndexType)fanIndex, Mode = mode, Power = power, Speed = speed });
            SetFanAndPumpSettings(settings);
        }

        /// <summary>
        /// Sets the fan custom curve mode.
        /// </summary>
        /// <param name="fanIndex">Index of the fan.</param>
        /// <param name="fanMode">The fan mode.</param>
        /// <param name="fanCurveSettings">The fan curve settings.</param>
        public void SetFanCustomCurveMode(PlatinumDeviceFanIndexType fanIndex, FanMode fanMode, FanCurveSettings fanCurveSettings)
        {
            OutgoingPumpFanSettings settings = new OutgoingPumpFanSettings(OutgoingSettingsType.Fan);
            settings.FanSettings.Add(new FanOutgoingSettings { Index = (FanIndexType)fanIndex, Mode = fanMode });
            settings.FanCurveSettings.Add(fanCurveSettings);
            SetFanAndPumpSettings(settings);
        }

        /// <summary>
        /// Sets the fan custom curve mode.
        /// </summary>
        /// <param name="fanIndex">Index of the fan.</param>
        /// <param name="fanMode">The fan mode.</param>
        /// <param name="fanCurveSettings">The fan curve settings.</param>
        public void SetFanCustomCurveMode(PlatinumDeviceFanIndexType fanIndex, FanMode fanMode, List<FanCurveSettings> fanCurveSettings)
        {
            OutgoingPumpFanSettings settings = new OutgoingPumpFanSettings(OutgoingSettingsType.Fan);
            settings.FanSettings.Add(new FanOutgoingSettings { Index = (FanIndexType)fanIndex, Mode = fanMode });
            foreach (FanCurveSettings item in fanCurveSettings)
            {
                settings.FanCurveSettings.Add(item);
            }

            SetFanAndPumpSettings(settings);
        }

        /// <summary>
        /// Sets the external fan temperature.
        /// </summary>
        /// <param name="fanIndex">Index of the fan.</param>
        /// <param name="temperature">The temperature.</param>
        public void SetExternalFanTemperature(FanIndexType fanIndex, float temperature)
        {
            // Only fans in external-temperature mode take the value; for any other fan the call
            // does nothing.
            List<FanOutgoingSettings> fans = settingsCache.FanSettings.Where(f => f.Index == fanIndex && f.Mode == FanMode.DefaultUsingExternalTemp).ToList();
            if (fans.Count > 0)
            {
                OutgoingPumpFanSettings settings = new OutgoingPumpFanSettings(OutgoingSettingsType.Fan);
                FanOutgoingSettings item;
                foreach (FanOutgoingSettings fanSetting in fans)
                {
                    // Items are cloned so the new temperature goes into the cache only through
                    // SetFanAndPumpSettings and not by changing cached objects in place.
                    item = fanSetting.Clone();
                    item.ExternalTemperature = temperature;
                    settings.FanSettings.Add(item);
                }

                // The cached curves are cloned alongside the fans, so this partial update carries
                // the current curves instead of an empty list.
                settings.FanCurveSettings = settingsCache.FanCurveSettings.Select(curve => (FanCurveSettings)curve.Clone()).ToList();

                SetFanAndPumpSettings(settings);
            }
        }

        /// <summary>
        /// Sets the fan safety profile.
        /// </summary>
        /// <param name="tMax">The t maximum.</param>
        /// <param name="tRampStart">The t ramp start.</param>
        /// <param name="tActivate">The t activate.</param>
        /// <param name="tDeactivate">The t deactivate.</param>
        public void SetFanSafetyProfile(byte tMax, byte tRampStart, byte tActivate, byte tDeactivate)
        {
            OutgoingPumpFanSettings settings = new OutgoingPumpFanSettings(OutgoingSettingsType.FanSafetyProfile);
            settings.FanSafetyProfileSettings = new SafetyProfileSettings { Tmax = tMax, Trampstart = tRampStart, Tactivate = tActivate, Tdeactivate = tDeactivate };
            SetFanAndPumpSettings(settings);
        }

        /// <summary>
        /// Stores the in eeprom.
        /// </summary>
        public virtual void StoreInEEPROM()
        {
            settingsCache.Cache(new OutgoingPumpFanSettings(OutgoingSettingsType.StoreInEEPROM));

            // The store request is queued like any other change, so the save happens on the next
            // throttled write and not at once.
            eepromSaver.AllowToSave();
            onFanPumpSettingsChanged.OnNext(null);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (processor != null)
            {
                // Remove subscriptions
                processor.EFM8RebootPerformed -= ProcessorEFM8RebootPerformed;
            }

            // Disposing the subscription before the subject stops throttled writes before the
            // subject is torn down.
            subscription.Dispose();
            onFanPumpSettingsChanged.Dispose();
            ReleaseTemperatureTimer();
        }

        /// <summary>
        /// Writes the fan and pump settings.
        /// </summary>
        private void WriteFanAndPumpSettings()
        {
            int id = processor.StartSequence();
            try
            {
                // When the cache holds only watchdog tracking, a bare watchdog packet is sent in
                // place of the full settings, and neither validation nor a memory save runs.
                if (settingsCache.WatchdogTrackingType == OutgoingSettingsType.Watchdog)
                {
                    settingsCache.ScheduleWatchdogTracking();

                    OutgoingPumpFanSettings settings = new OutgoingPumpFanSettings(OutgoingSettingsType.Watchdog);                    
                    processor.SetFanAndPumpSettings(settings, id);
                }
                else
                {
                    settingsCache.ScheduleWatchdogTracking();
                    // Validation runs before the settings are written, and the memory save runs
                    // after them, all inside the same sequence id.
                    eepromSaver.ValidateCoolingSettings(settingsCache, null, id, CoolingSettingsComparisonMode.CurveAndMode);
                    processor.SetFanAndPumpSettings(settingsCache, id);
                    eepromSaver.Save(id, false);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed because this runs in the Rx subscription; an
                // exception escaping there would end the throttled subscription.
                logger.Error(ex);
            }
            finally
            {
                // The sequence is ended in finally so a failed write cannot leave it open.
                processor.EndSequence(id);
            }            
        }

        /// <summary>
        /// Sets the fan and pump settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        internal void SetFanAndPumpSettings(OutgoingPumpFanSettings settings)
        {
            settingsCache.Cache(settings);
            onFanPumpSettingsChanged.OnNext(null);
        }

        /// <summary>
        /// Sets the hardware led effect.
        /// </summary>
        /// <param name="settingsFactory">The settings factory.</param>
        /// <param name="settings">The settings.</param>
        internal void SetHardwareLedEffect(ILedSettingsFactory settingsFactory, PlatinumDeviceLedPreferences settings)
        {
            int id = processor.StartSequence();
            try
            {
                LedControllerMode = PlatinumDeviceLedControllerMode.Hardware;
                OutgoingLedSettings ledSettings = settingsFactory.CreateSettings(settings, settings.EffectType);
                eepromSaver.ValidateLedSettings(ledSettings);
                // While a memory save is pending the LED settings are not written to the device
                // here.
                if (!eepromSaver.IsReadyToSave)
                {
                    WriteLedSettings(ledSettings, id);
                }

                // Only the TemperatureProportional effect reacts to temperature, so only it needs the animation
                // timer.
                if (settings.EffectType == PlatinumDeviceLedEffectType.TemperatureProportional)
                {
                    SetupTemperatureTimer();
                }
                else
                {
                    ReleaseTemperatureTimer();
                }

                // Both caches are cleared so the next direct frame and command are sent in full,
                // not skipped as unchanged.
                ResetCache();
            }            
            finally
            {
                processor.EndSequence(id);
            }
        }

        /// <summary>
        /// Writes the led settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        protected void WriteLedSettings(OutgoingLedSettings settings, int atomicId)
        {
            // Hardware LEDs are cleared and given 50 ms to settle before new settings, except when
            // the effect is Off.
            if (settings.ModeSettings.EffectType != PlatinumDeviceLedEffectType.Disabled)
            {
                processor.ClearHardwareLedSettings(atomicId);
                PrecisionDelay.Wait(50);
            }

            processor.SetLedPaletteIndexSettings(settings.IndexSettings, atomicId);
            processor.SetLedPaletteColorSettings(settings.PaletteSettings, atomicId);
            // The pause comes between the palette and the mode, so the palette is in place before
            // the mode that uses it.
            PrecisionDelay.Wait(50);
            processor.SetLedModeSettings(settings.ModeSettings, atomicId);
        }

        /// <summary>
        /// Sets the external pump temperature.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetExternalPumpTemperature(float value)
        {
            temperatureTo = value;
            // float.MinValue marks that no temperature has arrived yet; the first value is taken
            // as is, which gives a step of zero and no ramp from the sentinel.
            if (temperature <= float.MinValue)
            {
                temperature = temperatureTo;
            }

            // The gap is spread over a quarter of DesiredFrameRate ticks of the 100 ms timer.
            // Example: from 30 to 40 the step is (10 / 10) / 4 = 0.25, so the ramp takes 40 ticks,
            // about four seconds.
            step = ((temperatureTo - temperature) / DesiredFrameRate) / 4;
        }

        /// <summary>
        /// Setups the temperature timer.
        /// </summary>
        private void SetupTemperatureTimer()
        {
            if (temperatureTimer == null)
            {
                // The first tick fires at once, then every 100 ms, the interval the step in
                // SetExternalPumpTemperature is scaled to. The null check keeps a second timer
                // from being started.
                temperatureTimer = new Timer(OnTemperatureTimerTick, null, 0, 100);
            }
        }

        /// <summary>
        /// Releases the temperature timer.
        /// </summary>
        private void ReleaseTemperatureTimer()
        {
            if (temperatureTimer != null)
            {
                temperatureTimer.Dispose();
                temperatureTimer = null;
            }
        }

        /// <summary>
        /// Called when [temperature timer tick].
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void OnTemperatureTimerTick(object sender)
        {
            try
            {
                // Until the first SetExternalPumpTemperature call the temperature stays at the
                // sentinel, so ticks send nothing.
                if (temperature > float.MinValue)
                {
                    temperature += step;
                    // The clamp keeps the ramp from overshooting the target; with a step of zero
                    // the else branch just holds the value at temperatureTo.
                    if (step > 0)
                    {
                        temperature = (temperature < temperatureTo) ? temperature : temperatureTo;
                    }
                    else
                    {
                        temperature = (temperature > temperatureTo) ? temperature : temperatureTo;
                    }

                    InternalUpdateTemperature(temperature);
                }
            }
            catch (Exception ex)
            {
                // IOException is left out of the log, so a device that cannot be reached does not
                // write an error every 100 ms; the exception is swallowed either way.
                if (!(ex is IOException))
                {
                    logger.Error(ex);
                }
            }
        }

        /// <summary>
        /// Internals the update temperature.
        /// </summary>
        /// <param name="temperature">The temperature.</param>
        protected virtual void InternalUpdateTemperature(float temperature)
        {
            UpdateTemperature(temperature, settingsCache.PumpMode);
        }

        /// <summary>
        /// Updates the temperature.
        /// </summary>
        /// <param name="temperature">The temperature.</param>
        /// <param name="mode">The mode.</param>
        protected void UpdateTemperature(float temperature, PumpMode mode)
        {
            // In direct mode the temperature is not written; the timer is also released when that
            // mode is set.
            if (LedControllerMode == PlatinumDeviceLedControllerMode.Hardware)
            {
                OutgoingPumpFanSettings settings = new OutgoingPumpFanSettings(OutgoingSettingsType.Pump);
                settings.PumpMode = (PumpMode)mode;
                settings.PumpExternalTemperature = temperature;
                settingsCache.Cache(settings);
                // Sequence id 0 is passed instead of one from StartSequence, so this write runs
                // outside any atomic sequence.
                processor.SetFanAndPumpSettings(settings, 0);
            }
        }

        /// <summary>
        /// Sets the direct led enable.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <param name="brightness">The brightness.</param>
        /// <param name="differentCount">if set to <c>true</c> [different count].</param>
        /// <param name="atomicId">The atomic identifier.</param>
        public void SetDirectLedEnable(bool enable, byte brightness, bool differentCount, int atomicId)
        {
            processor.SetDirectLedMode(enable, brightness, differentCount, atomicId);
            enabled = enable;
        }

        /// <summary>
        /// Sets all leds.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        public void SetAllLeds(RgbColor color, int atomicId)
        {
            // All indexes from 0 up to MaxLedCount point at palette entry 0, and that entry holds
            // the one colour.
            OutgoingLedPaletteIndexSettings settings1 = new OutgoingLedPaletteIndexSettings(0, (byte)DirectLedSettingsFactory.MaxLedCount);
            OutgoingLedPaletteColorSettings settings2 = DirectLedSettingsFactory.GetPalette(new RgbColor[] { color });

            processor.SetLedPaletteIndexSettings(settings1, atomicId);
            processor.SetLedPaletteColorSettings(settings2, atomicId);
        }

        /// <summary>
        /// Handles the direct led frame.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        public void HandleDirectLedFrame(byte[] bytes)
        {
            LedControllerMode = PlatinumDeviceLedControllerMode.Direct;
            int atomicId = processor.StartSequence();
            try
            {
                int offset = 0;
                // A frame starts with an 8-byte tick stamp, followed by 3 bytes per LED; Fill
                // assumes this layout.
                long ticks = BitConverter.ToInt64(bytes, 0);
                offset += sizeof(long);
                
				// Frames stamped at or before the current time are dropped, but the sequence is
				// still started and ended.
				if (ticks > DateTime.Now.Ticks)
                {
                    int currentSecond = DateTime.Now.Second;

                    // The count of frames seen in the past second is printed each time the second
                    // value changes.
                    if (second != currentSecond)
                    {
                        second = currentSecond;                        
                        Console.WriteLine(string.Concat("===>> ", GetType().Name, ": ", frames));
                        frames = 0;
                    }
                    frames++;

                    RgbColor[] colors = Fill(bytes, offset);
                    // Fill returns null when fewer than 3 bytes follow the stamp, so such a frame
                    // sends nothing.
                    if (colors != null && colors.Length > 0)
                    {
                        // DifferentCount means the LED count changed, so indexes go back to
                        // defaults before the palette is sent; Equals skips the palette
                        // write.
                        DirectLedCacheState ret = directLightCache.IsDifferent(colors);
                        SetDirectLedEnable(true, 100, ret == DirectLedCacheState.DifferentCount, atomicId);
                        if (ret == DirectLedCacheState.DifferentCount)
                        {
                            processor.ResetLedIndexesToDefaults(atomicId);
                        }

                        if (ret != DirectLedCacheState.Equals)
                        {
                            SetDirectLedPalette(colors, atomicId);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // After a failure both caches are cleared, so the next frame is sent in full, and
                // the exception is rethrown to the caller.
                ResetCache();
                throw;
            }
            finally
            {
                processor.EndSequence(atomicId);
            }
        }

        /// <summary>
        /// Resets the cache.
        /// </summary>
        public void ResetCache()
        {
            directLightCache.Clear();
            processor.ResetCommandsCache();
        }

        /// <summary>
        /// Resets the pump fan cache.
        /// </summary>
        public void ResetPumpFanCache()
        {
            // A fresh cache is set in place of the old one; a throttled write already running may
            // still be reading the old one.
            settingsCache = new PlatinumDeviceSettingsCache();
        }

        /// <summary>
        /// Sets the direct led indexes.
        /// </summary>
        /// <param name="colors">The colors.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        private void SetDirectLedIndexes(RgbColor[] colors, int atomicId)
        {
            OutgoingLedPaletteIndexSettings settings = DirectLedSettingsFactory.GetIndexes(colors.Length);
            processor.SetLedPaletteIndexSettings(settings, atomicId);
        }

        /// <summary>
        /// Sets the direct led palette.
        /// </summary>
        /// <param name="colors">The colors.</param>
        /// <param name="atomicId">The atomic identifier.</param>
        private void SetDirectLedPalette(RgbColor[] colors, int atomicId)
        {
            OutgoingLedPaletteColorSettings settings = DirectLedSettingsFactory.GetPalette(colors);
            processor.SetDirectLedPaletteColorSettings(settings, atomicId);
        }

        /// <summary>
        /// Fills the specified bytes.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <param name="offset">The offset.</param>
        /// <returns>Device color settings.</returns>
        private RgbColor[] Fill(byte[] bytes, int offset)
        {
            // Trailing bytes that do not make a whole colour are ignored; for example 8 + 10 bytes
            // gives 3 colours and drops the last byte.
            int count = (bytes.Length - offset) / 3;
            if (count > 0)
            {
                RgbColor[] colors = new RgbColor[count];
                
                int i = 0;
                int j = 0;
                for (; i < count; i++)
                {
                    // Each argument increments j in turn, so the three bytes of a colour are read
                    // in stream order.
                    colors[i] = new RgbColor(bytes[offset + j++], bytes[offset + j++], bytes[offset + j++]);
                }

                return colors;
            }

            return null;
        }

        /// <summary>
        /// Processors the efm8 reboot performed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RebootEventArgs"/> instance containing the event data.</param>
        private void ProcessorEFM8RebootPerformed(object sender, RebootEventArgs e)
        {
            // After a device reboot the caches are cleared and watchdog tracking is reset, and a
            // write is queued so the device gets its settings again.
            if (e.DeviceRebooted)
            {
                ResetCache();
                settingsCache.ResetWatchdogTracking();
                onFanPumpSettingsChanged.OnNext(null);
            }
        }

        #endregion
    }
}
