/*
 * Byte-backed state codes for fans and temperature sensors. These are the element types of the
 * state arrays the fan reader returns, and each member has readable Description text.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;

namespace CyvaVan.Module.ProDevices.Common.FanDevice
{
    public enum ProDeviceFanStateCode : byte
    {
        [System.ComponentModel.Description("The fan is absent")]
        FAN_STATE_UNAVAILABLE = 0,

        [System.ComponentModel.Description("3-pin fan is connected")]
        FAN_STATE_3PIN = 1,

        [System.ComponentModel.Description("4-pin fan is connected")]
        FAN_STATE_4PIN = 2,

        /// <summary>
        /// A port in this state has no pin type yet, unlike 0, which means no fan at all.
        /// </summary>
        [System.ComponentModel.Description("Fan is being identifying")]
        FAN_STATE_DETECTING = 3,
    }

    public enum ProDeviceTempStateCode : byte
    {
        [System.ComponentModel.Description("There is no temperature sensor connected to the appropriate port")]
        TEMP_SENSOR_STATE_UNAVAILABLE = 0x00,

        [System.ComponentModel.Description("Temperature sensor has been successfully detected")]
        TEMP_SENSOR_STATE_AVAILABLE = 0x01,
    }
}
