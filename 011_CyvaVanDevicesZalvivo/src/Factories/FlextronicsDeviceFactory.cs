/*
 * Builds the objects that talk to real hardware. CreateZalvivoDevice picks a communication handle
 * by device type and passes it, with the instance, to ZalvivoDevice.Create, which reads the model
 * and checks whether the unit may be used.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.Flextronics;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Devices.Zalvivo.Core;
using CyvaVan.Devices.Zalvivo.Zalvivo;
using CyvaVan.Devices.Zalvivo.Interface;
using CyvaVan.Devices.Zalvivo.Mocks;
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace CyvaVan.Devices.Zalvivo.Factories
{
    public class FlextronicsDeviceFactory : IFlextronicsFactory
    {
        public async Task<IZalvivoDevice> CreateZalvivoDevice(DeviceInstance instance)
        {
            // Barrett-type devices get the Barrett USB handle. Every other type falls through to
            // the generic Zalvivo handle at the end.
            if (FlextronicsDeviceDefinition.IsBarrettDevice(instance.DeviceTypeInfo))
            {
                // Create may throw ZalvivoNotSupportedDeviceException when the model is
                // unsupported or another program holds the unit, so callers must expect that here.
                return await ZalvivoDevice.Create(new BarrettSiUSBCommunicationHandle(instance),
                    instance);
            }

            return await ZalvivoDevice.Create(new ZalvivoSiUSBCommunicationHandle(instance), instance);
        }

        public IDevicesEnumerator CreateZalvivoEnumerator()
        {
            // Each call returns a new enumerator, unlike the mock factory, which hands back one
            // shared instance.
            return new ZalvivoDeviceEnumerator();
        }
    }
}
