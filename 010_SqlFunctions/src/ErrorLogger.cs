/*
 * Turns messages and exceptions into log entries and publishes them through the EventDispatcher
 * given to the constructor. LogException and BuildLogEntry build the exception text and pass it to
 * WriteLog twice: first as an error entry, then as a debug entry that holds the trace of the whole
 * inner-exception chain. WriteLog normalizes the script path and publishes an entry with script,
 * type, message and timestamp attributes.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// Helper class for sending logs to Console lists
    /// </summary>
    internal sealed class ErrorLogger
    {
        private EventDispatcher dispatcher = null;

        internal ErrorLogger(EventDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }
    
        /// <summary>
        /// Logs an error
        /// </summary>
        /// <param name="message">message string</param>
        /// <param name="exception">the exception</param>
        public void LogException(string message, System.Exception exception)
        {
		    this.BuildLogEntry("", message, exception);
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        /// <param name="script">script path</param>
        /// <param name="message">message string</param>
        /// <param name="exception">the exception</param>
        public void BuildLogEntry(string script, string message, System.Exception exception)
        {
		string text = "";

		if (message != null)
		{
		    text = text + message + " \n";
		}

		// A WrappedRssException returns here before anything is written, so neither the error
		// entry nor the stack-trace entry is produced for it, even when a message was given.
		if (exception is WrappedRssException)
		{
		    return;
		}
		// ScriptException and LogException both add their source and base message. Only
		// ScriptException also appends its full message after a line break.
		if (exception is ScriptException)
		{
		    ScriptException scriptException = (ScriptException) exception;
		    text = text + scriptException.GetSource() + ": " + scriptException.GetBaseMessage() + " \n" + scriptException.GetFullMessage();
		}
		else if (exception is SqlFunctions.LogException)
		{
		    SqlFunctions.LogException logException = (SqlFunctions.LogException) exception;
		    text = text + logException.GetSource() + ": " + logException.GetBaseMessage();
		}
		else {
			text += ExceptionFormatter.T(exception);
		}
		
		// The formatted text goes out first as an "error" entry. The stack trace follows as a
		// separate "debug" entry under the same script.
		this.WriteLog(script, "error", text);
		string stackTrace = TextUtil2.Gw(exception);
		System.Exception inner = exception;
	        // Walks the InnerException chain to its end, outermost first. For each inner exception
	        // it adds a line break, that exception's message and its TextUtil2.Gw text.
	        while (inner.InnerException != null)
	        {
	            inner = inner.InnerException;
	            stackTrace += System.Environment.NewLine;
	            stackTrace += "InnerException: " + inner.Message +
	                System.Environment.NewLine;
	            stackTrace += TextUtil2.Gw(inner);
	        }
	
		this.WriteLog(script, "debug", "StackTrace: " + stackTrace);
		}

        /// <summary>
        /// Logs a message
        /// </summary>
        /// <param name="script">script path</param>
        /// <param name="type">type</param>
        /// <param name="message">message string</param>
        public void WriteLog(string script, string type, string message)
        {
			// A null or empty message publishes nothing, and the path handling below is skipped as
			// well.
			if ((message != null) && (message.Length > 0))
			{
				script = TextUtil2.Gi(script);
                script = script.Replace("\\", "/");

                // Backslashes become slashes, and then the path is rooted with "~". For example, a
                // value "a\\b.rss" coming out of TextUtil2.Gi becomes "~/a/b.rss", and "/a/b.rss"
                // becomes "~/a/b.rss". A value that already starts with "~" is kept as it is.
                if (script.StartsWith("/")) {
                    script = "~" + script;
                }
                if (!script.StartsWith("~")) {
                    script = "~/" + script;
                }
                // An entry is built only when a dispatcher was supplied and StringUtil.Xh returns
                // false for ConfigKeys.q, which is the key the entry is published under.
                if (dispatcher != null && !StringUtil.Xh(ConfigKeys.q))
                {
					AttributeItem entry = new AttributeItem();
					entry.PutAttr("script",script);
					entry.PutAttr("type",type);
					entry.PutAttr("message",message);
					entry.PutAttr("timestamp",Timestamp());
					if (dispatcher != null)
					{
						dispatcher.Publish(ConfigKeys.q, entry, null);
					}
                }
			}
		}

		/**
		 * Uses an ISO date time to keep millisecond accuracy.
		 */
        public static string Timestamp()
		{
			// The "fff" part keeps three fractional-second digits, which gives each entry's
			// timestamp attribute millisecond resolution.
			String value = new FlexibleDateTime().Format("yyyy-MM-dd'T'HH:mm:ss.fff");
			return value;
		}
		
		public static string DefaultValue = AppSettings.c;

    }
}
