/*
 * Holds the offset and optional fetch parts of a row limit as expressions plus boolean flags. The
 * offset part is fixed at construction. The fetch expression stays null and both fetch flags stay
 * false until SetFetchExpr is called, so callers reading them must allow for that. The getters
 * return the stored values unchanged.
 */
using EvdeFen.Sql;

namespace EvdeFen.Sql {
    /// <summary>
    /// A SQL Offset Fetch
    ///   the fetch portion of a limit
    /// </summary>
    public sealed class SqlOffsetFetch
    {
        private SqlExpression offsetExpr;
        private bool offset_rows = false;
        private SqlExpression fetchExpr;
        private bool fetch_first = false;
        private bool fetch_rows = false;

        public SqlOffsetFetch(SqlExpression offset, bool offset_rows)
        {
            this.offsetExpr = offset;
            this.offset_rows = offset_rows;
        }

        /// <summary>
        /// Sets all three fetch values together, and calling it again overwrites the earlier ones.
        /// </summary>
        public void SetFetchExpr(SqlExpression fetchExpr, bool fetch_first, bool fetch_rows)
        {
            this.fetchExpr = fetchExpr;
            this.fetch_first = fetch_first;
            this.fetch_rows = fetch_rows;
        }

        public bool GetOffsetRows()
        {
            return offset_rows;
        }

        public bool GetFetchRows()
        {
            return fetch_rows;
        }

        public SqlExpression GetFetchExpr()
        {
            return fetchExpr;
        }

        public SqlExpression GetOffsetExpr()
        {
            return offsetExpr;
        }

        public bool GetFetchFirst()
        {
            return fetch_first;
        }
    }
}
