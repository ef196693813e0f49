using System.Diagnostics;

namespace WebReports.Api.Common
{
    /// <summary>Service lifecycle messages. Mono has no Windows event log, so they go to the log4net log at the entry's level.</summary>
    public static partial class EventLogger
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(EventLogger));

        public static void WriteToEventLog(string message, EventLogEntryType type)
        {
            switch (type)
            {
                case EventLogEntryType.Error: case EventLogEntryType.FailureAudit: log.Error(message); break;
                case EventLogEntryType.Warning: log.Warn(message); break;
                default: log.Info(message); break;
            }
        }
    }
}
