/*
 * Options object that a data access returns from GetTable3 and that DbResultSet reads. The
 * constructor sets isEnabled to true, excludedTables to an empty array, and every other field to
 * null or false.
 */
namespace SqlFunctions
{
    internal sealed class ResultOptions
    {
        public bool isEnabled;
        public string[] filters;
        public bool useNativeTypes;
        public bool skipDefaults;
        public bool showHidden;
        public string[] excludedTables;
        public bool includeViews;
        public bool caseSensitive;
        public bool returnNulls;
        public string[] schemas;
        public string catalog;
        public string authToken;
        public string authScope;
        public string domain;
        public string description;
        public string[] keywords;
        public bool quoteIdentifiers;
        public string[] tableTypes;
        /// <summary>
        /// When true, DbResultSet.NextResult closes the reader once no further result remains.
        /// </summary>
        public bool closeReaderOnNext;
        public bool traceEnabled;

        public ResultOptions()
        {
            isEnabled = true;
            filters = null;
            // Empty rather than null, so code can loop over it without a null check.
            excludedTables = new string[0];
            skipDefaults = false;
            showHidden = false;
            includeViews = false;
            caseSensitive = false;
            returnNulls = false;
            schemas = null;
            catalog = null;
            authToken = null;
            authScope = null;
            domain = null;
            description = null;
            keywords = null;
            quoteIdentifiers = false;
            tableTypes = null;
            closeReaderOnNext = false;
            traceEnabled = false;
        }
    }
}
