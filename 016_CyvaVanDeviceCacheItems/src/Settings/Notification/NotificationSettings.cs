/*
 * Holds the fan, LED, file and shutdown actions to take on a notification, mapped to JSON, plus
 * two in-memory DateTime values that JSON skips. The constructor stamps TimeLastModified, and then
 * FillDefault creates fresh actions and stamps Timestamp; Update later refreshes only
 * TimeLastModified. Callers use IsActive to see whether any action is on, and RemoveHandle to read
 * and clear the handled flags.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Settings.Notification
{
    [System.Serializable]
    public class NotificationSettings : BaseSettings
    {
        [JsonProperty("fans-action")]
        public FanAction FanAction { get; set; }

        [JsonProperty("leds-action")]
        public LedAction LedAction { get; set; }

        [JsonProperty("file-action")]
        public FileAction FileAction { get; set; }

        [JsonProperty("shutdown-action")]
        public ShutdownAction ShutdownAction { get; set; }

        [JsonIgnore]
        public DateTime Timestamp { get; set; }

        [JsonIgnore]
        public DateTime TimeLastModified { get; private set; }

        public NotificationSettings()
        {
            this.TimeLastModified = DateTime.Now;
            this.FillDefault();

        }

        public override bool FillDefault()
        {
            this.FanAction = new FanAction();
            this.LedAction = new LedAction();
            this.FileAction = new FileAction();
            this.ShutdownAction = new ShutdownAction();
            this.Timestamp = DateTime.Now;
            return true;
        }

        public override bool Verify()
        {
            return true;
        }

        public void Update()
        {
            this.TimeLastModified = DateTime.Now;
        }

        public bool IsActive()
        {
            return FanAction.Active || LedAction.Active || FileAction.Active || ShutdownAction.Active;
        }

        public void RemoveHandle(out bool fanAction, out bool ledAction)
        {
            // The fan and LED flags are read before all four flags are cleared, so the out values
            // report the state just before the reset. The file and shutdown flags are cleared
            // without being reported.
            fanAction = this.FanAction.Handled;
            ledAction = this.LedAction.Handled;
            this.FanAction.Handled = false;
            this.LedAction.Handled = false;
            this.FileAction.Handled = false;
            this.ShutdownAction.Handled = false;
        }
    }
}
