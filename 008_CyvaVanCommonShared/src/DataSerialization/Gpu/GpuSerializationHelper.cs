/*
 * Builds DeviceCommunicationData records for display adapters. Each adapter is addressed as a
 * cpuid device whose path is the constructor's prefix followed by the adapter index. Every call
 * creates a new DeviceCommunicationDataFactory for that instance with the shared CpuId parser, so
 * the tokens follow the CpuId enum order and always carry CpuIdDeviceType.DisplayAdapter.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Common.Shared.DataSerialization.CpuId;
using CyvaVan.Common.Shared.DevicesData;

namespace CyvaVan.Common.Shared.DataSerialization.Gpu
{
    public class GpuSerializationHelper
    {
        public const CpuIdDeviceType GpuDeviceType = CpuIdDeviceType.DisplayAdapter;

        private string pref;

        public GpuSerializationHelper(string serialPrefix)
        {
            pref = serialPrefix;
        }

        public DeviceCommunicationData CreateDeviceNameData(string name, int adapterIndex)
        {
            var dataFactory = new DeviceCommunicationDataFactory(CreateInstance(adapterIndex), CpuIdDevicePathTokenParser.Instance);
            return dataFactory.CreateData(name, CpuIdDeviceSensorType.DeviceName, CpuIdDeviceType.DisplayAdapter);
        }

        public DeviceCommunicationData CreateData(float data, CpuIdDeviceSensorType sensor, int adapterIndex, int? sensorIndex = null)
        {
            var dataFactory = new DeviceCommunicationDataFactory(CreateInstance(adapterIndex), CpuIdDevicePathTokenParser.Instance);

            string name = null;
            // Only temperature and Fan get a label. Other sensors keep a null name unless an
            // index is added.
            switch (sensor)
            {
                case CpuIdDeviceSensorType.Temperature:
                    name = "Temp";
                    break;
                case CpuIdDeviceSensorType.Fan:
                    name = "Fan";
                    break;
                default:
                    break;
            }

            if (sensorIndex != null)
            {
                // Example: Fan with sensorIndex 2 becomes "Fan #2". An unlabelled sensor with
                // index 2 becomes " #2", because a null string concatenates as empty.
                name += " #" + sensorIndex;
            }

            return dataFactory.CreateDataWithName(data, name, sensor, CpuIdDeviceType.DisplayAdapter);
        }

        private DeviceInstance CreateInstance(int adapterIndex)
        {
            // The prefix and index are joined with no separator, so prefix "gpu" and index 0 give
            // path "gpu0". Two adapters only get distinct instances if their indexes differ.
            var devicePath = pref + adapterIndex.ToString();
            return new DeviceInstance("cpuid", "1b1c", devicePath);
        }
    }
}
