/*
 * Answers SELECT ... FROM LAST from the rows kept from an earlier result instead of the data
 * source. ApplyRewrites looks up key column rules for the table. If the first kept row lacks any
 * selected column, it rewrites the query into a normal select filtered by that row's key values
 * and sets requiresRequery, so ReadResult runs the base query. Otherwise ReadResult builds an
 * in-memory result over the kept rows, expanding * when needed.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class SelectFromLastProcessor : SelectQueryRewriter
	{
		protected internal override void ApplyRewrites()
		{
			base.ApplyRewrites();
			GetColumnRules();
			ColumnInfoCollection keyColumns = null;
			// catalogName is taken from the table name, and its lower-case form is the key into
			// columnRules.
			string catalogName = tableInfo == null ? null : tableInfo.GetName();
			if (columnRules != null && catalogName != null)
			{
				string lowerCatalogName = catalogName.ToLower();
				if (columnRules.ContainsKey(lowerCatalogName))
				{
					keyColumns = columnRules.GetItem(lowerCatalogName);
				}
			}

			SqlQueryStatement select = parser.GetSelect();
			if (select != null && select.GetFromLast())
			{
				RecordList<IValueNode> lastRows = this.LoadLastResultRows();
				// With no query result state or no kept rows, the query is left unchanged.
				if (lastRows != null && lastRows.CountItems() > 0)
				{
					IValueNode firstRow = lastRows.GetAt(0);
					// Only the first cached row decides whether a requery is needed. No key
					// metadata leads to the exception below.
					if (keyColumns != null && parser.GetSelect().GetColumns().Size() > 0)
					{
						foreach (SqlColumn column in parser.GetSelect().GetColumns())
						{
							if (firstRow.GetValue(column.GetColumnName()) == null)
							{
								requiresRequery = true;
								break;
							}
						}

						if (requiresRequery)
						{
							// Clears the FROM LAST flag and rebuilds the select with the WHERE
							// clause of the key lookup. Example: keys Id = 5 and Code = A give
							// [Id] = 5 AND [Code] = 'A'.
							SqlParser keyQuery = BuildKeyLookupQuery(catalogName, keyColumns, firstRow);
							SqlBuilder builder = SqlBuilder.CreateBuilder();
							select.SetFromLast(false);
							builder.SetStatement(select);
							builder.SetCriteria(keyQuery.GetSelect().GetCriteria());
							this.ReplaceParser(SqlParser.Parse(builder.Build()));
						}
					}
					else if (keyColumns == null)
					{
						string source = "";
						throw new LogException(source, ErrorFactory.Format("The table '{0}' was not found in the metadata database.", new object[] {catalogName}));
					}
				}
			}
		}

		protected internal override IResultSet ReadResult()
		{
			// After a rewrite the query goes to the base reader instead of the kept rows.
			if (requiresRequery)
			{
				IResultSet baseResult = base.ReadResult();
				return baseResult;
			}

			// Without result state, the in-memory result is built on an empty row list.
			QueryResultState state = this.context.GetQueryResultState();
			RecordList<IValueNode> values;
			if (state != null)
			{
				values = this.LoadLastResultRows();
			}
			else
			{
				values = new RecordList<IValueNode>();
			}

			SqlParser query = this.parser;
			// A * select list is expanded so the in-memory result has concrete columns.
			if (this.parser.GetSelect() != null && this.parser.GetSelect().IsAsteriskQuery())
			{
				query = QueryCompiler.ExpandAsterisks(this.parser, this);
			}

			MemoryResultSet resultSet = new MemoryResultSet(this.context, query.GetStatement(), values);
			resultSet.Initialize(columnRules);
			IResultSet result = resultSet;
			return result;
		}

		/// <summary>
		/// Returns null when there is no query result state. With a table name it asks for that
		/// table's last results; otherwise it asks for the general last results.
		/// </summary>
		private RecordList<IValueNode> LoadLastResultRows()
		{
			string catalogName = tableInfo == null ? null : tableInfo.GetName();
			QueryResultState state = this.context.GetQueryResultState();
			RecordList<IValueNode> rows;
			if (state != null)
			{
				if (tableInfo != null && !StringUtil.IsNullOrEmpty(catalogName))
				{
					rows = state.LogLastResults(catalogName);
				}
				else
				{
					rows = state.GetLastResults();
				}
			}
			else
			{
				rows = null;
			}

			return rows;
		}

		/// <summary>
		/// Builds SELECT * FROM [table] WHERE [k1] = v1 AND [k2] = 'v2' from the key columns,
		/// taking the values from the given row. Identifiers are bracketed and values are either
		/// unquoted or quoted.
		/// </summary>
		private static SqlParser BuildKeyLookupQuery(string tableName, ColumnInfoCollection keyColumns, IValueNode row)
		{
			SqlTextBuilder sql = new SqlTextBuilder();
			sql.Append("SELECT * FROM [").Append(EscapeIdentifier(tableName)).Append("] WHERE ");
			bool first = true;
			int index = 0;
			while (index < keyColumns.GetCount())
			{
				if (keyColumns.IsKeyAt(index))
				{
					if (!first)
					{
						sql.Append(" AND ");
					}

					string columnName = keyColumns.ColumnNameAt(index);
					sql.Append("[").Append(EscapeIdentifier(columnName)).Append("] = ");
					bool isNumeric = false;
					int dataType = keyColumns.DataTypeAt(index);
					// Data type codes 10, 11, 8, 12, 7, 2, 3 and 15 write the value without
					// quotes. All other codes get a quoted value.
					if (dataType == 10)
					{
						isNumeric = true;
					}
					else if (dataType == 11)
					{
						isNumeric = true;
					}
					else if (dataType == 8)
					{
						isNumeric = true;
					}
					else if (dataType == 12)
					{
						isNumeric = true;
					}
					else if (dataType == 7)
					{
						isNumeric = true;
					}
					else if (dataType == 2)
					{
						isNumeric = true;
					}
					else if (dataType == 3)
					{
						isNumeric = true;
					}
					else if (dataType == 15)
					{
						isNumeric = true;
					}

					if (isNumeric)
					{
						// A missing unquoted value is written as NULL, which gives the clause [k]
						// = NULL.
						sql.Append(row.GetValue(columnName) ?? "NULL");
					}
					else
					{
						// Single quotes inside the value are doubled, so it's becomes 'it''s'.
						sql.Append("'").Append(EscapeLiteral(row.GetValue(columnName))).Append("'");
					}

					first = false;
				}

				index++;
			}

			SqlParser query = SqlParser.Parse(sql.ToString());
			return query;
		}

		private static string EscapeIdentifier(string name)
		{
			// Each closing bracket is doubled, so a name a]b is written as [a]]b].
			return name == null ? null : name.Replace("]", "]]");
		}

		private static string EscapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Set in ApplyRewrites when the first kept row lacks a selected column. ReadResult then
		/// runs the rewritten query.
		/// </summary>
		private bool requiresRequery = false;
	}
}
