/*
 * Holds a fixed table that maps the log templates used by callers to the text actually written,
 * and formats messages through one shared instance. The constructor fills the table. Localize
 * consults the table only when its first argument equals MessageFormatter2.R, and otherwise, or
 * when no entry exists, returns the template unchanged. FormatMessage passes the shared Instance
 * to MessageFormatter2.K together with the template and its arguments.
 */
namespace MongoDbProvider {
/// <summary>
/// Maps log message keys to their localized text.
/// </summary>
internal class LocalizedMessages : IPathResolver
{
	private TypedHashtable<string, string> messages = null;

	protected internal LocalizedMessages()
	{
		// Keys are the templates callers pass in and values are the written text. Most pairs
		// differ only by a trailing period, comma or space; for example "Success: ({0} ms)"
		// becomes "Success: ({0} ms).".
		this.messages = new TypedHashtable<string, string>();

		this.messages.Replace("Page successful: {0} results ({1} ms)", "Page successful: {0} results ({1} ms).");
		this.messages.Replace("Success: {0} results ({1} ms)", "Success: {0} results ({1} ms).");
		this.messages.Replace("Success: ({0} ms)", "Success: ({0} ms).");
		this.messages.Replace("NextPage: [{0}]", "NextPage: [{0}]. ");
		this.messages.Replace("Executed query: [{0}]", "Executed query: [{0}].");
		this.messages.Replace("Executing query: [{0}]", "Executing query: [{0}].");
		// The written text gains a leading space as well as a closing period.
		this.messages.Replace("Mode: [Schema Only]", " Mode: [Schema Only].");
		this.messages.Replace("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");
		this.messages.Replace("Opened {0} connection. Version: {1}.", "Opened {0} connection. Version: {1}.");
		this.messages.Replace("Edition: [{0}].", "Edition: [{0}].");
		this.messages.Replace("Connection String: {0}", "Connection String: {0}");
		// Several keys have two spaces after "Executed", as in "Executed  catalog query". A caller
		// must use that exact spelling to get the single-spaced "Executed catalog query," back.
		this.messages.Replace("Executed  catalog query", "Executed catalog query,");
		this.messages.Replace("Executing catalog query", "Executing catalog query.");
		this.messages.Replace("Executed  schema query: [{0}]", "Executed schema query: [{0}],");
		this.messages.Replace("Executing schema query: [{0}]", "Executing schema query: [{0}].");
		this.messages.Replace("Executed  table schema query: Table: [{0}]", "Executed table schema query: Table: [{0}], ");
		this.messages.Replace("Executing table schema query: [{0}]", "Executing table schema query: [{0}]. ");
		this.messages.Replace("Executed  view schema query: [{0}]", "Executed view schema query: [{0}],");
		this.messages.Replace("Executing view schema query: [{0}]", "Executing view schema query: [{0}].");
		this.messages.Replace("Executed  column schema query: [{0}]", "Executed column schema query: [{0}], ");
		this.messages.Replace("Executing column schema query: [{0}]", "Executing column schema query: [{0}]. ");
		this.messages.Replace("Executed  procedure schema query: [{0}]", "Executed procedure schema query: [{0}], ");
		this.messages.Replace("Executed  procedure parameters schema query: [{0}]", "Executed procedure parameters schema query: [{0}]. ");
		this.messages.Replace("Executing procedure parameters schema query: [{0}]", "Executing procedure parameters schema query: [{0}],");
		this.messages.Replace("Executed  indexes schema query: [{0}]", "Executed indexes schema query: [{0}],");
		this.messages.Replace("Executing indexes schema query: [{0}]", "Executing indexes schema query: [{0}].");
		this.messages.Replace("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
		this.messages.Replace("Executed  cache query: [{0}]", "Executed cache query: [{0}] ");
		this.messages.Replace("Executed  query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");
		this.messages.Replace("Args: [{0}].", "Args: [{0}].");
		this.messages.Replace("Error: {0}", "Error: {0}");
		this.messages.Replace("Cache failed: {0}", "Cache failed: {0}");
		this.messages.Replace("Warning: {0}", "Warning: {0}");
		this.messages.Replace("Invalid object name '{0}'", "Invalid object name '{0}'.");
		this.messages.Replace("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
		this.messages.Replace("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
		this.messages.Replace("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");
		this.messages.Replace("Packet parsing error", "Packet parsing error");
		this.messages.Replace("Connection: PreLogin", "Connection: PreLogin");
		this.messages.Replace("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
		this.messages.Replace("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
		this.messages.Replace("Connection: Application Data", "Connection: Application Data");
		this.messages.Replace("Connection: Login", "Connection: Login");
		this.messages.Replace("SQL Batch: {0}", "SQL Batch: {0}");
		// Only the case of "query" changes in the written text.
		this.messages.Replace("System Query: {0}", "System query: {0}");
		this.messages.Replace("RPCBatch: {0}", "RPCBatch: {0}");
		this.messages.Replace("Parameter: {0}", "Parameter: {0}");
		this.messages.Replace("Parameter: {0} - {1}", "Parameter: {0} - {1}");
		this.messages.Replace("SMP Request Raw: ", "SMP Request Raw: ");
		this.messages.Replace("SMP Request: {0}", "SMP Request: {0}");
		this.messages.Replace("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
		this.messages.Replace("TDS Request Raw:", "TDS Request Raw: ");
		this.messages.Replace("TDS Request: {0}", "TDS Request: {0} ");
		this.messages.Replace("The SYN SMP packet is missed", "The SYN SMP packet is missed ");
		// This entry changes the wording and not just the punctuation. The bracketed parameter
		// form becomes "Param @{0}: DataType: {1}, Value: {2}.", keeping the same three
		// placeholders in the same order.
		this.messages.Replace("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");
		this.messages.Replace("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
		this.messages.Replace("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");
		this.messages.Replace("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' cache table.");
		this.messages.Replace("The [{0}] cache table is locked.", "The [{0}] cache table is locked.");
	}

	public string Localize(string b, string c)
	{
		string result = c;
		// Equals is called on b, so b must not be null. Any other first argument skips the table
		// entirely.
		if (b.Equals(MessageFormatter2.R)) {
			string localized = this.messages.Get(c);
			if (localized != null) {
				result = localized;
			}
		}
		return result;
	}

	/// <summary>
	/// QueryExecutor calls this with keys from the table above, such as "Warning: {0}" and "Invalid
	/// object name '{0}'".
	/// </summary>
	public static string FormatMessage(string msg, params object[] args)
	{
		string message = MessageFormatter2.K(Instance, msg, args);
		return message;
	}

	/// <summary>
	/// Shared by every FormatMessage call; nothing in this class reassigns it.
	/// </summary>
	public static LocalizedMessages Instance = new LocalizedMessages();
}
}
