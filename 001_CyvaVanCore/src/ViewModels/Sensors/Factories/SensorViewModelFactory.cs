/*
 * Creates sensor view models and the per-device sensor collections that hold them.
 * InitSensorSortedCollection uses the device type in the instance key to choose a sensor id type
 * and a collection component, and every component receives this factory. Each Create method turns
 * a device-specific sensor id or kind into a concrete view model class. The choice depends on the
 * sensor kind and, for some kinds, on the device model or runtime type. The Coolit, Asetek Pro and
 * ProDevice creators run every new view model through the shared profile-settings visitor and
 * throw on kinds they don't handle. The CpuId, DRAM and display adapter creators skip the visitor
 * and return null instead.
 */
using System;
using Ninject;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Module.HidDevices.Coolit;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.DevicesDefinitions.Dram;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Antigua;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Jotun;
using CyvaVan.Core.ViewModels.Coolit;
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Core.ViewModels.ProDevices.Crystal;
using CyvaVan.Core.ViewModels.ProDevices.Revenant;
using CyvaVan.Core.ViewModels.ProDevices.Snark;
using CyvaVan.Core.ViewModels.ProDevices.SpecOmega;
using CyvaVan.Core.ViewModels.ProDevices.Surtur;
using CyvaVan.Core.ViewModels.Sensors.Fans;

namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    /// <summary>
    /// The only state is the shared services and a single visitor instance that every Create call
    /// reuses.
    /// </summary>
    public class SensorViewModelFactory
    {
        private readonly IAppCommonServices services;
        /// <summary>
        /// Created once per factory and applied to each sensor built by the Coolit, Asetek Pro and
        /// ProDevice creators.
        /// </summary>
        private readonly ISensorViewModelVisitor profileSettingsVisitor = new SensorProfileSettingsVisitor();

        public SensorViewModelFactory(IAppCommonServices appServices)
        {
            this.services = appServices;
        }

        public ISensorCollection InitSensorSortedCollection(DeviceWithCollectionViewModelBase device)
        {
            // The device type comes from the instance key alone, not from the view model's runtime
            // type.
            var type = DeviceTypeDetector.GetDeviceType(device.InstanceKey);
            ISensorCollection collection;
            // Each branch pairs a sensor id type with the component for that device family. Every
            // component gets this factory, and the CpuId, DRAM and display adapter components also
            // get the services.
            switch (type)
            {
                case DeviceType.Coolit:
                    collection = new SensorSortedCollection<CoolitSensorID>(device, new CoolitSensorCollectionComponent(this)
                        , this.services);
                    break;
                case DeviceType.CpuId:
                    collection = new SensorSortedCollection<CpuIdSensorID>(device, new CpuIDCollectionComponent(this.services,this)
                        ,this.services);
                    break;
                case DeviceType.Barbuda:
                case DeviceType.Jotun:
                case DeviceType.Revenant:
                case DeviceType.Surtur:
                case DeviceType.Crystal:
                    collection = new SensorSortedCollection<ProDeviceSensorID>(device, new ProDeviceSensorCollectionComponent(this)
                        ,this.services);
                    break;
                // These two types build the same ProDevice collection as the group above.
                case DeviceType.Antigua:
                case DeviceType.SpecOmega:
                    collection = new SensorSortedCollection<ProDeviceSensorID>(device, new ProDeviceSensorCollectionComponent(this)
                        ,this.services);
                    break;
                case DeviceType.Dram:
                    collection = new SensorSortedCollection<DramSensorId>(device, new DramSensorCollectionComponent(this.services,this)
                        , this.services);
                    break;
                case DeviceType.DramTimings:
                    collection = new SensorSortedCollection<DramTimingsSensorId>(device, new DramTimingsSensorCollectionComponent(this.services,this)
                        ,this.services);
                    break;
                case DeviceType.DramLed:
                    collection = new SensorSortedCollection<DramLedSensorId>(device, new DramLedSensorCollection(this.services,this)
                        ,this.services);
                    break;
                case DeviceType.DisplayAdapter:
                    collection = new SensorSortedCollection<DisplayAdapterSensorId>(device, new DisplayAdapterSensorCollectionComponent(this.services,this)
                        ,this.services);
                    break;
                case DeviceType.AsetekCoolerPro:
                    collection = new SensorSortedCollection<AsetekProSensorID>(device, new AsetekProSensorCollectionComponent(this)
                        ,services);
                    break;
                // Device types without a case here, such as AsetekCooler or PowerSupply, end in
                // NotImplementedException.
                default:
                    throw new NotImplementedException();
            }

            return collection;
        }

        /// <summary>
        /// The sensor class depends on both the sensor type and the Coolit model derived from the
        /// device PID.
        /// Non-Coolit sensor types throw ArgumentException.
        /// </summary>
        public ISensorViewModel CreateCoolitSensorViewModel(DeviceViewModelBase device, CoolitSensorID sensorId)
        {
            ISensorViewModel viewModel;
            // The PID maps to a model value. It is cast to CoolitModel for the switches and passed
            // as-is to GetCoolitSensorName, so the displayed name also varies by model.
            var model = CoolitUtils.GetModelFromPid(device.InstanceKey.DeviceTypeInfo.Pid);

            switch (sensorId.Type)
            {
                case CoolitSensorType.FanRpm:
                    // Cooling node and Whiptail models get their own fan classes, and every other
                    // model uses the generic Coolit fan.
                    switch ((CoolitModel)model)
                    {
                        case CoolitModel.CoolingNode8:
                        case CoolitModel.CoolingNode16:
                        case CoolitModel.CoolingNode32:
                            viewModel = new CoolingNodeFanSensorViewModel(sensorId, device, CoolitUtils.GetCoolitSensorName(CoolitSensorType.FanRpm, sensorId.PortIndex, model), this.services);
                            break;
                        case CoolitModel.Whiptail:
                            viewModel = new WhiptailFanSensorViewModel(sensorId, device, CoolitUtils.GetCoolitSensorName(CoolitSensorType.FanRpm, sensorId.PortIndex, model), this.services);
                            break;
                        default:
                            viewModel = new CoolitFanSensorViewModel(sensorId, device, CoolitUtils.GetCoolitSensorName(CoolitSensorType.FanRpm, sensorId.PortIndex, model), this.services);
                            break;
                    }
                    break;
                case CoolitSensorType.PumpRpm:
                    // The cast requires the device to be a CoolitCoolerViewModel; any other device
                    // throws InvalidCastException here.
                    viewModel = new CoolitPumpSensorViewModel(sensorId, (CoolitCoolerViewModel)device, CoolitUtils.GetCoolitSensorName(CoolitSensorType.PumpRpm, sensorId.PortIndex, model), this.services);
                    break;
                case CoolitSensorType.Led:
                    viewModel = new CoolitLedColorSensorViewModel(sensorId, device, CoolitUtils.GetCoolitSensorName(CoolitSensorType.Led, sensorId.PortIndex, model), this.services);
                    break;
                case CoolitSensorType.Temperature:
                    // Cooling node and Whiptail models share the TempOrCurrent class. Other models
                    // use the plain temperature class with an extra -1 argument.
                    switch ((CoolitModel)model)
                    {
                        case CoolitModel.CoolingNode8:
                        case CoolitModel.CoolingNode16:
                        case CoolitModel.CoolingNode32:
                        case CoolitModel.Whiptail:
                            viewModel = new CoolitTempOrCurrentSensorViewModel(sensorId, device, CoolitUtils.GetCoolitSensorName(CoolitSensorType.Temperature, sensorId.PortIndex, model), this.services);
                            break;
                        default:
                            viewModel = new CoolitTemperatureSensorViewModel(sensorId, device, CoolitUtils.GetCoolitSensorName(CoolitSensorType.Temperature, sensorId.PortIndex, model), this.services, -1);
                            break;
                    }
                    break;
                default:
                    throw new ArgumentException("Use another method for not Coolit sensors");
            }
            // This runs before returning, so callers always receive a view model the visitor has
            // already seen.
            viewModel.Accept(profileSettingsVisitor);
            return viewModel;
        }

        /// <summary>
        /// Maps each Asetek Pro sensor kind to its class and names the sensor with the id's own
        /// ToString text. Unknown kinds throw NotImplementedException with the kind in the message.
        /// </summary>
        public ISensorViewModel CreateAsetekProSensorViewModel(DeviceViewModelBase device, AsetekProSensorID sensorId)
        {
            var name = sensorId.ToString();

            ISensorViewModel viewModel;
            switch (sensorId.SensorType)
            {
                case AsetekCoolerProSensorType.FanRpm:
                    viewModel = new AsetekProFanSensorViewModel(sensorId, device, name, this.services);
                    break;
                case AsetekCoolerProSensorType.Temperature:
                    viewModel = new AsetekProTempSensorViewModel(sensorId, device, name, this.services);
                    break;
                case AsetekCoolerProSensorType.PumpRpm:
                    viewModel = new AsetekProPumpSensorViewModel(sensorId, device, name, this.services);
                    break;
                case AsetekCoolerProSensorType.Led:
                    viewModel = new AsetekProLedColorSensorViewModel(sensorId, device, name, this.services);
                    break;
                default:
                    throw new NotImplementedException(sensorId.SensorType + " is not implemented.");
            }
            viewModel.Accept(profileSettingsVisitor);
            return viewModel;
        }

        public ISensorViewModel CreateProDeviceSensorViewModel(DeviceViewModelBase device, ProDeviceSensorID sensorId)
        {
            // The name is built from every index field of the id plus a trailing 0.
            var name = ProDeviceUtils.GetSensorName(sensorId.SensorType, sensorId.FanIndex, sensorId.TempIndex, sensorId.VoltageIndex, sensorId.LedIndex, 0);
            // Starts as null so that two cases fall through to the single check after the switch:
            // a sensor type with no case, and an LED strip on an unrecognised device.
            ISensorViewModel viewModel = null;
            switch (sensorId.SensorType)
            {
                case ProDeviceSensorType.FanSpeed:
                    viewModel = new ProDeviceFanSensorViewModel(sensorId, device, name, this.services);
                    break;
                case ProDeviceSensorType.Temperature:
                    viewModel = new ProDeviceTempSensorViewModel(sensorId, device, name, this.services);
                    break;
                case ProDeviceSensorType.Voltage:
                    viewModel = new ProDeviceVoltageSensorViewModel(sensorId, device, name, this.services);
                    break;
                // LED strips pick their class from the device's runtime type. The Antigua,
                // SpecOmega and Snark classes take only the LED index instead of the whole sensor
                // id.
                case ProDeviceSensorType.LedStrip:
                    if (device is BarbudaLedDeviceViewModel)
                    {
                        viewModel = new BarbudaLedStripSensorViewModel(sensorId, device,name, this.services);
                    }
                    else if (device is JotunLedDeviceViewModel)
                    {
                        viewModel = new JotunLedStripSensorViewModel(sensorId, device, name, this.services);
                    }
                    else if (device is CrystalLedDeviceViewModel)
                    {
                        viewModel = new CrystalLedStripSensorViewModel(sensorId, device, name, this.services);
                    }
                    else if (device is AntiguaLedDeviceViewModel)
                    {
                        viewModel = new AntiguaLedStripSensorViewModel(device, name, this.services, sensorId.LedIndex);
                    }
                    else if (device is SpecOmegaLedDeviceViewModel)
                    {
                        viewModel = new SpecOmegaLedStripSensorViewModel(device, name, this.services, sensorId.LedIndex);
                    }
                    else if (device is RevenantLedDeviceViewModel)
                    {
                        viewModel = new RevenantLedStripSensorViewModel(sensorId, device, name, this.services);
                    }
                    else if (device is SurturLedDeviceViewModel)
                    {
                        viewModel = new SurturLedStripSensorViewModel(sensorId, device, name, services);
                    }
                    else if (device is SnarkLedDeviceViewModel)
                    {
                        viewModel = new SnarkLedStripSensorViewModel(device, name, services, sensorId.LedIndex);
                    }

                    break;
            }

            // Example: an LedStrip id on a device that matches none of the eight LED device types
            // leaves viewModel null, so this throws with "LedStrip" in the message.
            if (viewModel == null)
            {
                throw new NotImplementedException(sensorId.SensorType + " is not implemented.");
            }

            viewModel.Accept(profileSettingsVisitor);
            return viewModel;
        }

        /// <summary>
        /// Builds a CpuId sensor from its kind, passing the given name through unchanged. Unknown
        /// kinds return null, so callers must check the result, and no visitor is applied.
        /// </summary>
        public ISensorViewModel CreateCpuIdSensorViewModel(DeviceWithCollectionViewModelBase device, CpuIdDeviceSensorType sensorType, string originalName)
        {
            ISensorViewModel viewModel;
            switch (sensorType)
            {
                case CpuIdDeviceSensorType.Temperature:
                    viewModel = new TemperatureSensorViewModel(device, originalName, this.services);
                    break;
                case CpuIdDeviceSensorType.Fan:
                    viewModel = new Fans.FanSpeedSensorViewModel(device, originalName, this.services, true);
                    break;
                case CpuIdDeviceSensorType.FanPwm:
                    viewModel = new FanPwmSensorViewModel(device, originalName, this.services);
                    break;
                case CpuIdDeviceSensorType.Voltage:
                    // The match ignores case, so "VBAT", "vbat" and "VBat" all give the battery
                    // voltage class. Every other voltage uses the CPU voltage class.
                    if (string.Compare(originalName, "VBAT", true) == 0)
                    {
                        viewModel = new BatVoltageSensorViewModel(device, this.services, originalName);
                    }
                    else
                    {
                        viewModel = new CpuVoltageSensorViewModel(device, this.services, originalName);
                    }
                    break;
                case CpuIdDeviceSensorType.Load:
                    viewModel = new LoadSensorViewModel(device, originalName, this.services);
                    break;
                default:
                    return null;
            }
            return viewModel;
        }

        /// <summary>
        /// Follows the same mapping as the CpuId creator, minus Load and the VBAT split. Every
        /// voltage becomes a CPU voltage sensor, and only the temperature sensor receives the
        /// index. Other kinds return null.
        /// </summary>
        public ISensorViewModel CreateDramSensorViewModel(DeviceViewModelBase device, DramSensorType sensorType, string originalName, int index)
        {
            ISensorViewModel viewModel;
            switch (sensorType)
            {
                case DramSensorType.Temperature:
                    viewModel = new TemperatureSensorViewModel(device, originalName, this.services, index);
                    break;
                case DramSensorType.Fan:
                    viewModel = new Fans.FanSpeedSensorViewModel(device, originalName, this.services, true);
                    break;
                case DramSensorType.FanPwm:
                    viewModel = new FanPwmSensorViewModel(device, originalName, this.services);
                    break;
                case DramSensorType.Voltage:
                    viewModel = new CpuVoltageSensorViewModel(device, this.services, originalName);
                    break;
                default:
                    return null;
            }
            return viewModel;
        }

        /// <summary>
        /// Takes CpuId sensor kinds but, unlike CreateCpuIdSensorViewModel, returns null for Load
        /// and does not split out VBAT. The index reaches only the temperature sensor.
        /// </summary>
        public ISensorViewModel CreateDisplayAdapterSensorViewModel(DeviceViewModelBase device, CpuIdDeviceSensorType sensorType, string originalName, int index)
        {
            ISensorViewModel viewModel;
            switch (sensorType)
            {
                case CpuIdDeviceSensorType.Temperature:
                    viewModel = new TemperatureSensorViewModel(device, originalName, this.services, index);
                    break;
                case CpuIdDeviceSensorType.Fan:
                    viewModel = new Fans.FanSpeedSensorViewModel(device, originalName, this.services, true);
                    break;
                case CpuIdDeviceSensorType.FanPwm:
                    viewModel = new FanPwmSensorViewModel(device, originalName, this.services);
                    break;
                case CpuIdDeviceSensorType.Voltage:
                    viewModel = new CpuVoltageSensorViewModel(device, this.services, originalName);
                    break;
                default:
                    return null;
            }
            return viewModel;
        }
    }
}
