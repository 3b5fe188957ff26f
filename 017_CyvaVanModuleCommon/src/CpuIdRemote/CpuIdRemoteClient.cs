/*
 * Sends every CPU, memory, SMBus, sensor and display query to the helper's WCF service over one
 * basic HTTP channel. Each public method passes a delegate to Call and returns the reply. The
 * methods with ref parameters build a request object from the caller's current values and then
 * copy every field of the response back into those parameters. All calls share callLock, so one
 * client has at most one request in flight, and each request runs on the thread pool while the
 * calling thread blocks for its result.
 */
namespace CyvaVan.Module.Common.CpuIdRemote
{
    using System;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using CyvaVan.Module.Common.CpuIdRemoteServiceReference;

    /// <summary>
    /// Client of the CPU data helper process (Elmetec.Service.CpuIdRemote64.exe). There is no
    /// configuration file, so the binding and the address are set here: basic HTTP on this
    /// machine, where the helper's App.config hosts the service.
    /// </summary>
    public partial class CpuIdRemoteClient : ClientBase<ICpuIdRemoteService>
    {
        /// <summary>
        /// Message text for callers to show when the helper cannot be reached.
        /// </summary>
        public const string ConnectionFailedMessage = "Connection to the CPU data service failed.";

        /// <summary>
        /// Port 8733 on this machine, path /CpuIdRemote; it must match the address the helper
        /// hosts, or every call fails.
        /// </summary>
        public const string DefaultAddress = "http://localhost:8733/CpuIdRemote";

        // Mono's message formatter fills its serializer cache without a lock, so calls made at
        // the same time (007 probes the memory bus in parallel) go through the channel one by one.
        private readonly object callLock = new object();

        /// <summary>
        /// Replies of up to 1 MiB (1,048,576 bytes) are accepted, against the binding's default of
        /// 64 KiB; a larger reply makes the call throw instead of being read.
        /// </summary>
        public CpuIdRemoteClient() : base(new BasicHttpBinding { MaxReceivedMessageSize = 1024 * 1024 }, new EndpointAddress(DefaultAddress))
        {
        }

