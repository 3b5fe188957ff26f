/*
 * Reads hardware sensor data through the shared CPU-ID SDK and hands all of it to the visitor as
 * one array per visit. Each visit refreshes the SDK information and walks the device indexes the
 * SDK reports. The factory builds a wrapper for each recognized class, and the component gathers
 * each wrapper's records. When the SDK is null the visitor receives nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.Common;
using CyvaVan.Module.CpuIdDevice.Devices;

namespace CyvaVan.Module.CpuIdDevice
{
    public class CpuIdComponent : BaseComponent, ICpuIdComponent
    {
        public CpuIdComponent()
        {
            if (CpuIdRemoteProvider.Sdk != null)
            {
                CpuIdRemoteProvider.Sdk.RefreshInformation();
            }
        }

        public void Dispose()
        {
        }

        protected override async Task InternalAccept(ISensorVisitor visitor)
        {
            VisitSystemInfo(visitor);

            await CompletedTask.Empty;
        }

        protected virtual void VisitSystemInfo(ISensorVisitor visitor)
        {
            if (CpuIdRemoteProvider.Sdk != null)
            {
                CpuIdRemoteProvider.Sdk.RefreshInformation();
                visitor.Visit(CollectDeviceData().ToArray());
            }
        }

        private IEnumerable<BaseCpuIdDevice> EnumerateDevices()
        {
            if (CpuIdRemoteProvider.Sdk != null)
            {
                var numberOfDevices = CpuIdRemoteProvider.Sdk.GetNumberOfDevices();
                // A count the SDK does not flag as defined is treated as zero, so the range below
                // yields no indexes.
                if (!CpuIdRemoteProvider.Sdk.IsDefined(numberOfDevices))
                {
                    numberOfDevices = 0;
                }

                // Indexes whose class the factory does not recognize come back null and are
                // filtered out here.
                return Enumerable.Range(0, numberOfDevices).Select<int, BaseCpuIdDevice>(i => CpuIdDeviceFactory.CreateCpuIdDevice(CpuIdRemoteProvider.Sdk, i)).Where(d => d != null);
            }

            return new BaseCpuIdDevice[0];
        }

        private List<DeviceCommunicationData> CollectDeviceData()
        {
            var deviceCollection = new List<DeviceCommunicationData>();
            var values = new List<DeviceCommunicationData>();
            foreach (var device in EnumerateDevices())
            {
                // One buffer is reused for every device, so it is cleared before each device
                // writes into it.
                values.Clear();
                device.CollectData(values);

                // A device is kept only if it produced more than one record. For example, a device
                // that emits just its name record gives a count of 1 and is dropped. A device with
                // an empty name emits 0 records and is dropped too.
                if (values.Count > 1)
                {
                    deviceCollection.AddRange(values);
                }
            }

            return deviceCollection;
        }
    }
}
