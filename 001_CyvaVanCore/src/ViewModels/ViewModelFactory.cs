/*
 * Turns device communication data into the matching device view model. Create classifies the
 * device info with DeviceTypeDetector and switches on the result. Most cases build a view model
 * from the device info and the shared services, and many also get the sensor factory. Coolit
 * devices are split further by product id string, and CPU-ID devices by their path token in
 * CreateCpuIdDeviceViewModel. A type with no case yields null unless the unsupported-device flag
 * is on.
 */
namespace CyvaVan.Core.ViewModels
{
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.CpuId;
    using CyvaVan.Common.Shared.DataSerialization.CpuId;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Extensions;
    using CyvaVan.Common.Shared.Logger;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.BarbudaAntigua.Antigua;
    using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
    using CyvaVan.Core.ViewModels.BarbudaAntigua.Jotun;
    using CyvaVan.Core.ViewModels.Coolit;
    using CyvaVan.Core.ViewModels.CpuId.Tiles;
    using CyvaVan.Core.ViewModels.Dram;
    using CyvaVan.Core.ViewModels.DisplayAdapter;
    using CyvaVan.Core.ViewModels.ProDevices.Crystal;
    using CyvaVan.Core.ViewModels.ProDevices.Revenant;
    using CyvaVan.Core.ViewModels.ProDevices.Snark;
    using CyvaVan.Core.ViewModels.ProDevices.SpecOmega;
    using CyvaVan.Core.ViewModels.ProDevices.Surtur;
    using CyvaVan.Core.ViewModels.PSU;
    using CyvaVan.Core.ViewModels.IxsavoPSU;
    using CyvaVan.Core.ViewModels.Sensors.Factories;
    using System.Diagnostics;

    public class ViewModelFactory : IViewModelFactory
    {
        #region ==== Fields ================================================================

        private readonly IAppCommonServices commonServices;
        /// <summary>
        /// Only SetupCreatingUnsupportedDevice sets this to true; while it is false, unrecognized
        /// device types make both create methods return null.
        /// </summary>
        private bool doCreateUnsupportedDevice;
        /// <summary>
        /// Handed to each view model constructor that takes one, so they can build their sensor
        /// view models from a single shared factory.
        /// </summary>
        private SensorViewModelFactory sensorFactory;
        private ILog logger;
        #endregion Fields

        #region ==== Constructors ==========================================================

        public ViewModelFactory(IAppCommonServices appCommonServices, SensorViewModelFactory factory)
        {
            // The logger is created before anything else so the constructor's own entry and exit
            // trace lines can be written.
            this.logger = this.CreateLogger();
            this.logger.Trace("ViewModelFactory.ctor+");

            this.commonServices = appCommonServices;
            this.sensorFactory = factory;

            this.logger.Trace("ViewModelFactory.ctor-");
        }
        #endregion Constructors

        #region ==== DeviceViewModelBase Create() ===========================================

