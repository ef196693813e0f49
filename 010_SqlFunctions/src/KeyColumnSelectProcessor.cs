/*
 * Serves a select that may be in schema-only mode. In normal mode, or when the provider supports
 * schema-only queries, it runs the parsed query on the data access layer. Otherwise it builds an
 * empty in-memory result whose statement selects only the table's key columns, with column rules
 * for that table.
 */
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class KeyColumnSelectProcessor : CachedQueryExecutor
	{
		protected internal override void ApplyRewrites()
		{
			BindParameters();
		}

		protected internal override IResultSet ReadResult()
		{
			bool schemaOnly = ConnectionModeFlags.HasFlagTwo(mode);
			if (!schemaOnly || context.GetBoolOption(EvdeFen.Sql.DbOptions.SupportSchemaOnlyQuery, false))
			{
				IResultSet baseResult = this.OpenBaseResultSet();
				return baseResult;
			}

			SqlParser query = parser;
			SqlTable table = this.ResolveTableInfo();
			TypedHashtable<string, ColumnInfoCollection> rules = new TypedHashtable<string, ColumnInfoCollection>();
			// Without a resolved table name, or when no key columns are found, the original parser
			// is used with empty rules.
			if (table != null && table.GetName() != null)
			{
				ValidationOptions options = new ValidationOptions();
				options.CheckRange = false;
				options.RequireValue = false;
				options.AllowNull = false;
				options.WarnOnly = false;
				ColumnInfo[] columns = context.GetTableColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), options);
				SqlCollection<SqlColumn> keyCols = new SqlCollection<SqlColumn>();
				int k = 0;
				while (k < columns.Length)
				{
					if (columns[k].GetIsKey())
					{
						keyCols.Add(new SqlGeneralColumn(columns[k].GetColumnName()));
					}

					k++;
				}

				if (keyCols.Size() > 0)
				{
					SqlSelectStatement keySelect = new SqlSelectStatement(null);
					keySelect.SetColumns(keyCols);
					// The key select targets tableInfo, while the columns were read for the
					// resolved table.
					keySelect.SetTable(tableInfo);
					query = new SqlParser(keySelect);
					// The rule is keyed by the lower-cased table name and holds all of the table's
					// columns, not only the keys.
					rules.Put(table.GetName().ToLower(), new ColumnInfoCollection(columns));
				}
			}

			// The result is built on an empty row list, so it has columns but no rows.
			MemoryResultSet resultSet = new MemoryResultSet(context, query.GetStatement(), new RecordList<IValueNode>());
			resultSet.Initialize(rules);
			IResultSet result = resultSet;
			return result;
		}

		public override void Normalize(SqlParser sqlParser)
		{
		}

		protected internal override IResultSet OpenBaseResultSet()
		{
			IDataAccess dataAccess = GetDataAccess();
			SQLQuery query = new SQLQuery(parser, GetFetchSize(), (string)null, (string)null);
			int queryMode = GetMode();
			statement = dataAccess.CreateStatement(query);
			IResultSet result = dataAccess.ExecuteQuery(statement, parameters, queryMode);
			return result;
		}
	}
}
