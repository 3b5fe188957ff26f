namespace CyvaVan.Service.Common.Services
{
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.DevicesData;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// The base device data handler.
    /// </summary>
    [SuppressMessage(category: "StyleCop.CSharp.MaintainabilityRules", checkId: "SA1402:File may only contain a single type", Justification = "Cannot compile or execute with ProjectReferences if exporting as is.")]
    public abstract class DeviceDataHandlerBase
    {
        /// <summary>
        /// Handles the device data.
        /// </summary>
        /// <param name="communicationData">The communication data.</param>
        protected void DoHandleDeviceData(DeviceCommunicationData communicationData)
        {
            // The switch below uses only the detected type; the data object itself is passed on
            // untouched.
            var deviceType = DeviceTypeDetector.GetDeviceType(communicationData.DeviceInfo);

            // Types with no case, including any added to DeviceType later, fall through silently
            // and are dropped.
            switch (deviceType)
            {
                case DeviceType.FlextronicsPSU:
                    this.HandleFlextronicsData(communicationData);
                    break;

                // Both kinds share one handler, so an override of HandleAsetekData must cope with
                // either.
                case DeviceType.AsetekCooler:
                case DeviceType.AsetekCoolerV2:
                    this.HandleAsetekData(communicationData);
                    break;

                case DeviceType.AsetekCoolerPro:
                    this.HandleAsetekProData(communicationData);
                    break;

                case DeviceType.PowerSupply:
                    this.HandleHXPsuData(communicationData);
                    break;

                case DeviceType.CpuId:
                    this.HandleCpuIdData(communicationData);
                    break;

                case DeviceType.Coolit:
                    this.HandleCoolitData(communicationData);
                    break;

                case DeviceType.IxsavoPSU:
                    this.HandleIxsavoPSUData(communicationData);
                    break;

                case DeviceType.Barbuda:
                    this.HandleBarbudaData(communicationData);
                    break;

                case DeviceType.Jotun:
                    this.HandleJotunData(communicationData);
                    break;

                // DramLed has its own handler separate from Dram.
                case DeviceType.Crystal:
                    this.HandleCrystalData(communicationData);
                    break;

                case DeviceType.Revenant:
                    this.HandleRevenantData(communicationData);
                    break;

                // The handler names differ from the type names, so the type-to-handler pairing
                // exists only in this switch.
                case DeviceType.Antigua:
                    this.HandleAntiguaData(communicationData);
                    break;

                case DeviceType.Borealis:
                    this.HandleBorealisData(communicationData);
                    break;

                case DeviceType.SpecOmega:
                    this.HandleSpecOmegaData(communicationData);
                    break;

                case DeviceType.Kauai:
                    this.HandleKauaiData(communicationData);
                    break;

                case DeviceType.Snark:
                    this.HandleSnarkData(communicationData);
                    break;

                case DeviceType.DramLed:
                    this.HandleDramLedData(communicationData);
                    break;

                case DeviceType.Dram:
                    this.HandleDramData(communicationData);
                    break;

                case DeviceType.DisplayAdapter:
                    this.HandleDisplayAdapterData(communicationData);
                    break;

                case DeviceType.PlatinumCooler:
                    this.HandlePlatinumCoolerData(communicationData);
                    break;

                case DeviceType.CujoCooler:
                    this.HandleCujoCoolerData(communicationData);
                    break;

                case DeviceType.Lightsabers:
                    this.HandleLightsabersData(communicationData);
                    break;
            }
        }

        /// <summary>
        /// Handles the HX psu data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleHXPsuData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the cpu identifier data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleCpuIdData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the flextronics data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleFlextronicsData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the asetek data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleAsetekData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the asetek professional data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleAsetekProData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the coolit data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleCoolitData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the ixsavo PSU data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleIxsavoPSUData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the barbuda data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleBarbudaData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the jotun data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleJotunData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the crystal data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleCrystalData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the revenant data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleRevenantData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the dram led data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleDramLedData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the dram data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleDramData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the display adapter data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleDisplayAdapterData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the antigua data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleAntiguaData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the spec omega data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleSpecOmegaData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the Kauai data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleKauaiData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the borealis data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleBorealisData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the Snark data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleSnarkData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the platinum cooler data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandlePlatinumCoolerData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the Cujo cooler data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleCujoCoolerData(DeviceCommunicationData data)
        {
        }

        /// <summary>
        /// Handles the lightsabers data.
        /// </summary>
        /// <param name="data">The data.</param>
        protected virtual void HandleLightsabersData(DeviceCommunicationData data)
        {
        }
    }
}
