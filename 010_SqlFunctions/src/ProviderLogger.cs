/*
 * Writes log messages up to a maximum level to a shared sink chosen by a path. Each overload
 * funnels into one of two virtual string methods: one with identifiers only, and one with
 * repository and controller as well. Byte arrays are turned into hex dumps split into chunks, and
 * exceptions into text plus stack traces. Failures while writing are swallowed.
 * LevelFilteredLogger overrides only the identifier-only string form, so that form goes to a
 * console object instead of the sink.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions {
	///<summary>Provider logger that writes through a shared log sink.</summary>
	internal class ProviderLogger : ILogger {
		/// <summary>
		/// Messages whose level is above this value are dropped; levels at or below it pass.
		/// </summary>
		private int _maxLogLevel;
		private string _fLogPath = null;
		private string connectionId = null;
		private int usagesSelector = -1;
		/// <summary>
		/// When true, each write acquires the sink with the level, connection id and selector;
		/// otherwise it only peeks an existing sink.
		/// </summary>
		internal bool enabled = false;
		///<summary>CTor.</summary>
		public ProviderLogger(string cmdOptionLogLevel, int maxLogLevel) {
			this._fLogPath = cmdOptionLogLevel;
			this._maxLogLevel = maxLogLevel;
		}

		/// <summary>
		/// The null is cast to string[] so this call binds to the virtual four-argument overload,
		/// which subclasses may override.
		/// </summary>
		public void Log(int level, string lines, string message) {
			Log(level, lines, message, (string[]) null);
		}

		public void Log(int level, string lines, string message, string repository, string controller) {
			Log(level, lines, message, (string[]) null, repository, controller);
		}

		public void Log(int level, string lines, byte[] resource) {
			Log(level, lines, resource, 0, resource.Length);
		}

		public void Log(int level, string lines, byte[] resource, string repository, string controller) {
			Log(level, lines, resource, 0, resource.Length, repository, controller);
		}

		public void Log(int level, string lines, byte[] raw, int offset, int n) {
			// Returns before any hex formatting work when the level is filtered out.
			if (level > this._maxLogLevel) {
				return;
			} // if.
			StringBuilder quotedHexadecimalLog = new StringBuilder();
			quotedHexadecimalLog.Append("\r\n");
			bool lineMarker = true;
			string o = lines;
			// The loop runs while i is below n, so n acts as the end index. The array overloads
			// pass offset 0 and the full length. Each pass of the outer loop emits at most 4096
			// bytes in one Log call. For 5000 bytes there are two calls: 4096 bytes in 256 lines
			// of 16, then 904 bytes under the label ending in " (Continued)".
			for (int i = offset; i < n;) {
				for (int j = 1; (i < n) && (j <= 4096); ++j, ++i) {
					byte b0 = raw[i];
					// The high nibble, then the low nibble, is mapped through s_digits, giving two
					// uppercase hex characters per byte.
					quotedHexadecimalLog.Append(s_digits[(b0 >> 4) & 0xF]);
					quotedHexadecimalLog.Append(s_digits[b0 & 0xF]);
					quotedHexadecimalLog.Append(" ");
					// j restarts at 1 in every chunk, and 4096 is a multiple of 16, so each chunk
					// breaks lines every 16 bytes.
					if (j % 16 == 0) {
						quotedHexadecimalLog.Append("\r\n");
					}
				}
				Log(level, o, quotedHexadecimalLog.ToString());
				quotedHexadecimalLog.Remove(0, quotedHexadecimalLog.Length); // Clear content.
				quotedHexadecimalLog.Append("\r\n");
				// Only the first chunk carries the plain label; every later chunk is marked as
				// continued.
				if (lineMarker) {
					o = lines + " (Continued)";
				}
				lineMarker = false;
			}
		}

		/// <summary>
		/// This is the same chunked hex dump, but it forwards repository and controller to the
		/// six-argument string overload.
		/// </summary>
		public void Log(int level, string lines, byte[] raw, int offset, int n, string repository, string controller) {
			if (level > this._maxLogLevel) {
				return;
			} // if.
			StringBuilder quotedHexadecimalLog = new StringBuilder();
			quotedHexadecimalLog.Append("\r\n");
			bool lineMarker = true;
			string o = lines;
			for (int i = offset; i < n;) {
				for (int j = 1; (i < n) && (j <= 4096); ++j, ++i) {
					byte b0 = raw[i];
					quotedHexadecimalLog.Append(s_digits[(b0 >> 4) & 0xF]);
					quotedHexadecimalLog.Append(s_digits[b0 & 0xF]);
					quotedHexadecimalLog.Append(" ");
					if (j % 16 == 0) {
						quotedHexadecimalLog.Append("\r\n");
					}
				}
				Log(level, o, quotedHexadecimalLog.ToString(), repository, controller);
				quotedHexadecimalLog.Remove(0, quotedHexadecimalLog.Length); // Clear content.
				quotedHexadecimalLog.Append("\r\n");
				if (lineMarker) {
					o = lines + " (Continued)";
				}
				lineMarker = false;
			}
		}

		/// <summary>Writes a message with identifiers, repository and controller to the log sink.</summary>
		/// <param name="level">Log level.</param>
		/// <param name="lines">Description.</param>
		/// <param name="message">Message.</param>
		/// <param name="lineIdentifiers">(optional) Identifiers of the message.</param>
		public virtual void Log(int level, string lines, string message, string[] lineIdentifiers, string repository, string controller) {
			if (level > this._maxLogLevel) {
				return;
			} // if.
			try {
				// With no log path, nothing is written.
				if (null != _fLogPath) {
					LogSink sink;
					if (enabled) {
						sink = LogSink.Acquire(this._fLogPath, this._maxLogLevel, this.connectionId, this.usagesSelector);
					} else {
						sink = LogSink.Peek(this._fLogPath);
					}
					// The description is used as a prefix; when it is null, only the message is
					// written.
					string text = (null == lines ? message : lines + message);
					sink.LogWithFields(level, text, lineIdentifiers, repository, controller);
				}
			} catch (Exception) { /* ignore */ }
		}

		public virtual void Log(int level, string lines, string message, string[] lineIdentifiers) {
			if (level > this._maxLogLevel) {
				return;
			} // if.
			try {
				if (null != _fLogPath) {
					LogSink sink;
					if (enabled) {
						sink = LogSink.Acquire(this._fLogPath, this._maxLogLevel, this.connectionId, this.usagesSelector);
					} else {
						sink = LogSink.Peek(this._fLogPath);
					}
					string text = (null == lines ? message : lines + message);
					sink.LogWithTags(level, text, lineIdentifiers);
				}
			} catch (Exception) { /* ignore */ }
		}

		public void LogException(int level, string lines, Exception exception) {
			// Level 0 is written even when it is above the maximum level. Other levels use the
			// normal filter.
			if (level > this._maxLogLevel && level != 0) {
				return;
			} // if.
			if (null == exception) {
				return;
			} else {
				string typeName = exception.GetType().FullName;
				// The message is the formatted exception, the exception's full type name, and the
				// stack traces from FormatStackTrace, separated by CRLF.
				Log(level, lines, ExceptionFormatter.T(exception) + "\r\n" + typeName + "\r\n" + FormatStackTrace(exception));
			} // if.
		}

		public void SetLogListener(IIntSink qV) {
			LogSink r = LogSink.Peek(_fLogPath);
			if (null != r) {
				r.SetObserver(qV);
			} // if.
		}

		public void Release() {
			LogSink.Release(_fLogPath);
		}

		private string FormatStackTrace(Exception t) {
			StringBuilder stackTrace = new StringBuilder();
			while (null != t) {
				// Walking the InnerException chain and inserting at the front puts the innermost
				// trace first. For example, outer A wrapping B gives B's trace, then CRLF, then
				// A's trace.
				stackTrace.Insert(0, (0 == stackTrace.Length ? t.StackTrace : t.StackTrace + '\r' + '\n'));
				t = t.InnerException;
			}
			string trace = (stackTrace.ToString());
			return trace;
		}

		/// <summary>
		/// Lookup table of hex digits indexed by a nibble value from 0 to 15.
		/// </summary>
		static char[] s_digits = {
	'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
};
	} // ProviderLogger
	///<summary>Logger that writes messages up to a maximum level to a console.</summary>
	internal sealed class LevelFilteredLogger : ProviderLogger {
		private ICloseable t;
		private int l;
		///<summary>CTor.</summary>
		internal LevelFilteredLogger(ICloseable console, int maxLevel)
			: base("", maxLevel) {
			// Keeps the console object that receives each text, and a copy of the maximum level
			// used by the override.
			this.t = console;
			this.l = maxLevel;
		}

		public override void Log(int level, string lines, string messageArgs, string[] lineIdentifiers) {
			// Level -1 always passes this filter; any other level above the maximum is dropped.
			if (-1 != level && level > this.l) {
				return;
			}
			string message = (null == lines ? messageArgs : lines + messageArgs);
			string text = message;
			if (null != lineIdentifiers && lineIdentifiers.Length > 0) {
				// Identifiers are merged into the text only when at least one is given.
				text = StringUtil.KM(message, lineIdentifiers);
			}
			if (null != t) {
				t.Close(text);
			} // if.
		}
	}
}
