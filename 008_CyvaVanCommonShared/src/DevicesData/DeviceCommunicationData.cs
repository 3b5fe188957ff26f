/*
 * One outgoing device command: the target device instance, the path token naming the controller,
 * and the raw payload bytes.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.Shared.DevicesData
{
    [Serializable]
    public struct DeviceCommunicationData
    {
        public DeviceCommunicationData(DeviceInstance device, DevicePathToken path, byte[] data) : this()
        {
            DeviceInfo = device;
            DevicePathToken = path;
            // The array reference is kept as passed.
            Data = data;
        }

        public DeviceInstance DeviceInfo { get; set; }

        public DevicePathToken DevicePathToken { get; set; }

        public byte[] Data { get; set; }

    }
}
