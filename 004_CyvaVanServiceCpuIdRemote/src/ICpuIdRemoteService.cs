/*
 * WCF contract listing every operation the hosted service exposes. Clients see only these members;
 * any other public method on the class is not remotely callable.
 */
using System.ServiceModel;

namespace CyvaVan.Service.CpuIdRemote
{
    /// <summary>
    /// Each method below must keep [OperationContract], or it drops out of the remote contract.
    /// </summary>
    [ServiceContract]
    public interface ICpuIdRemoteService
    {
        [OperationContract]
        void SetHddMonitoring(bool disable);

        [OperationContract]
        void RefreshInformation();

        /// <summary>
        /// Besides freeing the SDK, this signals the cancel event held by the host's creator.
        /// </summary>
        [OperationContract]
        void Release();

        /// <summary>
        /// WCF returns ref parameters to the client in the reply, so pValue carries the byte that
        /// was read back.
        /// </summary>
        [OperationContract]
        bool ReadSMBus(int smbController, byte address, uint reg, ref byte pValue);

        /// <summary>
        /// Returns false when the SDK is not initialized, the same as a failed write.
        /// </summary>
        [OperationContract]
        bool WriteSMBus(int smbController, byte address, uint reg, byte value);

        [OperationContract]
        bool WriteSMBusMixedBytes(int smbController, byte address, byte[] mixedData);

        [OperationContract]
        int GetDeviceClass(int deviceIndex);

        [OperationContract]
        string GetDeviceName(int deviceIndex);

        [OperationContract]
        int GetDisplayAdapterID(int adapterIndex);

        [OperationContract]
        string GetDisplayAdapterName(int adapterIndex);

        [OperationContract]
        float GetMemoryCASLatency();

        [OperationContract]
        float GetMemoryClockFrequency();

        [OperationContract]
        int GetMemoryCommandRate();

        [OperationContract]
        int GetMemoryRASPrecharge();

        [OperationContract]
        int GetMemoryRAStoCASDelay();

        /// <summary>
        /// All four ref values travel back in the reply; the operation gives no success flag.
        /// </summary>
        [OperationContract]
        void GetMemorySlotsConfig(ref int nbslots, ref int nbusedslots, ref long slotmap, ref int maxmodulesize);

        [OperationContract]
        int GetMemoryTRAS();

        [OperationContract]
        string GetNorthBridgeModel();

        [OperationContract]
        int GetNumberOfDevices();

        [OperationContract]
        int GetNumberOfDisplayAdapter();

        /// <summary>
        /// The implementation's parameter name differs from this one, but WCF takes the contract's
        /// names.
        /// </summary>
        [OperationContract]
        int GetNumberOfSensors(int deviceIndex, int _sensor_class);

        [OperationContract]
        int GetNumberOfSPDModules();

        [OperationContract]
        string GetProcessorCodeName(int index);

        /// <summary>
        /// An undefined result arrives as 4294967295, not -1.
        /// </summary>
        [OperationContract]
        uint GetProcessorID(int index);

        /// <summary>
        /// Returns false with the ref values unchanged when the SDK is missing or throws.
        /// </summary>
        [OperationContract]
        bool GetSensorInfos(int deviceIndex, int sensorIndex, int sensorClass, ref int sensorId, ref string szName, ref int rawValue, ref float value, ref float minValue, ref float maxValue);

        [OperationContract]
        string GetSouthBridgeModel();

        [OperationContract]
        string GetSPDModuleManufacturer(int spdIndex);

        [OperationContract]
        string GetSPDModulePartNumber(int spdIndex);

        [OperationContract]
        string GetSPDModuleSerialNumber(int spdIndex);

        /// <summary>
        /// Writes each byte of value to reg in turn and stops at the first byte whose retries all
        /// fail.
        /// </summary>
        [OperationContract]
        bool WriteSMBusWithRetries(int smbController, byte address, uint reg, byte[] value, int retries, int delay);
    }
}
