/*
 * Drives an on-screen mimic of a device's two LED channels. It builds a
 * ProDeviceColorEffectsController whose frames go to a caller-supplied callback, but only when
 * mimic animation is enabled in settings. Start defers the actual setup by a short one-shot timer.
 * Setup feeds both channels' group settings into the controller and, for groups in External mode,
 * pushes sensor temperatures once a second. A separate four-second turn-off timer clears the
 * container's dirty flag and may shut the animation down. Stop and Dispose release every timer and
 * the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.LedEffects.ProDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.BarbudaAntigua;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Antigua;
using CyvaVan.Core.ViewModels.Sensors;

namespace CyvaVan.Core.ViewModels.ProDevices
{
    public class ProDevicesUILedEffectController : IDisposable
    {
        protected readonly IAppCommonServices services;
        protected readonly BarbudaAntiguaLedDeviceViewModelBase container;

        /// <summary>
        /// Created lazily in Start and set back to null whenever it is released, so a later Start
        /// builds a new one and subscribes the callback again.
        /// </summary>
        protected ProDeviceColorEffectsController effectsController;

        /// <summary>
        /// All three timers are DispatcherTimers, so their ticks run on the dispatcher thread that
        /// created them.
        /// </summary>
        protected DispatcherTimer setupTimer;
        protected DispatcherTimer turnOffTimer;
        protected DispatcherTimer temperatureTimer;
        
        public ProDevicesUILedEffectController(BarbudaAntiguaLedDeviceViewModelBase container, IAppCommonServices services)
        {
            this.services = services;
            this.container = container;
        }

        public void Dispose()
        {
            Stop();
        }

        public void Start(Action<ProDeviceColorEffectFrame> frameCallback)
        {
            // When mimic animation is disabled, nothing is created and no frames are ever
            // delivered.
            if (services.AppSettings.ClinkSettings.EnableMimicAnimation)
            {
                // The callback is subscribed only when the controller is created; calling Start
                // again with a different callback while the controller exists keeps the first one.
                if (effectsController == null)
                {
                    effectsController = new ProDeviceColorEffectsController();
                    effectsController.OnNextFrame.Subscribe(
                     frameCallback
                    );
                }

                // Setup runs from the timer tick about 50 ms later rather than inline.
                ScheduleSetupTimer();
            }            
        }

        /// <summary>
        /// Any exception tears down the controller and temperature timer, leaving the animation off
        /// until Start is called again.
        /// </summary>
        private void Setup()
        {
            try
            {
                // Both channels pass through FixHorizontalDirections before being handed to the
                // effects controller.
                var channel1Groups = FixHorizontalDirections(container.Led1.GetNativeLedStripGroups());
                var channel2Groups = FixHorizontalDirections(container.Led2.GetNativeLedStripGroups());

                // The (byte) cast keeps only the low 8 bits of the brightness in an unchecked
                // context.
                var channel1Settings = new ProDeviceChannelColorSettings(channel1Groups, container.Led1.DialogLedStripMode, (byte)container.Led1.DialogBrightness);
                var channel2Settings = new ProDeviceChannelColorSettings(channel2Groups, container.Led2.DialogLedStripMode, (byte)container.Led2.DialogBrightness);

                effectsController.Setup(channel1Settings, channel2Settings);
                effectsController.Resume();
            
                // Temperature polling starts only if at least one group on either channel is in
                // External mode; the immediate update avoids waiting a full second for the first
                // value.
                if (channel1Groups.Any(g => g.Mode == LedStripGroupMode.External) ||
                    channel2Groups.Any(g => g.Mode == LedStripGroupMode.External))
                {                        
                    UpdateExternalTemperature();
                    SetupTemperatureTimer();
                }

            }
            catch (Exception)
            {
                // Release order matches StopEffectController: the timer is stopped before the
                // controller it feeds is disposed.
                ReleaseTemperatureTimer();
                ReleaseEffectController();
            }
        }

        /// <summary>
        /// Returns a new list; groups whose direction is horizontal are replaced by copies with a
        /// vertical direction, and all other groups are passed through as the same instances.
        /// </summary>
        private List<LedStripGroup> FixHorizontalDirections(List<LedStripGroup> source)
        {
            var result = new List<LedStripGroup>();
            foreach (var ledStripGroup in source)
            {
                if (ledStripGroup.Direction.IsHorizontal())
                {                    
                    // The copy carries every property over unchanged except Direction: a group
                    // whose direction is BottomToTop or TopToBottom gets BottomToTop, and any
                    // other gets TopToBottom.
                    result.Add(new LedStripGroup()
                    {
                        ColorFirst = ledStripGroup.ColorFirst,
                        ColorSecond = ledStripGroup.ColorSecond,
                        ColorThird = ledStripGroup.ColorThird,
                        ColorType = ledStripGroup.ColorType,
                        Direction = ledStripGroup.Direction == LedStripGroupDirection.BottomToTop || ledStripGroup.Direction == LedStripGroupDirection.TopToBottom ?
                            LedStripGroupDirection.BottomToTop : LedStripGroupDirection.TopToBottom,
                        GroupId = ledStripGroup.GroupId,
                        Length = ledStripGroup.Length,
                        Mode = ledStripGroup.Mode,
                        Speed = ledStripGroup.Speed,
                        TempFirst = ledStripGroup.TempFirst,
                        TempSecond = ledStripGroup.TempSecond,
                        TempThird = ledStripGroup.TempThird,
                        TempId = ledStripGroup.TempId,
                        Type = ledStripGroup.Type,
                    });
                }
                else
                {
                    result.Add(ledStripGroup);
                }
            }
            return result;
        }

        /// <summary>
        /// Timers are released before the controller so none of them ticks again after it is
        /// disposed.
        /// </summary>
        public void Stop()
        {
            ReleaseSetupTimer();
            ReleaseTemperatureTimer();
            ReleaseTurnOffTimer();
            ReleaseEffectController();
        }

        private void ReleaseEffectController()
        {
            if (effectsController != null)
            {
                effectsController.Dispose();
                effectsController = null;
            }
        }

        #region Timer

        /// <summary>
        /// Any pending setup timer is stopped first, so repeated Start calls lead to a single Setup
        /// after the last call.
        /// </summary>
        public void ScheduleSetupTimer()
        {

            if (setupTimer != null)
            {
                ReleaseSetupTimer(setupTimer);
            }
            setupTimer = new DispatcherTimer();
            setupTimer.Interval = TimeSpan.FromMilliseconds(50);
            setupTimer.Tick += OnSetupTimerTick;
            setupTimer.Start();
        }

        public void ReleaseSetupTimer()
        {
            ReleaseSetupTimer(setupTimer);
        }

        /// <summary>
        /// Stops the given timer and detaches OnSetupTimerTick from it.
        /// </summary>
        public void ReleaseSetupTimer(DispatcherTimer timer)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= OnSetupTimerTick;
                timer = null;
            }
        }


        /// <summary>
        /// One-shot behaviour: the firing timer is stopped before Setup runs, so Setup happens once
        /// per schedule.
        /// </summary>
        private void OnSetupTimerTick(object sender, EventArgs e)
        {
            ReleaseSetupTimer(sender as DispatcherTimer);

            Setup();
        }

        #endregion  

        #region Turn off

        /// <summary>
        /// One-shot four-second delay; each call creates and starts a new timer and stores it in
        /// turnOffTimer.
        /// </summary>
        public void SetupTurnOffTimer()
        {
            turnOffTimer = new DispatcherTimer();
            turnOffTimer.Interval = TimeSpan.FromSeconds(4);
            turnOffTimer.Tick += OnTurnOffTimerTick;
            turnOffTimer.Start();
        }

        public void ReleaseTurnOffTimer()
        {
            ReleaseTurnOffTimer(turnOffTimer);
        }

        public void ReleaseTurnOffTimer(DispatcherTimer timer)
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= OnTurnOffTimerTick;
                timer = null;
            }
        }


        /// <summary>
        /// After the delay the container is marked clean, and the animation is stopped only if
        /// every playback mode is Software; an empty PlaybackModes list also counts as all
        /// Software.
        /// </summary>
        private void OnTurnOffTimerTick(object sender, EventArgs e)
        {
            ReleaseTurnOffTimer(sender as DispatcherTimer);
            container.IsDirty = false;
            if (container.PlaybackModes.All(m => m == ProDevicePlaybackMode.Software))
            {
                StopEffectController();
            }
        }

        #endregion

        private void StopEffectController()
        {
            ReleaseTemperatureTimer();
            ReleaseEffectController();
        }

        #region Temperature

        /// <summary>
        /// The null check stops repeated Setup calls from stacking several one-second timers.
        /// </summary>
        private void SetupTemperatureTimer()
        {
            if (temperatureTimer == null)
            {
                temperatureTimer = new DispatcherTimer();
                temperatureTimer.Interval = TimeSpan.FromSeconds(1);
                temperatureTimer.Tick += OnTemperatureTimerTick;
                temperatureTimer.Start();
            }
        }

        private void ReleaseTemperatureTimer()
        {
            if (temperatureTimer != null)
            {
                temperatureTimer.Stop();
                temperatureTimer.Tick -= OnTemperatureTimerTick;
                temperatureTimer = null;
            }
        }

        private void OnTemperatureTimerTick(object sender, EventArgs e)
        {
            UpdateExternalTemperature();
        }

        /// <summary>
        /// Does nothing if the controller has been released, so a late timer tick cannot reach a
        /// disposed controller.
        /// </summary>
        private void UpdateExternalTemperature()
        {
            if (effectsController != null)
            {
                // Temperatures are sent only for devices whose protocol is VerP03 or later.
                if (container.Protocol >= ProDeviceProtocol.VerP03)
                {
                    UpdateExternalTemperature(container.Led1);
                    UpdateExternalTemperature(container.Led2);
                }
            }
        }

        private void UpdateExternalTemperature(LedStripSensorViewModelBase ledStrip)
        {
            foreach (var group in ledStrip.DialogLedStripGroups)
            {
                UpdateExternalTemperature(group);
            }
        }

        /// <summary>
        /// Only groups in External mode that have a linked DialogGroup are updated.
        /// </summary>
        private void UpdateExternalTemperature(LedStripGroupViewModel ledGroup)
        {
            if (ledGroup.DialogLedStripGroupMode == LedStripGroupMode.External && ledGroup.DialogGroup != null)
            {
                // The matching temperature sensor is looked up in the global sensor pool by the
                // linked group's InstanceKey; if none matches, this group is skipped for this
                // tick.
                var Current = SensorViewModelPool.Instance.Sensors.Data.OfType<TemperatureSensorViewModel>().FirstOrDefault(s => s.InstanceKey.Equals(ledGroup.DialogGroup.InstanceKey));
                if (Current != null)
                {
                    // The parent strip's Index is narrowed to byte and cast to the strip index
                    // enum, and the value is passed along with the group's DialogIndex.
                    effectsController.UpdateTemperature((ProDeviceLedStripIndexType)(byte)ledGroup.ParentViewModel.Index, ledGroup.DialogIndex, Current.Value);
                }
            }
        }
        #endregion
    }
}
