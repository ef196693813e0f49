/*
 * Provides the shared machinery for metadata tables. Each table has a column layout of fixed
 * columns followed by configured custom columns, plus a lower-cased name-to-index map used by
 * every row. There are also helpers that pull filter values out of a query's criteria. Subclass
 * constructors set fixedColumnCount, customColumns and columns and fill the fixed slots. They then
 * call BindColumns, which must run last because it fills the custom slots and builds columnMap.
 * BuildRows implementations read filters through GetFilterValue or GetFilterValues and fill custom
 * cells through WriteExtraInfo.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class SystemTable
	{
		public abstract RecordList<IValueNode> BuildRows(IDataAccess con, SqlQueryStatement stmt, QueryParameterCollection par);

		protected internal SystemTable(string objname)
		{
			this.SystemName = objname;
		}

		public virtual ColumnInfo[] GetColumnInfos()
		{
			ColumnInfo[] result = this.columns;
			return result;
		}

		protected internal void BindColumns()
		{
			string table = this.SystemName;
			// Custom columns start right after the fixed ones. With fixedColumnCount 6 and two
			// custom columns, they land at indices 6 and 7.
			int offset = this.fixedColumnCount;
			int i = 0;
			while (i < this.customColumns.Length)
			{
				this.columns[offset + i] = this.customColumns[i].CreateColumnInfo(offset + i, table);
				i++;
			}
			// The map is built from the whole array, so every fixed slot must already be filled
			// before this call.
			this.columnMap = this.BuildColumnIndex(this.columns);
		}

		protected internal ColumnDefinition[] LoadCustomColumns(DbOptions key)
		{
			// Each configured string must contain an '='. A null option gives an empty array, so
			// the table has only its fixed columns.
			string[] strs = ProviderSetup.OptionBuilder.GetConfigAsStringArray(key);
			bool flag = strs == null;
			ColumnDefinition[] result;
			if (flag)
			{
				result = new ColumnDefinition[0];
			}
			else
			{
				ColumnDefinition[] options = new ColumnDefinition[strs.Length];
				for (int i = 0; i < strs.Length; i++)
				{
					string kv = strs[i];
					// One entry without '=' aborts the whole load with a LogException, so table
					// construction fails rather than skipping that entry.
					int index_ = kv.IndexOf('=');
					if (index_ > -1)
					{
						string k = StringUtil2.U(kv, 0, index_).Trim();
						string v = StringUtil2.d(kv, index_ + 1).Trim();
						// The key and value are taken on either side of the first '=' position
						// found above and then trimmed.
						options[i] = new ColumnDefinition(k, v);
					}
					else
					{
						throw new LogException("ParseReference", ErrorFactory.W("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
					}
				}
				result = options;
			}
			return result;
		}

		protected internal void WriteExtraInfo(ValueList row, IExtraInfo extra)
		{
			// A null customColumns array writes nothing. Otherwise each custom cell goes to index
			// fixedColumnCount + i.
			if (this.customColumns != null)
			{
				int offset = this.fixedColumnCount;
				for (int i = 0; i < this.customColumns.Length; i++)
				{
					ColumnDefinition kv = this.customColumns[i];
					// With extra info, the cell value is looked up there by the column's
					// TableName. Without it, that TableName text itself is written as the cell
					// value.
					if (extra != null)
					{
						row.Ow(offset + i, extra.GetExtraInfo(kv.TableName));
					}
					else
					{
						row.Ow(offset + i, kv.TableName);
					}
				}
			}
		}

		protected internal ColumnInfo CreateNameColumn(int n, string label, int size)
		{
			// Each column factory builds a MetaInfo that passes SystemName twice and the label
			// twice. Only the type code and size figures differ between the factories. Here the
			// size argument fills both size slots.
			return new MetaInfo(n, "EvdeFen", "Elasticsearch", this.SystemName, this.SystemName, label, label, 16, 0, size, size, 0, false, false, false, true, true, false, false, null, null, null);
		}

		protected internal ColumnInfo CreateDateTimeColumn(int n, string label)
		{
			return new MetaInfo(n, "EvdeFen", "Elasticsearch", this.SystemName, this.SystemName, label, label, 11, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);
		}

		protected internal ColumnInfo CreateSmallIntColumn(int n, string label)
		{
			return new MetaInfo(n, "EvdeFen", "Elasticsearch", this.SystemName, this.SystemName, label, label, 10, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);
		}

		protected internal ColumnInfo CreateVarcharColumn(int n, string label)
		{
			return new MetaInfo(n, "EvdeFen", "Elasticsearch", this.SystemName, this.SystemName, label, label, 12, 0, 8, 19, 0, false, false, false, true, true, false, false, null, null, null);
		}

		protected internal ColumnInfo CreateTextColumn(int n, string label)
		{
			// A text column is a pseudo-column call with pseudo false, so it carries no extra
			// properties.
			return this.CreatePseudoColumn(n, label, false);
		}

		protected internal ColumnInfo CreatePseudoColumn(int n, string label, bool pseudo)
		{
			RecordList<string> extras = null;
			// Pseudo columns carry an extras list holding the pair IsPseudoColumn and true, in
			// that order.
			if (pseudo)
			{
				extras = new RecordList<string>();
				extras.Add("IsPseudoColumn");
				extras.Add("true");
			}
			return new MetaInfo(n, "EvdeFen", "Elasticsearch", this.SystemName, this.SystemName, label, label, 3, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, extras);
		}

		protected internal ColumnInfo CreateFloatColumn(int n, string label)
		{
			return new MetaInfo(n, "EvdeFen", "Elasticsearch", this.SystemName, this.SystemName, label, label, 6, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
		}

		protected internal ColumnCollection BuildColumnIndex(ColumnInfo[] info)
		{
			ColumnCollection idx = new ColumnCollection();
			for (int i = 0; i < info.Length; i++)
			{
				// Names are stored lower-cased against their array position. For example,
				// CatalogName at index 0 is entered as catalogname with index 0.
				idx.o(info[i].GetColumnName().ToLower(), i);
			}
			ColumnCollection result = idx;
			return result;
		}

		protected internal SystemTable.QueryParts CreateQueryParts(SqlQueryStatement stmt, string name, QueryParameterCollection par)
		{
			SystemTable.QueryParts combined = new SystemTable.QueryParts();
			// ColumnName receives the value found by ResolveColumnName with like set, not a column
			// name. When that is null, Value falls back to the equality lookup. Otherwise the
			// value goes through StringUtil.oE with LikeSpecialChars and a backslash, then
			// StringUtil.Os into escapes. Value ends as null or as the text in escapes.
			combined.ColumnName = this.ResolveColumnName(stmt, name, par, true);
			SqlTextBuilder escapes = new SqlTextBuilder();
			if (combined.ColumnName == null)
			{
				combined.Value = this.GetFilterValue(stmt, name, par);
			}
			else
			{
				combined.Value = (StringUtil.Os(StringUtil.oE(combined.ColumnName, SystemTable.LikeSpecialChars, '\\'), escapes) ? null : escapes.ToString());
			}
			return combined;
		}

		protected internal string GetFilterValue(SqlQueryStatement stmt, string name, QueryParameterCollection par)
		{
			// This is an equality-only lookup: ResolveColumnName with like set to false.
			string result = this.ResolveColumnName(stmt, name, par, false);
			return result;
		}

		protected internal string ResolveColumnName(SqlQueryStatement stmt, string name, QueryParameterCollection par, bool like)
		{
			// Both names start as the requested name. The first select-list column whose alias or
			// column name passes StringUtil2.J against the requested name replaces them with its
			// column name and alias, so criteria written with either can be found.
			string src = name;
			string alias = name;
			using (SqlCollectionEnum<SqlColumn> enumer = stmt.GetColumns().GetEnumerator())
			{
				while (enumer.MoveNext())
				{
					SqlColumn col = enumer.Current;
					if (StringUtil2.J(name, col.GetAlias()) || StringUtil2.J(name, col.GetColumnName()))
					{
						src = col.GetColumnName();
						alias = col.GetAlias();
						break;
					}
				}
			}
			string returnvalue = this.FindCriteriaValue(stmt, src, par, like);
			// The alias is tried only when the column-name lookup found nothing and StringUtil2.J
			// does not pair the two names. Otherwise the first result, possibly null, stands.
			bool flag2 = returnvalue == null && !StringUtil2.J(src, alias);
			string result;
			if (flag2)
			{
				result = this.FindCriteriaValue(stmt, alias, par, like);
			}
			else
			{
				result = returnvalue;
			}
			return result;
		}

		protected internal string[] GetFilterValues(SqlQueryStatement stmt, string name, QueryParameterCollection par)
		{
			// Values come from DataConnectionHelper.FindInValues. Finding none yields null, which
			// callers treat as no restriction.
			SqlExpression[] criteria = DataConnectionHelper.FindInValues(stmt.GetCriteria(), name);
			bool flag = criteria == null || criteria.Length == 0;
			string[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				string[] matchs = new string[criteria.Length];
				for (int i = 0; i < criteria.Length; i++)
				{
					// Expressions for which SqlTokenizerHelper.r holds are read as named
					// parameters from par, and a name absent from par raises a 400 error. Other
					// expressions are evaluated, and an SQL NULL becomes a null entry in the
					// array.
					if (SqlTokenizerHelper.r(criteria[i]))
					{
						QueryParameter qp = DataConnectionHelper.FindParameterByName(par, ((SqlValueExpression)criteria[i]).GetParameterName());
						if (qp == null)
						{
							throw ErrorMessages3.CreateExceptionWithDetail(400, ErrorFactory.W("Parameter {0} was not found in the parameter collection.", new object[]
							{
								((SqlValueExpression)criteria[i]).GetParameterName()
							}));
						}
						matchs[i] = qp.GetValueAsString();
					}
					else
					{
						SqlValue value = criteria[i].Evaluate();
						if (value.GetValueType() == SqlValueType.NULL)
						{
							matchs[i] = null;
						}
						else
						{
							matchs[i] = value.GetValueAsString(null);
						}
					}
				}
				result = matchs;
			}
			return result;
		}

		private string FindCriteriaValue(SqlQueryStatement stmt, string name, QueryParameterCollection par, bool like)
		{
			// No matching criterion gives null, which callers treat as no filter. Otherwise one
			// value is resolved with the same parameter-or-literal rules as GetFilterValues.
			SqlExpression criteria = DataConnectionHelper.FindEqualityValue(stmt.GetCriteria(), name, like);
			bool flag = criteria == null;
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				if (SqlTokenizerHelper.r(criteria))
				{
					QueryParameter qp = DataConnectionHelper.FindParameterByName(par, ((SqlValueExpression)criteria).GetParameterName());
					if (qp == null)
					{
						throw ErrorMessages3.CreateExceptionWithDetail(400, ErrorFactory.W("Parameter {0} was not found in the parameter collection.", new object[]
						{
							((SqlValueExpression)criteria).GetParameterName()
						}));
					}
					result = qp.GetValueAsString();
				}
				else
				{
					SqlValue value = criteria.Evaluate();
					if (value.GetValueType() == SqlValueType.NULL)
					{
						result = null;
					}
					else
					{
						result = value.GetValueAsString(null);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// These characters are passed with a backslash to StringUtil.oE in CreateQueryParts.
		/// </summary>
		private static char[] LikeSpecialChars = new char[]
		{
			'%',
			'_',
			'^',
			'[',
			']',
			'\\'
		};

		public readonly string SystemName;

		/// <summary>
		/// The full column layout: fixed columns first, then custom ones.
		/// </summary>
		protected internal ColumnInfo[] columns;

		protected internal int fixedColumnCount;

		protected internal ColumnDefinition[] customColumns;

		/// <summary>
		/// Maps each lower-cased column name to its index. BindColumns builds it, and each row
		/// built in BuildRows receives it.
		/// </summary>
		protected internal ColumnCollection columnMap;

		internal sealed class QueryParts
		{
			public string ColumnName;

			public string Value;
		}
	}
}
