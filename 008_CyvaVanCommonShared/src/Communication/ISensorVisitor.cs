using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings.CachedSettings;

namespace CyvaVan.Common.Shared.Communication
{
    /// <summary>
    /// Takes the data that device components read; components pass one item or a batch.
    /// </summary>
    public interface ISensorVisitor
    {
        IReadableSettings Settings { get; }

        void Visit(params DeviceCommunicationData[] data);
    }
}
