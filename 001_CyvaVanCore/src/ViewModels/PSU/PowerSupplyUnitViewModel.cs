/*
 * Device view model for a power supply unit. It subscribes to the shared data stream, keeps only
 * this device's messages, and decodes each one by the sensor type and page address parsed from its
 * path token. Output voltage or current updates a page's power as voltage times current. Page
 * powers are summed into total power out. Power in is then interpolated from power out, input
 * voltage and the device model name. Fan settings and the OCP flag are sent back as control data,
 * and the multi-rail OCP page is added as an extra tile.
 */
namespace CyvaVan.Core.ViewModels.PSU
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reactive.Linq;

    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Core.Services;
    using CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit;
    using CyvaVan.Common.DevicesDefinitions;
    using ViewModels.PSU.OCPPages;

    public sealed class PowerSupplyUnitViewModel : PSUDeviceViewModelBase
    {
        /// <summary>
        /// Output readings outside the range 0 inclusive to 1000 exclusive are dropped without
        /// updating any sensor.
        /// </summary>
        private const double OutputVoltageLimit = 1000.0;
        private const double OutputCurrentLimit = 1000.0;

        /// <summary>
        /// Used both to decode incoming path tokens and, through reportsFactory, to build outgoing
        /// control data.
        /// </summary>
        private readonly PowerSupplyUnitPathTokenParser tokenParser = PowerSupplyUnitPathTokenParser.Instance;
        private readonly DeviceCommunicationDataFactory reportsFactory;
        private readonly IAppCommonServices services;
        private readonly IDisposable subscription;


        public PowerSupplyUnitViewModel(DeviceInstance instance, IAppCommonServices appCommonServices)
            :base(instance, appCommonServices)
        {
            this.Title = "PSUView.Title";

            this.services = appCommonServices;

            // Only messages that pass the base class's IsThisDeviceData filter reach ProcessData.
            this.subscription = appCommonServices.DataService.Data.Where(this.IsThisDeviceData).Subscribe(this.ProcessData);

            this.reportsFactory = new DeviceCommunicationDataFactory(instance, this.tokenParser);
            // The OCP page's constructor restores state, which can send an OCP command through
            // reportsFactory, so the factory is created first.
            this.Tiles.Add(new PowerSupplyUnitOCPPageViewModel(this, appCommonServices));
        }

        #region Methods
        public override void ProcessData(DeviceCommunicationData communicationData)
        {
            // The same token is parsed twice, once for the sensor kind and once for which output
            // page it belongs to.
            PowerSupplyUnitSensorType sensorType = this.tokenParser.GetEnumValue<PowerSupplyUnitSensorType>(communicationData.DevicePathToken);
            PowerSupplyUnitPageAddress pageAddress = this.tokenParser.GetEnumValue<PowerSupplyUnitPageAddress>(communicationData.DevicePathToken);
            byte[] data = communicationData.Data;
            double value;

            switch (sensorType)
            {
                case PowerSupplyUnitSensorType.InputVoltage:

                    this.MainPage.VoltageSensor.Value = ByteDataDeserializer.ConvertDoubleFromBytes(data);
                    // A new input voltage changes the power-in interpolation, so power in is
                    // recomputed at once.
                    this.UpdatePowerIn();
                    break;

                case PowerSupplyUnitSensorType.Temperature:

                    this.TempAndFanPage.TemperatureSensor.Value = ByteDataDeserializer.ConvertDoubleFromBytes(data);

                    break;

                case PowerSupplyUnitSensorType.FanSpeed:

                    this.TempAndFanPage.FanSensor.Value = ByteDataDeserializer.ConvertDoubleFromBytes(data);

                    break;

                case PowerSupplyUnitSensorType.ManufacturersID:
                    // Not used.
                    break;

                case PowerSupplyUnitSensorType.ManufacturersModel:

                    // The model name also serves as the power-curve key in UpdatePowerIn.
                    this.DeviceName = ByteDataDeserializer.ConvertStringFromBytes(data);
                    this.DeviceNameForSensorPrefix = this.DeviceName;
                    
                    break;
                case PowerSupplyUnitSensorType.OutputVoltage:
                    
                    value = ByteDataDeserializer.ConvertDoubleFromBytes(data);
                    // For example, 12.1 is stored, while -0.5 or 1500 is ignored and leaves the
                    // previous value and power unchanged.
                    if (value >= 0.0 && value < OutputVoltageLimit)
                    {
                        // GetOutputPage returns null for any address other than the three outputs.
                        this.GetOutputPage(pageAddress).VoltageSensor.Value = value;
                        this.UpdateOutputPagePower(pageAddress);
                    }
                    break;

                case PowerSupplyUnitSensorType.OutputCurrent:
                    value = ByteDataDeserializer.ConvertDoubleFromBytes(data);
                    if (value >= 0.0 && value < OutputCurrentLimit)
                    {
                        this.GetOutputPage(pageAddress).CurrentSensor.Value = value;
                        this.UpdateOutputPagePower(pageAddress);
                    }

                    break;
                    
                default:
                    break;
            }
        }

        public override void UpdateFanState(object param = null)
        {
            // Sends one control message for each item the helper builds from the fan sensor's
            // current settings.
            foreach (DeviceCommunicationData powerSupplyUnitFanCommunicationData in
                PSUCommunicationDataHelper.CreatePowerSupplyUnitFanCommunicationDataFromSettings(this.TempAndFanPage.FanSensor.CurrentFanSettings))
            {
                this.services.DataService.SendControlData(powerSupplyUnitFanCommunicationData);
            }
        }

        public void SetOCPEnabled(bool value)
        {
            // Encodes the flag as an OCPMode control report for this device instance.
            DeviceCommunicationData data = this.reportsFactory.CreateData(value, PowerSupplyUnitControllerType.OCPMode);
            this.services.DataService.SendControlData(data);
        }
        #endregion

        #region Private methods
        private void UpdatePowerIn()
        {
            // Uses the latest total output power, input voltage and model name; before a model
            // name arrives, DeviceName holds whatever the base set.
            double valueinWatts = PowerCurves.InterpolatePowerIn(this.MainPage.PowerOutSensor.Value, this.MainPage.VoltageSensor.Value, this.DeviceName);
            this.MainPage.PowerInSensor.Value = valueinWatts;
        }

        private void UpdateOutputPagePower(PowerSupplyUnitPageAddress page)
        {
            PSUOutputPageViewModel pageViewModel = this.GetOutputPage(page);
            // For example, 12.0 V and 10.5 A give 126 W; the total power out is then refreshed.
            pageViewModel.PowerSensor.Value = pageViewModel.VoltageSensor.Value * pageViewModel.CurrentSensor.Value;
            this.UpdatePowerOut();
        }

        private void UpdatePowerOut()
        {
            double value = 0.0;
            PSUOutputPageViewModel page;

            // Sums over every PowerSupplyUnitPageAddress value; this requires each value to map to
            // an output page in GetOutputPage.
            foreach (PowerSupplyUnitPageAddress item in EnumsUtil.GetAllValuesEnum<PowerSupplyUnitPageAddress>())
            {
                page = this.GetOutputPage(item);
                value += page.PowerSensor.Value;
            }

            this.MainPage.PowerOutSensor.Value = value;
            // Changing power out changes power in, so the chain ends by recomputing it.
            this.UpdatePowerIn();
        }

        private PSUOutputPageViewModel GetOutputPage(PowerSupplyUnitPageAddress page)
        {
            switch (page)
            {
                case PowerSupplyUnitPageAddress.Output12V:
                    return Output12VPage;

                case PowerSupplyUnitPageAddress.Output5V:
                    return Output5VPage;

                case PowerSupplyUnitPageAddress.Output3V:
                    return Output3dot3VPage;

                default:
                    // Any other address yields null.
                    return null;
            }
        }

        #endregion
    }
}
