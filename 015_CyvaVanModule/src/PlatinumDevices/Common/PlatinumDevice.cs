/*
 * Abstract base for a cooling device reached over HID. It owns a data processor that opens and
 * closes numbered command sequences, and a helper that reads status and applies fan, pump and LED
 * changes. Each public operation that touches the device first checks the disposed and
 * firmware-update flags and returns early if either is set. PrepareForUpdate returns a sequence id
 * that stays open until the caller passes it to EndSequence, with PostUpdate in between.
 * OnFirmwareUpdateBegin and OnFirmwareUpdateEnd bracket a firmware update, and the end call resets
 * the helper's cache. A pump temperature cached from status can stand in when a caller sends no
 * external reading.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using HidSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    internal abstract partial class PlatinumDevice : IPlatinumDevice
    {
        protected const byte MaxFanPwm = 100;

        // init with constructor
        protected readonly HidDevice hidDevice;
        protected readonly DeviceCommunicationDataFactory dataFactory;
        protected readonly PlatinumDeviceDataHelper dataHelper;
        protected readonly PlatinumDeviceDataProcessor processor;

        /// <summary>
        /// Set by Dispose and never cleared; the guarded methods return early once it is true.
        /// </summary>
        protected bool isDisposed;
        /// <summary>
        /// Raised by OnFirmwareUpdateBegin and cleared by OnFirmwareUpdateEnd, so status reads, LED
        /// and fan writes and external temperatures are skipped during flashing.
        /// </summary>
        protected bool isInFirmwareUpdate;
        /// <summary>
        /// Stays 0 until CacheInternalState sees at least one pump entry, and is what
        /// GetLiquidTemperature returns when no external reading is sent.
        /// </summary>
        protected float internalLiquidTemperature;

        public abstract ILedSettingsFactory getLedSettingsFactory();

        public abstract void ProcessControlData(DeviceCommunicationData communicationData, IPlatinumDeviceProvider devicesProvider);

        public PlatinumDevice(DeviceInstance deviceInstance, HidDevice hidDevice, PlatinumDeviceDataProcessor processor, PlatinumDeviceDataHelper helper)
        {
            // InstanceKey must be assigned before the data factory is built, because the factory
            // is constructed from it.
            InstanceKey = deviceInstance;
            this.hidDevice = hidDevice;
            dataFactory = new DeviceCommunicationDataFactory(InstanceKey, PlatinumDevicePathTokenParser.Instance);

            this.processor = processor;
            dataHelper = helper;
        }

        public DeviceInstance InstanceKey { get; protected set; }

        public void Dispose()
        {
            // The flag is raised before teardown, so guarded calls that arrive later return early
            // instead of reaching the disposed helper or processor.
            isDisposed = true;
            dataHelper.Dispose();
            processor.Dispose();
        }

        public virtual async Task Accept(ISensorVisitor visitor)
        {
            if (isDisposed || isInFirmwareUpdate)
            {
                await CompletedTask.Empty;
                return;
            }
           
            try
            {
                // Reads the current status, turns it into device data and hands it to the visitor.
                // Any exception propagates before tracking values are updated, so they only move
                // after a successful visit.
                visitor.Visit(GetDeviceData(dataHelper.ReadDeviceStatus()).ToArray());
            }
            catch (Exception)
            {
                throw;
            }
            UpdateTrackingValues();
        }

        protected IEnumerable<T> GetEnumValues<T>(int count)
        {
            return EnumsUtil.GetAllValuesEnum<T>().Take(count);
        }

        private void UpdateTrackingValues()
        {
            if (isDisposed || isInFirmwareUpdate)
            {
                return;
            }
            dataHelper.UpdateTrackingValues();
        }

        public void OnFirmwareUpdateBegin()
        {
            this.isInFirmwareUpdate = true;
            // Opens a sequence only to clear the hardware LED settings before flashing, and ends
            // it straight away.
            int sequence = processor.StartSequence();
            processor.ClearHardwareLedSettings(sequence);
            processor.EndSequence(sequence);
        }

        public void OnFirmwareUpdateEnd()
        {
            this.isInFirmwareUpdate = false;
            dataHelper.ResetCache();
        }

        public virtual int PrepareForUpdate()
        {
            // The sequence is returned still open; the caller closes it through EndSequence after
            // PostUpdate.
            int sequence = processor.StartSequence();
            // Failures of both steps are swallowed, so preparation always returns the sequence id.
            try
            {
                processor.ClearHardwareLedSettings(sequence);
            }
            catch
            { }
            try
            {
                processor.FlushAndReadBuffers();
            }
            catch
            { }
            return sequence;
        }

        public virtual void PostUpdate(int atomicId)
        { }

        public void EndSequence(int atomicId)
        {
            processor.EndSequence(atomicId);
        }

        public void SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            if (isDisposed || isInFirmwareUpdate)
            {
                return;
            }
            int sequence = processor.StartSequence();
            try
            {
                // Direct LED control is switched on in the same sequence before the colour is
                // written. The finally block closes the sequence even if either write throws.
                dataHelper.SetDirectLedEnable(true, 100, true, sequence);
                dataHelper.SetAllLeds(color, sequence);
            }
            finally
            {
                processor.EndSequence(sequence);
            }
        }

        public void SetAllFans100Percents()
        {
            if (isDisposed || isInFirmwareUpdate)
            {
                return;
            }

            // Takes the first two fan channel values that EnumsUtil returns and sets each to fixed
            // PWM 100, the same value as MaxFanPwm. It then puts the pump in performance mode.
            foreach (PlatinumDeviceFanIndexType channelEnum in GetEnumValues<PlatinumDeviceFanIndexType>(2))
            {
                dataHelper.SetFanMode(channelEnum, FanMode.FixedPWM, 100, 0);
            }

            dataHelper.SetPumpMode(PlatinumDevicePumpMode.Performance);
        }

        public void ProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            if (isDisposed || isInFirmwareUpdate)
            {
                return;
            }
            // Data layout used here and below: index 0 holds the fan number (Fan case only), index
            // 1 the external flag, and index 2 the external temperature.
            float liquidTemperature = GetLiquidTemperature(data);
            ExternalTemperatureSetting externalTemperatureType =
                PlatinumDevicePathTokenParser.Instance.GetEnumValue<ExternalTemperatureSetting>(data.DevicePathToken);
            // The path token picks the target. Fan sets that fan's external temperature, Led sets
            // the pump's external temperature, and any other value is ignored.
            switch (externalTemperatureType)
            {
                case ExternalTemperatureSetting.Fan:
                    {
                        FanIndexType fanNumb = (FanIndexType)data.Data[0];
                        dataHelper.SetExternalFanTemperature(fanNumb, liquidTemperature);
                    }
                    break;
                case ExternalTemperatureSetting.Led:
                    {
                        dataHelper.SetExternalPumpTemperature(liquidTemperature);
                    }
                    break;
                default:
                    {
                        return;
                    }
            }
        }

        protected virtual void CacheInternalState(IncomingStateSettings settings)
        {
            // An empty pump list leaves the previously cached temperature in place.
            if (settings.PumpSettings.Count > 0)
            {
                internalLiquidTemperature = settings.PumpSettings[0].Temperature;
            }
        }
        private float GetLiquidTemperature(DeviceCommunicationData data)
        {
            // Example: if Data[1] converts to false, the result is the cached internal temperature
            // and Data[2] is not read. If it converts to true, Data[2] is returned as a float.
            bool isExternal = Convert.ToBoolean(data.Data[1]);
            if (isExternal)
            {
                return Convert.ToSingle(data.Data[2]);
            }
            return internalLiquidTemperature;
        }
    }
}
