/*
 * Adds a variable-speed pump mode to the XT cooler, and that mode is never sent to the device
 * itself. Choosing it enables a state holder, and from then on each status read can map the
 * current CPU load to a concrete pump mode, which is sent only when it differs from the mode last
 * seen on the device. Three nullable fields track the mode reported by the device, the mode
 * captured at the first status read after construction or PostUpdate, and the last mode chosen
 * explicitly. When settings are stored in EEPROM with variable speed on, the captured start mode
 * is sent before the store.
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
using CyvaVan.Module.PlatinumDevices.PlatinumXTCooler;

namespace CyvaVan.Module.PlatinumDevices.Tamriel.TamrielCooler
{
    /// <summary>
    /// Represents a Elmetec AIO device with key 'Tamriel'
    /// </summary>
    internal class TamrielCoolerDevice : PlatinumXTCoolerDevice
    {
        /// <summary>
        /// Holds the variable-speed enabled flag and readiness check. SetVariableSpeed acts only
        /// when both pass.
        /// </summary>
        protected PumpVariableSpeedStateHolder variableSpeedController;
        /// <summary>
        /// Mode currently on the device. It is refreshed from each status read and also set
        /// whenever variable speed sends a new mode.
        /// </summary>
        protected PlatinumDevicePumpMode? pumpModeInDevice;
        /// <summary>
        /// Start mode: captured once, then kept until PostUpdate clears it. With variable speed
        /// off, StoreInEEPROM replaces it with the on-demand mode.
        /// </summary>
        protected PlatinumDevicePumpMode? pumpModeOnStart;
        /// <summary>
        /// Last non-variable mode set by a caller. It stays null until one is set.
        /// </summary>
        protected PlatinumDevicePumpMode? pumpModeOnDemand;

        private CoolingLogger logger;

        public TamrielCoolerDevice(DeviceInstance deviceInstance, HidSharp.HidDevice hidDevice, PlatinumCoolerDataProcessor processor, PlatinumDeviceDataHelper helper)
            : base(deviceInstance, hidDevice, processor, helper)
        {
            this.variableSpeedController = new PumpVariableSpeedStateHolder();

            this.logger = new CoolingLogger(this.InstanceKey);
        }

        /// <summary>
        /// Uses 'new' to hide the base Create, so this factory returns this type, built with a
        /// PlatinumCooler processor and its data helper.
        /// </summary>
        public static new TamrielCoolerDevice Create(DeviceInstance deviceInstance, HidSharp.HidDevice hidDevice)
        {
            var processor = new PlatinumCoolerDataProcessor(deviceInstance, hidDevice);
            var dataHelper = new PlatinumCoolerDataHelper(processor, deviceInstance);

            return new TamrielCoolerDevice(deviceInstance, hidDevice, processor, dataHelper);
        }

        protected override void CacheInternalState(IncomingStateSettings settings)
        {
            base.CacheInternalState(settings);

            // Only the first pump slot is read. With no pump settings, the cached modes stay as
            // they were.
            if (settings.PumpSettings.Count > 0)
            {
                this.pumpModeInDevice = (PlatinumDevicePumpMode)settings.PumpSettings[0].Mode;

                // Filled only when empty, so later status reads, including those after
                // variable-speed switches, do not overwrite the start mode.
                if (!this.pumpModeOnStart.HasValue)
                {
                    this.pumpModeOnStart = this.pumpModeInDevice;
                }
            }

            // Runs on every status read, even with no pump settings, so each refresh is a chance
            // to re-check CPU load.
            this.SetVariableSpeed();
        }

        internal override void SetPumpMode(PlatinumDevicePumpMode value)
        {
            // VariableSpeed is never passed to the base. It enables the holder and tries a switch
            // at once. Any other mode is sent, remembered as on-demand, and turns variable speed
            // off.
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

                // A load of -1 skips the whole round: no mode is sent and SetTimestamp is not
                // called.
                if (cpuLoad != -1)
                {
                    var newPumpMode = PumpVariableSpeedStateHolder.GetModeByCpuLoad(cpuLoad);

                    // Sends only on change. If the load maps to the mode already in
                    // pumpModeInDevice, nothing is written, but the timestamp is still set.
                    if (newPumpMode != this.pumpModeInDevice)
                    {
                        // Calls the base directly, because this class's SetPumpMode would record
                        // an on-demand mode and disable variable speed.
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
            // With variable speed on, the captured start mode, if any, is sent before the base
            // store. With it off, the start mode becomes the last on-demand mode, which may be
            // null.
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

            // Clears the start mode after the base update, so the next status read captures the
            // device's reported mode again.
            this.pumpModeOnStart = null;
        }

        public override ILedSettingsFactory getLedSettingsFactory()
        {
            return new TamrielHardwareLedSettingsFactory();
        }
    }
}