        /// <summary>
        /// Returns a new view model on every call, or null for an unmatched type when
        /// unsupported-device creation is off, so callers must handle null. Example: a Coolit
        /// device whose Pid is "0c0439" returns a LightingNodeViewModel.
        /// </summary>
        public DeviceViewModelBase Create(DeviceCommunicationData communicationData)
        {
            var instance = communicationData.DeviceInfo;
            // The type comes from the device info alone; the rest of communicationData is read
            // only by the CueDevice case (Data) and the CpuId path (DevicePathToken).
            DeviceType deviceType = DeviceTypeDetector.GetDeviceType(instance);
            this.logger.Trace("Create, type = {0}", deviceType.ToString());

            switch (deviceType)
            {
                case DeviceType.FlextronicsPSU:
                    return new FlextronicsDeviceViewModel(instance, this.commonServices);

                case DeviceType.AsetekCooler:
                    var asetekVmh = new AsetekCoolerViewModel(instance, this.commonServices);
                    return asetekVmh;

                case DeviceType.AsetekCoolerV2:
                    var asetekVmph = new AsetekCoolerV2ViewModel(instance, this.commonServices);
                    return asetekVmph;

                case DeviceType.PowerSupply:
                    return new CyvaVan.Core.ViewModels.PSU.PowerSupplyUnitViewModel(instance, this.commonServices);

                // Pids are matched as exact, case-sensitive strings in this order: "0c043d" gives
                // Whiptail, "0c0439" gives the lighting node, and "0c0438", "0c0437" or "0c043a"
                // give the cooling node. Any other value falls to CoolitCoolerViewModel, including
                // a null Pid, since == with null is simply false.
                case DeviceType.Coolit:
                    DeviceDistinguishInfo to = instance.DeviceTypeInfo;
                    if (to.Pid == "0c043d")
                    {
                        return new WhiptailViewModel(instance, this.commonServices, this.sensorFactory);
                    }
                    else
                    {
                        // DeviceTypeInfo is read again here and in the next branch; each read is
                        // of the same instance, so the checks test one Pid.
                        DeviceDistinguishInfo distinguishInfo = instance.DeviceTypeInfo;
                        if (distinguishInfo.Pid == "0c0439")
                        {
                            return new LightingNodeViewModel(instance, this.commonServices, this.sensorFactory);
                        }
                        else
                        {
                            DeviceDistinguishInfo distinguishInfoPython = instance.DeviceTypeInfo;
                            // The third comparison reads instance.DeviceTypeInfo directly rather
                            // than the local, but both refer to the same device info.
                            if (distinguishInfoPython.Pid == "0c0438" ||
                                distinguishInfoPython.Pid == "0c0437" ||
                                instance.DeviceTypeInfo.Pid == "0c043a")
                            {
                                return new CoolingNodeViewModel(instance, this.commonServices, this.sensorFactory);
                            }
                            else
                            {
                                return new CoolitCoolerViewModel(instance, this.commonServices, this.sensorFactory);
                            }
                        }
                    }

                // The whole communication data is passed on because the CPU-ID split needs the
                // device path token, not just the device info.
                case DeviceType.CpuId:
                    return this.CreateCpuIdDeviceViewModel(communicationData);

                case DeviceType.IxsavoPSU:
                    return new IxsavoPsuViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.Barbuda:
                    return new CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda.BarbudaDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.BarbudaBootloader:
                    return new BarbudaBootloaderDeviceViewModel(instance, this.commonServices);

                case DeviceType.BarbudaLed:
                    return new BarbudaLedDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.Revenant:
                    return new RevenantDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.RevenantBootloader:
                    return new RevenantBootloaderDeviceViewModel(instance, this.commonServices);

                case DeviceType.RevenantLed:
                    return new RevenantLedDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.Antigua:
                    return new AntiguaLedDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.AntiguaBootloader:
                    return new AntiguaBootloaderDeviceViewModel(instance, this.commonServices);

                // The DRAM LED, DRAM and display adapter view models receive no device info, so
                // what they show cannot depend on the instance passed in.
                case DeviceType.DramLed:
                    return new DramLedsViewModel(this.commonServices, this.sensorFactory);

                // Dram and DramTimings share one case, so both produce a DramsViewModel.
                case DeviceType.Dram:
                case DeviceType.DramTimings:
                    return new DramsViewModel(this.commonServices, this.sensorFactory);

                case DeviceType.DisplayAdapter:
                    return new DisplayAdaptersViewModel(this.commonServices, this.sensorFactory);

                case DeviceType.Jotun:
                    return new JotunDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.Crystal:
                    return new CrystalDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.JotunBootloader:
                    return new JotunBootloaderDeviceViewModel(instance, this.commonServices);

                case DeviceType.CrystalBootloader:
                    return new CrystalBootloaderDeviceViewModel(instance, this.commonServices);

                case DeviceType.JotunLed:
                    return new JotunLedDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.CrystalLed:
                    return new CrystalLedDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.AsetekCoolerPro:
                    return new AsetekCoolerProViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.SpecOmega:
                    return new SpecOmegaLedDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.SpecOmegaBootloader:
                    return new SpecOmegaBootloaderDeviceViewModel(instance, this.commonServices);

                case DeviceType.Surtur:
                    return new SurturDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.SurturBootloader:
                    return new SurturBootloaderDeviceViewModel(instance, this.commonServices);

                case DeviceType.SurturLed:
                    return new SurturLedDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.Snark:
                    return new SnarkLedDeviceViewModel(instance, this.commonServices, this.sensorFactory);

                case DeviceType.SnarkBootloader:
                    return new SnarkBootloaderDeviceViewModel(instance, this.commonServices);

                // Only this case passes communicationData.Data into the view model.
                case DeviceType.CueDevice:
                    return new CueDeviceViewModel(instance, this.commonServices, communicationData.Data);

                // With the flag off, control breaks out of the switch and reaches the null return
                // below.
                default:
                    if (this.doCreateUnsupportedDevice)
                    {
                        return new UnsupportedDeviceViewModel(instance, this.commonServices);
                    }

                    break;
            }

            return null;
        }
        #endregion DeviceViewModelBase Create()

        #region Private Methods ============================================================

        /// <summary>
        /// Because of the Conditional attribute, calls to this method take effect only in builds
        /// that define DEBUG; in other builds the flag keeps its default of false.
        /// </summary>
        [Conditional("DEBUG")]
        private void SetupCreatingUnsupportedDevice()
        {
            this.doCreateUnsupportedDevice = true;
        }

        /// <summary>
        /// The device path token is parsed into a CpuIdDeviceType. Processor and mainboard share
        /// the system information model; drives and memory modules have their own. Any other value gives null unless unsupported-device
        /// creation is on.
        /// </summary>
        private DeviceViewModelBase CreateCpuIdDeviceViewModel(DeviceCommunicationData communicationData)
        {
            var instance = communicationData.DeviceInfo;
            var cpuDevicePathToken = communicationData.DevicePathToken;
            var cpuIdParser = CpuIdDevicePathTokenParser.Instance;
            CpuIdDeviceType deviceType = cpuIdParser.GetEnumValue<CpuIdDeviceType>(cpuDevicePathToken);
            this.logger.Trace("CreateCpuIdDeviceViewModel, type = {0}", deviceType.ToString());

            // Processor and MainBoard share one case, so each of those tokens gets its own new
            // SystemInformationViewModel, built the same way.
            switch (deviceType)
            {
                case CpuIdDeviceType.Processor:
                case CpuIdDeviceType.MainBoard:
                    return new SystemInformationViewModel(this.commonServices, this.sensorFactory);

                case CpuIdDeviceType.Drive:
                    return new DrivesTileViewModel(this.commonServices, this.sensorFactory);

                case CpuIdDeviceType.MemoryModule:
                    return new MemoryModulesTileViewModel(this.commonServices, this.sensorFactory);

                // Same fallback as in Create: an unsupported-device view model only when the flag
                // is set, otherwise null.
                default:
                    if (this.doCreateUnsupportedDevice)
                    {
                        return new UnsupportedDeviceViewModel(instance, this.commonServices);
                    }

                    break;
            }

            return null;
        }
        #endregion Private Methods
    }
}
