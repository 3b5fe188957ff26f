namespace CyvaVan.LinkService.Service
{
    /// <summary>
    /// Request method
    /// </summary>
    internal enum MethodType
    {
        /// <summary>
        /// Unknown method
        /// </summary>
        Unknown,

        /// <summary>
        /// Request list of devices
        /// </summary>
        GetDevices,

        /// <summary>
        /// Request list of sensors
        /// </summary>
        GetSensors,

        /// <summary>
        /// Request sensor value
        /// </summary>
        GetSensorValues,

        /// <summary>
        /// Returned the last sensors values
        /// </summary>
        GetLastSensorValues,

        /// <summary>
        /// Set sensor settings.
        /// </summary>
        SetSensorSettings,

        /// <summary>
        /// Set device settings.
        /// </summary>
        SetDeviceSettings,

        /// <summary>
        /// Set sensor default values
        /// </summary>
        SetSensorDefaultSettings,

        /// <summary>
        /// Save current settings to device's memory
        /// </summary>
        SaveToDevice,

        /// <summary>
        /// Set direct led light
        /// </summary>
        SetDirectLight,

        /// <summary>
        /// Set warnings
        /// </summary>
        SetNotifications,

        /// <summary>
        /// Suppress warnings
        /// </summary>
        SuppressNotification,

        /// <summary>
        /// Update Firmware
        /// </summary>
        FirmwareUpdate,

        /// <summary>
        /// Setup debug logging
        /// </summary>
        DebugLoggingSetup,

        /// <summary>
        /// Is CL service running
        /// </summary>
        DebugLoggingServiceInteraction,

        /// <summary>
        /// Change devices light, so that it wouldn't conflict
        /// Sound Toggles and other software that needs light access.
        /// </summary>
        DevicesSwitchHardwareLight,

        /// <summary>
        /// Synchronizes the sensor reads timestamp for specific device with sensors write flush timestamp from the client.
        /// </summary>
        SensorTimestampSync,

        /// <summary>
        /// Sets led lights according to last-executed sensors.
        /// </summary>
        TriggerAction,

        /// <summary>
        /// Sets led lights like visuzlizer to show current sensors situation.
        /// </summary>
        TriggerVisualizer,

        /// <summary>
        /// Disable HDD monitoring.
        /// </summary>
        DisableHddMonitoring,

        /// <summary>
        /// Set brightness level
        /// </summary>
        SetBrightness,

        /// <summary>
        /// Fix for older Commander Pro versions (mainly RevA14)
        /// </summary>
        SetVirtualSensor,

        /// <summary>
        /// Remove debug logging
        /// </summary>
        DebugLoggingRemove,

        /// <summary>
        /// Set Cooling logging settings
        /// </summary>
        CoolingLoggingSetup,

        /// <summary>
        /// Autodetect connected hardware
        /// </summary>
        Autodetect,

        /// <summary>
        /// Some capabilities are limited by action driver (sensor support and etc)
        /// </summary>
        LimitedSoftwareMode
    }
}
