/*
 * Holds the shared layout and query-filter logic for system tables. A subclass sets columnOffset,
 * fills the fixed columns at the front of columns, reads its configured extra columns and then
 * calls InitializeColumns. That call appends the configured columns and builds the lowercased
 * name-to-ordinal index that rows are built against. GetRows implementations fill RowValues in
 * that layout and use SetExtraInfoValues for the configured part. The filter helpers read WHERE
 * criteria for a column, matching it against the select list's names and aliases and resolving
 * parameters from the supplied collection.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	/// <summary>
	/// Base class of the system tables.
	/// </summary>
	internal abstract class SysTableBase
	{
		public readonly string tableName;
		protected internal ColumnInfo[] columns;
		/// <summary>
		/// Count of fixed columns; configured column i sits at ordinal columnOffset + i.
		/// </summary>
		protected internal int columnOffset;
		protected internal ColumnFactory[] configColumns;
		/// <summary>
		/// Maps each lowercased column name to its ordinal; built by InitializeColumns and passed
		/// into each row's context.
		/// </summary>
		protected internal ParameterMap columnIndex;

		/// <summary>
		/// Characters treated as special in LIKE patterns; GetQueryFilter uses backslash as the
		/// escape character.
		/// </summary>
		private static char[] likeSpecialChars = new char[] { '%', '_', '^', '[', ']', '\\' };

		public abstract ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters);

		protected internal SysTableBase(string metaTableName)
		{
			this.tableName = metaTableName;
		}

		public virtual ColumnInfo[] GetColumns()
		{
			ColumnInfo[] cols = columns;
			return cols;
		}

		protected internal void InitializeColumns()
		{
			// Requires columns sized to columnOffset plus configColumns.Length, with configColumns
			// set and the fixed columns already filled, since the index covers the whole array.
			int offset = columnOffset;
			for (int i = 0; i < configColumns.Length; i++)
			{
				// With columnOffset 1 and two configured columns, these land at ordinals 1 and 2.
				columns[offset + i] = configColumns[i].CreateColumnInfo(offset + i, tableName);
			}
			columnIndex = BuildColumnIndex(columns);
		}

		protected internal ColumnFactory[] ReadConfigColumns(DbOptions option)
		{
			// No configured value yields no extra columns.
			string[] values = ConfigStore2.ConfigReader.GetConfigAsStringArray(option);
			if (values == null)
			{
				return new ColumnFactory[0];
			}

			ColumnFactory[] result = new ColumnFactory[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				string value = values[i];
				int pos = value.IndexOf('=');
				// Each entry must contain '='. It is split at the first '=' into a name and a
				// display name, each trimmed; an entry without '=' aborts the whole read.
				if (pos <= -1)
				{
					throw new ResolverException("ParseReference", MessageFormatter.Format("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
				}
				string name = NameEquality.Substring(value, 0, pos).Trim();
				string displayName = NameEquality.SubstringFrom(value, pos + 1).Trim();
				result[i] = new ColumnFactory(name, displayName);
			}
			return result;
		}

		/// <summary>
		/// Writes the configured column values into a row. With info, each value is the extra info
		/// stored under the column's display name; with null info, the display name itself is
		/// written.
		/// </summary>
		protected internal void SetExtraInfoValues(RowValues row, IExtraInfo info)
		{
			if (configColumns != null)
			{
				int offset = columnOffset;
				for (int i = 0; i < configColumns.Length; i++)
				{
					ColumnFactory col = configColumns[i];
					if (info != null)
					{
						row.Set(offset + i, info.GetExtraInfo(col.DisplayName));
					}
					else
					{
						row.Set(offset + i, col.DisplayName);
					}
				}
			}
		}

		protected internal ColumnInfo CreateVarcharColumn(int ordinal, string name, int size)
		{
			// The typed column builders differ only in the type code, size, precision and scale
			// they fix. All of them use the same catalog and schema names and use tableName for
			// both table fields.
			ColumnInfo col = new MetaInfo(ordinal, "EvdeFen", "MongoDB", tableName, tableName, name, name, 16, 0, size, size, 0, false, false, false, true, true, false, false, null, null, null);
			return col;
		}

		protected internal ColumnInfo CreateIntColumn(int ordinal, string name)
		{
			ColumnInfo col = new MetaInfo(ordinal, "EvdeFen", "MongoDB", tableName, tableName, name, name, 11, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);
			return col;
		}

		protected internal ColumnInfo CreateSmallIntColumn(int ordinal, string name)
		{
			ColumnInfo col = new MetaInfo(ordinal, "EvdeFen", "MongoDB", tableName, tableName, name, name, 10, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);
			return col;
		}

		protected internal ColumnInfo CreateBigIntColumn(int ordinal, string name)
		{
			ColumnInfo col = new MetaInfo(ordinal, "EvdeFen", "MongoDB", tableName, tableName, name, name, 12, 0, 8, 19, 0, false, false, false, true, true, false, false, null, null, null);
			return col;
		}

		protected internal ColumnInfo CreateColumn(int ordinal, string name)
		{
			ColumnInfo col = CreatePseudoColumn(ordinal, name, false);
			return col;
		}

		protected internal ColumnInfo CreatePseudoColumn(int ordinal, string name, bool isPseudo)
		{
			ItemList<string> extraInfo = null;
			if (isPseudo)
			{
				// The extra info list holds the key IsPseudoColumn followed by the value true.
				extraInfo = new ItemList<string>();
				extraInfo.Add("IsPseudoColumn");
				extraInfo.Add("true");
			}
			ColumnInfo col = new MetaInfo(ordinal, "EvdeFen", "MongoDB", tableName, tableName, name, name, 3, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, extraInfo);
			return col;
		}

		protected internal ColumnInfo CreateDoubleColumn(int ordinal, string name)
		{
			ColumnInfo col = new MetaInfo(ordinal, "EvdeFen", "MongoDB", tableName, tableName, name, name, 6, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
			return col;
		}

		protected internal ParameterMap BuildColumnIndex(ColumnInfo[] cols)
		{
			ParameterMap map = new ParameterMap();
			for (int i = 0; i < cols.Length; i++)
			{
				// Names are lowercased, so lookups through the index ignore case.
				map.Put(cols[i].GetColumnName().ToLower(), i);
			}
			return map;
		}

		protected internal FilterValues GetQueryFilter(SqlQueryStatement statement, string column, QueryParameterCollection parameters)
		{
			FilterValues filter = new FilterValues();
			filter.columnName = ResolveColumnName(statement, column, parameters, true);
			TextBuffer buffer = new TextBuffer();
			// With no LIKE criterion for the column, GetQueryFilter falls back to an equality
			// value and leaves columnName null.
			if (filter.columnName == null)
			{
				filter.value = GetFilterValue(statement, column, parameters);
			}
			else
			{
				// A LIKE pattern was found and is kept in columnName. value stays null when the
				// pattern has wildcards; otherwise it takes the text HasWildcard left in buffer.
				filter.value = StringUtil.HasWildcard(StringUtil.TokenizePattern(filter.columnName, likeSpecialChars, '\\'), buffer) ? null : buffer.ToString();
			}
			return filter;
		}

		protected internal string GetFilterValue(SqlQueryStatement statement, string column, QueryParameterCollection parameters)
		{
			string value = ResolveColumnName(statement, column, parameters, false);
			return value;
		}

		protected internal string ResolveColumnName(SqlQueryStatement statement, string column, QueryParameterCollection parameters, bool useLike)
		{
			string name = column;
			string alias = column;
			// The column is matched against the select list by alias or by name, so a WHERE on an
			// alias still finds the underlying column. For example, SELECT CatalogName AS cn with
			// WHERE cn = 'x' gives name CatalogName and alias cn.
			foreach (SqlColumn col in statement.GetColumns())
			{
				if (NameEquality.AreEqual(column, col.GetAlias()) || NameEquality.AreEqual(column, col.GetColumnName()))
				{
					name = col.GetColumnName();
					alias = col.GetAlias();
					break;
				}
			}

			string value = GetCriteriaValue(statement, name, parameters, useLike);
			// Criteria are tried under the underlying name first, then under the alias when it
			// differs. With no select-list match, both equal the given column and only one lookup
			// is made.
			if (value == null && !NameEquality.AreEqual(name, alias))
			{
				return GetCriteriaValue(statement, alias, parameters, useLike);
			}
			return value;
		}

		protected internal string[] GetParameterValues(SqlQueryStatement statement, string column, QueryParameterCollection parameters)
		{
			SqlExpression[] expressions = DataTypeMapper.FindCriteriaValues(statement.GetCriteria(), column);
			// No matching criteria gives null, not an empty array.
			if (expressions == null || expressions.Length == 0)
			{
				return null;
			}

			string[] values = new string[expressions.Length];
			for (int i = 0; i < expressions.Length; i++)
			{
				// A parameter is read from the collection and must exist, or a 400 error is
				// thrown. A literal is evaluated, and SQL NULL is kept as a null entry.
				if (ProcedureNameParser.IsParameter(expressions[i]))
				{
					string parameterName = ((SqlValueExpression)expressions[i]).GetParameterName();
					QueryParameter parameter = DataTypeMapper.FindParameter(parameters, parameterName);
					if (parameter == null)
					{
						throw ErrorFactory.Create(400, MessageFormatter.Format("Parameter {0} was not found in the parameter collection.", new object[] { parameterName }));
					}
					values[i] = parameter.GetValueAsString();
				}
				else
				{
					SqlValue sqlValue = expressions[i].Evaluate();
					if (sqlValue.GetValueType() == SqlValueType.NULL)
					{
						values[i] = null;
					}
					else
					{
						values[i] = sqlValue.GetValueAsString(null);
					}
				}
			}
			return values;
		}

		private string GetCriteriaValue(SqlQueryStatement statement, string column, QueryParameterCollection parameters, bool useLike)
		{
			// Same resolution as GetParameterValues, but for a single criterion, which may be a
			// LIKE one when useLike is set.
			SqlExpression expression = DataTypeMapper.FindCriteriaValue(statement.GetCriteria(), column, useLike);
			if (expression == null)
			{
				return null;
			}

			if (ProcedureNameParser.IsParameter(expression))
			{
				string parameterName = ((SqlValueExpression)expression).GetParameterName();
				QueryParameter parameter = DataTypeMapper.FindParameter(parameters, parameterName);
				if (parameter == null)
				{
					throw ErrorFactory.Create(400, MessageFormatter.Format("Parameter {0} was not found in the parameter collection.", new object[] { parameterName }));
				}
				return parameter.GetValueAsString();
			}

			SqlValue sqlValue = expression.Evaluate();
			if (sqlValue.GetValueType() == SqlValueType.NULL)
			{
				return null;
			}
			return sqlValue.GetValueAsString(null);
		}

		/// <summary>
		/// columnName holds the matched LIKE pattern, not a column name; value holds the literal to
		/// compare against, or null.
		/// </summary>
		internal sealed class FilterValues
		{
			public string columnName;
			public string value;
		}
	}
}
