/*
 * Holds a message table for localizing the log and status texts that the rest of the code passes
 * through Format. Keys are the exact format strings callers use. A value replaces its key only
 * when the requested culture is Localizer.JapaneseCulture, and unknown text passes through
 * unchanged. Most values repeat their key verbatim, so for those the lookup changes nothing; a few
 * add or drop spaces, change case or change the layout.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  internal class MessageCatalog : ITextTransform {
    /// <summary>
    /// Shared instance handed to Localizer.Localize by Format; its table is filled once, in the
    /// constructor.
    /// </summary>
    public static MessageCatalog Instance = new MessageCatalog();
    private TypedHashtable<string, string> messages = null;

    protected internal MessageCatalog() {
      messages = new TypedHashtable<string, string>();

      // A key must match the caller's format string character for character, including
      // placeholders and punctuation, or the lookup misses and the text is used as given.
      messages.SetItem("Page successful: {0} results ({1} ms).", "Page successful: {0} results ({1} ms).");
      messages.SetItem("Success: {0} results ({1} ms).", "Success: {0} results ({1} ms).");
      messages.SetItem("Success: ({0} ms).", "Success: ({0} ms).");
      // The value adds a trailing space, so "NextPage: [{0}]." comes back as "NextPage: [{0}]. "
      // for the Japanese culture.
      messages.SetItem("NextPage: [{0}].", "NextPage: [{0}]. ");
      messages.SetItem("Executed query: [{0}].", "Executed query: [{0}].");
      messages.SetItem("Executing query: [{0}].", "Executing query: [{0}].");
      // Unlike its key, this value starts with a space.
      messages.SetItem("Mode: [Schema Only].", " Mode: [Schema Only].");
      messages.SetItem("Cache: {0} rows inserted or updated.", "Cache: {0} rows inserted or updated.");

      messages.SetItem("Opened {0} connection. Version: {1}.", "Opened {0} connection. Version: {1}.");
      messages.SetItem("Edition: [{0}].", "Edition: [{0}].");
      messages.SetItem("Connection String: {0}", "Connection String: {0}");

      messages.SetItem("Executed catalog query,", "Executed catalog query,");
      messages.SetItem("Executing catalog query.", "Executing catalog query.");

      messages.SetItem("Executed schema query: [{0}],", "Executed schema query: [{0}],");
      messages.SetItem("Executing schema query: [{0}].", "Executing schema query: [{0}].");

      messages.SetItem("Executed table schema query: Table: [{0}],", "Executed table schema query: Table: [{0}], ");
      messages.SetItem("Executing table schema query: [{0}].", "Executing table schema query: [{0}]. ");

      messages.SetItem("Executed view schema query: [{0}],", "Executed view schema query: [{0}],");
      messages.SetItem("Executing view schema query: [{0}].", "Executing view schema query: [{0}].");

      messages.SetItem("Executed column schema query: [{0}],", "Executed column schema query: [{0}], ");
      messages.SetItem("Executing column schema query: [{0}].", "Executing column schema query: [{0}]. ");

      messages.SetItem("Executed procedure schema query: [{0}],", "Executed procedure schema query: [{0}], ");
      messages.SetItem("Executed procedure parameters schema query: [{0}].", "Executed procedure parameters schema query: [{0}]. ");
      messages.SetItem("Executing procedure parameters schema query: [{0}],", "Executing procedure parameters schema query: [{0}],");

      messages.SetItem("Executed indexes schema query: [{0}],", "Executed indexes schema query: [{0}],");
      messages.SetItem("Executing indexes schema query: [{0}].", "Executing indexes schema query: [{0}].");

      messages.SetItem("Executing cache query: [{0}]", "Executing cache query: [{0}] ");
      messages.SetItem("Executed cache query: [{0}]", "Executed cache query: [{0}] ");
      messages.SetItem("Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).", "Executed query: [{0}].  Success: {1} rows deleted {2}  rows inserted/updated ({3} ms).");

      messages.SetItem("Args: [{0}].", "Args: [{0}].");

      messages.SetItem("Error: {0}", "Error: {0}");
      messages.SetItem("Cache failed: {0}", "Cache failed: {0}");
      messages.SetItem("Warning: {0}", "Warning: {0}");
      messages.SetItem("Invalid object name '{0}'.", "Invalid object name '{0}'.");
      messages.SetItem("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
      messages.SetItem("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
      messages.SetItem("Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.", "Warning: ReplicateIgnoreDeletedErrors is set to true, an error occured in GETDELETED but was ignored.");

      messages.SetItem("Packet parsing error", "Packet parsing error");
      messages.SetItem("Connection: PreLogin", "Connection: PreLogin");
      messages.SetItem("Connection: TLS Negotiation Hello", "Connection: TLS Negotiation Hello");
      messages.SetItem("Connection: TLS Key Exchange", "Connection: TLS Key Exchange");
      messages.SetItem("Connection: Application Data", "Connection: Application Data");
      messages.SetItem("Connection: Login", "Connection: Login");
      messages.SetItem("SQL Batch: {0}", "SQL Batch: {0}");
      // The value lowercases "query", so here the output differs from the key.
      messages.SetItem("System Query: {0}", "System query: {0}");
      messages.SetItem("RPCBatch: {0}", "RPCBatch: {0}");
      messages.SetItem("Parameter: {0}", "Parameter: {0}");
      messages.SetItem("Parameter: {0} - {1}", "Parameter: {0} - {1}");
      messages.SetItem("SMP Request Raw: ", "SMP Request Raw: ");
      messages.SetItem("SMP Request: {0}", "SMP Request: {0}");
      messages.SetItem("TDS Request Raw(Fragment):", "TDS Request Raw(Fragment): ");
      messages.SetItem("TDS Request Raw:", "TDS Request Raw: ");
      messages.SetItem("TDS Request: {0}", "TDS Request: {0} ");
      messages.SetItem("The SYN SMP packet is missed", "The SYN SMP packet is missed ");

      // This value uses a different layout: "[Parameter Column:x, DataType:y, Value:z]" becomes
      // "Param @x: DataType: y, Value: z.", with the same three placeholders in the same order.
      messages.SetItem("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "Param @{0}: DataType: {1}, Value: {2}.");

      messages.SetItem("Batch Processor: Prepared Parameters: {0}.", "Batch Processor: Prepared Parameters: {0}.");
      messages.SetItem("Batch Processor: Preparing statement: [{0}].", "Batch Processor: Preparing statement: [{0}].");

      messages.SetItem("Get last modified datetime from '{0}' cache table.", "Get last modified datetime from '{0}' cache table.");
      messages.SetItem("The [{0}] cache table is locked.", "The [{0}] cache table is locked.");

    }

    /// <summary>
    /// culture must not be null, because Equals is called on it. For any other culture the text is
    /// returned as it is.
    /// </summary>
    public string Localize(string culture, string text) {
      string result = text;
      if(culture.Equals(Localizer.JapaneseCulture)) {
        string translated = this.messages.GetItem(text);
        // A missing key yields null, and the original text is kept.
        if(translated != null) {
          result = translated;
        }
      }
      string output = result;
      return output;
    }

    /// <summary>
    /// Passes the format, the args and the shared catalog to Localizer.Localize and returns the
    /// result; format is the same text this catalog's Localize would look up.
    /// </summary>
    public static string Format(string format, params object[] args) {
      string result = Localizer.Localize(Instance, format, args);
      return result;
    }
  }
}
