namespace CyvaVan.Module.Common.CpuIdRemote
{
    using System.ServiceModel;
    using CyvaVan.Module.Common.CpuIdRemoteServiceReference;

    /// <summary>
    /// Client of the CPU data helper process (Elmetec.Service.CpuIdRemote64.exe). There is no
    /// configuration file, so the binding and the address are set here: basic HTTP on this
    /// machine, where the helper's App.config hosts the service.
    /// </summary>
    public partial class CpuIdRemoteClient : ClientBase<ICpuIdRemoteService>
    {
        public const string ConnectionFailedMessage = "Connection to the CPU data service failed.";

        public const string DefaultAddress = "http://localhost:8733/CpuIdRemote";

        // Mono's message formatter fills its serializer cache without a lock, so calls made at
        // the same time (007 probes the memory bus in parallel) go through the channel one by one.
        private readonly object callLock = new object();

        public CpuIdRemoteClient() : base(new BasicHttpBinding { MaxReceivedMessageSize = 1024 * 1024 }, new EndpointAddress(DefaultAddress))
        {
        }

        public bool ReadSMBus(int smbController, byte address, uint reg, ref byte pValue) {
            lock (callLock) {
                ReadSMBusResponse response = base.Channel.ReadSMBus(new ReadSMBusRequest(smbController, address, reg, pValue));
                pValue = response.pValue;
                return response.ReadSMBusResult;
            }
        }

        public void GetMemorySlotsConfig(ref int nbslots, ref int nbusedslots, ref long slotmap, ref int maxmodulesize) {
            lock (callLock) {
                GetMemorySlotsConfigResponse response = base.Channel.GetMemorySlotsConfig(new GetMemorySlotsConfigRequest(nbslots, nbusedslots, slotmap, maxmodulesize));
                nbslots = response.nbslots;
                nbusedslots = response.nbusedslots;
                slotmap = response.slotmap;
                maxmodulesize = response.maxmodulesize;
            }
        }

        public bool GetSensorInfos(int deviceIndex, int sensorIndex, int sensorClass, ref int sensorId, ref string szName, ref int rawValue, ref float value, ref float minValue, ref float maxValue) {
            lock (callLock) {
                GetSensorInfosResponse response = base.Channel.GetSensorInfos(new GetSensorInfosRequest(deviceIndex, sensorIndex, sensorClass, sensorId, szName, rawValue, value, minValue, maxValue));
                sensorId = response.sensorId;
                szName = response.szName;
                rawValue = response.rawValue;
                value = response.value;
                minValue = response.minValue;
                maxValue = response.maxValue;
                return response.GetSensorInfosResult;
            }
        }

        public void SetHddMonitoring(bool disable) {
            lock (callLock) {
                base.Channel.SetHddMonitoring(disable);
            }
        }

        public void RefreshInformation() {
            lock (callLock) {
                base.Channel.RefreshInformation();
            }
        }

        public void Release() {
            lock (callLock) {
                base.Channel.Release();
            }
        }

        public bool WriteSMBus(int smbController, byte address, uint reg, byte value) {
            lock (callLock) {
                return base.Channel.WriteSMBus(smbController, address, reg, value);
            }
        }

        public bool WriteSMBusMixedBytes(int smbController, byte address, byte[] mixedData) {
            lock (callLock) {
                return base.Channel.WriteSMBusMixedBytes(smbController, address, mixedData);
            }
        }

        public int GetDeviceClass(int deviceIndex) {
            lock (callLock) {
                return base.Channel.GetDeviceClass(deviceIndex);
            }
        }

        public string GetDeviceName(int deviceIndex) {
            lock (callLock) {
                return base.Channel.GetDeviceName(deviceIndex);
            }
        }

        public int GetDisplayAdapterID(int adapterIndex) {
            lock (callLock) {
                return base.Channel.GetDisplayAdapterID(adapterIndex);
            }
        }

        public string GetDisplayAdapterName(int adapterIndex) {
            lock (callLock) {
                return base.Channel.GetDisplayAdapterName(adapterIndex);
            }
        }

        public float GetMemoryCASLatency() {
            lock (callLock) {
                return base.Channel.GetMemoryCASLatency();
            }
        }

        public float GetMemoryClockFrequency() {
            lock (callLock) {
                return base.Channel.GetMemoryClockFrequency();
            }
        }

        public int GetMemoryCommandRate() {
            lock (callLock) {
                return base.Channel.GetMemoryCommandRate();
            }
        }

        public int GetMemoryRASPrecharge() {
            lock (callLock) {
                return base.Channel.GetMemoryRASPrecharge();
            }
        }

        public int GetMemoryRAStoCASDelay() {
            lock (callLock) {
                return base.Channel.GetMemoryRAStoCASDelay();
            }
        }

        public int GetMemoryTRAS() {
            lock (callLock) {
                return base.Channel.GetMemoryTRAS();
            }
        }

        public string GetNorthBridgeModel() {
            lock (callLock) {
                return base.Channel.GetNorthBridgeModel();
            }
        }

        public int GetNumberOfDevices() {
            lock (callLock) {
                return base.Channel.GetNumberOfDevices();
            }
        }

        public int GetNumberOfDisplayAdapter() {
            lock (callLock) {
                return base.Channel.GetNumberOfDisplayAdapter();
            }
        }

        public int GetNumberOfSensors(int deviceIndex, int _sensor_class) {
            lock (callLock) {
                return base.Channel.GetNumberOfSensors(deviceIndex, _sensor_class);
            }
        }

        public int GetNumberOfSPDModules() {
            lock (callLock) {
                return base.Channel.GetNumberOfSPDModules();
            }
        }

        public string GetProcessorCodeName(int index) {
            lock (callLock) {
                return base.Channel.GetProcessorCodeName(index);
            }
        }

        public uint GetProcessorID(int index) {
            lock (callLock) {
                return base.Channel.GetProcessorID(index);
            }
        }

        public string GetSouthBridgeModel() {
            lock (callLock) {
                return base.Channel.GetSouthBridgeModel();
            }
        }

        public string GetSPDModuleManufacturer(int spdIndex) {
            lock (callLock) {
                return base.Channel.GetSPDModuleManufacturer(spdIndex);
            }
        }

        public string GetSPDModulePartNumber(int spdIndex) {
            lock (callLock) {
                return base.Channel.GetSPDModulePartNumber(spdIndex);
            }
        }

        public string GetSPDModuleSerialNumber(int spdIndex) {
            lock (callLock) {
                return base.Channel.GetSPDModuleSerialNumber(spdIndex);
            }
        }

        public bool WriteSMBusWithRetries(int smbController, byte address, uint reg, byte[] value, int retries, int delay) {
            lock (callLock) {
                return base.Channel.WriteSMBusWithRetries(smbController, address, reg, value, retries, delay);
            }
        }
    }
}
