/*
 * GPU status values for the Cujo model. PumpAndTermistorFail is a separate member that names both
 * failures together, and the serialized strings use the spelling "termistor".
 */
namespace CyvaVan.DeviceCache.Items.Sensors
{
    using System.Runtime.Serialization;

    public enum CujoGPUStatus
    {
        [EnumMember(Value = "normal")]
        Normal,
        [EnumMember(Value = "pump-fail")]
        PumpFail,
        [EnumMember(Value = "termistor-fail")]
        TermistorFail,
        [EnumMember(Value = "pump-and-termistor-fail")]
        PumpAndTermistorFail
    }
}
