using System;

namespace CyvaVan.Service.CpuIdRemote.Sdk
{
    /// <summary>
    /// Public SDK contract.
    /// </summary>
    public interface ISdk
    {
        /// <summary>
        /// Full name of the DLL file being used to communicate with CPUID.
        /// <see cref="DllBitRate"/>
        /// </summary>
        string DllFileName { get; }

        /// <summary>
        /// Bit rate of the DLL file in use. For example "x64" or "32".
        /// <see cref="DllFileName"/>
        /// </summary>
        string DllBitRate { get; }

        /// <summary>
        /// Sensor class Fan.
        /// </summary>
        int SensorClassFan { get; }

        /// <summary>
        /// Sensor class Fan Pwm.
        /// </summary>
        int SensorClassFanPwm { get; }

        /// <summary>
        /// Sensor class Temperature.
        /// </summary>
        int SensorClassTemperature { get; }

        /// <summary>
        /// Sensor class Voltage.
        /// </summary>
        int SensorClassVoltage { get; }

        /// <summary>
        /// Sensor class Utilization.
        /// </summary>
        int SensorClassUtilization { get; }

        /// <summary>
        /// Sensor class Level.
        /// </summary>
        int SensorClassLevel { get; }

        /// <summary>
        /// Device class Processor.
        /// </summary>
        uint ClassDeviceProcessor { get; }

        /// <summary>
        /// Device class Drive.
        /// </summary>
        uint ClassDeviceDrive { get; }

        /// <summary>
        /// Device class Mainboard.
        /// </summary>
        uint ClassDeviceMainboard { get; }

        /// <summary>
        /// Device class Battery.
        /// </summary>
        uint ClassDeviceBattery { get; }

        /// <summary>
        /// Device class DisplayAdapter.
        /// </summary>
        uint ClassDeviceDisplayAdapter { get; }

        /// <summary>
        /// Device class MemoryModule.
        /// </summary>
        uint ClassDeviceMemoryModule { get; }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        void Close();

        /// <summary>
        /// Destroys the instance.
        /// </summary>
        void DestroyInstance();

        /// <summary>
        /// Probe.
        /// </summary>
        void RefreshInformation();

        /// <summary>
        /// Reads the SMBus.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <param name="_address">The address.</param>
        /// <param name="_reg">The reg.</param>
        /// <param name="_pValue">The p value.</param>
        /// <returns>System.Boolean.</returns>
        bool ReadSMBus(int _index, byte _address, uint _reg, ref byte _pValue);


        /// <summary>
        /// Writes the SMBus.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <param name="_address">The address.</param>
        /// <param name="_reg">The reg.</param>
        /// <param name="_value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool WriteSMBus(int _index, byte _address, uint _reg, byte _value);


        /// <summary>
        /// Writes the SMBus mixed bytes.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <param name="_address">The address.</param>
        /// <param name="_mixedData">The mixed data.</param>
        /// <returns>System.Boolean.</returns>
        bool WriteSMBusMixedBytes(int _index, byte _address, byte[] _mixedData);


        /// <summary>
        /// Gets the number of sensors.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <param name="_class">The class.</param>
        /// <returns>System.Int32.</returns>
        int GetNumberOfSensors(int _index, int _class);


        /// <summary>
        /// Gets the sensor infos.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <param name="_address">The address.</param>
        /// <param name="_class">The class.</param>
        /// <param name="_id">The identifier.</param>
        /// <param name="_szName">Name of the sz.</param>
        /// <param name="_raw_value">The raw value.</param>
        /// <param name="_value">The value.</param>
        /// <param name="_min_value">The minimum value.</param>
        /// <param name="_max_value">The maximum value.</param>
        /// <returns>System.Boolean.</returns>
        bool GetSensorInfos(int _index, int _address, int _class, ref int _id, ref string _szName, ref int _raw_value, ref float _value, ref float _min_value, ref float _max_value);

        /// <summary>
        /// Gets the south bridge model.
        /// </summary>
        /// <returns>System.String.</returns>
        string GetSouthBridgeModel();


        /// <summary>
        /// Gets the north bridge model.
        /// </summary>
        /// <returns>System.String.</returns>
        string GetNorthBridgeModel();


        /// <summary>
        /// Gets the memory slots configuration.
        /// </summary>
        /// <param name="_nbslots">The nbslots.</param>
        /// <param name="_nbusedslots">The nbusedslots.</param>
        /// <param name="_slotmap">The slotmap.</param>
        /// <param name="_maxmodulesize">Maximum size of the modulesize.</param>
        void GetMemorySlotsConfig(ref int _nbslots, ref int _nbusedslots, ref long _slotmap, ref int _maxmodulesize);


        /// <summary>
        /// Gets the device class.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <returns>System.Int32.</returns>
        int GetDeviceClass(int _index);


        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <returns>System.String.</returns>
        string GetDeviceName(int _index);


        /// <summary>
        /// Gets the number of SPD modules.
        /// </summary>
        /// <returns>System.Int32.</returns>
        int GetNumberOfSPDModules();


        /// <summary>
        /// Gets the number of devices.
        /// </summary>
        /// <returns>System.Int32.</returns>
        int GetNumberOfDevices();


        /// <summary>
        /// Gets the SPD module part number.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <returns>System.String.</returns>
        string GetSPDModulePartNumber(int _index);


        /// <summary>
        /// Gets the SPD module manufacturer.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <returns>System.String.</returns>
        string GetSPDModuleManufacturer(int _index);


        /// <summary>
        /// Gets the SPD module serial number.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <returns>System.String.</returns>
        string GetSPDModuleSerialNumber(int _index);


        /// <summary>
        /// Gets the number of display adapter.
        /// </summary>
        /// <returns>System.Int32.</returns>
        int GetNumberOfDisplayAdapter();


        /// <summary>
        /// Gets the display adapter identifier.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <returns>System.Int32.</returns>
        int GetDisplayAdapterID(int _index);


        /// <summary>
        /// Gets the name of the display adapter.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <returns>System.String.</returns>
        string GetDisplayAdapterName(int _index);


        /// <summary>
        /// Gets the name of the processor code.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <returns>System.String.</returns>
        string GetProcessorCodeName(int _index);


        /// <summary>
        /// Gets the processor identifier.
        /// </summary>
        /// <param name="_index">The index.</param>
        /// <returns>System.UInt32.</returns>
        uint GetProcessorID(int _index);


        /// <summary>
        /// Gets the memory clock frequency.
        /// </summary>
        /// <returns>System.Single.</returns>
        float GetMemoryClockFrequency();


        /// <summary>
        /// Gets the memory CAS latency.
        /// </summary>
        /// <returns>System.Single.</returns>
        float GetMemoryCASLatency();


        /// <summary>
        /// Gets the memory ra sto cas delay.
        /// </summary>
        /// <returns>System.Int32.</returns>
        int GetMemoryRAStoCASDelay();


        /// <summary>
        /// Gets the memory ras precharge.
        /// </summary>
        /// <returns>System.Int32.</returns>
        int GetMemoryRASPrecharge();


        /// <summary>
        /// Gets the memory tras.
        /// </summary>
        /// <returns>System.Int32.</returns>
        int GetMemoryTRAS();


        /// <summary>
        /// Gets the memory command rate.
        /// </summary>
        /// <returns>System.Int32.</returns>
        int GetMemoryCommandRate();


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(float value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(double value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(int value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(uint value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(short value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(ushort value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(sbyte value);

        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(byte value);
    }
}
