namespace SqlFunctions {
    using System.Collections.Generic;

    using System;

    /// <summary>
    /// Map from columns to their aliased columns.
    /// </summary>
    internal class ColumnAliasMap : OrderedStore<ISqlQueryNode, ISqlQueryNode> {
        /// <summary>
        /// Initializes a new instance of the ColumnAliasMap class.
        /// </summary>
        public ColumnAliasMap() : base(comparer) {
        }

        private static ColumnComparer comparer = new ColumnComparer();

        /// <summary>
        /// Compares columns by name and table alias.
        /// </summary>
        public sealed class ColumnComparer : IComparer<ISqlQueryNode> {
            /// <summary>
            /// Compares the specified left.
            /// </summary>
            /// <param name="left">The left.</param>
            /// <param name="right">The right.</param>
            /// <returns>System.Int32.</returns>
            public int Compare(ISqlQueryNode left, ISqlQueryNode right) {
                int tmp, ret;
                // Columns with a SQL expression never compare equal, so they cannot be found by
                // ContainsKey or GetValue22.
                if (left.HasSqlExpression() || right.HasSqlExpression()) {
                    ret = -1;
                }
                else {
                    // Name first, then table alias, both ignoring case.
                    tmp = TextUtil.CompareIgnoreCase(left.GetName2(), right.GetName2());
                    if (tmp != 0) {
                        ret = tmp;
                    }
                    else {
                        ret = TextUtil.CompareIgnoreCase(left.GetTable2().GetAlias(), right.GetTable2().GetAlias());
                    }
                }

                return ret;
            }
        }
    }
}
