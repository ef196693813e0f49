/*
 * Builds an update operation for upsert statements on top of UpdateOperation. Preparation applies
 * the date format and takes a fresh source table only when RewriteQuery reports a rewrite. Bulk
 * insert is reported only when the connection treats "bulkupsert" as a reserved keyword and the
 * batch operation mode option is not "General". The insert source comes from the select inside the
 * upsert, if any. The batch mode is fixed at 0 and the three SQL builders return null.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions {
    internal sealed class BulkUpsertPlan : UpdateOperation {
        protected internal override void PrepareStatement() {
            ApplyDateFormat();
            // sourceTable is replaced only after a successful rewrite, so it describes the
            // rewritten query.
            if (RewriteQuery()) {
                sourceTable = GetSourceTable();
            }
        }

        /// <exception cref="Exception"/>
        protected internal override bool IsBulkInsert() {
            // Both conditions must hold, and the mode is compared ignoring case, so "general" also
            // turns bulk insert off.
            return connection.IsReservedKeyword("bulkupsert") && !Utilities.EqualsIgnoreCase("General", connection.GetDbOptionString(DbOptions.BatchOperationMode));
        }

        protected internal override int GetBatchMode(IDataMetadata meta, SqlStatement stmt) {
            return 0;
        }

        protected internal override bool HasInsertSelect() {
            return query != null && query.GetUpsert() != null && query.GetUpsert().GetSelect() != null;
        }

        /// <summary>
        /// Walks query, then upsert, then select, and returns null as soon as any link in that
        /// chain is missing.
        /// </summary>
        protected internal override SqlTable GetInsertSourceTable() {
            SqlTable result;

            // check select
            if (query != null && query.GetUpsert() != null && query.GetUpsert().GetSelect() != null) {
                SqlQueryStatement select = query.GetUpsert().GetSelect();
                result = select.GetTable(); 
            } else {
                result = null;
            }

            return result;
        }

        protected internal override string BuildKeyCriteriaSql(SqlCollection<SqlColumn> columns) {
            return null;
        }

        protected internal override string BuildCopyStatement(SqlCollection<SqlColumn> columns, ColumnInfo[] primaryKeys) {
            return null;
        }

        protected internal override string BuildUpdateSql(SqlCollection<SqlColumn> columns) {
            return null;
        }
    }
}
