/*
 * Adapts the shared UpdateCommand flow to DELETE by overriding its hooks: the permission check,
 * the batch mode choice, detecting a DELETE that carries a SELECT, and the SQL text.
 * BuildInsertSelectSql deletes the rows whose keys appear in a #Temp companion table.
 * BuildUpdateSql deletes every row of the table.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class DeleteStatementProcessor : UpdateCommand
	{
		protected internal override void OnPrepared()
		{
			base.OnPrepared();
			// The check applies only on the first run and only when the parsed statement is a
			// DELETE.
			if (isFirstRun && !context.IsOperationAllowed(OperationFlags.DeleteFlag) && parser.GetDelete() != null)
			{
				throw ErrorFactory.CreateException("DeleteStatement", "The provider does not allow the \"{0}\" operation.", new object[] {"DELETE"});
			}
		}

		protected internal override int ResolveBatchMode(IDataMetadata metadata, SqlStatement sqlStatement)
		{
			int batchMode;
			// A DELETE without criteria gets batch mode 0 when the SupportDeleteAll option is on.
			// Otherwise the base class chooses the mode.
			if (parser.GetStatement().GetCriteria() == null && context.GetBoolOption(DbOptions.SupportDeleteAll, false))
			{
				batchMode = 0;
			}
			else
			{
				batchMode = base.ResolveBatchMode(metadata, sqlStatement);
			}

			return batchMode;
		}

		protected internal override bool HasInsertSelect()
		{
			// True only when the parser holds a DELETE that carries a SELECT.
			bool hasSelect = parser != null && parser.GetDelete() != null && parser.GetDelete().GetSelect() != null;
			return hasSelect;
		}

		protected internal override SqlTable GetSelectSourceTable()
		{
			SqlTable table;
			if (parser != null && parser.GetDelete() != null && parser.GetDelete().GetSelect() != null)
			{
				SqlQueryStatement select = parser.GetDelete().GetSelect();
				table = select.GetTable();
			}
			else
			{
				table = null;
			}

			return table;
		}

		/// <summary>
		/// Selects the key columns from a table named after the target plus "#Temp", in the same
		/// catalog and schema, and attaches that select to a DELETE on the target. Example: for
		/// table Orders with key Id, the select reads Id from Orders#Temp.
		/// </summary>
		protected internal override string BuildInsertSelectSql(SqlCollection<SqlColumn> updateColumns, ColumnInfo[] keyColumns)
		{
			SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
			ColumnInfo[] args = keyColumns;
			int length = args.Length;
			int index = 0;
			while (index < length)
			{
				ColumnInfo column = args[index];
				selectColumns.Add(new SqlGeneralColumn(column.GetColumnName()));
				index++;
			}

			SqlSelectStatement select = new SqlSelectStatement(null);
			select.SetTable(new SqlTable(tableInfo.GetCatalog(), tableInfo.GetSchema(), tableInfo.GetName() + "#Temp"));
			select.SetColumns(selectColumns);
			SqlDeleteStatement delete = new SqlDeleteStatement(null);
			delete.SetTable(tableInfo);
			delete.SetSelect(select);
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(delete);
			string sql = builder.Build();
			return sql;
		}

		/// <summary>
		/// Returns a plain DELETE FROM the table with no WHERE clause, so every row of tableInfo is
		/// targeted whatever columns are passed.
		/// </summary>
		protected internal override string BuildUpdateSql(SqlCollection<SqlColumn> columns)
		{
			SqlBuilder builder = SqlBuilder.CreateBuilder();
			string table = builder.BuildTable(tableInfo);
			SqlTextBuilder sb = new SqlTextBuilder();
			sb.Append("DELETE FROM ").Append(table);
			string sql = sb.ToString();
			return sql;
		}

		protected internal override bool IsBulkInsertMode()
		{
			// Bulk mode is on when BatchOperationMode is General, or when the statement hints
			// contain BULK_DELETE. Both comparisons ignore case.
			bool isBulk = StringUtil.EqualsIgnoreCase("General", context.GetOption(EvdeFen.Sql.DbOptions.BatchOperationMode)) || StringUtil.ContainsIgnoreCase(context.GetStatementHints(parser.GetStatement()), "BULK_DELETE");
			return isBulk;
		}
	}
}