        // Under Mono a channel call waits for its HTTP reply through an await that resumes on the
        // caller's TaskScheduler.Current. 013's devices monitor polls the components on a queued
        // scheduler, whose thread is the one waiting, so the reply was never taken and the call
        // waited out its timeout. The call runs on the thread pool, where the await resumes freely.
        private T Call<T>(Func<ICpuIdRemoteService, T> call) {
            // The lock is held through the whole blocking wait, so a second caller waits until the
            // first reply has arrived, and one slow call delays all the others.
            lock (callLock) {
                // GetAwaiter().GetResult() rethrows the call's own exception, such as a
                // communication failure, instead of wrapping it in an AggregateException as Result
                // would.
                return Task.Run(() => call(Channel)).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Lets void service operations take the same locked, thread-pool path; the true returned
        /// by the inner delegate is thrown away.
        /// </summary>
        private void Call(Action<ICpuIdRemoteService> call) {
            Call(channel => { call(channel); return true; });
        }

        /// <summary>
        /// The caller's current pValue goes out in the request and is replaced by the value in the
        /// reply; the bool return is the service's ReadSMBusResult.
        /// </summary>
        public bool ReadSMBus(int smbController, byte address, uint reg, ref byte pValue) {
            var request = new ReadSMBusRequest(smbController, address, reg, pValue);
            ReadSMBusResponse response = Call(channel => channel.ReadSMBus(request));
            pValue = response.pValue;
            return response.ReadSMBusResult;
        }

        /// <summary>
        /// All four ref values are sent in the request, and all four are then overwritten from the
        /// response.
        /// </summary>
        public void GetMemorySlotsConfig(ref int nbslots, ref int nbusedslots, ref long slotmap, ref int maxmodulesize) {
            var request = new GetMemorySlotsConfigRequest(nbslots, nbusedslots, slotmap, maxmodulesize);
            GetMemorySlotsConfigResponse response = Call(channel => channel.GetMemorySlotsConfig(request));
            nbslots = response.nbslots;
            nbusedslots = response.nbusedslots;
            slotmap = response.slotmap;
            maxmodulesize = response.maxmodulesize;
        }

        /// <summary>
        /// deviceIndex, sensorIndex and sensorClass select the sensor. The six ref values, szName
        /// included, are sent and then all replaced from the reply before the result flag is
        /// returned.
        /// </summary>
        public bool GetSensorInfos(int deviceIndex, int sensorIndex, int sensorClass, ref int sensorId, ref string szName, ref int rawValue, ref float value, ref float minValue, ref float maxValue) {
            var request = new GetSensorInfosRequest(deviceIndex, sensorIndex, sensorClass, sensorId, szName, rawValue, value, minValue, maxValue);
            GetSensorInfosResponse response = Call(channel => channel.GetSensorInfos(request));
            sensorId = response.sensorId;
            szName = response.szName;
            rawValue = response.rawValue;
            value = response.value;
            minValue = response.minValue;
            maxValue = response.maxValue;
            return response.GetSensorInfosResult;
        }

        public void SetHddMonitoring(bool disable) {
            Call(channel => channel.SetHddMonitoring(disable));
        }

        public void RefreshInformation() {
            Call(channel => channel.RefreshInformation());
        }

        /// <summary>
        /// Goes through the same lock, so it waits for any call that is already in flight.
        /// </summary>
        public void Release() {
            Call(channel => channel.Release());
        }

        public bool WriteSMBus(int smbController, byte address, uint reg, byte value) {
            return Call(channel => channel.WriteSMBus(smbController, address, reg, value));
        }

        public bool WriteSMBusMixedBytes(int smbController, byte address, byte[] mixedData) {
            return Call(channel => channel.WriteSMBusMixedBytes(smbController, address, mixedData));
        }

        public int GetDeviceClass(int deviceIndex) {
            return Call(channel => channel.GetDeviceClass(deviceIndex));
        }

        public string GetDeviceName(int deviceIndex) {
            return Call(channel => channel.GetDeviceName(deviceIndex));
        }

        public int GetDisplayAdapterID(int adapterIndex) {
            return Call(channel => channel.GetDisplayAdapterID(adapterIndex));
        }

        public string GetDisplayAdapterName(int adapterIndex) {
            return Call(channel => channel.GetDisplayAdapterName(adapterIndex));
        }

        public float GetMemoryCASLatency() {
            return Call(channel => channel.GetMemoryCASLatency());
        }

        public float GetMemoryClockFrequency() {
            return Call(channel => channel.GetMemoryClockFrequency());
        }

        public int GetMemoryCommandRate() {
            return Call(channel => channel.GetMemoryCommandRate());
        }

        public int GetMemoryRASPrecharge() {
            return Call(channel => channel.GetMemoryRASPrecharge());
        }

        public int GetMemoryRAStoCASDelay() {
            return Call(channel => channel.GetMemoryRAStoCASDelay());
        }

        public int GetMemoryTRAS() {
            return Call(channel => channel.GetMemoryTRAS());
        }

        public string GetNorthBridgeModel() {
            return Call(channel => channel.GetNorthBridgeModel());
        }

        public int GetNumberOfDevices() {
            return Call(channel => channel.GetNumberOfDevices());
        }

        public int GetNumberOfDisplayAdapter() {
            return Call(channel => channel.GetNumberOfDisplayAdapter());
        }

        public int GetNumberOfSensors(int deviceIndex, int _sensor_class) {
            return Call(channel => channel.GetNumberOfSensors(deviceIndex, _sensor_class));
        }

        public int GetNumberOfSPDModules() {
            return Call(channel => channel.GetNumberOfSPDModules());
        }

        public string GetProcessorCodeName(int index) {
            return Call(channel => channel.GetProcessorCodeName(index));
        }

        public uint GetProcessorID(int index) {
            return Call(channel => channel.GetProcessorID(index));
        }

        public string GetSouthBridgeModel() {
            return Call(channel => channel.GetSouthBridgeModel());
        }

        public string GetSPDModuleManufacturer(int spdIndex) {
            return Call(channel => channel.GetSPDModuleManufacturer(spdIndex));
        }

        public string GetSPDModulePartNumber(int spdIndex) {
            return Call(channel => channel.GetSPDModulePartNumber(spdIndex));
        }

        public string GetSPDModuleSerialNumber(int spdIndex) {
            return Call(channel => channel.GetSPDModuleSerialNumber(spdIndex));
        }

        /// <summary>
        /// retries and delay go to the helper unchanged; the client makes a single call and holds
        /// the lock until the helper replies.
        /// </summary>
        public bool WriteSMBusWithRetries(int smbController, byte address, uint reg, byte[] value, int retries, int delay) {
            return Call(channel => channel.WriteSMBusWithRetries(smbController, address, reg, value, retries, delay));
        }
    }
}
