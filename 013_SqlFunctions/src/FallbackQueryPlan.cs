/*
 * Update operation that prepares only when the connection is online. It then applies the date
 * format and refreshes the source table after a rewrite, and it never reports an insert-select.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class FallbackQueryPlan : UpdateOperation {
        protected internal override void PrepareStatement() {
            if (!connection.IsOffline()) {
                ApplyDateFormat();
                if (RewriteQuery()) {
                    sourceTable = GetSourceTable();
                }
            }
        }

        protected internal override bool HasInsertSelect() {
            return false;
        }
    }
}
