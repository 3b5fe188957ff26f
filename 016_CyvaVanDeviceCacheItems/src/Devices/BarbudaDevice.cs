/*
 * Defines a fan controller device that adds nothing to BaseProFanDevice except a fixed display
 * name.
 */
namespace CyvaVan.DeviceCache.Items.Devices
{
    using System.Diagnostics.CodeAnalysis;
    using Common.Shared.Communication;

    /// <summary>
    /// Barbuda device class
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Auto generated device sources")]
    public class BarbudaDevice : BaseProFanDevice
    {
        public BarbudaDevice(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            // Set in the constructor, so the name is in place once construction finishes.
            DeviceName = "Commander PRO";
        }
    }
}
