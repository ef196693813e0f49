/*
 * Formats exceptions into log text and writes each message to the trace listeners. It also
 * publishes the message as an item when a dispatcher and a default realm are set. LogDetailed
 * writes an "error" entry with the message and the exception text, then a "debug" entry with the
 * stack traces of the exception and of each inner exception in turn. Defining TRACE keeps the
 * Trace call in Write compiled in.
 */
#define TRACE
using System;
using System.Diagnostics;

namespace SqlFunctions
{
	internal sealed class ErrorLogger 
	{
		private EventDispatcher dispatcher = null;
		public static string DefaultContext				= DataProvider.ProviderDisplayName;
		internal ErrorLogger(EventDispatcher dispatcher)
		{
			this.dispatcher 	= dispatcher;
		}
		public void LogError(string message, Exception exception)
		{
			this.LogDetailed("", message, exception);
		}
		public void LogDetailed(string script, string message, Exception exception)
		{
			string text = "";
			if (message != null){text		= text + message + " \n";}
			
			// A WrappedMelmeTroException produces no entry at all, not even the message.
			if (exception is WrappedMelmeTroException){return;}
			
			if (exception is ParseFailure)
			{
					ParseFailure failure	= (ParseFailure)exception;
					string prefix 			= text;
					// For a parse failure, the text is the message, then the context, ": ", the
					// failure message, and the full message on a new line.
					string[] parts 			= new string[]{ prefix, failure.GetContext(), ": ", failure.GetMessage(), " \n", failure.GetFullMessage()};
					
					text			= string.Concat(parts);
			}
			else if (exception is DetailedException)
			{
					DetailedException detailed	= (DetailedException)exception;
					text		= text + detailed.GetContext() + ": " + detailed.GetMessage();
			}
			else
			{
					text	+= ExceptionFormatter.Format(exception);
			}
			
			this.Write(script, "error", text);
			string trace	= MelmeTroUtils.GetStackTrace(exception);
			Exception inner = exception;
			
			while (inner.InnerException != null)
			{
					inner			= inner.InnerException;
					trace			+= Environment.NewLine;
					trace			= trace + "InnerException: " + inner.Message + Environment.NewLine;
					trace 			+= MelmeTroUtils.GetStackTrace(inner);
			}
			
			this.Write(script, "debug", "StackTrace: " + trace);
		}
		public void Write(string script, string type, string message)
		{
			if (message == null || message.Length <= 0){return;}
			
			script	= MelmeTroUtils.NormalizePath(script);
			script	= script.Replace("\\", "/");
			// After normalizing, the path is rooted at "~": "/x" becomes "~/x", "a/b.x" becomes
			// "~/a/b.x", and a path already starting with "~" is kept.
			if (script.StartsWith("/")){script	= "~" + script;}
			
			if (!script.StartsWith("~")){script	= "~/" + script;}
	
			if (this.dispatcher != null && !Utilities.IsNullOrEmpty(GatewayClient.DefaultRealm))
			{
					MirorelItem	item	= new MirorelItem();
					item.SetAttribute("script", script);
					item.SetAttribute("type", type);
					item.SetAttribute("message", message);
					item.SetAttribute("timestamp", ErrorLogger.Timestamp());
					
					if (this.dispatcher != null){this.dispatcher.Publish(GatewayClient.DefaultRealm, item, null);}
			}
			
			// The trace output is written every time, with the entry type as its category, whether
			// or not an item was published.
			Trace.WriteLine(message, type);
		}
		public static string Timestamp()
		{
			string text			= new FlexibleDateTime().Format("yyyy-MM-dd'T'HH:mm:ss.fff");
			return text;
		}
	}
}
