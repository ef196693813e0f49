/*
 * Resolves SQL column references against a fixed array of column descriptions, and builds SELECT
 * statements or parsers from column lists. GetColumn groups the columns by lowercased table alias
 * on its first call and keeps that grouping. Columns with no alias go under a shared sentinel key.
 * It then picks the column's table key and looks the column up by name or by alias. The static
 * helpers do not use that state: GetColumnsFromSchema rebuilds column descriptions from schema
 * rows, and BuildSelectFromColumns and CreateParserFromTable turn a column list into a select over
 * one table, optionally keeping only key columns and aligning them with a parent statement.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	internal sealed class ColumnResolver : MetadataResolverBase
	{
		private ColumnInfo[] _columns;
		/// <summary>
		/// Table-keyed lookup built from _columns on the first GetColumn call and null until then;
		/// later changes to the array's contents are not reflected in it.
		/// </summary>
		private TypedHashtable<string, TableMetadata> _cols = null;
		/// <summary>
		/// When true, GetColumn matches general columns by their alias instead of their name;
		/// columns that are not SqlGeneralColumn use the alias whenever they have one, whatever
		/// this flag says.
		/// </summary>
		private bool _useUnknownColumnInfo = false;

		public ColumnResolver(ColumnInfo[] columns)
		{
			_columns = columns;
			_useUnknownColumnInfo = false;
		}

		public void SetAliasLookup(bool enable)
		{
			_useUnknownColumnInfo = enable;
		}

		public override ColumnInfo GetColumn(SqlTable table, SqlColumn scol)
		{
			if (_cols == null)
			{
				_cols = BuildProxyColumnsDictionary(_columns);
			}

			string tablename = null;
			SqlTable colTable = scol.GetTable();
			// A column with no table, or whose table has no alias, falls back to the table passed
			// in, so an unqualified column in FROM t AS a resolves under the key a.
			if (colTable == null || StringUtil.IsEmpty(colTable.GetAlias()))
			{
				colTable = table; //if the column's table is unknown, it may be an anonymous function.
			}

			if (colTable != null)
			{
				tablename = !StringUtil.IsEmpty(colTable.GetAlias()) 
					? colTable.GetAlias() 
					: colTable.GetName();
			}

			// This is the same sentinel key BuildProxyColumnsDictionary uses for columns without a
			// table alias, so unqualified references find those columns.
			if (StringUtil.IsEmpty(tablename))
			{
				tablename = "__no_table_ref_#evdefen";
			}


			TableMetadata info = null;
			// Keys are stored lowercased, so the table side of the lookup ignores case.
			tablename = tablename.ToLower();
			if (_cols != null && _cols.ContainsKey(tablename))
			{
				info = _cols.Get(tablename);
			}
			if (info != null)
			{
				bool useUnknownInfo = _useUnknownColumnInfo;

				if (!(scol is SqlGeneralColumn))
				{
					useUnknownInfo = true;
				}

				string alias = scol.GetAlias();
				int index;
				// Alias lookup needs a non-empty alias; without one, the column is found by its
				// name even when alias lookup is on.
				if (useUnknownInfo && !StringUtil.IsEmpty(alias))
				{
					index = info.IndexOf(null, alias);
				}
				else
				{
					index = info.IndexOf(scol.GetColumnName(), null);
				}
				// A negative index means no match, and GetColumn falls through to return null.
				if (index > -1)
				{
					return info.GetAt(index);
				}
			}
			return null;
		}

        public static ColumnInfo[] GetColumnsFromSchema(IDataConnection dataConn, string tableName, ItemList<ResultRow> names)
		{
			string table = null;
			// Only the first row's TableName is used: once table is set the loop does nothing
			// more. With no rows, or an empty value, the tableName argument is used.
			for (int i = 0; i < names.GetCount(); i++)
			{
				if (table == null)
				{
					table = names.Get(0).GetValue("TableName");
				}
			}
			if (StringUtil.IsEmpty(table))
			{
				table = tableName;
			}

			MetadataConnection rt = new MetadataConnection(dataConn, null);
			// Built columns pair with names by position: row i of names supplies BaseColumnName
			// for column i.
			ColumnInfo[] cols = rt.BuildColumnInfos(table, names, false);
			ColumnInfo[] newCols = new ColumnInfo[cols.Length];

			for (int i = 0; i < cols.Length; i++)
			{
				ColumnInfo col = cols[i];

				string basecolumnname = names.Get(i).GetValue("BaseColumnName");
				// Rows without BaseColumnName fall back to the built column's own name.
				if (basecolumnname == null)
				{
					basecolumnname = col.GetColumnName();
				}
				newCols[i] = EvdeFen.Sql.MetaInfo.CreateFrom(i,
														   col.GetTableName(),
														   col.GetTableName(),
														   basecolumnname,
														   col.GetColumnName(),
														   col);
			}

			return newCols;
		}

		/// <summary>
		/// Used when a query with a specified table is executed. Not virtual table.
		/// </summary>
		public static SqlQueryStatement BuildSelectFromColumns(ColumnInfo[] columns, SqlTable table, bool useKeyColumns, SqlStatement parentStatement)
		{
			if (columns != null && columns.Length > 0)
			{
				SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
				for (int i = 0; i < columns.Length; i++)
                {
                    ColumnInfo column = columns[i];
                    // When useKeyColumns is set, only key columns are kept; when it is clear,
                    // every column is kept.
                    if (useKeyColumns && (!useKeyColumns || !column.GetIsKey()))
					{
						continue;
					}

					SqlTable newColumnTable = null;
					SqlColumn resolvedColumn = null;
					string columnAlias = column.GetColumnAlias();

					//attempt to resolve the table and column from parent statement
					if (parentStatement != null)
					{
						if (!StringUtil.IsEmpty(column.GetTableName()))
						{
							SqlTable parentTable = parentStatement.GetResolvedTable(column.GetTableName());
							if (parentTable != null)
							{
								//align the new column with the parent if the alias or
								//table name match one of the parents columns or tables
								newColumnTable = new SqlTable(parentTable.GetAlias());
							}
						}
						if (!StringUtil.IsEmpty(columnAlias))
						{
							resolvedColumn = parentStatement.GetResolvedColumn(column.GetTableName(), columnAlias);
						}
					}

					// If the parent statement resolves the alias, the new column takes the
					// parent's column name under the same alias, so both statements refer to the
					// same value; otherwise the plain column name is used.
					if (resolvedColumn != null)
					{
						selectColumns.Add(new SqlGeneralColumn(newColumnTable, resolvedColumn.GetColumnName(), columnAlias));
					}
					else
					{
						selectColumns.Add(new SqlGeneralColumn(newColumnTable, column.GetColumnName()));
					}
				}

				// The select reads FROM the table's alias when it has one, else its name; a null
				// or empty column list throws instead.
				string tableAlias = !StringUtil.IsEmpty(table.GetAlias()) ? table.GetAlias() : table.GetName();
				SqlQueryStatement select = new SqlSelectStatement(selectColumns, null, null, null, null, false, new SqlTable(tableAlias), null, false, null, null, false, null);

				return select;

			}
			else
			{
				throw MessageFormatter.CreateException("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
			}
		}

		public static SqlParser CreateParser(TableMetadata columns, string tableName, bool useKeyColumns)
		{
			// This is CreateParserFromTable with no parent statement, so columns get no table
			// qualifier and are never realigned.
			SqlParser parser = CreateParserFromTable(columns, tableName, useKeyColumns, null);
			return parser;
		}

		/// <summary>
		///  Creates a SQL Query off of the columns of a table.
		/// </summary>
		/// <param name="columns">The columns of the table.</param>
		/// <param name="tableName"></param>
		/// <param name="useKeyColumns"></param>
		/// <param name="parentStatement"></param>
		/// <returns></returns>
		public static SqlParser CreateParserFromTable(TableMetadata columns, string tableName, bool useKeyColumns, SqlStatement parentStatement)
		{
			if (!columns.IsEmpty())
			{
				SqlCollection<SqlColumn> columnCollection = new SqlCollection<SqlColumn>();
				for (int i = 0; i < columns.GetCount(); i++)
				{
					// Same key filtering and parent alignment as BuildSelectFromColumns, but each
					// field is read by index from TableMetadata.
					if (useKeyColumns && (!useKeyColumns || !columns.IsKey(i)))
					{
						continue;
					}

					SqlTable newColumnTable = null;
					SqlColumn resolvedColumn = null;
					string columnAlias = columns.GetColumnAlias(i);

					//attempt to resolve the table and column from parent statement
					if(parentStatement != null)
					{
						if(!StringUtil.IsEmpty(columns.GetTableName(i)))
						{
							SqlTable parentTable = parentStatement.GetResolvedTable(columns.GetTableName(i));
							if(parentTable != null)
							{
								//align the new column with the parent if the alias or
								//table name match one of the parents columns or tables
								newColumnTable = new SqlTable(parentTable.GetAlias());
							}
						}
						if(!StringUtil.IsEmpty(columnAlias))
						{
							resolvedColumn = parentStatement.GetResolvedColumn(columns.GetTableName(i), columnAlias);
						}
					}

					if(resolvedColumn !=  null)
					{
						columnCollection.Add(new SqlGeneralColumn(newColumnTable, resolvedColumn.GetColumnName(), columnAlias));
					}
					else
					{
						columnCollection.Add(new SqlGeneralColumn(newColumnTable, columns.GetColumnName(i)));
					}
				}

				// Unlike BuildSelectFromColumns, tableName is used as given and the select is
				// wrapped in a parser.
				SqlStatement select = new SqlSelectStatement(columnCollection, null, null, null, null, false, new SqlTable(tableName), null, false, null, null, false, null);

				SqlParser parser = new SqlParser(select);

				return parser;

			}
			else
			{
				throw MessageFormatter.CreateException("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
			}
		}

		private static TypedHashtable<string, TableMetadata> BuildProxyColumnsDictionary(ColumnInfo[] columns)
		{
			TypedHashtable<string, TableMetadata> dict = new TypedHashtable<string, TableMetadata>();

			if (columns == null)
			{
				return dict;
			}

			for (int i = 0; i < columns.Length; i++)
			{
				ColumnInfo column = columns[i];
				string tableAlias = column.GetTableAlias();
				// Columns without a table alias share the sentinel key; the others are grouped by
				// lowercased alias.
				string tableName = StringUtil.IsEmpty(tableAlias) ? "__no_table_ref_#evdefen" : tableAlias.ToLower();

				TableMetadata info;
				if (dict.ContainsKey(tableName))
				{
					info = dict.Get(tableName);
				}
				else
				{
					info = new TableMetadata();
					// The first column of a new group also registers it under its
					// InternalTableName, when present. Both keys then share one TableMetadata, so
					// columns added later appear under both.
					dict.Replace(tableName, info);

					string internalTableName = column.GetExtraInfo("InternalTableName");
					if (!StringUtil.IsEmpty(internalTableName))
					{
						internalTableName = internalTableName.ToLower();
						dict.Replace(internalTableName, info);
					}
				}
				info.AddColumn(column);
			}

			return dict;
		}
	}
}
