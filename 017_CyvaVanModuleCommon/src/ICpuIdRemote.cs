/*
 * Contract for a disposable hardware-information service. It exposes the same class codes and
 * IsDefined checks as ICpuIdDefaults, SMBus reads and writes, and queries on sensors, devices,
 * memory, SPD modules, display adapters and processors. Count methods such as GetNumberOfSensors,
 * GetNumberOfDevices and GetNumberOfSPDModules sit beside getters that take an index. Methods with
 * ref parameters return results through them, in the shape of the generated service-reference
 * message classes.
 */
namespace CyvaVan.Module.Common {
    public interface ICpuIdRemote : System.IDisposable {

        int SensorClassFan {
            get;
        }

        int SensorClassFanPwm {
            get;
        }

        int SensorClassTemperature {
            get;
        }

        int SensorClassVoltage {
            get;
        }

        int SensorClassUtilization {
            get;
        }

        int SensorClassLevel {
            get;
        }

        uint ClassDeviceProcessor {
            get;
        }

        uint ClassDeviceDrive {
            get;
        }

        uint ClassDeviceMainboard {
            get;
        }

        uint ClassDeviceBattery {
            get;
        }

        uint ClassDeviceDisplayAdapter {
            get;
        }

        uint ClassDeviceMemoryModule {
            get;
        }

        bool RefreshInformation();

        bool ReleaseRemoteSdk();

        /// <summary>
        /// The byte read comes back through _pValue, like the pValue field of ReadSMBusResponse,
        /// and the bool return corresponds to its ReadSMBusResult.
        /// </summary>
        bool ReadSMBus(int _smb_controller, byte _address, uint _reg, ref byte _pValue);

        bool WriteSMBus(int _smb_controller, byte _address, uint _reg, byte _value);

        bool WriteSMBusMixedBytes(int _smb_controller, byte _address, byte[] _mixedData);

        int GetNumberOfSensors(int _device_index, int _sensor_class);

        /// <summary>
        /// Device index, sensor index and class are inputs. The ref values match the
        /// GetSensorInfosResponse fields, and the bool matches GetSensorInfosResult.
        /// </summary>
        bool GetSensorInfos(int _device_index, int _sensor_index, int _sensor_class, ref int _sensor_id, ref string _szName, ref int _raw_value, ref float _value, ref float _min_value, ref float _max_value);

        string GetSouthBridgeModel();

        string GetNorthBridgeModel();

        /// <summary>
        /// Returns nothing directly; all four values travel through the refs, matching
        /// GetMemorySlotsConfigResponse, with slotmap as a long.
        /// </summary>
        void GetMemorySlotsConfig(ref int _nbslots, ref int _nbusedslots, ref long _slotmap, ref int _maxmodulesize);

        int GetDeviceClass(int _device_index);

        string GetDeviceName(int _device_index);

        int GetNumberOfSPDModules();

        int GetNumberOfDevices();

        string GetSPDModulePartNumber(int _spd_index);

        string GetSPDModuleManufacturer(int _spd_index);

        string GetSPDModuleSerialNumber(int _spd_index);

        int GetNumberOfDisplayAdapter();

        int GetDisplayAdapterID(int _adapter_index);

        string GetDisplayAdapterName(int _adapter_index);

        string GetProcessorCodeName(int _index);

        uint GetProcessorID(int _index);

        float GetMemoryClockFrequency();

        float GetMemoryCASLatency();

        int GetMemoryRAStoCASDelay();

        int GetMemoryRASPrecharge();

        int GetMemoryTRAS();

        int GetMemoryCommandRate();

        bool IsDefined(float value);
        bool IsDefined(double value);
        bool IsDefined(int value);
        bool IsDefined(uint value);
        bool IsDefined(short value);
        bool IsDefined(ushort value);
        bool IsDefined(sbyte value);
        bool IsDefined(byte value);
        /// <summary>
        /// Takes a register and a byte array like the write methods above, plus retry and delay
        /// counts whose meaning the implementer defines.
        /// </summary>
        bool WriteSMBusWithRetries(int smb_controller, byte address, uint reg, byte[] data, int retries, int delay);
    }
}
