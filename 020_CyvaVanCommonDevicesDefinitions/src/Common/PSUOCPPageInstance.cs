/*
 * Pairs a parent device with a model name and a page index; the constructor chains to this() so
 * that all of the struct's auto-properties are assigned first.
 */
namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public struct PSUOCPPageInstance
    {
        public PSUOCPPageInstance(DeviceInstance device, string model, int index) : this()
        {
            ParentDevice = device;
            DeviceModel = model;
            PageIndex = index;
        }

        public string DeviceModel { get; set; }

        public DeviceInstance ParentDevice { get; set; }

        public int PageIndex { get; set; }
    }
}
