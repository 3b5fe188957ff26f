namespace CyvaVan.Service.Common.Core
{
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Utils;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    /// <summary>
    /// The response to the virtual device notifications.
    /// </summary>
    [SuppressMessage(category: "StyleCop.CSharp.MaintainabilityRules", checkId: "SA1402:File may only contain a single type", Justification = "Cannot compile or execute with ProjectReferences if exporting as is.")]
    public class VirtualDeviceComponent : IVirtualDeviceComponent
    {
        /// <summary>
        /// The notification trigger data.
        /// </summary>
        private readonly DeviceCommunicationData[] data =
        {
            new DeviceCommunicationData(
                new DeviceInstance("cue-virtual-device", "1b1c", string.Empty),
                BaseDevicePathTokenParser.GetBaseInstance().CreateToken(DeviceAliveStatus.Dead),
                new byte[]{})
        };

        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor">The component visitor.</param>
        /// <returns>The asynchronous task of data receiving.</returns>
        public Task Accept(ISensorVisitor visitor)
        {
            // Same shape as the trigger component: a single fixed entry with empty data and a Dead
            // path token, handed over on every visit.
            visitor.Visit(this.data);
            // Work is already done when Visit returns, so the completed task needs no scheduling.
            return CompletedTask.Empty;
        }
    }
}
