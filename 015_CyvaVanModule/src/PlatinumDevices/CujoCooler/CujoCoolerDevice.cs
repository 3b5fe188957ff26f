using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.DataSerialization.PlatinumDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Enums;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware;
using HidSharp;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler
{
    /// <summary>
    /// The cooler with a CPU and a GPU loop (PID 0c14). Its status carries the CPU and GPU liquid
    /// temperatures as two pumps and one fan; from them it tells the cooling mode (GPU loop on
    /// liquid or air, or failed), which selects the default curves kept per CPU/GPU pair.
    /// </summary>
    internal class CujoCoolerDevice : PlatinumDevice
    {
        public static CujoCoolerDevice Create(DeviceInstance deviceInstance, HidDevice hidDevice)
        {
            var processor = new CujoCoolerDataProcessor(deviceInstance, hidDevice);
            var helper = new CujoCoolerDataHelper(processor, deviceInstance);

            return new CujoCoolerDevice(deviceInstance, hidDevice, processor, helper);
        }

        public CujoCoolerDevice(DeviceInstance deviceInstance, HidDevice hidDevice, CujoCoolerDataProcessor processor, CujoCoolerDataHelper helper)
            : base(deviceInstance, hidDevice, processor, helper)
        {
        }

        public CujoCoolerDataHelper DataHelper
        {
            get
            {
                return dataHelper as CujoCoolerDataHelper;
            }
        }

        public CujoCoolerDataProcessor Processor
        {
            get
            {
                return processor as CujoCoolerDataProcessor;
            }
        }

        protected override void CacheInternalState(IncomingStateSettings settings)
        {
            base.CacheInternalState(settings);
            DataHelper.FillAttributes(settings);
        }

        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IncomingStateSettings settings)
        {
            foreach (var data in base.GetDeviceData(settings))
                yield return data;

            if (settings != null)
            {
                // The default curves are checked once the cooling mode is known from a status.
                if (!DataHelper.IsDefaultCurveInitialized)
                {
                    DataHelper.VerifyDefaultCurve();
                }

                yield return dataFactory.CreateData(DataHelper.CoolerMode.ToDeviceGPUStatus(), PlatinumDeviceSensorType.CujoGPUStatus);
                yield return dataFactory.CreateData((byte)DataHelper.Model, PlatinumDeviceSensorType.Model);
            }
        }

        public override void ProcessControlData(DeviceCommunicationData communicationData, IPlatinumDeviceProvider devicesProvider)
        {
            if (isDisposed || isInFirmwareUpdate) return;

            var commandType = PlatinumDevicePathTokenParser.Instance.GetEnumValue<PlatinumDeviceCommandType>(communicationData.DevicePathToken);
            var value = communicationData.Data;

            switch (commandType)
            {
                case PlatinumDeviceCommandType.PumpChange:
                    DataHelper.SetPumpMode((PlatinumDevicePumpMode)value[0]);
                    break;

                case PlatinumDeviceCommandType.FanSafetyTable:
                    DataHelper.SetFanSafetyProfile(value[0], value[1], value[2], value[3]);
                    break;

                case PlatinumDeviceCommandType.CujoFanSafety:
                    // Any mode other than fixed or max: the fan follows the default curves of the
                    // current cooling mode.
                    DataHelper.SetDefaultFanMode((PlatinumDeviceFanIndexType)value[0]);
                    break;

                case PlatinumDeviceCommandType.FanFixedRpm:
                    DataHelper.SetFanMode((PlatinumDeviceFanIndexType)value[0], FanMode.FixedRPM, 0, BitConverter.ToUInt16(value, 1), false);
                    break;

                case PlatinumDeviceCommandType.FanFixed:
                    DataHelper.SetFanMode((PlatinumDeviceFanIndexType)value[0], FanMode.FixedPWM, value[1], 0, false);
                    break;

                case PlatinumDeviceCommandType.FanFixPWMWithFailsafe:
                    // The PWM is a floor: the curves of the current cooling mode raise it with the
                    // liquid temperatures (see CujoCoolerDataHelper.UpdateTrackingValues).
                    DataHelper.SetFanMode((PlatinumDeviceFanIndexType)value[0], FanMode.FixedPWMWithFallback, value[1], 0, true);
                    break;

                case PlatinumDeviceCommandType.FanMax:
                    DataHelper.SetFanMode((PlatinumDeviceFanIndexType)value[0], FanMode.FixedPWM, MaxFanPwm, 0, false);
                    break;

                case PlatinumDeviceCommandType.DirectLed:
                    DataHelper.HandleDirectLedFrame(value);
                    break;

                case PlatinumDeviceCommandType.HardwareLed:
                    var preferences = PlatinumDeviceLedPreferences.RestoreFromBytes(value);
                    DataHelper.SetHardwareLedEffect(getLedSettingsFactory(), preferences);
                    break;

                case PlatinumDeviceCommandType.StoreInEEPROM:
                    DataHelper.StoreInEEPROM();
                    break;

                case PlatinumDeviceCommandType.FanDefault:
                    // Restores the default curves and pump mode and stores them in the device.
                    DataHelper.StoreDefaultSettings();
                    break;

                default:
                    break;
            }
        }

        public override ILedSettingsFactory getLedSettingsFactory()
        {
            return new HardwareLedSettingsFactory();
        }

        public override void PostUpdate(int atomicId)
        {
            try
            {
                Processor.FlushAndReadBuffers();
            }
            catch { }

            DataHelper.ResetPumpFanCache();
            Processor.ReportFWVersionAfterUpdate(atomicId);

            // The update leaves the device without stored curves; the defaults of the current
            // cooling mode are written and saved.
            DataHelper.StoreDefaultSettings(atomicId);
        }
    }
}
