namespace CyvaVan.LinkService.Responses
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Error codes
    /// </summary>
    internal enum ErrorCode
    {
        /// <summary>
        /// Unknown method.
        /// </summary>
        [EnumMember(Value = "unknown-method")]
        UnknownMethod = 1,

        /// <summary>
        /// Unable to parse parameters.
        /// </summary>
        [EnumMember(Value = "parse-parameters")]
        ParseParameters = 2,

        /// <summary>
        /// Unknown device id.
        /// </summary>
        [EnumMember(Value = "unknown-device-id")]
        UnknownDeviceId = 3,

        /// <summary>
        /// Unknown sensor id.
        /// </summary>
        [EnumMember(Value = "unknown-sensor-id")]
        UnknownSensorId = 4,

        /// <summary>
        /// Usage of incorrect device assigned to callback.
        /// </summary>
        [EnumMember(Value = "incorrect-device")]
        IncorrectDevice = 5
    }
}
