using System;

/// <summary>
/// Definition of available functions
/// </summary>
namespace CpuIdWrapper
{
	public interface ICpuId
	{
		/// <summary>
		/// Getter on the full DLL path
		/// </summary>
		string DllFileName { get; }

		/// <summary>
		/// Getter on the DLL bit rate
		/// </summary>
		string DllBitRate { get; }

		/// <summary>
		/// Getter on fan sensor class
		/// </summary>
		int SensorClassFan { get; }

		/// <summary>
		/// Getter on fan PWM sensor class
		/// </summary>
		int SensorClassFanPwm { get; }

		/// <summary>
		/// Getter on temperature sensor class
		/// </summary>
		int SensorClassTemperature { get; }

		/// <summary>
		/// Getter on voltage sensor class
		/// </summary>
		int SensorClassVoltage { get; }

		/// <summary>
		/// Getter on utilization sensor class
		/// </summary>
		int SensorClassUtilization { get; }

		/// <summary>
		/// Getter on level sensor class
		/// </summary>
		int SensorClassLevel { get; }

		/// <summary>
		/// Getter on processor class
		/// </summary>
		uint ClassDeviceProcessor { get; }

		/// <summary>
		/// Getter on drive class
		/// </summary>
		uint ClassDeviceDrive { get; }

		/// <summary>
		/// Getter on mainboard class
		/// </summary>
		uint ClassDeviceMainboard { get; }

		/// <summary>
		/// Getter on battery class
		/// </summary>
		uint ClassDeviceBattery { get; }

		/// <summary>
		/// Getter on graphical adapter class
		/// </summary>
		uint ClassDeviceDisplayAdapter { get; }

		/// <summary>
		/// Getter on memory module class
		/// </summary>
		uint ClassDeviceMemoryModule { get; }

		/// <summary>
		/// Close Windows handle on device
		/// </summary>
		void Close();

		/// <summary>
		/// Destroy the instance created with GetInstance() and disable mutex on instance
		/// </summary>
		void DestroyInstance();

		/// <summary>
		/// Refresh sensors and hardware informations
		/// </summary>
		void RefreshInformation();
		
		/// <summary>
		/// read value from SMBus
		/// </summary>
		/// <param name="_smb_controller">SMBus (pre-defined)</param>
		/// <param name="_address">address of the device to be read</param>
		/// <param name="_reg">register number to be read</param> 
		/// <param name="_pValue">value read from the device</param>
		/// <returns>True if the read was possible</returns> 
		bool ReadSMBus(int _smb_controller, byte _address, uint _reg, ref byte _pValue);

		/// <summary>
		/// write value from SMBus
		/// </summary>
		/// <param name="_smb_controller">SMBus (pre-defined)</param>
		/// <param name="_address">address of the device to be read</param>
		/// <param name="_reg">register number to be write</param> 
		/// <param name="_value">value</param>
		/// <returns>True if the write was possible</returns> 
		bool WriteSMBus(int _smb_controller, byte _address, uint _reg, byte _value);

		/// <summary>
		/// write mixed bytes to SMBus
		/// </summary>
		/// <param name="_smb_controller">SMBus</param>
		/// <param name="_address">addresse of device</param>
		/// <param name="_mixedData">bytes to be written</param>
		/// <returns>True if the write was possible</returns>
		bool WriteSMBusMixedBytes(int _smb_controller, byte _address, byte[] _mixedData);

		/// <summary>
		/// Get sensors number of a specific class
		/// </summary>
		/// <param name="_device_index">Index of the device</param>
		/// <param name="_sensor_class">Class (see SensorClass properties)</param>
		/// <returns>number of found sensors</returns> 
		int GetNumberOfSensors(int _device_index, int _sensor_class);

		/// <summary>
		/// Get sensor information
		/// </summary>
		/// <param name="_device_index">Index of the device</param>
		/// <param name="_sensor_index">Index of the sensor</param>
		/// <param name="_sensor_class">Sensor class</param>
		/// <param name="_sensor_id">ID of the sensor</param> 
		/// <param name="_szName">Name of the sensor</param> 
		/// <param name="_raw_value">Raw value of the getted information</param> 
		/// <param name="_value">Converted value of the getted information</param> 
		/// <param name="_min_value">Lowest detected value</param> 
		/// <param name="_max_value">Higher detected value</param> 
		/// <returns>True if information was available</returns>
		bool GetSensorInfos(int _device_index, int _sensor_index, int _sensor_class, ref int _sensor_id, ref string _szName, ref int _raw_value, ref float _value, ref float _min_value, ref float _max_value);
		
		/// <summary>
		/// Get south bridge chipset model
		/// </summary>
		/// <returns>Model of the south bridge chipset</returns> 
		string GetSouthBridgeModel();

		/// <summary>
		/// Get north bridge chipset model
		/// </summary>
		/// <returns>Model of the north bridge chipset</returns>
		string GetNorthBridgeModel();
	
		/// <summary>
		/// Get memory slots config
		/// </summary>
		/// <param name="_nbslots">Adress to the number of available slots</param>
		/// <param name="_nbusedslots">Adress to the number of used slots</param>
		/// <param name="_slotmap">Adress to the slot map</param>
		/// <param name="_maxmodulesize">Adress to the maximum module size</param>
		void GetMemorySlotsConfig(ref int _nbslots, ref int _nbusedslots, ref long _slotmap, ref int _maxmodulesize);

