/*
 * Sensor kinds. Each member carries the string used when it is serialized through EnumMember,
 * while IdGererator puts the member name into sensor ids, so the member names and the strings
 * serve different consumers. SettingsCache passes a sensor's type to the caller's default-settings
 * factory. Members have implicit ordinals starting at Fan = 0, so inserting a member shifts the
 * number of every member after it.
 */
namespace CyvaVan.DeviceCache.Items.Sensors
{
    using System.Runtime.Serialization;

    public enum SensorType
    {
        [EnumMember(Value = "fan")]
        Fan,
        [EnumMember(Value = "pump")]
        Pump,
        [EnumMember(Value = "temperature")]
        Temperature,
        [EnumMember(Value = "temperature-core")]
        TemperatureCore,
        [EnumMember(Value = "temperature-package")]
        TemperaturePackage,
        [EnumMember(Value = "led")]
        Led,
        [EnumMember(Value = "cas-latency")]
        CasLatency,
        [EnumMember(Value = "command-rate")]
        CommandRate,
        [EnumMember(Value = "cycle-time")]
        CycleTime,
        [EnumMember(Value = "dram-frequency")]
        DramFrequency,
        [EnumMember(Value = "ras-precharge")]
        RasPrecharge,
        [EnumMember(Value = "ras-to-cas-delay")]
        RasToCasDelay,
        [EnumMember(Value = "voltage-in")]
        VoltageIn,
        /// <summary>
        /// The member name and the serialized string differ here: ids use "Voltage3V", while
        /// serialization writes "voltage-3_3".
        /// </summary>
        [EnumMember(Value = "voltage-3_3")]
        Voltage3V,
        [EnumMember(Value = "voltage-5")]
        Voltage5V,
        [EnumMember(Value = "voltage-12")]
        Voltage12V,
        [EnumMember(Value = "voltage-bat")]
        VoltageBat,
        [EnumMember(Value = "voltage-core")]
        VoltageCore,
        [EnumMember(Value = "power-in")]
        PowerIn,
        [EnumMember(Value = "power-out")]
        PowerOut,
        [EnumMember(Value = "power-12")]
        Power12V,
        [EnumMember(Value = "power-5")]
        Power5V,
        [EnumMember(Value = "power-3_3")]
        Power3V,
        [EnumMember(Value = "current-item-12")]
        CurrentItem12V,
        [EnumMember(Value = "current-item-sata")]
        CurrentItemSata,
        [EnumMember(Value = "current-item-atx")]
        CurrentItemAtx,
        [EnumMember(Value = "current-12")]
        Current12V,
        [EnumMember(Value = "current-5")]
        Current5V,
        [EnumMember(Value = "current-3_3")]
        Current3V,
        [EnumMember(Value = "load")]
        Load,
        [EnumMember(Value = "battery-charge")]
        BatteryCharge,
        [EnumMember(Value = "battery-status")]
        BatteryStatus,
        [EnumMember(Value = "cujo-gpu-status")]
        CujoGPUStatus,
        /// <summary>
        /// The Cujo members serialize without the prefix, for example CujoCPUPump as "cpu-pump".
        /// </summary>
        [EnumMember(Value = "cpu-pump")]
        CujoCPUPump,
        [EnumMember(Value = "cpu-temperature")]
        CujoCPUTemperature,
        [EnumMember(Value = "gpu-pump")]
        CujoGPUPump,
        [EnumMember(Value = "gpu-temperature")]
        CujoGPUTemperature,
        /// <summary>
        /// FanVoltage1 and FanVoltage2 serialize as "cpu-pump-voltage" and "gpu-pump-voltage".
        /// </summary>
        [EnumMember(Value = "cpu-pump-voltage")]
        FanVoltage1,
        [EnumMember(Value = "gpu-pump-voltage")]
        FanVoltage2
    }
}
