/*
 * Exposes only DRAM timing sensors. Sensor discovery is forwarded to one DramTimingsComponent
 * created in the constructor. LED, group registration, control-data and external-temperature
 * requests complete at once and do nothing.
 */
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization.Dram;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.Common;
using System.Threading.Tasks;

namespace CyvaVan.Module.Dram
{
    /// <summary>
    /// Dram component for dram sensors of no rgb modules
    /// </summary>
    public class DramComponentTimingsOnly : BaseControlledComponent, IDramComponent
    {
        /// <summary>
        /// Built once per component and reused on every discovery pass; it is the only source of
        /// data this class reports.
        /// </summary>
        private readonly DramTimingsComponent dramTimingsComponent;

        /// <summary>
        /// Constructor
        /// </summary>
        public DramComponentTimingsOnly(ICommunicationProvider communicationProvider) :
            base(DramPathTokenParser.Instance)
        {
            dramTimingsComponent = new DramTimingsComponent();
        }

        /// <summary>
        /// Discovers sensors data
        /// </summary>
        protected override async Task InternalAccept(ISensorVisitor visitor)
        {
            // The visitor gets exactly what the timings component reports, and nothing else is
            // added here.
            await dramTimingsComponent.Accept(visitor);
        }

        /// <summary>
        /// Does nothing
        /// </summary>
        public void Dispose()
        {
        }

        public Task SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            // The color and settings are ignored; the already completed task lets callers await
            // this the same way as a real LED write.
            return CompletedTask.Empty;
        }

        /// <summary>
        /// Does nothing
        /// </summary>
        public void RegisterGroups(IGroupsService groups)
        {
        }

        /// <summary>
        /// Does nothing
        /// </summary>
        protected override Task InternalProcessControlData(CyvaVan.Common.Shared.DevicesData.DeviceCommunicationData data)
        {
            // Incoming control data is dropped without reading it.
            return CompletedTask.Empty;
        }

        /// <summary>
        /// Does nothing
        /// </summary>
        protected override Task InternalProcessExternalTemperatureData(CyvaVan.Common.Shared.DevicesData.DeviceCommunicationData data)
        {
            // External temperature data is dropped as well, because this component has no LEDs to
            // react to it.
            return CompletedTask.Empty;
        }
    }
}
