namespace SqlFunctions {
    using System;

    /// <summary>
    /// Cache of resolved values keyed by expression.
    /// </summary>
    internal class ValueCache : TypedHashtable<string, EvdeFen.Sql.SqlValue> {
        /// <summary>
        /// Initializes a new instance of the ValueCache class.
        /// </summary>
        public ValueCache() {
        }

        /// <summary>
        /// The lock object.
        /// </summary>
        private static readonly object syncRoot = new object();

        /// <summary>
        /// Return the string of key.
        /// </summary>
        /// <param name="from">The from.</param>
        /// <returns>System.String.</returns>
        private static string BuildKey(INode from)
        {
            // The key is the expression text and alias joined by "->" and lower-cased, so lookups
            // ignore case; for example "T1" and "Col" give "t1->col".
            string tmp = from.GetExpressionText() + "->" + from.GetAlias3();
            string ret = tmp.ToLower();
            return ret;
        }

        /// <summary>Returns the cached value of the expression.</summary>
        /// <param name="from">The from.</param>
        public EvdeFen.Sql.SqlValue Lookup(INode from) {
            // A null node is never cached: Lookup returns null and Store does nothing.
            if (from == null) {
                EvdeFen.Sql.SqlValue ret = null;
                return ret;
            }
            string key = BuildKey(from);

            EvdeFen.Sql.SqlValue ret2;
            // The static lock is shared by all caches, so the contains-then-get pair runs as one
            // step.
            lock (syncRoot) {
                ret2 = (ContainsKey(key)) ? GetItem(key) : null;
            }
            EvdeFen.Sql.SqlValue ret1 = (ret2 == null) ? default(EvdeFen.Sql.SqlValue) : (EvdeFen.Sql.SqlValue) ret2;
            EvdeFen.Sql.SqlValue ret = ret1;
            return ret;
        }

        /// <summary>Stores the value of the expression.</summary>
        /// <param name="from">The from.</param>
        /// <param name="value">The value.</param>
        public void Store(INode from, EvdeFen.Sql.SqlValue value) {
            if (from == null) {
                return;
            }

            string key = BuildKey(from);
            lock (syncRoot) {
                Put(key, value);
            }
        }

        /// <summary>
        /// Determines whether [contains any].
        /// </summary>
        /// <returns><c>true</c> if [contains any]; otherwise, <c>false</c>.</returns>
        public bool HasEntries() {
            bool ret = GetCount() > 0;
            return ret;
        }
    }
}
