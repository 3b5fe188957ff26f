namespace CyvaVan.Devices.Zalvivo.Core
{
    /// <summary>
    /// Zalvivo command codes
    /// </summary>
    public enum ZalvivoCommandCode : int
    {
        /// <summary>
        /// Values equal the PMBus command bytes sent to the supply, so each must keep its exact
        /// number.
        /// </summary>
        PAGE = 0,
        FAN_CONFIG_1_2 = 58, // 0x0000003A
        FAN_COMMAND_1 = 59, // 0x0000003B
        VOUT_OV_FAULT_LIMIT = 64, // 0x00000040
        VOUT_OV_WARN_LIMIT = 66, // 0x00000042
        VOUT_UV_WARN_LIMIT = 67, // 0x00000043
        VOUT_UV_FAULT_LIMIT = 68, // 0x00000044
        IOUT_OC_FAULT_LIMIT = 70, // 0x00000046
        IOUT_OC_WARN_LIMIT = 74, // 0x0000004A
        POUT_OP_FAULT_LIMIT = 104, // 0x00000068
        POUT_OP_WARN_LIMIT = 106, // 0x0000006A
        STATUS_BYTE = 120, // 0x00000078
        STATUS_WORD = 121, // 0x00000079
        STATUS_VOUT = 122, // 0x0000007A
        STATUS_IOUT = 123, // 0x0000007B
        STATUS_INPUT = 124, // 0x0000007C
        STATUS_TEMPERATURE = 125, // 0x0000007D
        STATUS_CML = 126, // 0x0000007E
        /// <summary>
        /// Shares the number 128 with BUSY in the status enum; the two enums are separate and never
        /// mixed.
        /// </summary>
        STATUS_MFR_SPECIFIC = 128, // 0x00000080
        STATUS_FANS_1_2 = 129, // 0x00000081
        READ_VIN = 136, // 0x00000088
        READ_IIN = 137, // 0x00000089
        READ_VCAP = 138, // 0x0000008A
        READ_VOUT = 139, // 0x0000008B
        READ_IOUT = 140, // 0x0000008C
        READ_TEMPERATURE_1 = 141, // 0x0000008D
        READ_TEMPERATURE_2 = 142, // 0x0000008E
        READ_TEMPERATURE_3 = 143, // 0x0000008F
        READ_FAN_SPEED_1 = 144, // 0x00000090
        READ_POUT = 150, // 0x00000096
        READ_PIN = 151, // 0x00000097
        READ_MFR_MODEL = 154, // 0x0000009A
        READ_MFR_REVISION = 155, // 0x0000009B
        /// <summary>
        /// Codes from 216 up are manufacturer-specific and act on the 12V rail selected through
        /// MFR_12VMON_INDEX.
        /// </summary>
        MFR_12V_OCP_MODE = 216, // 0x000000D8
        MFR_READ_STATE = 227, // 0x000000E3
        MFR_12VMON_INDEX = 231, // 0x000000E7
        MFR_READ_12V_IOUT = 232, // 0x000000E8
        MFR_READ_12V_POUT = 233, // 0x000000E9
        MFR_12V_IOUT_OC_FAULT_LIMIT = 234, // 0x000000EA
        MFR_12V_POUT_OP_FAULT_LIMIT = 235, // 0x000000EB
        MFR_12V_IOUT_OC_FAULT_ENABLED = 236, // 0x000000EC
        MFR_READ_TOTAL_POUT = 238, // 0x000000EE
        FAN_INDEX = 240, // 0x000000F0
    }
}
