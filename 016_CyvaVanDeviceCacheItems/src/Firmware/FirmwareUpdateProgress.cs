/*
 * Holds one JSON-serialisable report on a firmware update, and enums are written as strings. The
 * constructor and all setters are private, so the three factories are the only way to build one.
 * CreateProcess gives a Running state with a progress value and no status. CreateDone and
 * CreateError both give a Done state, with status Success, or with status Error plus a message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Firmware
{
    public class FirmwareUpdateProgress
    {
        [JsonProperty("update-id")]
        public string FirmwareUpdateId { get; private set; }

        [JsonProperty("state")]
        [JsonConverter(typeof(StringEnumConverter))]
        public FirmwareUpdateState FirmwareUpdateState { get; private set; }

        /// <summary>
        /// Set only by CreateProcess. Done reports leave it null.
        /// </summary>
        [JsonProperty("progress")]
        public int? Progress { get; private set; }

        /// <summary>
        /// Null while running. CreateDone sets it to Success and CreateError sets it to Error.
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(StringEnumConverter))]
        public FirmwareUpdateStatus? FirmwareUpdateStatus { get; private set; }

        [JsonProperty("error")]
        public string Error { get; private set; }

        /// <summary>
        /// Private, so callers must use one of the factories below.
        /// </summary>
        private FirmwareUpdateProgress()
        {
        }

        public static FirmwareUpdateProgress CreateProcess(string firmwareUpdateId, int progress)
        {
            return new FirmwareUpdateProgress
            {
                FirmwareUpdateId = firmwareUpdateId,
                FirmwareUpdateState = FirmwareUpdateState.Running,
                Progress = progress
            };
        }

        public static FirmwareUpdateProgress CreateDone(string firmwareUpdateId)
        {
            return new FirmwareUpdateProgress
            {
                FirmwareUpdateId = firmwareUpdateId,
                FirmwareUpdateState = FirmwareUpdateState.Done,
                FirmwareUpdateStatus = Firmware.FirmwareUpdateStatus.Success
            };
        }

        public static FirmwareUpdateProgress CreateError(string firmwareUpdateId, string error)
        {
            return new FirmwareUpdateProgress
            {
                FirmwareUpdateId = firmwareUpdateId,
                FirmwareUpdateState = FirmwareUpdateState.Done,
                FirmwareUpdateStatus = Firmware.FirmwareUpdateStatus.Error,
                Error = error
            };
        }
    }
}
