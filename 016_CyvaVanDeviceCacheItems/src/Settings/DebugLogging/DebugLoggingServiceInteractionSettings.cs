/*
 * Controls debug logging of messages exchanged with a service: two flags gate received and sent
 * messages. GetMessage transforms logged text, optionally pretty-printing it as JSON and then
 * cutting it to a short preview.
 */
using System;
using System.Runtime.CompilerServices;
using CyvaVan.Common.Shared.Settings;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Settings.DebugLogging
{
    [Serializable]
    public class DebugLoggingServiceInteractionSettings : BaseSettings, IDebugLoggingServiceInteractionSettings
    {
        /// <summary>
        /// Character limit for the short preview; longer text is cut and gets " ..." appended.
        /// </summary>
        private const int MaxLength = 80;

        public DebugLoggingServiceInteractionSettings()
        {
        }

        [JsonProperty("ingoing-messages")]
        public bool IngoingMessages { get; set; }

        [JsonProperty("outgoing-messages")]
        public bool OutgoingMessages { get; set; }

        [JsonProperty("short-version")]
        public bool ShortVersion { get; set; }

        [JsonProperty("format-output")]
        public bool FormatOutput { get; set; }

        public bool CanLogReceived()
        {
            return IngoingMessages;
        }

        public bool CanLogSent()
        {
            return OutgoingMessages;
        }

        /// <summary>
        /// Formatting runs before shortening, because a cut string would no longer parse as JSON.
        /// With both flags set, a 200-character message becomes indented JSON and then its first 80
        /// characters plus " ...", 84 in all. With ShortVersion set, message must be non-null.
        /// </summary>
        public string GetMessage(string message)
        {
            var result = FormatOutput ? FormatMessage(message) : message;
            return ShortVersion ? ShortMessage(result) : result;
        }

        /// <summary>
        /// Resets only the two direction flags; ShortVersion and FormatOutput keep their current
        /// values.
        /// </summary>
        public override bool FillDefault()
        {
            IngoingMessages = false;
            OutgoingMessages = false;

            return true;
        }

        public override bool Verify()
        {
            return true;
        }

        private string FormatMessage(string message)
        {
            var source = message;
            // Parses into a dynamic object and re-serializes it indented; Json.NET throws if the
            // text is not valid JSON.
            var formatted = JsonConvert.SerializeObject(JsonConvert.DeserializeObject<dynamic>(source), Formatting.Indented);
            return formatted;
        }

        private string ShortMessage(string message)
        {
            if (message.Length <= MaxLength)
            {
                return message;
            }

            return message.Substring(0, MaxLength) + " ...";
        }
    }
}