		/// <summary>
		/// Get device class
		/// </summary>
		/// <param name="_device_index">Index of the device</param> 
		/// <returns>class of the device providing by enumeration</returns> 
		int GetDeviceClass(int _device_index);

		/// <summary>
		/// Get device name
		/// </summary>
		/// <param name="_device_index">Index of the device</param> 
		/// <returns>Name string of the device</returns> 
		string GetDeviceName(int _device_index);
				
		/// <summary>
		/// Get number of SPD memory modules
		/// </summary>
		/// <returns>Number of modules</returns>
		int GetNumberOfSPDModules();

		/// <summary>
		/// Get number of found devices
		/// </summary>
		/// <returns>Number of found devices</returns>
		int GetNumberOfDevices();

		/// <summary>
		/// Get memory module part number
		/// </summary>
		/// <param name="_spd_index">Index of the SPD module</param>
		/// <returns>Part number string value</returns>
		string GetSPDModulePartNumber(int _spd_index);

		/// <summary>
		/// Get memory module manufacturer name
		/// </summary>
		/// <param name="_spd_index">Index of the SPD module</param>
		/// <returns>Manufacturer string name</returns>
		string GetSPDModuleManufacturer(int _spd_index);

		/// <summary>
		/// Get memory module serial number
		/// </summary>
		/// <param name="_spd_index">Index of the SPD module</param>
		/// <returns>Serial string number</returns>
		string GetSPDModuleSerialNumber(int _spd_index);

		/// <summary>
		/// Get available display adapter on device
		/// </summary>
		/// <returns>Number of detected display adapter</returns>
		int GetNumberOfDisplayAdapter();

		/// <summary>
		/// Get display adapter PCI ID
		/// </summary>
		/// <param name="_adapter_index">Index of the adapter to consider</param>
		/// <returns>PCI ID with format 16bits.16bits</returns>
		int GetDisplayAdapterID(int _adapter_index);

		/// <summary>
		/// Get display adapter name
		/// </summary>
		/// <param name="_adapter_index">Index of the adapter to consider</param>
		/// <returns>Display adapter name</returns>
		string GetDisplayAdapterName(int _adapter_index);
		
		/// <summary>
		/// Get processor code name
		/// </summary>
		/// <param name="_index">Index of the processor (Only for multi processors systems)</param>
		/// <returns>Processor code name string</returns>
		string GetProcessorCodeName(int _index);
		
		/// <summary>
		/// Get processor ID on PCI/PCIe
		/// </summary>
		/// <param name="_index">Index of the processor (Only for multi processors systems)</param>
		uint GetProcessorID(int _index);

		/// <summary>
		/// Get RAM frequency in MHz
		/// </summary>
		/// <returns>Returns RAM frequency</returns>
		float GetMemoryClockFrequency();

		/// <summary>
		/// Get RAM CAS Latency in cycles
		/// </summary>
		/// <returns>Returns RAM CAS Latency</returns>
		float GetMemoryCASLatency();

		/// <summary>
		/// Get RAS Delay in cycles
		/// </summary>
		/// <returns>Returns RAS Delay</returns>
		int GetMemoryRAStoCASDelay();

		/// <summary>
		/// Get RAS Prechange value
		/// </summary>
		/// <returns>Returns RAS Precharge</returns>
		int GetMemoryRASPrecharge();

		/// <summary>
		/// Get RAM TRAS value in cycles
		/// </summary>
		/// <returns>Returns RAM TRAS</returns>
		int GetMemoryTRAS();

		/// <summary>
		/// Get RAM command rate
		/// </summary>
		/// <returns>Returns RAM Command Rate</returns>
		int GetMemoryCommandRate();
		

		/// <summary>
		/// Test if parameter is defined
		/// </summary>
		/// <param name="value">Value to test</param>
		/// <returns>True if defined</returns>
		bool IsDefined(float value);

		/// <summary>
		/// Test if parameter is defined
		/// </summary>
		/// <param name="value">Value to test</param>
		/// <returns>True if defined</returns>
		bool IsDefined(double value);
		
		/// <summary>
		/// Test if parameter is defined
		/// </summary>
		/// <param name="value">Value to test</param>
		/// <returns>True is defined</returns>
		bool IsDefined(int value);

		/// <summary>
		/// Test if parameter is defined
		/// </summary>
		/// <param name="value">Value to test</param>
		/// <returns>True if defined</returns>
		bool IsDefined(uint value);

		/// <summary>
		/// Test if parameter is defined
		/// </summary>
		/// <param name="value">Value to test</param>
		/// <returns>True if defined</returns>
		bool IsDefined(short value);

		/// <summary>
		/// Test if parameter is defined
		/// </summary>
		/// <param name="value">Value to test</param>
		/// <returns>True if defined</returns>
		bool IsDefined(ushort value);
		
		/// <summary>
		/// Test if parameter is defined
		/// </summary>
		/// <param name="value">Value to test</param>
		/// <returns>True if defined</returns>
		bool IsDefined(sbyte value);

		/// <summary>
		/// Test if parameter is defined
		/// </summary>
		/// <param name="value">Value to test</param>
		/// <returns>True if defined</returns>
		bool IsDefined(byte value);
	}
}
