using log4net;

namespace WebReports.Api.Common
{
    /// <summary>The engine's logger: a log4net logger under the name the caller gives.</summary>
    public partial class Logger
    {
        private readonly ILog log;

        public Logger(ILog log) { this.log = log; }

        public bool IsDebugEnabled { get { return log.IsDebugEnabled; } }
        public void Debug(object message) { log.Debug(message); }
        public void ErrorFormat(string format, params object[] args) { log.ErrorFormat(format, args); }
    }

    public static partial class Log
    {
        public static Logger GetLogger(string name = "Lanvalin Logger")
        {
            return new Logger(LogManager.GetLogger(typeof(Log).Assembly, name));
        }
    }
}
