using System.Diagnostics;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    /// <summary>
    /// Writes to the Windows event log
    /// </summary>
    public static class EventLogUtils
    {
        /// <summary>
        /// Event source of the entries
        /// </summary>
        private const string Source = "TouchpointAnalyticsClient";

        /// <summary>
        /// Writes an entry with the code as its event id
        /// </summary>
        public static void WriteEntryInEvents(string message, EventLogEntryType type, WindowsEventCodes code)
        {
            EventLog.WriteEntry(Source, message, type, (int)code);
        }
    }
}
