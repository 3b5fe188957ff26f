/*
 * Lists two file kinds. Software is zero, so it is the default value.
 */
namespace CyvaVan.Core.Services.Update
{
    public enum FileType
    {
        Software,
        Firmware
    }
}
