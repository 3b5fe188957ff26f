/*
 * Capability contract: TriggerAction takes x, y and a wave index, and TriggerVisualizer takes a
 * column height.
 */
namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    public interface ITriggerActionSupported
    {
        void TriggerAction(int x, int y, int waveIndex);
        void TriggerVisualizer(int columnHeight);
    }
}
