/*
 * Adds firmware update support to a device. FirmwareUpdate records an optional update id and
 * passes the file path to the subclass's OnFirmwareUpdate, and FirmwareUpdateId falls back to the
 * device Id when no id was given.
 */
using CyvaVan.Common.Shared.Communication;
using CyvaVan.DeviceCache.Items.Devices.Interfaces;
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public abstract class BaseFirmwareUpdateSupportedDevice : BaseDevice, IFirmwareUpdateSupported
    {
        private string firmwareUpdateId;

        protected BaseFirmwareUpdateSupportedDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
        }

        [JsonIgnore]
        public string FirmwareUpdateId 
        {
            get
            {
                return firmwareUpdateId ?? Id;
            }
        }

        public void FirmwareUpdate(string path, string firmwareUpdateId = null)
        {
            // Set before OnFirmwareUpdate runs so the subclass sees the new id; a call without an
            // id resets FirmwareUpdateId to Id.
            this.firmwareUpdateId = firmwareUpdateId;
            OnFirmwareUpdate(path);
        }

        protected abstract void OnFirmwareUpdate(string path);
    }
}
