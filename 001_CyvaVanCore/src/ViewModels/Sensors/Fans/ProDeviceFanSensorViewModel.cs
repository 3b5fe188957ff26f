/*
 * Fan sensor for ProDevice controllers with group support, preset fan curves and visibility tied
 * to fan detection. The constructor reads the detection type once from app settings for this
 * instance key, and DetectionType can overwrite it later. SensorState starts as 4-pin until it is
 * set. IsVisible combines the parent's protocol level with those two values, and CanCopyToSensor
 * uses it so settings are copied only to visible ProDevice fans. Speed and chart ranges are fixed
 * at 0 to 4000, and percentage at 0 to 100.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
using System;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Module.ProDevices.Common.FanDevice;
using CyvaVan.Core.ViewModels.Sensors.Factories;


namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class ProDeviceFanSensorViewModel : ConfigurableFanSensorWithGroupViewModel<ProDeviceSensorID>, IProDeviceSensor
    {
        private ProDeviceFanDetectionType detectionType;
        /// <summary>
        /// Assumed to be 4-pin until a state is set, so a new sensor counts as neither unavailable
        /// nor detecting.
        /// </summary>
        private ProDeviceFanStateCode sensorState = ProDeviceFanStateCode.FAN_STATE_4PIN;


        public ProDeviceFanSensorViewModel(ProDeviceSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(sensorId, parent, sensorName, appCommonServices)
        {
            this.detectionType = appCommonServices.AppSettings.GetProDeviceFanDetectionTypeSettings(InstanceKey).Type;
        }

        public override FanChartSensorPointsCollection DialogPointsCollection
        {
            get
            {
                // Preset modes build a fresh collection from the matching preset points on every
                // read. Custom returns the existing custom collection, and any other mode yields
                // null.
                switch (this.DialogFanMode)
                {
                    case ConfigurableFanMode.FanModeDefault:
                        return new FanChartSensorPointsCollection(ProFanDeviceCoolerPoints.Default, this);
                    case ConfigurableFanMode.FanModeQuiet:
                        return new FanChartSensorPointsCollection(ProFanDeviceCoolerPoints.Quiet, this);
                    case ConfigurableFanMode.FanModeBalanced:
                        return new FanChartSensorPointsCollection(ProFanDeviceCoolerPoints.Balanced, this);
                    case ConfigurableFanMode.FanModePerformance:
                        return new FanChartSensorPointsCollection(ProFanDeviceCoolerPoints.Performance, this);
                    case ConfigurableFanMode.FanModeCustom:
                        return this.CustomModePointsCollection;
                }

                return null;
            }
        }

        public override CoolerCustomModeSettings CustomModeSettings
        {
            get
            {
                // Falls back to settings built from the preset custom points when none are stored
                // for this fan.
                var customModeSettings = this.CurrentFanSettings.CustomModeSettings;
                return customModeSettings ?? CoolerCustomModeSettings.CreateFromSetPoints(ProFanDeviceCoolerPoints.Custom);
            }
        }

        public override GroupSupportType GroupSupportType => GroupSupportType.ReadWrite;

        public override int MaxPercentage
        {
            get { return 100; }
        }

        public override int MinPercentage
        {
            get { return 0; }
        }

        public override int MaxSpeed
        {
            get { return 4000; }
        }

        public override int MinSpeed
        {
            get { return 0; }
        }

        public override int MaxChartValue
        {
            get { return 4000; }
        }

        public override int MinChartValue
        {
            get { return 0; }
        }

        public override CopyConfigurationMode CopyConfigurationMode
        {
            get { return CopyConfigurationMode.CustomProfiles; }
        }

        protected override FanPumpType FanPumpType => FanPumpType.BarbudaFan;

        public ProDeviceFanDetectionType DetectionType
        {
            get
            {
                return this.detectionType;
            }
            set
            {
                this.Set(ref this.detectionType, value);
            }
        }

        public ProDeviceFanStateCode SensorState
        {
            get
            {
                return this.sensorState;
            }
            set
            {
                this.Set(ref this.sensorState, value);
            }
        }

        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            // The target must also be visible, so this check rejects a hidden fan, such as a
            // disconnected one.
            return device is ProDeviceFanSensorViewModel && ((ProDeviceFanSensorViewModel)device).IsVisible;
        }

        public override ISensorViewModel GetDefaultGroup()
        {
            return this.GetCpuTemp();
        }

        public override bool IsVisible
        {
            get
            {
                // Example: if the parent's protocol is below FanDetectionProtocolLevel, the fan is
                // always visible. At or above that level, a Disconnected detection type or an
                // Unavailable or Detecting state hides it. A parent that is not a
                // ProDeviceDeviceViewModel always hides the fan.
                return ParentDevice is ProDeviceDeviceViewModel &&
                            (((ProDeviceDeviceViewModel)ParentDevice).Protocol < ProDeviceProtocolHelper.FanDetectionProtocolLevel ||
                                    (!this.IsDisconnected && !this.IsUnavailable && !this.IsDetecting));
            }
        }

        public Boolean IsDisconnected
        {
            get
            {
                return this.DetectionType == ProDeviceFanDetectionType.Disconnected;
            }
        }

        public Boolean IsUnavailable
        {
            get
            {
                return this.SensorState == ProDeviceFanStateCode.FAN_STATE_UNAVAILABLE;
            }
        }

        public Boolean IsDetecting
        {
            get
            {
                return this.SensorState == ProDeviceFanStateCode.FAN_STATE_DETECTING;
            }
        }
    }
}
