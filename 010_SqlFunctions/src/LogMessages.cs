/*
 * Holds a fixed table of log message texts keyed by the message string that callers pass. Localize
 * swaps a key for its table text only when the requested language is the Japanese one; any other
 * language gets the key back unchanged. The static Format method formats through
 * LocalizedMessages, passing the shared Instance as the resource set. The table is filled once, in
 * the constructor, when Instance is created.
 */
using System;

namespace SqlFunctions {
	///<summary>Log message texts.</summary>
	internal class LogMessages : LocalizedResourcesBase {
		/// <summary>
		/// Single shared instance, built when the class is first used; Format always goes through
		/// it.
		/// </summary>
		public static LogMessages Instance = new LogMessages();

		/// <summary>
		/// Maps the exact key text to the text returned by Localize; it is written only in the
		/// constructor.
		/// </summary>
		TypedHashtable<string, string>
			t = null;

		protected internal LogMessages()
			: base() {
			t = new TypedHashtable<string, string>();
			// Lookups match the whole key exactly, so a caller must pass the key text character
			// for character. Several values differ from their keys by a trailing period, comma or
			// space, so the returned text can differ slightly from the key.
			t.Put("Error: {0}", "Error: {0}");
			t.Put("Cache failed: {0}", "Cache failed: {0}");
			t.Put("Warning: {0}", "Warning: {0}");
			t.Put("Invalid object name '{0}'", "Invalid object name '{0}'.");
			t.Put("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
			t.Put("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
			t.Put("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
			t.Put("Page successful: {0} results ({1} ms)", "Page successful: {0} results ({1} ms).");
			t.Put("Success: {0} results ({1} ms)", "Success: {0} results ({1} ms).");
			t.Put("Success: ({0} ms)", "Success: ({0} ms).");
			t.Put("NextPage: [{0}]", "NextPage: [{0}]. ");
			t.Put("Executed query: [{0}]", "Executed query: [{0}].");
			t.Put("Executing query: [{0}]", "Executing query: [{0}].");
			t.Put("Mode: [Schema Only]", " Mode: [Schema Only].");
			t.Put("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
			t.Put("Opened {0} connection. Version: {1}.", "Opened {0} connection. Version: {1}.");
			t.Put("Edition: [{0}].", "Edition: [{0}].");
			t.Put("Connection String: {0}", "Connection String: {0}");
			// Keys beginning with "Executed" have two spaces after that word, while their values
			// have one. A caller using a single space would miss the entry and get its own text
			// back.
			t.Put("Executed  catalog query", "Executed catalog query,");
			t.Put("Executing catalog query", "Executing catalog query.");
			t.Put("Executed  schema query: [{0}]", "Executed schema query: [{0}],");
			t.Put("Executing schema query: [{0}]", "Executing schema query: [{0}].");
			t.Put("Executed  table schema query: Table: [{0}]", "Executed table schema query: Table: [{0}], ");
			t.Put("Executing table schema query: [{0}]", "Executing table schema query: [{0}]. ");
			t.Put("Executed  view schema query: [{0}]", "Executed view schema query: [{0}],");
			t.Put("Executing view schema query: [{0}]", "Executing view schema query: [{0}].");
			t.Put("Executed  column schema query: [{0}]", "Executed column schema query: [{0}], ");
			t.Put("Executing column schema query: [{0}]", "Executing column schema query: [{0}]. ");
			t.Put("Executed  procedure schema query: [{0}]", "Executed procedure schema query: [{0}], ");
			t.Put("Executed  procedure parameters schema query: [{0}]", "Executed procedure parameters schema query: [{0}]. ");
			t.Put("Executing procedure parameters schema query: [{0}]", "Executing procedure parameters schema query: [{0}],");
			t.Put("Executed  indexes schema query: [{0}]", "Executed indexes schema query: [{0}],");
			t.Put("Executing indexes schema query: [{0}]", "Executing indexes schema query: [{0}].");
			t.Put("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
			t.Put("Executed  cache query: [{0}]", "Executed cache query: [{0}] ");
			t.Put("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
			t.Put("Args: [{0}].", "Args: [{0}].");
			t.Put("Packet parsing error", "Packet parsing error");
			t.Put("Connection: PreLogin", "Connection: PreLogin");
			t.Put("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
			t.Put("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
			t.Put("Connection: Application Data", "Connection: Application Data");
			t.Put("Connection: Login", "Connection: Login");
			t.Put("SQL Batch: {0}", "SQL Batch: {0}");
			t.Put("System Query: {0}", "System query: {0}");

			t.Put("RPCBatch: {0}", "RPCBatch: {0}");
			t.Put("Parameter: {0}", "Parameter: {0}");
			t.Put("Parameter: {0} - {1}", "Parameter: {0} - {1}");
			t.Put("SMP Request Raw: ", "SMP Request Raw: ");
			t.Put("SMP Request: {0}", "SMP Request: {0}");
			t.Put("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
			t.Put("TDS Request Raw:", "TDS Request Raw: ");
			t.Put("TDS Request: {0}", "TDS Request: {0} ");
			t.Put("The SYN SMP packet is missed", "The SYN SMP packet is missed ");
			// This value has a different layout from its key but keeps the same {0}, {1} and {2}
			// placeholders, so the arguments are still filled in by position.
			t.Put("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");
			t.Put("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
			t.Put("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");
			t.Put("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' cache table.");
			t.Put("The [{0}] cache table is locked.", "The [{0}] cache table is locked.");
		}

		///<summary>Message translation.</summary>
		///<param name="k">Language of the message.</param>
		///<param name="text">Singular message-text.</param>
		public string Localize(string k, string text) {
			// Falls back to the caller's text when no translation applies.
			string message = text;
			// k must not be null, because Equals is called on it.
			if (k.Equals(LocalizedMessages.JapaneseLanguage)) {
				// An unknown key leaves message as the original text.
				string resourceText = t.GetItem(text);
				if (null != resourceText) {
					message = resourceText;
				}  // if.
			} // if.

			return message;
		}

		/// <summary>Formats a message with its arguments.</summary>
		public static string Format(string k, params object[] l) {
			// The translated text comes from LocalizedMessages.GetMessage, which is given this
			// class's shared instance and the arguments.
			string translation = LocalizedMessages.GetMessage((LocalizedResourcesBase) Instance, k, l);
			return translation;
		}

	} // LogMessages
} // Namespace.
