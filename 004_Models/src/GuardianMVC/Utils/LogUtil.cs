using System.Diagnostics;

namespace GuardianMVC.Utils
{
    public static class LogUtil
    {
        /// <summary>Writes to the Application event log under the source "UMS Guardian", as the log-in page does.</summary>
        public static void Write2Log(string message, EventLogEntryType type)
        {
            using (EventLog eventLog = new EventLog("Application"))
            {
                eventLog.Source = "UMS Guardian";
                eventLog.WriteEntry(message, type);
            }
        }
    }
}
