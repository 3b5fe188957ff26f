/*
 * Internal action codes, each with an explicit int value, so the values are not sequential.
 */
namespace CyvaVan.Devices.Zalvivo.Core
{
    internal enum ZalvivoActionCode : int
    {
        READ_VERSION = 0,
        READ_MEMORY = 8,
        WRITE_SMB_SETTINGS = 17, // 0x00000011
        READ_SMB_COMMAND = 18, // 0x00000012
        WRITE_SMB_COMMAND = 19, // 0x00000013
    }
}
