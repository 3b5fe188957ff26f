/*
 * Gives the H150i XT cooler a variable-speed pump mode that is kept entirely on the host side.
 * Selecting it enables a state holder. From then on, each status read may turn the current CPU
 * load into a concrete pump mode, which is sent only if it differs from the mode the device last
 * reported or was last given. Nullable fields remember the device's mode, the start mode captured
 * at the first status read after construction or PostUpdate, and the last explicitly chosen mode.
 * Storing in EEPROM with variable speed on sends the start mode before the store.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumCooler.Led;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Tamriel.Common;
using CyvaVan.Module.PlatinumDevices.Tamriel.Led;
using CyvaVan.Module.PlatinumDevices.PlatinumCooler;
using CyvaVan.Module.PlatinumDevices.PlatinumXTH150iCooler;

namespace CyvaVan.Module.PlatinumDevices.Tamriel.TamrielH150iCooler
{
    /// <summary>
    /// Represents a Elmetec AIO device with key 'TamrielH150i'
    /// </summary>
    internal class TamrielH150iCoolerDevice : H150iXTCoolerDevice
    {
        /// <summary>
        /// Enabled flag plus readiness check that gate every variable-speed switch.
        /// </summary>
        protected PumpVariableSpeedStateHolder variableSpeedController;
        /// <summary>
        /// Pump mode believed to be on the device. It is set from each status read and after each
        /// variable-speed send.
        /// </summary>
        protected PlatinumDevicePumpMode? pumpModeInDevice;
        /// <summary>
        /// Captured once per cycle and reset by PostUpdate. StoreInEEPROM sends it back while
        /// variable speed is enabled.
        /// </summary>
        protected PlatinumDevicePumpMode? pumpModeOnStart;
        /// <summary>
        /// Last mode set explicitly other than VariableSpeed, and null if none has been set.
        /// </summary>
        protected PlatinumDevicePumpMode? pumpModeOnDemand;

        private CoolingLogger logger;

        public TamrielH150iCoolerDevice(DeviceInstance deviceInstance, HidSharp.HidDevice hidDevice, PlatinumCoolerDataProcessor processor, PlatinumDeviceDataHelper helper)
            : base(deviceInstance, hidDevice, processor, helper)
        {
            this.variableSpeedController = new PumpVariableSpeedStateHolder();

            this.logger = new CoolingLogger(this.InstanceKey);
        }

        /// <summary>
        /// Hides the base Create so the device is built with an H150iXT data processor and a
        /// PlatinumCooler data helper wrapping it.
        /// </summary>
        public static new TamrielH150iCoolerDevice Create(DeviceInstance deviceInstance, HidSharp.HidDevice hidDevice)
        {
            var processor = new H150iXTCoolerDataProcessor(deviceInstance, hidDevice);
            var dataHelper = new PlatinumCoolerDataHelper(processor, deviceInstance);

            return new TamrielH150iCoolerDevice(deviceInstance, hidDevice, processor, dataHelper);
        }

        protected override void CacheInternalState(IncomingStateSettings settings)
        {
            base.CacheInternalState(settings);

            // Only pump slot 0 is considered. An empty list leaves every cached mode unchanged.
            if (settings.PumpSettings.Count > 0)
            {
                this.pumpModeInDevice = (PlatinumDevicePumpMode)settings.PumpSettings[0].Mode;

                // The start mode is set only while it is null, so switches made later by variable
                // speed never replace it.
                if (!this.pumpModeOnStart.HasValue)
                {
                    this.pumpModeOnStart = this.pumpModeInDevice;
                }
            }

            // Each status refresh re-evaluates variable speed, including when no pump settings
            // arrived.
            this.SetVariableSpeed();
        }

        internal override void SetPumpMode(PlatinumDevicePumpMode value)
        {
            // VariableSpeed only enables the holder and attempts a switch at once, and it is never
            // sent to the base. Any other value is written, stored as the on-demand mode, and
            // disables variable switching.
            if (value == PlatinumDevicePumpMode.VariableSpeed)
            {
                this.variableSpeedController.Enable();

                this.SetVariableSpeed();
            }
            else
            {
                base.SetPumpMode(value);

                this.pumpModeOnDemand = value;

                this.variableSpeedController.Disable();
            }
        }

        protected virtual void SetVariableSpeed()
        {
            if (this.variableSpeedController.IsEnabled
                && this.variableSpeedController.IsReady())
            {
                int cpuLoad = CpuLoadProvider.GetCpuLoad();

                // When the load reads -1, nothing is sent and the timestamp is left unchanged.
                if (cpuLoad != -1)
                {
                    var newPumpMode = PumpVariableSpeedStateHolder.GetModeByCpuLoad(cpuLoad);

                    // No write happens when the mapped mode equals pumpModeInDevice, but
                    // SetTimestamp still runs below.
                    if (newPumpMode != this.pumpModeInDevice)
                    {
                        // Calls the base rather than this class's override, which would treat the
                        // mode as on-demand and switch variable speed off.
                        base.SetPumpMode(newPumpMode);

                        this.pumpModeInDevice = newPumpMode;

                        this.logger.Info("Variable speed: CPU Load = {0}%, Switching to '{1}' pump mode", cpuLoad, newPumpMode);
                    }

                    this.variableSpeedController.SetTimestamp();
                }
            }
        }

        internal override void StoreInEEPROM()
        {
            // While variable speed is on, the captured start mode, when present, is sent before
            // storing. Otherwise the start mode takes the on-demand value, which may be null.
            if (this.variableSpeedController.IsEnabled)
            {
                if (this.pumpModeOnStart.HasValue)
                {
                    this.logger.Info("Variable speed: Restoring previous '{0}' pump mode", this.pumpModeOnStart.Value);

                    base.SetPumpMode(this.pumpModeOnStart.Value);
                }
            }
            else
            {
                this.pumpModeOnStart = this.pumpModeOnDemand;
            }

            base.StoreInEEPROM();
        }

        public override void PostUpdate(int atomicId)
        {
            base.PostUpdate(atomicId);

            // Nulling the start mode after the base update lets the next status read capture it
            // again.
            this.pumpModeOnStart = null;
        }
        
        /// <summary>
        /// Returns the factory that adds ColorWarp to the base hardware effects.
        /// </summary>
        public override ILedSettingsFactory getLedSettingsFactory()
        {
            return new TamrielHardwareLedSettingsFactory();
        }
    }
}
