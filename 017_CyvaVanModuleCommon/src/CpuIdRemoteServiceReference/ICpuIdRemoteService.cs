namespace CyvaVan.Module.Common.CpuIdRemoteServiceReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CpuIdRemoteServiceReference.ICpuIdRemoteService")]
    public interface ICpuIdRemoteService
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/SetHddMonitoring", ReplyAction="http://tempuri.org/ICpuIdRemoteService/SetHddMonitoringResponse")]
        void SetHddMonitoring(bool disable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/SetHddMonitoring", ReplyAction="http://tempuri.org/ICpuIdRemoteService/SetHddMonitoringResponse")]
        System.Threading.Tasks.Task SetHddMonitoringAsync(bool disable);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/RefreshInformation", ReplyAction="http://tempuri.org/ICpuIdRemoteService/RefreshInformationResponse")]
        void RefreshInformation();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/RefreshInformation", ReplyAction="http://tempuri.org/ICpuIdRemoteService/RefreshInformationResponse")]
        System.Threading.Tasks.Task RefreshInformationAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/Release", ReplyAction="http://tempuri.org/ICpuIdRemoteService/ReleaseResponse")]
        void Release();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/Release", ReplyAction="http://tempuri.org/ICpuIdRemoteService/ReleaseResponse")]
        System.Threading.Tasks.Task ReleaseAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/ReadSMBus", ReplyAction="http://tempuri.org/ICpuIdRemoteService/ReadSMBusResponse")]
        ReadSMBusResponse ReadSMBus(ReadSMBusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/ReadSMBus", ReplyAction="http://tempuri.org/ICpuIdRemoteService/ReadSMBusResponse")]
        System.Threading.Tasks.Task<ReadSMBusResponse> ReadSMBusAsync(ReadSMBusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/WriteSMBus", ReplyAction="http://tempuri.org/ICpuIdRemoteService/WriteSMBusResponse")]
        bool WriteSMBus(int smbController, byte address, uint reg, byte value);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/WriteSMBus", ReplyAction="http://tempuri.org/ICpuIdRemoteService/WriteSMBusResponse")]
        System.Threading.Tasks.Task<bool> WriteSMBusAsync(int smbController, byte address, uint reg, byte value);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/WriteSMBusMixedBytes", ReplyAction="http://tempuri.org/ICpuIdRemoteService/WriteSMBusMixedBytesResponse")]
        bool WriteSMBusMixedBytes(int smbController, byte address, byte[] mixedData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/WriteSMBusMixedBytes", ReplyAction="http://tempuri.org/ICpuIdRemoteService/WriteSMBusMixedBytesResponse")]
        System.Threading.Tasks.Task<bool> WriteSMBusMixedBytesAsync(int smbController, byte address, byte[] mixedData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetDeviceClass", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetDeviceClassResponse")]
        int GetDeviceClass(int deviceIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetDeviceClass", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetDeviceClassResponse")]
        System.Threading.Tasks.Task<int> GetDeviceClassAsync(int deviceIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetDeviceName", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetDeviceNameResponse")]
        string GetDeviceName(int deviceIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetDeviceName", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetDeviceNameResponse")]
        System.Threading.Tasks.Task<string> GetDeviceNameAsync(int deviceIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetDisplayAdapterID", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetDisplayAdapterIDResponse")]
        int GetDisplayAdapterID(int adapterIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetDisplayAdapterID", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetDisplayAdapterIDResponse")]
        System.Threading.Tasks.Task<int> GetDisplayAdapterIDAsync(int adapterIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetDisplayAdapterName", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetDisplayAdapterNameResponse")]
        string GetDisplayAdapterName(int adapterIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetDisplayAdapterName", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetDisplayAdapterNameResponse")]
        System.Threading.Tasks.Task<string> GetDisplayAdapterNameAsync(int adapterIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryCASLatency", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryCASLatencyResponse")]
        float GetMemoryCASLatency();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryCASLatency", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryCASLatencyResponse")]
        System.Threading.Tasks.Task<float> GetMemoryCASLatencyAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryClockFrequency", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryClockFrequencyResponse")]
        float GetMemoryClockFrequency();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryClockFrequency", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryClockFrequencyResponse")]
        System.Threading.Tasks.Task<float> GetMemoryClockFrequencyAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryCommandRate", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryCommandRateResponse")]
        int GetMemoryCommandRate();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryCommandRate", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryCommandRateResponse")]
        System.Threading.Tasks.Task<int> GetMemoryCommandRateAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryRASPrecharge", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryRASPrechargeResponse")]
        int GetMemoryRASPrecharge();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryRASPrecharge", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryRASPrechargeResponse")]
        System.Threading.Tasks.Task<int> GetMemoryRASPrechargeAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryRAStoCASDelay", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryRAStoCASDelayResponse")]
        int GetMemoryRAStoCASDelay();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryRAStoCASDelay", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryRAStoCASDelayResponse")]
        System.Threading.Tasks.Task<int> GetMemoryRAStoCASDelayAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemorySlotsConfig", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemorySlotsConfigResponse")]
        GetMemorySlotsConfigResponse GetMemorySlotsConfig(GetMemorySlotsConfigRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemorySlotsConfig", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemorySlotsConfigResponse")]
        System.Threading.Tasks.Task<GetMemorySlotsConfigResponse> GetMemorySlotsConfigAsync(GetMemorySlotsConfigRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryTRAS", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryTRASResponse")]
        int GetMemoryTRAS();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetMemoryTRAS", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetMemoryTRASResponse")]
        System.Threading.Tasks.Task<int> GetMemoryTRASAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetNorthBridgeModel", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetNorthBridgeModelResponse")]
        string GetNorthBridgeModel();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetNorthBridgeModel", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetNorthBridgeModelResponse")]
        System.Threading.Tasks.Task<string> GetNorthBridgeModelAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetNumberOfDevices", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetNumberOfDevicesResponse")]
        int GetNumberOfDevices();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetNumberOfDevices", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetNumberOfDevicesResponse")]
        System.Threading.Tasks.Task<int> GetNumberOfDevicesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetNumberOfDisplayAdapter", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetNumberOfDisplayAdapterResponse")]
        int GetNumberOfDisplayAdapter();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetNumberOfDisplayAdapter", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetNumberOfDisplayAdapterResponse")]
        System.Threading.Tasks.Task<int> GetNumberOfDisplayAdapterAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetNumberOfSensors", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetNumberOfSensorsResponse")]
        int GetNumberOfSensors(int deviceIndex, int _sensor_class);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetNumberOfSensors", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetNumberOfSensorsResponse")]
        System.Threading.Tasks.Task<int> GetNumberOfSensorsAsync(int deviceIndex, int _sensor_class);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetNumberOfSPDModules", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetNumberOfSPDModulesResponse")]
        int GetNumberOfSPDModules();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetNumberOfSPDModules", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetNumberOfSPDModulesResponse")]
        System.Threading.Tasks.Task<int> GetNumberOfSPDModulesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetProcessorCodeName", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetProcessorCodeNameResponse")]
        string GetProcessorCodeName(int index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetProcessorCodeName", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetProcessorCodeNameResponse")]
        System.Threading.Tasks.Task<string> GetProcessorCodeNameAsync(int index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetProcessorID", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetProcessorIDResponse")]
        uint GetProcessorID(int index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetProcessorID", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetProcessorIDResponse")]
        System.Threading.Tasks.Task<uint> GetProcessorIDAsync(int index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetSensorInfos", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetSensorInfosResponse")]
        GetSensorInfosResponse GetSensorInfos(GetSensorInfosRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetSensorInfos", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetSensorInfosResponse")]
        System.Threading.Tasks.Task<GetSensorInfosResponse> GetSensorInfosAsync(GetSensorInfosRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetSouthBridgeModel", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetSouthBridgeModelResponse")]
        string GetSouthBridgeModel();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetSouthBridgeModel", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetSouthBridgeModelResponse")]
        System.Threading.Tasks.Task<string> GetSouthBridgeModelAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetSPDModuleManufacturer", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetSPDModuleManufacturerResponse")]
        string GetSPDModuleManufacturer(int spdIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetSPDModuleManufacturer", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetSPDModuleManufacturerResponse")]
        System.Threading.Tasks.Task<string> GetSPDModuleManufacturerAsync(int spdIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetSPDModulePartNumber", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetSPDModulePartNumberResponse")]
        string GetSPDModulePartNumber(int spdIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetSPDModulePartNumber", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetSPDModulePartNumberResponse")]
        System.Threading.Tasks.Task<string> GetSPDModulePartNumberAsync(int spdIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetSPDModuleSerialNumber", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetSPDModuleSerialNumberResponse")]
        string GetSPDModuleSerialNumber(int spdIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/GetSPDModuleSerialNumber", ReplyAction="http://tempuri.org/ICpuIdRemoteService/GetSPDModuleSerialNumberResponse")]
        System.Threading.Tasks.Task<string> GetSPDModuleSerialNumberAsync(int spdIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/WriteSMBusWithRetries", ReplyAction="http://tempuri.org/ICpuIdRemoteService/WriteSMBusWithRetriesResponse")]
        bool WriteSMBusWithRetries(int smbController, byte address, uint reg, byte[] value, int retries, int delay);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICpuIdRemoteService/WriteSMBusWithRetries", ReplyAction="http://tempuri.org/ICpuIdRemoteService/WriteSMBusWithRetriesResponse")]
        System.Threading.Tasks.Task<bool> WriteSMBusWithRetriesAsync(int smbController, byte address, uint reg, byte[] value, int retries, int delay);
    }
}
