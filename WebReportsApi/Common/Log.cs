using System;
using System.IO;
using log4net;

namespace WebReports.Api.Common
{
    /// <summary>The engine's logger: a log4net logger under the name the caller gives.</summary>
    public partial class Logger
    {
        private readonly ILog log;

        public Logger(ILog log) { this.log = log; }

        public bool IsDebugEnabled { get { return log.IsDebugEnabled; } }
        public bool IsInfoEnabled { get { return log.IsInfoEnabled; } }
        public void Debug(object message) { log.Debug(message); }
        public void DebugFormat(string format, params object[] args) { log.DebugFormat(format, args); }
        public void Info(object message) { log.Info(message); }
        public void InfoFormat(string format, params object[] args) { log.InfoFormat(format, args); }
        public void Warn(object message) { log.Warn(message); }
        public void Warn(object message, Exception ex) { log.Warn(message, ex); }
        public void Error(object message) { log.Error(message); }
        public void Error(object message, Exception ex) { log.Error(message, ex); }
        public void ErrorFormat(string format, params object[] args) { log.ErrorFormat(format, args); }
    }

    /// <summary>log4net set-up and loggers for the engine and the parts.</summary>
    public static partial class Log
    {
        public static Logger GetLogger(string name = "Lanvalin Logger")
        {
            return new Logger(LogManager.GetLogger(typeof(Log).Assembly, name));
        }

        /// <summary>Configures log4net from a site's or service's log4net.config, watching it for changes.</summary>
        public static void Initialize(FileInfo configFile)
        {
            if (configFile.Exists)
                log4net.Config.XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(typeof(Log).Assembly), configFile);
        }
    }
}
