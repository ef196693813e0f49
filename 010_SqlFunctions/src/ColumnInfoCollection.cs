/*
 * Holds an ordered set of ColumnInfo column descriptions and answers questions about them by
 * position or by name. Each accessor resolves one column through the base NamedItemCollection's
 * GetAt or GetByName and reads a single property from it. FindIndex, FindOrdinal, FindColumn and
 * HasColumn search by column name or alias and report a miss as -1, null or false instead of
 * throwing. FilterColumns builds a new collection that leaves out hidden columns and
 * pseudo-columns not listed for their table. The overrides at the end supply the key, the sort
 * order, the error messages and the filter codes used with the base class.
 */
using System;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Transactions;
using System.Windows.Forms;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ColumnInfoCollection : NamedItemCollection<ColumnInfo>
	{
		public ColumnInfoCollection(ColumnInfo[] columns) : base(columns)
		{
		}

		/// <summary>
		/// The parameterless form starts from an empty array, so Count() is 0 and the two error
		/// messages below take their shorter wording without a table name.
		/// </summary>
		public ColumnInfoCollection() : base(new ColumnInfo[0])
		{
		}

		public ColumnInfo ColumnAt(int index)
		{
			ColumnInfo result = this.GetAt(index);
			return result;
		}

		public ColumnInfo RemoveItem(string name)
		{
			ColumnInfo result = this.GetByName(name);
			return result;
		}

		public int OrdinalAt(int index)
		{
			int result = this.GetAt(index).GetOrdinal();
			return result;
		}

		public int OrdinalByName(string name)
		{
			int result = this.GetByName(name).GetOrdinal();
			return result;
		}

		public string CatalogNameAt(int index)
		{
			string result = this.GetAt(index).GetCatalogName();
			return result;
		}

		public string SchemaNameAt(int index)
		{
			string result = this.GetAt(index).GetSchemaName();
			return result;
		}

		public string TableNameAt(int index)
		{
			string result = this.GetAt(index).GetTableName();
			return result;
		}

		public string ColumnNameAt(int index)
		{
			string result = this.GetAt(index).GetColumnName();
			return result;
		}

		/// <summary>
		/// Returns the column name of the column that GetByName finds for name.
		/// </summary>
		public string IndexOfName(string name)
		{
			string result = this.GetByName(name).GetColumnName();
			return result;
		}

		/// <summary>
		/// Returns the alias of the column at index.
		/// </summary>
		public string IndexOfItem(int index)
		{
			string result = this.GetAt(index).GetColumnAlias();
			return result;
		}

		public int DataTypeAt(int index)
		{
			int result = this.GetAt(index).GetDataType();
			return result;
		}

		public int DataTypeByName(string name)
		{
			int result = this.GetByName(name).GetDataType();
			return result;
		}

		public bool IsDbGeneratedAt(int index)
		{
			bool result = this.GetAt(index).GetIsDbGenerated();
			return result;
		}

		public bool IsOwnedByDbAt(int index)
		{
			bool result = this.GetAt(index).GetIsOwnedByDB();
			return result;
		}

		public bool IsNullableAt(int index)
		{
			bool result = this.GetAt(index).GetIsNullable();
			return result;
		}

		public bool IsReadonlyAt(int index)
		{
			bool result = this.GetAt(index).GetIsReadonly();
			return result;
		}

		public bool IsReadonlyByName(string name)
		{
			bool result = this.GetByName(name).GetIsReadonly();
			return result;
		}

		public bool IsKeyAt(int index)
		{
			bool result = this.GetAt(index).GetIsKey();
			return result;
		}

		public bool IsKeyByName(string name)
		{
			bool result = this.GetByName(name).GetIsKey();
			return result;
		}

		public string ReferenceAt(int index)
		{
			string result = this.GetAt(index).GetReference();
			return result;
		}

		public string ReferenceByName(string name)
		{
			string result = this.GetByName(name).GetReference();
			return result;
		}

		/// <summary>
		/// FindColumn turns both a -1 ordinal and a LogException from GetAt into null, so a missing
		/// column gives false rather than an exception.
		/// </summary>
		public bool HasColumn(string columnName, string columnAlias)
		{
			bool result = !(this.FindColumn(columnName, columnAlias) == null);
			return result;
		}

		/// <summary>
		/// Maps a key name to one naming part of the column. Each branch compares keyName with a
		/// literal through StringUtil.sx. A key that matches none of the four falls back to the
		/// table name, the same value the "TableName" branch gives.
		/// </summary>
		protected internal override string GetColumnKey(ColumnInfo column, string keyName)
		{
			string result;
			if (StringUtil.sx("CatalogName", keyName))
			{
				result = column.GetCatalogName();
			}
			else if (StringUtil.sx("SchemaName", keyName))
			{
				result = column.GetSchemaName();
			}
			else if (StringUtil.sx("TableName", keyName))
			{
				result = column.GetTableName();
			}
			else if (StringUtil.sx("ColumnName", keyName))
			{
				result = column.GetColumnName();
			}
			else
			{
				result = column.GetTableName();
			}
			return result;
		}

		/// <summary>
		/// Reads the column at the position FindOrdinal reports. A -1 position, or a LogException
		/// thrown by GetAt, both give null.
		/// </summary>
		public ColumnInfo FindColumn(string columnName, string columnAlias)
		{
			int num = this.FindOrdinal(columnName, columnAlias);
			ColumnInfo result;
			try
			{
				result = ((num > -1) ? this.GetAt(num) : null);
			}
			catch (LogException)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Passes null as the table alias, so only the column name or alias takes part in the
		/// search.
		/// </summary>
		public int FindOrdinal(string columnName, string columnAlias)
		{
			int result = this.FindIndex(null, columnName, columnAlias);
			return result;
		}

		/// <summary>
		/// Scans the columns in position order and returns the first match, or -1. When matchAlias
		/// is set, a column matches only on its alias and the name plays no part; otherwise it
		/// matches on its column name. Any exception during the scan is swallowed and also gives
		/// -1, so a caller cannot tell a failure from a miss.
		/// </summary>
		public int FindIndex(string tableAlias, string columnName, string columnAlias)
		{
			try
			{
				// matchAlias is false when StringUtil.Xh holds for the alias or when StringUtil2.J
				// holds between the alias and the name; in either case the search compares column
				// names instead.
				bool matchAlias = !StringUtil.Xh(columnAlias) && !StringUtil2.J(columnAlias, columnName);
				for (int i = 0; i < this.Count(); i++)
				{
					ColumnInfo columnInfo = this.GetAt(i);
					// A column is skipped before any name test only when StringUtil.Xh fails for
					// tableAlias and StringUtil2.J fails between it and the column's table alias.
					if (!StringUtil.Xh(tableAlias) && !StringUtil2.J(tableAlias, columnInfo.GetTableAlias()))
					{
						continue;
					}
					if (matchAlias)
					{
						if (StringUtil2.J(columnAlias, columnInfo.GetColumnAlias()))
						{
							return i;
						}
					}
					else if (columnName != null && StringUtil2.J(columnName, columnInfo.GetColumnName()))
					{
						return i;
					}
				}
			}
			catch (Exception)
			{
			}
			return -1;
		}

		public ColumnInfo[] ToArray()
		{
			ColumnInfo[] result = this.items.ToArray();
			return result;
		}

		/// <summary>
		/// Returns a new collection holding the same ColumnInfo objects that pass two filters, in
		/// enumeration order. A column for which StringUtil.su on its IsPseudoColumn extra info
		/// gives true is kept only if its name appears in the pseudo-column list for its table. A
		/// hidden column is kept only when includeHidden is true. Any failure is rethrown as a
		/// LogException tagged "ConnectionException".
		/// </summary>
		public ColumnInfoCollection FilterColumns(string defaultTable, bool includeHidden, string pseudoColumns)
		{
			if (defaultTable == null)
			{
				// A null default table becomes "", so the ToUpper calls below always receive a
				// string for columns that have no table name.
				defaultTable = "";
			}
			RecordList<ColumnInfo> list = new RecordList<ColumnInfo>();
			try
			{
				// Caches each table's pseudo-column list under the upper-cased table name, so
				// "Orders" and "ORDERS" share one entry. SqlSchemaHelper.ExcludeColumnsNamed
				// therefore runs once per distinct table within a single call.
				TypedHashtable<string, RecordList<MetaItem>> pseudoColumnsByTable = new TypedHashtable<string, RecordList<MetaItem>>();
				ItemEnumerator<ColumnInfo> enumerator = this.items.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						ColumnInfo columnInfo = enumerator.Current;
						if (StringUtil.su(columnInfo.GetExtraInfo("IsPseudoColumn"), false))
						{
							// Columns with no table name are looked up under defaultTable.
							string text = (columnInfo.GetTableName() == null) ? defaultTable : columnInfo.GetTableName();
							RecordList<MetaItem> tablePseudoColumns;
							if (pseudoColumnsByTable.ContainsKey(text.ToUpper()))
							{
								tablePseudoColumns = pseudoColumnsByTable.GetItem(text.ToUpper());
							}
							else
							{
								tablePseudoColumns = SqlSchemaHelper.ExcludeColumnsNamed(pseudoColumns, text);
								pseudoColumnsByTable.Put(text.ToUpper(), tablePseudoColumns);
							}
							if (!SqlSchemaHelper.HasPseudoColumnNamed(tablePseudoColumns, columnInfo.GetColumnName()))
							{
								continue;
							}
						}
						if (!includeHidden && columnInfo.GetIsHidden())
						{
							continue;
						}
						list.Add(columnInfo);
					}
				}
				finally
				{
					// Disposes the enumerator even when a column throws, and does so before the
					// exception is wrapped below.
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			catch (Exception e)
			{
				throw new LogException("ConnectionException", ExceptionFormatter.T(e), e);
			}
			return new ColumnInfoCollection(list.ToTypedArray(typeof(ColumnInfo)));
		}

		public override string GetExtraInfo3(int index, string name)
		{
			string result = this.GetAt(index).GetExtraInfo(name);
			return result;
		}

		public override string GetExtraInfo2(string columnName, string name)
		{
			string result = this.GetByName(columnName).GetExtraInfo(name);
			return result;
		}

		/// <summary>
		/// Lists the extra-info names held by the column at index.
		/// </summary>
		public override string[] GetExtraInfoList(int index, string name)
		{
			string[] result = this.GetAt(index).ListExtraInfoNames();
			return result;
		}

		/// <summary>
		/// Lists the extra-info names held by the column whose key is columnName.
		/// </summary>
		public override string[] GetExtraInfoArray(string columnName)
		{
			string[] result = this.GetByName(columnName).ListExtraInfoNames();
			return result;
		}

		/// <summary>
		/// Orders columns by catalog, then schema, then table, then column name, each compared with
		/// CompareNames; the first non-zero result decides. For example, two columns with equal
		/// catalog and schema but tables "A" and "B" are ordered by the table comparison alone. If
		/// either side is null the result is 0, so null compares equal to any column.
		/// </summary>
		public override int CompareItems(ColumnInfo left, ColumnInfo right)
		{
			int result;
			if (left != null && right != null)
			{
				int num = this.CompareNames(left.GetCatalogName(), right.GetCatalogName());
				if (num != 0)
				{
					result = num;
				}
				else
				{
					num = this.CompareNames(left.GetSchemaName(), right.GetSchemaName());
					if (num != 0)
					{
						result = num;
					}
					else
					{
						num = this.CompareNames(left.GetTableName(), right.GetTableName());
						if (num != 0)
						{
							result = num;
						}
						else
						{
							result = this.CompareNames(left.GetColumnName(), right.GetColumnName());
						}
					}
				}
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// The key for each column is its column name, not its alias.
		/// </summary>
		protected internal override string GetKeyName(ColumnInfo column)
		{
			string result = column.GetColumnName();
			return result;
		}

		/// <summary>
		/// Always throws. When the collection has columns, the message names the table of the
		/// column at position 0.
		/// </summary>
		protected internal override void ThrowIndexOutOfRange(int index)
		{
			if (this.Count() > 0)
			{
				throw new LogException("SqlException", ErrorFactory.W("Invalid column index [{0}] for table '{1}'.", new object[]
				{
					index,
					this.TableNameAt(0)
				}));
			}
			throw new LogException("SqlException", ErrorFactory.W("Invalid column index [{0}]", new object[]
			{
				index
			}));
		}

		/// <summary>
		/// Always throws, following the same pattern as ThrowIndexOutOfRange but for an unknown
		/// name.
		/// </summary>
		protected internal override void ThrowKeyNotFound(string name)
		{
			if (this.Count() > 0)
			{
				throw new LogException("SqlException", ErrorFactory.W("Invalid column name '{0}' for table '{1}'.", new object[]
				{
					name,
					this.TableNameAt(0)
				}));
			}
			throw new LogException("SqlException", ErrorFactory.W("Invalid column name '{0}'.", new object[]
			{
				name
			}));
		}

		/// <summary>
		/// Filter code 1001 keeps columns that are not hidden. Code 1002 keeps columns for which
		/// StringUtil.su on IsPseudoColumn gives false; if reading that extra info throws, the
		/// column counts as not matching. Every other code is passed to the base class.
		/// </summary>
		protected internal override bool MatchesFilter(ColumnInfo column, int filter, string name, string value)
		{
			bool result;
			if (filter == 1001)
			{
				result = !column.GetIsHidden();
			}
			else if (filter == 1002)
			{
				try
				{
					result = !StringUtil.su(column.GetExtraInfo("IsPseudoColumn"), false);
				}
				catch (Exception)
				{
					result = false;
				}
			}
			else
			{
				result = base.MatchesFilter(column, filter, name, value);
			}
			return result;
		}
	}
}
