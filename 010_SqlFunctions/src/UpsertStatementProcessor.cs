/*
 * Adapts the shared UpdateCommand flow to UPSERT. ApplyRewrites binds parameters and re-resolves
 * the target table when ApplyQueryRewrites returns true. Batch mode is always 0, and the key
 * select, insert-select and update SQL builders all return null.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class UpsertStatementProcessor : UpdateCommand
	{
		protected internal override void ApplyRewrites()
		{
			BindParameters();
			if (this.ApplyQueryRewrites())
			{
				tableInfo = this.ResolveTableInfo();
			}
		}

		protected internal override void OnPrepared()
		{
			base.OnPrepared();
			// Checked only on the first run and only when the statement is an UPSERT.
			if (isFirstRun && !context.IsOperationAllowed(OperationFlags.UpsertFlag) && parser.GetUpsert() != null)
			{
				throw ErrorFactory.CreateException("UpsertStatement", "The provider does not allow the \"{0}\" operation.", new object[] {"UPSERT"});
			}
		}

		protected internal override bool IsBulkInsertMode()
		{
			// Bulk mode needs the BULK_UPSERT hint and is turned off when BatchOperationMode is
			// General, unlike DELETE, where General turns it on.
			bool isBulk = StringUtil.ContainsIgnoreCase(context.GetStatementHints(parser.GetStatement()), "BULK_UPSERT") && !StringUtil.EqualsIgnoreCase("General", context.GetOption(EvdeFen.Sql.DbOptions.BatchOperationMode));
			return isBulk;
		}

		protected internal override int ResolveBatchMode(IDataMetadata metadata, SqlStatement sqlStatement)
		{
			int batchMode = 0;
			return batchMode;
		}

		protected internal override bool HasInsertSelect()
		{
			// True only when the parser holds an UPSERT that carries a SELECT.
			bool hasSelect = parser != null && parser.GetUpsert() != null && parser.GetUpsert().GetSelect() != null;
			return hasSelect;
		}

		protected internal override SqlTable GetSelectSourceTable()
		{
			SqlTable table;
			if (parser != null && parser.GetUpsert() != null && parser.GetUpsert().GetSelect() != null)
			{
				SqlQueryStatement select = parser.GetUpsert().GetSelect();
				table = select.GetTable();
			}
			else
			{
				table = null;
			}

			return table;
		}

		protected internal override string BuildKeySelectSql(SqlCollection<SqlColumn> columns)
		{
			string sql = null;
			return sql;
		}

		protected internal override string BuildInsertSelectSql(SqlCollection<SqlColumn> updateColumns, ColumnInfo[] keyColumns)
		{
			string sql = null;
			return sql;
		}

		protected internal override string BuildUpdateSql(SqlCollection<SqlColumn> columns)
		{
			string sql = null;
			return sql;
		}
	}
}
