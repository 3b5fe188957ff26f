namespace CyvaVan.Module.Dram.Mocks
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Common.Shared.Settings.Led;
    using CyvaVan.Common.Shared.Utils;

    /// <summary>
    /// Mocked version of DRAM component.
    /// </summary>
    public class DramComponentMock : IDramComponent
    {
        /// <summary>
        /// Two modules, as in the memory slots of the CPUID stand-in; each is a device and its LED.
        /// </summary>
        private const int ModulesCount = 2;

        /// <summary>
        /// Gets or sets a value indicating whether dram component enabled or not.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Accepts sensor visitor.
        /// </summary>
        /// <param name="visitor">Visitor instance.</param>
        /// <returns>Ongoing operation.</returns>
        public async Task Accept(ISensorVisitor visitor)
        {
            if (this.Enabled)
            {
                foreach (var device in this.GetDevices())
                {
                    await device.Accept(visitor);
                }

                foreach (var ledDevice in this.GetLedDevices())
                {
                    await ledDevice.Accept(visitor);
                }
            }
        }

        /// <summary>
        /// Gets led dram devices.
        /// </summary>
        /// <returns>Available led dram devices.</returns>
        private IEnumerable<DramLedDeviceMock> GetLedDevices()
        {
            return Enumerable.Range(0, ModulesCount).Select(i => new DramLedDeviceMock(i, i));
        }

        /// <summary>
        /// Gets dram devices.
        /// </summary>
        /// <returns>Available dram devices.</returns>
        private IEnumerable<DramDeviceMock> GetDevices()
        {
            return Enumerable.Range(0, ModulesCount).Select(i => new DramDeviceMock(i, i));
        }

        /// <summary>
        /// Disposes component object.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Processes the control data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>Ongoing operation.</returns>
        public Task ProcessControlData(DeviceCommunicationData data)
        {
            // Control data is accepted and dropped, and the task completes at once.
            return CompletedTask.Empty;
        }

        /// <summary>
        /// Sets all leds.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="color">The color.</param>
        /// <returns>Ongoing operation.</returns>
        public Task SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            // LED changes are ignored, so the settings and colour have no effect in tests.
            return CompletedTask.Empty;
        }

        /// <summary>
        /// Registers the groups.
        /// </summary>
        /// <param name="groups">The groups.</param>
        public void RegisterGroups(IGroupsService groups)
        {
        }
    }
}
