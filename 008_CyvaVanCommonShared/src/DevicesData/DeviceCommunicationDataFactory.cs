/*
 * Creates communication packets for one fixed device instance and token parser, so callers only
 * supply a payload and an enum path.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization;
using System;

namespace CyvaVan.Common.Shared.DevicesData
{
    public class DeviceCommunicationDataFactory
    {
        private DeviceInstance instance;
        private BaseDevicePathTokenParser parser;

        public DeviceCommunicationDataFactory(DeviceInstance device, BaseDevicePathTokenParser tokenParser)
        {
            this.instance = device;
            this.parser = tokenParser;
        }

        public DeviceCommunicationData CreateData(byte[] data, params Enum[] path)
        {
            // The enum values are passed in order to the parser, which builds the token from them.
            DevicePathToken tokenPath = parser.CreateToken(path);
            return new DeviceCommunicationData(instance, tokenPath, data);
        }

        public DeviceCommunicationData CreateData<T>(T value, params Enum[] path)
        {
            // Serializes any value through ByteDataSerializer, then uses the byte-array overload.
            return CreateData(ByteDataSerializer.ConvertToBytes(value), path);
        }

        public DeviceCommunicationData CreateDataWithName<T>(T value, string name, params Enum[] path)
        {
            // Same as the generic overload, but the serializer also receives a name along with the
            // value.
            return CreateData(ByteDataSerializer.ConvertWithName(value, name), path);
        }
    }
}
