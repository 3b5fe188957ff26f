/*
 * Gives NativeSdk its ISdk members as one-line forwards. Each passes its arguments unchanged to a
 * native method and returns that method's result. No checks, conversion, retries or caching happen
 * in this layer, so failures and odd values come straight from the native side.
 */
namespace CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper
{
    /// <summary>
    /// ISdk members, each forwarded to the native method of the same signature; the native methods
    /// are declared in the order of the ISdk members.
    /// </summary>
    partial class NativeSdk
    {
        /// <summary>
        /// _pValue goes by ref, so the byte the native call stores reaches the caller directly. The
        /// bool result comes back untouched.
        /// </summary>
        public bool ReadSMBus(int _index, byte _address, uint _reg, ref byte _pValue) => m424213(_index, _address, _reg, ref _pValue);

        public bool WriteSMBus(int _index, byte _address, uint _reg, byte _value) => m142434(_index, _address, _reg, _value);

        public bool WriteSMBusMixedBytes(int _index, byte _address, byte[] _mixedData) => m5723(_index, _address, _mixedData);

        public int GetNumberOfSensors(int _index, int _class) => m746(_index, _class);

        /// <summary>
        /// All six ref parameters pass through by reference, so id, name, raw value, value, minimum
        /// and maximum land in the caller's variables. This method writes none of them itself, so
        /// on failure they hold whatever the native call left.
        /// </summary>
        public bool GetSensorInfos(int _index, int _address, int _class, ref int _id, ref string _szName, ref int _raw_value, ref float _value, ref float _min_value, ref float _max_value)
            => m45623(_index, _address, _class, ref _id, ref _szName, ref _raw_value, ref _value, ref _min_value, ref _max_value);

        public string GetSouthBridgeModel() => m778334();

        public string GetNorthBridgeModel() => m543935();

        /// <summary>
        /// The four counts and the slot map come back only through the ref parameters, because the
        /// method returns nothing.
        /// </summary>
        public void GetMemorySlotsConfig(ref int _nbslots, ref int _nbusedslots, ref long _slotmap, ref int _maxmodulesize)
            => m174089(ref _nbslots, ref _nbusedslots, ref _slotmap, ref _maxmodulesize);

        public int GetDeviceClass(int _index) => m918271(_index);

        public string GetDeviceName(int _index) => m129451(_index);

        public int GetNumberOfSPDModules() => m2057892();

        public int GetNumberOfDevices() => m722385();

        public string GetSPDModulePartNumber(int _index) => m323478(_index);

        public string GetSPDModuleManufacturer(int _index) => m423837(_index);

        public string GetSPDModuleSerialNumber(int _index) => m329546(_index);

        public int GetNumberOfDisplayAdapter() => m723812();

        public int GetDisplayAdapterID(int _index) => m478439(_index);

        public string GetDisplayAdapterName(int _index) => m348641(_index);

        public string GetProcessorCodeName(int _index) => m586790(_index);

        public uint GetProcessorID(int _index) => m567593(_index);

        public float GetMemoryClockFrequency() => m123331();

        public float GetMemoryCASLatency() => m572128();

        public int GetMemoryRAStoCASDelay() => m633486();

        public int GetMemoryRASPrecharge() => m913742();

        public int GetMemoryTRAS() => m275892();

        public int GetMemoryCommandRate() => m493752();
    }
}
