/*
 * Byte-backed enums for command status, LED strip availability, LED color channel and connection
 * state. The status and LED-state members also carry a Description attribute with readable text
 * for each code.
 */
namespace CyvaVan.Module.ProDevices.Common
{
    /// <summary>
    /// Each member has an explicit byte value, so casting a received byte gives the named status. A
    /// byte that matches no member still casts, but it has no name or description.
    /// </summary>
    internal enum ProDeviceOutputReportStatus : byte
    {
        [System.ComponentModel.Description("Success")]
        STATUS_OK = 0x00,

        [System.ComponentModel.Description("Invalid Command code value")]
        STATUS_INVALID_COMMAND = 0x01,

        [System.ComponentModel.Description("Inappropriate port index")]
        STATUS_INVALID_PORT_INDEX = 0x10,

        [System.ComponentModel.Description("There is no sensor connected to the appropriate port")]
        STATUS_SENSOR_ABSENT = 0x11,

        [System.ComponentModel.Description("Supplied command argument has invalid value")]
        STATUS_INVALID_ARGUMENT = 0x12,
    }

    internal enum ProDeviceLedStripStateCode : byte
    {
        [System.ComponentModel.Description("There is no LED strip connected to the port")]
        LED_STATE_UNAVAILABLE = 0x00,

        [System.ComponentModel.Description("LED strip is connected to the Barbuda device")]
        LED_STATE_AVAILABLE = 0x01,
    }

    internal enum ProDeviceLedColorType : byte
    {
        Red,
        Green,
        Blue,
    }

    internal enum ProDeviceConnectionState : byte
    {
        Connected,
        Disconnected,
    }
}
