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
    /// The response to the service trigger notifications.
    /// </summary>
    [SuppressMessage(category: "StyleCop.CSharp.MaintainabilityRules", checkId: "SA1402:File may only contain a single type", Justification = "Cannot compile or execute with ProjectReferences if exporting as is.")]
    public class TriggerNotificationsComponent : IDeviceComponent
    {
        /// <summary>
        /// The notification trigger data.
        /// </summary>
        private readonly DeviceCommunicationData[] data =
        {
            new DeviceCommunicationData(
                new DeviceInstance("cue-notification-trigger", "1b1c", string.Empty),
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
            // The visitor always receives the same one-element array with an empty payload and a
            // token created with the Dead status, so no real hardware data flows from here.
            visitor.Visit(this.data);
            // Visiting is synchronous, so an already-completed task is returned and callers
            // awaiting it never wait.
            return CompletedTask.Empty;
        }
    }
}
