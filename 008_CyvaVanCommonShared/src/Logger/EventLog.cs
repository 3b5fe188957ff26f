/*
 * Writes an Information entry to the Windows Application event log under a fixed source name, with
 * event ID 101 and category 1.
 */
namespace CyvaVan.Common.Shared.Logger
{
    public static class EventLog
    {
        public static void Log(string message)
        {
            using(var eventLog = new System.Diagnostics.EventLog("Application"))
            {
                eventLog.Source = "Elmetec Service";
                eventLog.WriteEntry(message, System.Diagnostics.EventLogEntryType.Information, 101, 1);
            }
        }
    }
}
