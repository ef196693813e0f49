/*
 * Keeps tables in memory and runs parsed SQL against them, while passing transactions, catalog
 * metadata and statement preparation on to an optional next data access in a chain. ExecuteQuery
 * looks at the parsed statement and sends it to SELECT, INSERT, CreateTable, DropTable or
 * DeleteRows. Each of these finds its table through GetTce or the nested TableCache, which holds
 * ColumnMap entries carrying column infos and row nodes. SELECT and DeleteRows share Check, which
 * tests a row against a WHERE tree. The static syncLock guards the cache in SELECT, DeleteRows,
 * DropTable and Store.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using System.Windows.Forms;


using Math = System.Math;

namespace SqlFunctions
{
	/// <summary>
	/// This class defines an in-memory data access.
	/// </summary>
	internal class CachingDataAccess4 : IDataAccess, ISqlTableMapper {
		// Atomic lock.
		private static object syncLock = new object();

		// The data connection.
		private DataConnection connection = null;

		// The cascading data access.
		private IDataAccess nextAccess = null;

		// The table cache.
		private TableCache tableCache = null;

		// The constructor.
		public CachingDataAccess4(IDataConnection c, IDataAccess d) {
			// The cast throws InvalidCastException when the connection passed in is not a
			// DataConnection; this connection is later used for date formats and to build
			// statements and result sets.
			connection = (DataConnection) c;
			nextAccess = d;
			tableCache = new TableCache();
		}

		// GetAutoCommit
		public bool GetAutoCommit() {
			// With no next access, the delegating members fall back to fixed answers: auto-commit
			// true, isolation level 0, empty arrays, and null rather than an empty array for
			// GetForeignKeys.
			return (nextAccess == null) ? true : nextAccess.GetAutoCommit();
		}

		// SetAutoCommit
		public void SetAutoCommit(bool c) {
			if (nextAccess != null)
				nextAccess.SetAutoCommit(c);
		}

		// BeginTransaction
		public void BeginTransaction() {
			if (nextAccess != null)
				nextAccess.BeginTransaction();
		}

		// CommitTransaction
		public void CommitTransaction() {
			if (nextAccess != null)
				nextAccess.CommitTransaction();
		}

		// RollbackTransaction
		public void RollbackTransaction() {
			if (nextAccess != null)
				nextAccess.RollbackTransaction();
		}

		// GetIsolationLevel
		public int GetIsolationLevel() {
			return (nextAccess == null) ? 0 : nextAccess.GetIsolationLevel();
		}

		// SetIsolationLevel
		public void SetIsolationLevel(int c) {
			if (nextAccess != null)
				nextAccess.SetIsolationLevel(c);
		}

		// Reset
		public void Reset() {
		}

		// GetCatalogs
		public CatalogInfo[] GetCatalogs() {
			return (nextAccess == null) ? new CatalogInfo[0] : nextAccess.GetCatalogs();
		}

		// GetSchemas
		public SchemaInfo[] GetSchemas(string c) {
			return (nextAccess == null) ? new SchemaInfo[0] : nextAccess.GetSchemas(c);
		}

		// GetTables
		public TableInfo[] GetTables(string c, string d, string f, string[] g) {
			return (nextAccess == null) ? new TableInfo[0] : nextAccess.GetTables(c, d, f, g);
		}

		// GetColumns
		public ColumnInfo[] GetColumns(string c, string d, string f) {
			// Columns come only from the cache, never from the next access; an uncached table
			// yields an empty array because GetTce is called without creating.
			ColumnMap var_Tce = GetTce(new SqlTable(c, d, f), false);
			return (var_Tce == null) ? new ColumnInfo[0] : var_Tce.GetColumns();
		}

		// GetForeignKeys
		public ForeignKeyInfo[] GetForeignKeys(string c, string d, string f, int g) {
			return (nextAccess == null) ? null : nextAccess.GetForeignKeys(c, d, f, g);
		}

		// GetIndexes
		public IndexInfo[] GetIndexes(string c, string d, string f) {
			return (nextAccess == null) ? new IndexInfo[0] : nextAccess.GetIndexes(c, d, f);
		}

		// GetProcedures
		public SpInfo[] GetProcedures(string c, string d, string f) {
			return (nextAccess == null) ? new SpInfo[0] : nextAccess.GetProcedures(c, d, f);
		}

		// GetProcedureParameters
		public SpParameterInfo[] GetProcedureParameters(string c, string d, string f) {
			return (nextAccess == null) ? new SpParameterInfo[0] : nextAccess.GetProcedureParameters(c, d, f);
		}

		// CreateStatement
		public IDataStatement CreateStatement(SQLQuery c) {
			// A DataStatement on this connection is built when there is no next access or the next
			// one returns null, so this never returns null.
			IDataStatement r = (nextAccess == null) ? null : nextAccess.CreateStatement(c);
			if (r == null)
				r = new DataStatement(connection, c);
			return r;
		}

		// PrepareQuery
		public PreparedResult PrepareQuery(IDataStatement c) {
			return (nextAccess == null) ? null : nextAccess.PrepareQuery(c);
		}

		// ExecuteQuery
		public IResultSet ExecuteQuery(IDataStatement c, QueryParameterCollection d, int f) {
			SQLQuery var_SQLQuery = c.GetQuery();
			SqlParser var_SelectedParser = (var_SQLQuery.GetQuery());

			// Only INSERT sets this, to 1; CREATE, DROP, DELETE and a statement matching no branch
			// all report 0.
			int rowsAffected = 0;

			// SELECT returns its own result set; every other kind falls through to a result set
			// built from the row count.
			if (var_SelectedParser.GetSelect() != null) {
				return SELECT(var_SelectedParser, d);
			} else if (var_SelectedParser.GetInsert() != null) {
				rowsAffected = INSERT(var_SelectedParser.GetInsert(), d);
			} else if (var_SelectedParser.GetCreateTable() != null) {
				CreateTable(var_SelectedParser.GetCreateTable());
			} else if (var_SelectedParser.GetDrop() != null) {
				DropTable(var_SelectedParser.GetDrop());
			} else if (var_SelectedParser.GetDelete() != null) {
				DeleteRows(var_SelectedParser.GetDelete(), d);
			}

			// The count goes to ResultSetChain.WithLimit on a chain built with no source result
			// set.
			return CreateResultSet(rowsAffected);
		}

		// TestConnection
		public void TestConnection() {
		}

		// Connect
		public void Connect() {
		}

		// Disconnect
		public void Disconnect() {
		}

		// GetNext
		public IDataAccess GetNext() {
			return nextAccess;
		}

		// CancelQuery
		public void CancelQuery(IDataStatement c) {
		}

		/// <summary>
		/// This method clears the table cache.
		/// </summary>
		public void ClearCache() {
			tableCache.Clear();
		}

		/// <summary>
		/// This method returns the cached rows of a table.
		/// </summary>
		/// <param name="c">the table.</param>
		/// <returns>the table data.</returns>
		public IValueNode[] GetCachedColumns(SqlTable c) {
			ColumnMap var_Tce = GetTce(c, false);
			if (var_Tce != null) {
				// Returns row nodes, not column descriptions: each part of the ColumnMap is one
				// inserted row.
				var r = var_Tce.GetParts();
				return r.ToArray();
			} else {
				return new IValueNode[0];
			}
		}

		/// <summary>
		/// This method adds a row to a cached table.
		/// </summary>
		/// <param name="c">the table.</param>
		/// <param name="d">the columns.</param>
		/// <param name="f">the values.</param>
		/// <param name="g">zero to add the columns to an existing table.</param>
		/// <returns>the number of rows added.</returns>
		public int UpdateTableColumns(ColumnMap c, SqlCollection<SqlColumn> d, ValueList f, int g) {
			// If the map has no name map yet, Create adds the columns and takes the name map that
			// results; otherwise the columns are added again only when g is 0, and INSERT passes 0
			// after it has already added these same columns.
			ColumnCollection var_Tm = c.GetNameMap();
			if (var_Tm == null) {
				var_Tm = Create(c, d);
			} else {
				if (g == 0) {
					int var_ColumnSize = d.Size();
					for (int var_Index=0; var_Index<var_ColumnSize; var_Index++) {
						SqlColumn var_Column = d.Get(var_Index);
						c.AddSqlColumn(var_Column);
					}
				}
			}

			// The new row pairs the column name map with the value list f, whose slots are placed
			// by column index; one row is added per call, so 1 is returned.
			IValueNode var_CurrentInsertionRow = new RssItem(new AttributeItem("", new ColumnSpec3(false, var_Tm, f, (ValueList) null)), true);
			c.AddPart(var_CurrentInsertionRow);
			int r = 1;
			return r;
		}

		/// <summary>
		/// This method returns a cached table.
		/// </summary>
		/// <param name="c">the table name.</param>
		/// <returns>the table, or null if it is not cached.</returns>
		public ColumnMap MapTable(SqlTable c) {
			ColumnMap r = GetTce(c, false);
			return r;
		}

		/// <summary>
		/// This method returns a cached table.
		/// </summary>
		/// <param name="c">the table name.</param>
		/// <param name="d">the flag to create the table if it is not cached.</param>
		/// <returns>the table.</returns>
		public ColumnMap GetOrCreateTable(SqlTable c, bool d) {
			ColumnMap r = GetTce(c, d);
			return r;
		}

		/// <summary>
		/// This method removes the specified table from the cache.
		/// </summary>
		/// <param name="c">the table.</param>
		/// <returns>a flag as to whether the specified table was removed or not.</returns>
		public bool RemoveTable(ColumnMap c) {
			return tableCache.RemoveEntry(c);
		}

		/// <summary>
		/// This method deletes the specified table.
		/// </summary>
		/// <param name="var_DropStmt">the table.</param>
		public void DropTable(SqlDropStatement var_DropStmt) {
			SqlTable var_SqlTable = var_DropStmt.GetTable();
			lock(syncLock) {
				// Dropping a table that is not cached is silently ignored; only the first matching
				// entry is removed, and its rows go with it.
				if (tableCache.ContainsTable(var_SqlTable)) {
					tableCache.RemoveTableByName(var_SqlTable);
				}
			}
		}

		// DeleteRows
		public void DeleteRows(SqlDeleteStatement var_Delete, QueryParameterCollection d) {
			SqlTable var_SqlTable = var_Delete.GetTable();
			lock(syncLock) {
				ColumnMap var_Tce = null;
				if (tableCache.ContainsTable(var_SqlTable)) {
					var_Tce = tableCache.FindCachedTable(var_SqlTable);
					if (var_Tce != null) {
						// This removes the rows that pass the WHERE criteria, tested as SELECT
						// tests them; with no criteria every row goes. The table itself and its
						// columns stay cached.
						RecordList<IValueNode> var_Kept = new RecordList<IValueNode>();
						foreach (IValueNode var_Row in var_Tce.GetParts()) {
							if (!Check(var_Row, var_Delete.GetCriteria(), d)) {
								var_Kept.Add(var_Row);
							}
						}
						// The table is emptied and refilled with the kept rows in their original
						// order, so row order survives the delete.
						var_Tce.Clear();
						foreach (IValueNode var_Row in var_Kept) {
							var_Tce.AddPart(var_Row);
						}
					}
				}
			}
		}

		// CreateTable
		public void CreateTable(SqlCreateTableStatement var_CreateStmt) {
			SqlTable var_SqlTable = var_CreateStmt.GetTable();
			// An existing table is an error unless the statement says IF NOT EXISTS, in which case
			// the cached table and its rows are left untouched.
			if (tableCache.ContainsTable(var_SqlTable)) {
				if (var_CreateStmt.GetCreateIfNotExists() == false) {
					throw ErrorFactory.o("ExecuteException", ("The table [{0}] already exists."), new object[] { var_SqlTable.GetName() });
				}
				return;
			}

			RecordList<ColumnInfo> var_TableColumnInfo = new RecordList<ColumnInfo>();
			int var_Counter = 0;
			foreach (SqlColumnDefinition var_Column in var_CreateStmt.GetColumnDefinitions()) {
				// Ordinals follow definition order from 0, e.g. columns id, name get 0 and 1;
				// nullability is passed as the string "true" or "false", and catalog and schema
				// are left null.
				ColumnInfo var_Ci = SqlSchemaHelper.CreateColumnInfo(null, null, var_SqlTable.GetName(), var_Column.ColumnName, var_Column.ColumnSize, var_Counter++, var_Column.GetDataTypeAsMIRORELType(), var_Column.IsKey, false, var_Column.IsNullable ? "true" : "false", "", "", var_Column.Scale, false, "false", false);
				var_TableColumnInfo.Add(var_Ci);
			}
			// The new map starts with these column infos and no rows; rows arrive later through
			// INSERT.
			Store(new ColumnMap(var_SqlTable, var_TableColumnInfo));
		}

		private void Store(ColumnMap c) {
			lock(syncLock) {
				tableCache.AddEntry(c);
			}
		}

		private IResultSet SELECT(SqlParser var_Hsp, QueryParameterCollection d) {
			MemoryResultSet gridDataReader = null;
			SqlQueryStatement var_SqlSelect = var_Hsp.GetSelect();
			string var_TableName = var_SqlSelect.GetTableName();
			RecordList<IValueNode> var_CachedTableData = new RecordList<IValueNode>();
			ColumnInfo[] var_ColumnInfos = null;

			// Only the lookup happens under the lock; filtering and result building work on the
			// list taken here.
			lock(syncLock) {
				ColumnMap var_Tce = GetTce(var_SqlSelect.GetTable(), false);
				if (var_Tce != null) {
					var_CachedTableData = var_Tce.GetParts();
					var_ColumnInfos = var_Tce.GetColumns();
				}
			}
			// A missing table gives no columns and, since the row list started empty, no rows
			// rather than an error.
			if (var_ColumnInfos == null) {
				var_ColumnInfos = new ColumnInfo[0];
			}
			var_CachedTableData = FilterDataBySqlExpression(var_CachedTableData, var_SqlSelect.GetCriteria(), d);

			TypedHashtable<string, ColumnInfoCollection> var_TableHashtable = new TypedHashtable<string, ColumnInfoCollection>();
			ColumnInfoCollection var_TableInfo = new ColumnInfoCollection(var_ColumnInfos);
			// The column infos are keyed by the lowercased table name from the SELECT;
			// QueryCompiler.n and MemoryResultSet.Initialize both receive this same map, and the
			// parser returned by QueryCompiler.n replaces the original.
			var_TableHashtable.Put(var_TableName.ToLower(), var_TableInfo);
			var_Hsp = QueryCompiler.n(var_Hsp, var_TableHashtable, null);
			gridDataReader = new MemoryResultSet(connection, var_Hsp.GetSelect(), var_CachedTableData);
			gridDataReader.Initialize(var_TableHashtable);
			IResultSet var_Result = new ResultSetWrapper2(gridDataReader);
			return var_Result;
		}

		// INSERT
		private int INSERT(SqlInsertStatement c, QueryParameterCollection d) {
			string var_RowData = null;
			// Inserting into an uncached table creates an empty ColumnMap for it, so INSERT needs
			// no prior CREATE TABLE; every inserted column is then added to the map before values
			// are placed.
			ColumnMap var_Tce = GetTce(c.GetTable(), true);
			SqlCollection<SqlColumn> var_InColumns = c.GetColumns();
			int var_ColumnSize = var_InColumns.Size();
			for (int var_Index=0; var_Index<var_ColumnSize; var_Index++) {
				var_Tce.AddSqlColumn(var_InColumns.Get(var_Index));
			}

			int var_Counter = 0;
			// The value list has one slot per column the map now holds, so columns not named in
			// this INSERT keep their slots as set up by y.
			ValueList var_DefaultColumns = new ValueList(var_Tce.Count());
			var_DefaultColumns.y(var_Tce.Count());
			for (int var_Index=0; var_Index<var_ColumnSize; var_Index++) {
				SqlColumn var_Column = var_InColumns.Get(var_Index);
				int var_InIndex = var_Tce.IndexOf(var_Column.GetColumnName());
				SqlValueExpression var_ValueExpr = (SqlValueExpression) var_Column.GetValueExpr();
				// Parameters bind by order of appearance among the columns, not by name: for
				// INSERT (a, b, c) VALUES (?, 5, ?), a takes parameter 0, b the literal 5 and c
				// parameter 1; with only one parameter supplied, c throws.
				if (var_ValueExpr.IsParameter()) {
					if (var_Counter >= d.Size()) {
						throw new LogException("EvdeFenStatement", ErrorFactory.W("Unable to bind the parameter: {0}.", new object[] { var_ValueExpr.GetParameterName() }));
					}
					QueryParameter var_InfQp = d.Get(var_Counter++);
					if (var_InfQp == null) {
						throw new LogException("EvdeFenStatement", ErrorFactory.W("Unable to bind the parameter: {0}.", new object[] { var_ValueExpr.GetParameterName() }));
					}
					var_RowData = SqlValue.GetValueAsString(var_InfQp.GetOriginalValue(), null, connection.GetSourceDateTimeFormats(), System.Globalization.CultureInfo.CurrentCulture);
				} else {
					SqlValue var_Value = var_Column.EvaluateValue();
					if (SqlValueType.NULL == var_Value.GetValueType()) {
						var_RowData = null;
					} else {
						var_RowData = var_Value.GetValueAsString(null);
					}
				}
				// A SQL NULL or a null parameter string is stored as NullValues.o; the slot comes
				// from the column's index in the map, so value positions follow the map, not the
				// INSERT column list.
				var_DefaultColumns.Ow(var_InIndex, var_RowData == null ? NullValues.o : var_RowData);
			}
			UpdateTableColumns(var_Tce, c.GetColumns(), var_DefaultColumns, 0);
			// Each INSERT adds exactly one row, so 1 is reported whatever the column count.
			int r = 1;
			return r;
		}

		// GetTce
		private ColumnMap GetTce(SqlTable c, bool d) {
			ColumnMap var_Tce;
			// Takes no lock itself; SELECT calls it under syncLock. With d false a missing table
			// gives null; with d true a new ColumnMap with null column infos is cached and
			// returned.
			if (tableCache.ContainsTable(c)) {
				var_Tce = tableCache.FindCachedTable(c);
			} else {
				if (!d) {
					return null;
				}
				var_Tce = new ColumnMap(c, null);
				tableCache.AddEntry(var_Tce);
			}
			return var_Tce;
		}

		// CreateResultSet
		private IResultSet CreateResultSet(int c) {
			IResultSet r = new ResultSetChain(connection, null).WithLimit(c).GetResultSet();
			return r;
		}

		// FilterDataBySqlExpression
		private RecordList<IValueNode> FilterDataBySqlExpression(RecordList<IValueNode> c, SqlConditionNode d, QueryParameterCollection f) {
			// Builds a new list of the rows that pass Check, in source order, and leaves the
			// source list as it was.
			RecordList<IValueNode> g = new RecordList<IValueNode>();
			using (ItemEnumerator<IValueNode> var_Enum = c.CreateEnumerator()) {
				while (var_Enum.MoveNext()) {
					IValueNode var_CachedTableRow = var_Enum.Current;
					if (Check(var_CachedTableRow, d, f)) {
						g.Add(var_CachedTableRow);
					}
				}
			}
			return g;
		}

		// Check
		private bool Check(IValueNode c, SqlExpression d, QueryParameterCollection f) {
			// A null expression, or a condition whose operator is neither And nor Or, reaches the
			// final return and matches every row; And and Or short-circuit, so the right side is
			// not tested once the left side decides.
			if (d is SqlCondition) {
				if (((SqlCondition) d).GetLogicOp() == SqlLogicalOperator.And) {
					return Check(c, ((SqlCondition) d).GetLeft(), f)
						&& Check(c, ((SqlCondition) d).GetRight(), f);
				} else if (((SqlCondition) d).GetLogicOp() == SqlLogicalOperator.Or) {
					return Check(c, ((SqlCondition) d).GetLeft(), f)
						|| Check(c, ((SqlCondition) d).GetRight(), f);
				}
			} else if (d is SqlCriteria) {
				SqlCriteria e = (SqlCriteria) d;
				// A formula column on either side throws instead of being evaluated.
				if ((e.GetLeft() is SqlFormulaColumn) || (e.GetRight() is SqlFormulaColumn)) {
					throw ErrorFactory.o("", ("This query expression is not supported."), new object[0]);
				}

				string var_Value = null;
				try {
					// The right side is first looked up as a query parameter by its resolved name
					// and is otherwise evaluated directly; any exception in either path leaves the
					// value null.
					QueryParameter var_Qp = DataConnectionHelper.FindParameterByName(f, e.GetResolvedRightName());
					if (var_Qp != null) {
						var_Value = SqlValue.GetValueAsString(var_Qp.GetOriginalValue(), null, connection.GetSourceDateTimeFormats(), System.Globalization.CultureInfo.CurrentCulture);
					} else {
						SqlValue var_RightValue = (e.GetRight() == null) ? null : e.GetRight().Evaluate();
						var_Value = (var_RightValue == null) ? null : var_RightValue.GetValueAsString(null);
					}
				} catch (Exception) {
					var_Value = null;
				}
				string var_ColumnName = StringUtil.sd(e.GetResolvedLeftName(), true);
				string var_CachedValue = null;
				try {
					// A LogException while reading the column leaves the cached value null.
					var_CachedValue = c.GetValue(var_ColumnName);
				} catch (LogException) {
				}

				// A null right value matches only rows whose column value is also null; otherwise
				// the match rests solely on StringUtil2.J applied to the two strings.
				if (var_Value == null) {
					return (var_CachedValue == null);
				}

				return StringUtil2.J(var_Value, var_CachedValue);
			}
			return true;
		}

		// Create
		private ColumnCollection Create(ColumnMap c, SqlCollection<SqlColumn> d) {
			// Adds every column in order, then returns the name map as it stands after the
			// additions.
			foreach (SqlColumn var_Column in d) {
				c.AddSqlColumn(var_Column);
			}
			return c.GetNameMap();
		}

		/// <summary>
		/// This class defines the cache of tables.
		/// </summary>
		internal sealed class TableCache {
			// The cached tables.
			private RecordList<ColumnMap> entries = new RecordList<ColumnMap>();

			// The constructor.
			public TableCache() {
			}

			// ContainsTable
			public bool ContainsTable(SqlTable c) {
				if (c == null)
					return false;
				// Two passes: first a catalog, schema and name match through TablesMatch, then a
				// name-only match, so a lookup whose catalog or schema do not match can still find
				// an entry with the same name.
				for (int var_Index=0; var_Index<entries.CountItems(); var_Index++) {
					if (TablesMatch(entries.GetAt(var_Index).GetTable(), c))
						return true;
				}
				for (int var_Index=0; var_Index<entries.CountItems(); var_Index++) {
					if (StringUtil.sx(entries.GetAt(var_Index).GetTable().GetName(), c.GetName()))
						return true;
				}
				return false;
			}

			// FindCachedTable
			public ColumnMap FindCachedTable(SqlTable c) {
				if (c == null)
					return null;
				// Uses the same two passes in the same order as ContainsTable, so a true from
				// ContainsTable is followed by a non-null entry here while the list is unchanged.
				for (int var_Index=0; var_Index<entries.CountItems(); var_Index++) {
					ColumnMap var_Entry = entries.GetAt(var_Index);
					if (TablesMatch(var_Entry.GetTable(), c))
						return var_Entry;
				}
				for (int var_Index=0; var_Index<entries.CountItems(); var_Index++) {
					ColumnMap var_Entry = entries.GetAt(var_Index);
					if (StringUtil.sx(var_Entry.GetTable().GetName(), c.GetName()))
						return var_Entry;
				}
				return null;
			}

			// AddEntry
			public void AddEntry(ColumnMap c) {
				entries.Add(c);
			}

			// RemoveEntry
			public bool RemoveEntry(ColumnMap c) {
				// Removes by the ColumnMap object itself, not by name.
				return entries.Remove(c);
			}

			// RemoveTableByName
			public void RemoveTableByName(SqlTable c) {
				if (c == null)
					return;
				int var_Found = -1;
				for (int var_Index=0; var_Index<entries.CountItems(); var_Index++) {
					if (TablesMatch(entries.GetAt(var_Index).GetTable(), c)) {
						var_Found = var_Index;
						break;
					}
				}
				// The name-only pass runs only when no full match was found, and at most one
				// entry, the first found, is removed.
				if (var_Found == -1) {
					for (int var_Index=0; var_Index<entries.CountItems(); var_Index++) {
						if (StringUtil.sx(entries.GetAt(var_Index).GetTable().GetName(), c.GetName())) {
							var_Found = var_Index;
							break;
						}
					}
				}
				if (var_Found != -1) {
					entries.RemoveAt(var_Found);
				}
			}

			// Clear
			public void Clear() {
				entries.Clear();
			}

			// TablesMatch
			private bool TablesMatch(SqlTable c, SqlTable f) {
				// All three parts must agree under StringUtil.sx; the order of the checks only
				// decides how soon a mismatch returns.
				if (!StringUtil.sx(c.GetCatalog(), f.GetCatalog()))
					return false;
				if (!StringUtil.sx(c.GetSchema(), f.GetSchema()))
					return false;
				return StringUtil.sx(c.GetName(), f.GetName());
			}
		}
	}
}
