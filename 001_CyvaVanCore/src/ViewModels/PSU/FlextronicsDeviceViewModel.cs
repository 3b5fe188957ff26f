/*
 * Drives a Flextronics power supply's pages from the device data stream and sends its control
 * messages. Incoming messages are filtered to this device and passed to `ProcessData`, which
 * parses the path token into a sensor kind and a page kind. It then writes the decoded value into
 * the main, output, or temperature and fan page. Input power is not shown as reported: it is
 * recomputed from a power curve each time total output power arrives. Over-current protection
 * pages are created lazily the first time their data arrives. The `Set...` methods build control
 * data through `reportsFactory` and send it through the same data service.
 */
namespace CyvaVan.Core.ViewModels.PSU
{
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.Zalvivo;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.Flextronics;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.PSU.OCPPages;
    using static CyvaVan.Common.DevicesDefinitions.Zalvivo.FlextronicsPageType;

    public sealed class FlextronicsDeviceViewModel : PSUDeviceViewModelBase
    {
        private readonly DeviceCommunicationDataFactory reportsFactory;
        private readonly IDisposable subscription;
        private readonly IAppCommonServices services;

        private readonly FlextronicsPathTokenParser tokenParser = FlextronicsPathTokenParser.Instance;

        /// <summary>
        /// Last `PowerIn` value reported by the device. It is used only as the fallback in
        /// `UpdatePowerIn` when interpolation gives about zero.
        /// </summary>
        private double measuredTotalPowerIn;
        /// <summary>
        /// Stays empty until a `FirmwareVersion` message arrives; until then the getter returns the
        /// base class value.
        /// </summary>
        private string firmwareVersion = string.Empty;

        public FlextronicsDeviceViewModel(DeviceInstance instance, IAppCommonServices appCommonServices)
            : base(instance, appCommonServices)
        {
            this.services = appCommonServices;
            this.reportsFactory = new DeviceCommunicationDataFactory(instance, FlextronicsPathTokenParser.Instance);
            this.subscription = this.services.DataService.Data.Where(this.IsThisDeviceData).Subscribe(this.ProcessData);
        }

        public override string FirmwareVersion =>
            string.IsNullOrEmpty(this.firmwareVersion) ? base.FirmwareVersion : this.firmwareVersion;

        /// <summary>
        /// The parameter is ignored. One control message is sent for each item built from the fan
        /// sensor's current settings.
        /// </summary>
        public override void UpdateFanState(object param = null)
        {
            foreach (var data in PSUCommunicationDataHelper.CreateFlextronicsFanCommunicationDataFromSettings(this.TempAndFanPage.FanSensor.CurrentFanSettings))
            {
                this.services.DataService.SendControlData(data);
            }
        }

