using System;

using RedshiftProvider;
namespace RedshiftProvider
{
    /// <summary>
    /// Cache keyed by the original SQL text of a parser.
    /// </summary>
    internal class SqlParserCache<TValue> : CaseInsensitiveCache<TValue>
    {
        #region Instance methods
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="capacity">Cache size</param>
        public SqlParserCache(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Get cache entry.
        /// </summary>
        /// <param name="parser">Parser</param>
        /// <returns>Entry or default.</returns>
        public TValue GetForParser(EvdeFen.Sql.SqlParser parser)
        {
            // A null parser gives default(TValue), the same result as a cache miss.
            return (parser != null) ? this.Get(parser.GetOriginal()) : default(TValue);
        }

        /// <summary>
        /// Put cache entry.
        /// </summary>
        /// <param name="parser">Parser</param>
        /// <param name="value">Entry</param>
        public void PutForParser(EvdeFen.Sql.SqlParser parser, TValue value)
        {
            // A null parser is ignored without an error, so nothing is stored.
            if (parser == null)
            {
                return;
            }
            // The key is the parser's original SQL text, so two queries that differ only in letter
            // case share one entry.
            this.Put(parser.GetOriginal(), value);
        }

        /// <summary>
        /// Determines whether the cache contains parser.
        /// </summary>
        /// <param name="parser">Parser</param>
        /// <returns>True if contains</returns>
        public bool ContainsParser(EvdeFen.Sql.SqlParser parser)
        {
            // A parser whose original text is empty is never reported as contained, because the
            // base cache rejects empty keys.
            return parser != null && this.Contains(parser.GetOriginal());
        }
        #endregion
    }
}
