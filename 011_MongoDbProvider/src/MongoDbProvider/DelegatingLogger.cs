/*
 * Formats log lines and hands them to an IValueSetter through X, filtering by the same maximum
 * level that it gives to TraceLogger.
 */
namespace MongoDbProvider {
internal sealed class DelegatingLogger : TraceLogger
{
	private IValueSetter logger;
	private int maxLogLevel;

	internal DelegatingLogger(IValueSetter logger, int maxLogLevel) : base("", maxLogLevel)
	{
		this.logger = logger;
		this.maxLogLevel = maxLogLevel;
	}

	public override void Log(int logLevel, string msg, string template, string[] args)
	{
		// Level -1 always passes; any other level above maxLogLevel is dropped.
		if ((logLevel != -1) && (logLevel > maxLogLevel)) {
			return;
		}

		string message = msg == null ? template : msg + template;
		string allM = message;
		if ((args != null) && (args.Length > 0)) {
			allM = StringUtil.th(message, args);
		}

		if (logger != null) {
			logger.X(allM);
		}
	}
}
}
