using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Devices.Zalvivo.Interface;
using CyvaVan.Devices.Zalvivo.Mocks;
using System.Threading.Tasks;

namespace CyvaVan.Devices.Zalvivo.Factories
{
    public class FlextronicsMockFactory : IFlextronicsFactory
    {
        public ZalvivoEnumeratorMock EnumeratorInstance { get; private set; }

        /// <summary>
        /// One enumerator mock is built per factory and kept, so every CreateZalvivoEnumerator
        /// call hands back the same instance tests can drive.
        /// </summary>
        public FlextronicsMockFactory()
        {
            this.EnumeratorInstance = new ZalvivoEnumeratorMock();
        }

        public Task<IZalvivoDevice> CreateZalvivoDevice(DeviceInstance instance)
        {
            // No hardware is opened, so the mock device is returned already completed.
            return Task.FromResult<IZalvivoDevice>(new ZalvivoDeviceMock(instance));
        }

        public IDevicesEnumerator CreateZalvivoEnumerator()
        {
            return EnumeratorInstance;
        }
    }
}