        public override void ProcessData(DeviceCommunicationData data)
        {
            var sensorType = this.tokenParser.GetEnumValue<FlextronicsSensorType>(data.DevicePathToken);
            // The same token is parsed twice. Only the output-sensor cases use the page kind.
            var pageType = this.tokenParser.GetEnumValue<FlextronicsPageType>(data.DevicePathToken);

            switch (sensorType)
            {
                case FlextronicsSensorType.DeviceModel:
                    this.DeviceName = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
                    // The model name also selects the power curve in `UpdatePowerIn`, so curve
                    // lookup uses the empty or base name until this message arrives.
                    this.DeviceNameForSensorPrefix = this.DeviceName;
                    break;
                case FlextronicsSensorType.FirmwareVersion:
                    this.firmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
                    break;
                case FlextronicsSensorType.Temperature:
                    this.TempAndFanPage.TemperatureSensor.Value = ByteDataDeserializer.ConvertDoubleFromBytes(data.Data);
                    break;
                case FlextronicsSensorType.VoltageIn:
                    this.MainPage.VoltageSensor.Value = ByteDataDeserializer.ConvertDoubleFromBytes(data.Data);
                    break;
                case FlextronicsSensorType.PowerIn:
                    // Only stored, not shown. The displayed input power changes on the next
                    // `PowerOutTotal` message.
                    this.measuredTotalPowerIn = ByteDataDeserializer.ConvertDoubleFromBytes(data.Data);
                    break;
                case FlextronicsSensorType.PowerOutTotal:
                    this.MainPage.PowerOutSensor.Value = ByteDataDeserializer.ConvertDoubleFromBytes(data.Data);
                    // Must follow the assignment above, because the interpolation reads the new
                    // output power together with the last received input voltage.
                    this.UpdatePowerIn();
                    break;
                case FlextronicsSensorType.CurrentOut:
                    // Page kinds other than 12V, 5V and 3.3V get null from `GetOutputPage`, so
                    // their readings are dropped.
                    if (this.IsOutputPageSupported(pageType))
                    {
                        this.GetOutputPage(pageType).CurrentSensor.Value = ByteDataDeserializer.ConvertDoubleFromBytes(data.Data);
                    }

                    break;
                case FlextronicsSensorType.VoltageOut:
                    if (this.IsOutputPageSupported(pageType))
                    {
                        this.GetOutputPage(pageType).VoltageSensor.Value = ByteDataDeserializer.ConvertDoubleFromBytes(data.Data);
                    }

                    break;
                case FlextronicsSensorType.PowerOut:
                    if (this.IsOutputPageSupported(pageType))
                    {
                        this.GetOutputPage(pageType).PowerSensor.Value = ByteDataDeserializer.ConvertDoubleFromBytes(data.Data);
                    }

                    break;
                case FlextronicsSensorType.FanSpeed:
                    this.TempAndFanPage.FanSensor.Value = ByteDataDeserializer.ConvertDoubleFromBytes(data.Data);
                    break;
                case FlextronicsSensorType.Current12V:
                    FlextronicsOutput12VIndexType index = this.tokenParser.GetEnumValue<FlextronicsOutput12VIndexType>(data.DevicePathToken);
                    // The channel page for this output index is created on its first reading. It
                    // inherits its display state from the common over-current page if one exists.
                    var page = this.ChannelTiles.Data.OfType<FlextronicsOCPPageViewModel>().FirstOrDefault(p => p.OutputIndex == index);
                    if (page == null)
                    {
                        page = new FlextronicsOCPPageViewModel(this, index, this.services);
                        var oldPage = this.Tiles.Data.OfType<FlextronicsCommonOCPPageViewModel>().FirstOrDefault();
                        if (oldPage != null)
                        {
                            page.DisplayEnabled = oldPage.OCPEnabled;
                        }

                        this.ChannelTiles.Add(page);
                    }

                    page.CurrentSensor.Value = ByteDataDeserializer.ConvertDoubleFromBytes(data.Data);
                    break;
                case FlextronicsSensorType.Output12VOverCurrentPotectionEnabled:
                    var enabled = ByteDataDeserializer.ConvertBooleanFromBytes(data.Data);
                    var oldCommonPage = this.Tiles.Data.OfType<FlextronicsCommonOCPPageViewModel>().FirstOrDefault();
                    // The common page is added once, on the first enabled report. Later disabled
                    // reports do not remove it.
                    if (enabled && oldCommonPage == null)
                    {
                        this.Tiles.Add(new FlextronicsCommonOCPPageViewModel(this, this.services));
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sends a single global over-current mode command, then updates every channel page's
        /// display flag locally without waiting for a device reply.
        /// </summary>
        public void SetOCPEnabled(bool value)
        {
            DeviceCommunicationData data = this.reportsFactory.CreateData(value, FlextronicsControllerType.OCPMode);
            this.services.DataService.SendControlData(data);
            foreach (var channel in this.ChannelTiles.Data.OfType<FlextronicsOCPPageViewModel>())
            {
                channel.DisplayEnabled = value;
            }
        }

        /// <summary>
        /// Per-channel switch. Unlike the global overload, it leaves local display state untouched.
        /// </summary>
        public void SetOCPEnabled(FlextronicsOutput12VIndexType index, bool value)
        {
            DeviceCommunicationData data = this.reportsFactory.CreateData(value, FlextronicsControllerType.Output12VOverCurrentPotectionEnabled, index);
            this.services.DataService.SendControlData(data);
        }

        /// <summary>
        /// Sends the limit as an int for the given 12V output.
        /// </summary>
        public void SetOCPOverCurrentFaultLimit(FlextronicsOutput12VIndexType index, int value)
        {
            DeviceCommunicationData data = this.reportsFactory.CreateData(value, FlextronicsControllerType.Output12VOverCurrentLimit, index);
            this.services.DataService.SendControlData(data);
        }

        private bool IsOutputPageSupported(FlextronicsPageType page)
            => this.GetOutputPage(page) != null;

        private void UpdatePowerIn()
        {
            var interpolatedPowerIn = PowerCurves.InterpolatePowerIn(
                this.MainPage.PowerOutSensor.Value, this.MainPage.VoltageSensor.Value, this.DeviceName);

            // Example: an interpolated 0.0005 counts as no curve result, so the measured value is
            // shown. An interpolated 150 is shown as 150.
            this.MainPage.PowerInSensor.Value = Math.Abs(interpolatedPowerIn) > 0.001
                ? interpolatedPowerIn
                : this.measuredTotalPowerIn;
        }

        /// <summary>
        /// Only these three page kinds have output pages; `IsOutputPageSupported` relies on the
        /// null default.
        /// </summary>
        private PSUOutputPageViewModel GetOutputPage(FlextronicsPageType page)
        {
            switch (page)
            {
                case Plus12V:
                    return this.Output12VPage;
                case Plus5V:
                    return this.Output5VPage;
                case Plus3Dot3V:
                    return this.Output3dot3VPage;
                default:
                    return null;
            }
        }
    }
}
