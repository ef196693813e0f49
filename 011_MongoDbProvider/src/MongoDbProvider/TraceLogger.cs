using System;
using System.Text;

namespace MongoDbProvider {
/// <summary>
/// Provides a base class for implementing loggers which provide fault
/// notification and tracing information.
/// </summary>
internal class TraceLogger : EvdeFen.Sql.ILogger
{
	/// <summary>
	/// Writes trace entries to a named LogManager. Nothing is written when ident is null.
	/// </summary>
	private static char[] hexDigits = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
	private int maxLogLevel;
	private string ident = null;
	private string sinkPath = null;
	private int sinkLimit = -1;
	internal bool useFileSink = false;

	/// <summary>
	/// Instantiate a new logger instance.
	/// </summary>
	public TraceLogger(string ident, int maxLogLevel)
	{
		this.ident = ident;
		this.maxLogLevel = maxLogLevel;
	}

	/// <summary>
	/// Logs an arbitrary message at the specified level.
	/// </summary>
	public void Log(int logLevel, string msg, string template)
	{
		Log(logLevel, msg, template, (string[])null);
	}

	/// <summary>
	/// Logs an arbitrary message at the specified level.
	/// </summary>
	public void Log(int logLevel, string msg, string template, string entity, string operation)
	{
		Log(logLevel, msg, template, (string[])null, entity, operation);
	}

	/// <summary>
	/// Logs an array of bytes at the specified level.
	/// </summary>
	public void Log(int logLevel, string msg, byte[] bytes)
	{
		Log(logLevel, msg, bytes, 0, bytes.Length);
	}

	/// <summary>
	/// Logs an array of bytes at the specified level.
	/// </summary>
	public void Log(int logLevel, string msg, byte[] bytes, string entity, string operation)
	{
		Log(logLevel, msg, bytes, 0, bytes.Length, entity, operation);
	}

	/// <summary>
	/// Logs an array of bytes at the specified level.
	/// </summary>
	public void Log(int logLevel, string msg, byte[] bytes, int offset, int length)
	{
		// In the byte dump the loop bound is length, not offset plus length. With a nonzero offset
		// only the bytes from offset up to index length are dumped.
		if (logLevel > maxLogLevel) {
			return;
		}

		StringBuilder b = new StringBuilder();
		b.Append("\r\n");
		bool isFirstLine = true;
		string lineMessage = msg;
		// Up to 4096 bytes are written per entry, in lines of 16. For example, 5000 bytes give two
		// entries: msg, then msg plus " (Continued)".
		for (int i = offset; i < length;) {
			for (int lineBytes = 1; i < length && lineBytes <= 4096; i += 1, lineBytes += 1) {
				byte c = bytes[i];
				b.Append(hexDigits[c >> 4 & 0xF]);
				b.Append(hexDigits[c & 0xF]);
				b.Append(" ");
				if (lineBytes % 16 == 0) {
					b.Append("\r\n");
				}
			}
			Log(logLevel, lineMessage, b.ToString());
			b.Length = 0;
			b.Append("\r\n");
			if (isFirstLine) {
				lineMessage = msg + " (Continued)";
			}
			isFirstLine = false;
		}
	}

	/// <summary>
	/// Logs an array of bytes at the specified level.
	/// </summary>
	public void Log(int logLevel, string msg, byte[] bytes, int offset, int length, string entity, string operation)
	{
		if (logLevel > maxLogLevel) {
			return;
		}

		StringBuilder b = new StringBuilder();
		b.Append("\r\n");
		bool isFirstLine = true;
		string lineMessage = msg;
		for (int i = offset; i < length;) {
			for (int lineBytes = 1; i < length && lineBytes <= 4096; i += 1, lineBytes += 1) {
				byte c = bytes[i];
				b.Append(hexDigits[c >> 4 & 0xF]);
				b.Append(hexDigits[c & 0xF]);
				b.Append(" ");
				if (lineBytes % 16 == 0) {
					b.Append("\r\n");
				}
			}
			Log(logLevel, lineMessage, b.ToString(), entity, operation);
			b.Length = 0;
			b.Append("\r\n");
			if (isFirstLine) {
				lineMessage = msg + " (Continued)";
			}
			isFirstLine = false;
		}
	}

	/// <summary>
	/// Logs an arbitrary message at the specified level.
	/// </summary>
	public virtual void Log(int logLevel, string msg, string template, string[] args, string entity, string operation)
	{
		if (logLevel > maxLogLevel) {
			return;
		}

		// Logging failures are swallowed so that tracing never breaks the caller.
		try {
			if (ident != null) {
				LogManager logger;
				if (this.useFileSink) {
					// When the file sink is used, the sink path and limit are passed each time a
					// message is logged.
					logger = LogManager.k(ident, maxLogLevel, this.sinkPath, this.sinkLimit);
				}
				else {
					logger = LogManager.n(ident);
				}

				string message = msg == null ? template : msg + template;
				logger.E(logLevel, message, args, entity, operation);
			}
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Logs an arbitrary message at the specified level.
	/// </summary>
	public virtual void Log(int logLevel, string msg, string template, string[] args)
	{
		if (logLevel > maxLogLevel) {
			return;
		}

		try {
			if (ident != null) {
				LogManager logger;
				if (this.useFileSink) {
					logger = LogManager.k(ident, maxLogLevel, this.sinkPath, this.sinkLimit);
				}
				else {
					logger = LogManager.n(ident);
				}

				string message = msg == null ? template : msg + template;
				logger.F(logLevel, message, args);
			}
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Logs an arbitrary exception with a description at the specified level.
	/// </summary>
	public void LogException(int logLevel, string msg, Exception ex)
	{
		// Level 0 exceptions are logged even above maxLogLevel. In practice the inner Log call
		// still filters them by level.
		if ((logLevel > maxLogLevel) && (logLevel != 0)) {
			return;
		}

		if (ex == null) {
			return;
		}

		string eType = ex.GetType().FullName;
		Log(logLevel, msg, ExceptionFormatter.k(ex) + "\r\n" + eType + "\r\n" + FlattenStackTrace(ex));
	}

	/// <summary>
	/// Adds a listener to the underlying log.
	/// </summary>
	public void AddListener(LogListener config)
	{
		LogManager log = LogManager.n(ident);
		if (log != null) {
			log.S(config);
		}
	}

	public void Flush()
	{
		LogManager.H(ident);
	}

	/// <summary>
	/// Flattens and returns a stack trace for the specified exception in the form
	/// of a string.
	/// </summary>
	private string FlattenStackTrace(Exception ex)
	{
		StringBuilder result = new StringBuilder();
		while (ex != null) {
			// The outermost trace goes last: each inner exception's trace is put in front. For
			// example, outer A with inner B gives B, a line break, then A.
			result.Insert(0, result.Length == 0 ? ex.StackTrace : ex.StackTrace + "\r\n");
			ex = ex.InnerException;
		}
		string result2 = result.ToString();
		return result2;
	}
}
}
