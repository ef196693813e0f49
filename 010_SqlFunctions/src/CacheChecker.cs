/*
 * Checks a cached table against its data source. Execute loads the match columns, plus a timestamp
 * column when one is found, from both sides into hash tables keyed by the match values. Compare
 * then sorts the differences into the missing, outdated and deleted lists. With repair requested,
 * missing and outdated rows are cached again one row at a time, and a deleted row is removed from
 * the cache only when caching it again from the source affects no rows. When the StoreGMTDateTime
 * option is on, the shared storeGmt field makes cache-side date bounds and timestamp comparisons
 * use UTC, while source rows are loaded in local time.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Compares the records of a cached table with the records of its data source
	/// and optionally repairs the differences.
	/// </summary>
	internal class CacheChecker {
		private DataConnection connection;
		private IErrorSink errorSink;
		/// <summary>
		/// Read by LoadRecords and Compare. Execute sets it before each load, so its value depends
		/// on which side is being read or compared.
		/// </summary>
		private bool storeGmt;
		/// <summary>
		/// Filled by Compare during Execute and read afterwards by the repair steps and the final
		/// in-sync check.
		/// </summary>
		private RecordList<CacheRecord> missingRecords = new RecordList<CacheRecord>();
		private RecordList<CacheRecord> deletedRecords = new RecordList<CacheRecord>();
		private RecordList<CacheRecord> outdatedRecords = new RecordList<CacheRecord>();

		public CacheChecker(DataConnection connection) {
			this.connection = connection;
			// Messages go to the connection itself, through the same object that runs the repair
			// commands.
			this.errorSink = connection;
		}

		public IResultSet Execute(IDataAccess access, SqlCheckCacheStatement statement) {
			// Only StoreGMTDateTime is taken from the parsed options.
			ReplicationOptions options = ReplicationOptions.ParseCacheOptions(connection.GetSourceName(), null, null);
			storeGmt = options.StoreGMTDateTime;
			SqlTable source = statement.GetSourceTable();
			ColumnInfo[] columns = DataConnectionHelper.ListColumnsOrThrow(connection, source.GetCatalog(), source.GetSchema(), source.GetName());
			SqlCollection<SqlColumn> keyColumns = GetKeyColumns(columns);
			string timestampColumn = FindTimestampColumn(columns, source);
			ColumnInfo referenceKey = FindReferenceKey(columns);
			// Parent-id matching needs both this option and a key column that carries a reference;
			// otherwise the full primary key is matched on both sides.
			bool useParentId = connection.IsDbOptionEnabled(DbOptions.CheckCacheUseParentId);

			SqlCollection<SqlColumn> cacheColumns;
			SqlCollection<SqlColumn> sourceColumns;
			if (useParentId && referenceKey != null) {
				cacheColumns = new SqlCollection<SqlColumn>();
				cacheColumns.Add(new SqlGeneralColumn(referenceKey.GetColumnName()));
				// The reference is split on "." and its second part names the column in the
				// source. The reference must therefore yield at least two parts, or the index
				// below fails.
				string[] referenceParts = StringUtil.oV(referenceKey.GetReference(), true, ".");
				string referencedColumn = referenceParts[1];
				sourceColumns = new SqlCollection<SqlColumn>();
				sourceColumns.Add(new SqlGeneralColumn(referencedColumn));
			} else {
				cacheColumns = keyColumns;
				sourceColumns = keyColumns;
			}

			// Both queries list the match columns in the same order. That order makes the per-row
			// value arrays, the hash keys and the @p parameters line up.
			SqlStatement sourceQuery = BuildSourceQuery(statement, sourceColumns, timestampColumn);
			SqlStatement cacheQuery = BuildCacheQuery(statement, cacheColumns, timestampColumn);
			TypedHashtable<string, CacheRecord> cacheRecords = LoadRecords(connection.GetQueryBuilder(false), cacheQuery, timestampColumn, statement.GetStartDate(), statement.GetEndDate());
			// Source rows are loaded with storeGmt off, so the source date bounds are not shifted
			// to UTC. Compare converts source timestamps afterwards instead.
			storeGmt = false;
			TypedHashtable<string, CacheRecord> sourceRecords = LoadRecords(access, sourceQuery, timestampColumn, statement.GetStartDate(), statement.GetEndDate());
			storeGmt = options.StoreGMTDateTime;
			// The source column names are passed only to label the log messages.
			int inconsistencies = Compare(cacheRecords, sourceRecords, sourceColumns, timestampColumn);

			// Skipping modified rows suppresses the refresh of both missing and outdated rows,
			// because both go through the same cache statement.
			if (statement.IsWithRepair() && !statement.IsSkipModified()) {
				RefreshRecords(statement.GetTable(), source, sourceColumns, missingRecords);
				RefreshRecords(statement.GetTable(), source, sourceColumns, outdatedRecords);
			}
			if (statement.IsWithRepair() && !statement.IsSkipDeleted()) {
				RemoveDeletedRecords(statement.GetTable(), source, sourceColumns, cacheColumns, deletedRecords);
			}
			// Compares the list counts, so the in-sync message does not depend on whether a repair
			// ran.
			if (missingRecords.CountItems() == 0 && outdatedRecords.CountItems() == 0 && deletedRecords.CountItems() == 0) {
				errorSink.SetIntProperty("No inconsistencies found. Database is in-sync.", 1);
			}
			errorSink.SetIntProperty("CheckCache complete.", 1);
			return new ResultSetChain(connection, null).WithLimit(inconsistencies).GetResultSet();
		}

		/// <summary>
		/// Returns the rows keyed by their match-column values, each prefixed with its length, so
		/// values "12" and "A" give the key "2:121:A".
		/// </summary>
		private TypedHashtable<string, CacheRecord> LoadRecords(IDataAccess access, SqlStatement statement, string timestampColumn, SqlExpression startDate, SqlExpression endDate) {
			// When hasTimestamp is set, the timestamp is the last selected column, because both
			// query builders append it after the match columns.
			bool hasTimestamp = !StringUtil.Xh(timestampColumn);
			QueryParameterCollection parameters = new QueryParameterCollection();
			SqlConditionNode dateCriteria = null;
			if (hasTimestamp) {
				FlexibleDateTime start = ToDateTime(startDate);
				FlexibleDateTime end = ToDateTime(endDate);
				// A start date alone gives "ts >= @1" and an end date alone gives "ts <= @1". Both
				// give "ts >= @1 AND ts <= @2", so the parameter name depends on which bounds
				// exist.
				if (start != null) {
					SqlCriteria lower = new SqlCriteria(new SqlGeneralColumn(timestampColumn), ComparisonType.BIGGER_EQUAL, new SqlValueExpression("@1"));
					parameters.Add(new QueryParameter("1", 6, (object)(storeGmt ? start.ToUtc() : start)));
					if (end != null) {
						SqlCriteria upper = new SqlCriteria(new SqlGeneralColumn(timestampColumn), ComparisonType.SMALLER_EQUAL, new SqlValueExpression("@2"));
						parameters.Add(new QueryParameter("2", 6, (object)(storeGmt ? end.ToUtc() : end)));
						dateCriteria = new SqlCondition(lower, SqlLogicalOperator.And, upper);
					} else {
						dateCriteria = lower;
					}
				} else if (end != null) {
					SqlCriteria upper = new SqlCriteria(new SqlGeneralColumn(timestampColumn), ComparisonType.SMALLER_EQUAL, new SqlValueExpression("@1"));
					parameters.Add(new QueryParameter("1", 6, (object)(storeGmt ? end.ToUtc() : end)));
					dateCriteria = upper;
				}
				if (dateCriteria != null) {
					// An existing WHERE, such as one in a nested source query, is kept and ANDed
					// with the date range.
					if (statement.GetCriteria() == null) {
						statement.SetCriteria(dateCriteria);
					} else {
						statement.SetCriteria(new SqlCondition(statement.GetCriteria(), SqlLogicalOperator.And, dateCriteria));
					}
				}
			}

			SqlBuilder builder = SqlBuilder.CreateBuilder(connection.GetDialect());
			builder.SetStatement(statement);
			// The statement is rendered in the connection's dialect and parsed again before it
			// runs on the given access.
			SqlParser parser = SqlParser.Parse(builder.Build());
			IDataStatement command = null;
			IResultSet rs = null;
			try {
				command = access.CreateStatement(new SQLQuery(parser, 1));
				rs = access.ExecuteQuery(command, parameters, 0);
				TypedHashtable<string, CacheRecord> records = new TypedHashtable<string, CacheRecord>();
				int columnCount = rs.GetColumnCount();
				while (rs.Next()) {
					string key = "";
					CacheRecord record = new CacheRecord();
					// The timestamp does not take a slot in Values. With three selected columns
					// and a timestamp, Values holds two entries.
					record.Values = hasTimestamp ? new string[columnCount - 1] : new string[columnCount];
					for (int i = 0; i < columnCount; i++) {
						if (hasTimestamp && i == columnCount - 1) {
							record.Timestamp = (FlexibleDateTime)rs.GetValue(i, 6);
						} else {
							record.Values[i] = (string)rs.GetValue(i, 16);
							// The length prefix stops different splits from colliding. For
							// example, "1" and "23" give "1:12:23", while "12" and "3" give
							// "2:121:3". A null value gives "-1:".
							key += (record.Values[i] == null ? -1 : record.Values[i].Length) + ":" + record.Values[i];
						}
					}
					records.Put(key, record);
				}
				return records;
			} finally {
				if (rs != null) rs.Close();
				if (command != null) command.Close();
			}
		}

		private SqlStatement BuildSourceQuery(SqlCheckCacheStatement statement, SqlCollection<SqlColumn> columns, string timestampColumn) {
			SqlStatement query;
			// A nested-query against table replaces the plain source table, but its column list is
			// still overwritten with the match columns.
			if (statement.GetAgainstTable() != null && statement.GetAgainstTable().IsNestedQueryTable()) {
				query = statement.GetAgainstTable().GetQuery();
			} else {
				query = new SqlSelectStatement((Dialect)null);
				query.SetTable(statement.GetSourceTable());
			}
			// The timestamp is added to a clone. The passed collection is reused later for key
			// parameters and log output, which expect match columns only.
			SqlCollection<SqlColumn> selected = (SqlCollection<SqlColumn>)columns.Clone();
			if (!StringUtil.Xh(timestampColumn)) {
				selected.Add(new SqlGeneralColumn(timestampColumn));
			}
			query.SetColumns(selected);
			return query;
		}

		private SqlStatement BuildCacheQuery(SqlCheckCacheStatement statement, SqlCollection<SqlColumn> columns, string timestampColumn) {
			SqlStatement query = new SqlSelectStatement((Dialect)null);
			query.SetTable(statement.GetTable());
			SqlCollection<SqlColumn> selected = (SqlCollection<SqlColumn>)columns.Clone();
			if (!StringUtil.Xh(timestampColumn)) {
				selected.Add(new SqlGeneralColumn(timestampColumn));
			}
			query.SetColumns(selected);
			return query;
		}

		/// <summary>
		/// Key columns are kept in the table's column order, and this order fixes the parameter
		/// order in BuildKeyCriteria.
		/// </summary>
		private SqlCollection<SqlColumn> GetKeyColumns(ColumnInfo[] columns) {
			SqlCollection<SqlColumn> keys = new SqlCollection<SqlColumn>();
			foreach (ColumnInfo column in columns) {
				string name = column.GetColumnName();
				if (column.GetIsKey()) {
					SqlColumn key = new SqlGeneralColumn(name);
					keys.Add(key);
				}
			}
			return keys;
		}

		/// <summary>
		/// Returns the first key column that has a reference, or null when none has one.
		/// </summary>
		private ColumnInfo FindReferenceKey(ColumnInfo[] columns) {
			foreach (ColumnInfo column in columns) {
				if (column.GetIsKey()) {
					string reference = column.GetReference();
					if (!StringUtil.Xh(reference)) {
						return column;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Candidates are tried in their given order, and the first one that passes StringUtil.sx
		/// against any column name wins. The method returns null when there are no candidates or
		/// none matches.
		/// </summary>
		private string FindTimestampColumn(ColumnInfo[] columns, SqlTable table) {
			string[] candidates = DataConnectionHelper.GetReplicateColumns(connection, table, connection.GetLogger());
			string found = null;
			if (candidates != null) {
				foreach (string candidate in candidates) {
					foreach (ColumnInfo column in columns) {
						if (StringUtil.sx(candidate, column.GetColumnName())) {
							found = candidate;
							break;
						}
					}
					if (!StringUtil.Xh(found)) {
						break;
					}
				}
			}
			return found;
		}

		private int Compare(TypedHashtable<string, CacheRecord> cacheRecords, TypedHashtable<string, CacheRecord> sourceRecords, SqlCollection<SqlColumn> columns, string timestampColumn) {
			IValueSource keys = sourceRecords.GetKeyList();
			bool hasTimestamp = !StringUtil.Xh(timestampColumn);
			int inconsistencies = 0;
			while (keys.YO()) {
				string key = (string)keys.Yi();
				CacheRecord sourceRecord = sourceRecords.GetItem(key);
				// Each cache entry that matches a source key is removed below, so the entries left
				// over after the loop exist only in the cache.
				if (cacheRecords.ContainsKey(key)) {
					if (hasTimestamp) {
						CacheRecord cacheRecord = cacheRecords.GetItem(key);
						// Source timestamps were loaded without UTC conversion, so they are
						// converted here to match cache values stored in GMT.
						if (storeGmt && sourceRecord.Timestamp != null) {
							sourceRecord.Timestamp = sourceRecord.Timestamp.ToUtc();
						}
						// A null timestamp on either side counts as out of date. Only equal,
						// non-null timestamps count as in sync.
						if (!(cacheRecord.Timestamp != null && sourceRecord.Timestamp != null && cacheRecord.Timestamp.IsEqualTo(sourceRecord.Timestamp))) {
							outdatedRecords.Add(sourceRecord);
							LogRecord("Record from source with [{0}] = '{1}' is out of date in the cache.", columns, sourceRecord, 2);
							inconsistencies++;
						}
					}
					cacheRecords.Remove(key);
				} else {
					LogRecord("Record from source with [{0}] = '{1}' could not be found in the cache.", columns, sourceRecord, 2);
					missingRecords.Add(sourceRecord);
					inconsistencies++;
				}
			}
			// Example: source keys {A,B} and cache keys {B,C}. A is missing, B is only compared,
			// and C lands here as deleted, so the count is at least 2.
			if (cacheRecords.GetCount() > 0) {
				IValueSource remaining = cacheRecords.GetKeyList();
				while (remaining.YO()) {
					string key = (string)remaining.Yi();
					CacheRecord cacheRecord = cacheRecords.GetItem(key);
					deletedRecords.Add(cacheRecord);
					LogRecord("Record from cache with [{0}] = '{1}' could not be found in the data source.", columns, cacheRecord, 2);
					inconsistencies++;
				}
			}
			return inconsistencies;
		}

		private string BuildCacheStatement(SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> columns) {
			SqlSelectStatement select = new SqlSelectStatement((Dialect)null);
			select.SetTable(sourceTable);
			SqlCollection<SqlColumn> selected = new SqlCollection<SqlColumn>();
			selected.Add(new SqlWildcardColumn());
			select.SetColumns(selected);
			select.SetCriteria(BuildKeyCriteria(columns));
			SqlCacheStatement cache = new SqlCacheStatement((Dialect)null);
			cache.SetTable(cacheTable);
			cache.SetCacheStatement(select);
			SqlBuilder builder = SqlBuilder.CreateBuilder(connection.GetDialect());
			builder.SetStatement(cache);
			return builder.Build();
		}

		private string BuildDeleteStatement(SqlTable table, SqlCollection<SqlColumn> columns) {
			SqlDeleteStatement delete = new SqlDeleteStatement((Dialect)null);
			delete.SetTable(table);
			delete.SetCriteria(BuildKeyCriteria(columns));
			SqlBuilder builder = SqlBuilder.CreateBuilder(connection.GetDialect());
			builder.SetStatement(delete);
			return builder.Build();
		}

		/// <summary>
		/// The parameter objects are created once, and their values are rebound for each record.
		/// Slot j takes Values[j] because both follow the match-column order.
		/// </summary>
		private int RefreshRecords(SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> columns, RecordList<CacheRecord> records) {
			int affected = 0;
			QueryParameterCollection parameters = new QueryParameterCollection();
			string cacheSql = BuildCacheStatement(cacheTable, sourceTable, columns);
			for (int i = 0; i < columns.Size(); i++) {
				parameters.Add(new QueryParameter("p" + i, (object)null));
			}
			for (int i = 0; i < records.CountItems(); i++) {
				CacheRecord record = records.GetAt(i);
				for (int j = 0; j < parameters.Size(); j++) {
					parameters.Get(j).SetValue(record.Values[j]);
				}
				// A fresh command is created for each record, with the cache executor's
				// temporary-table option set each time.
				DataQueryBase query = new CommandFactory().CreateCommand(connection, 1, cacheSql);
				CacheStatementExecutor executor = query as CacheStatementExecutor;
				if (executor != null) {
					executor.Options.bkb = "evdefen_checkcache_temporary_table";
				}
				IResultSet rs = null;
				try {
					rs = query.ExecuteQuery2(parameters);
					affected += rs.GetRowsAffected();
				} finally {
					if (rs != null) rs.Close();
				}
			}
			return affected;
		}

		private int RemoveDeletedRecords(SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> sourceColumns, SqlCollection<SqlColumn> columns, RecordList<CacheRecord> records) {
			int affected = 0;
			QueryParameterCollection parameters = new QueryParameterCollection();
			// The cache statement filters the source on the source columns, and the delete filters
			// the cache on the cache columns. Both lists have the same length, so one parameter
			// set serves both.
			string cacheSql = BuildCacheStatement(cacheTable, sourceTable, sourceColumns);
			string deleteSql = BuildDeleteStatement(cacheTable, columns);
			for (int i = 0; i < columns.Size(); i++) {
				parameters.Add(new QueryParameter("p" + i, (object)null));
			}
			CommandFactory factory = new CommandFactory();
			IDataAccess cacheAccess = connection.GetQueryBuilder(false);
			for (int i = 0; i < records.CountItems(); i++) {
				CacheRecord record = records.GetAt(i);
				for (int j = 0; j < parameters.Size(); j++) {
					parameters.Get(j).SetValue(record.Values[j]);
				}
				DataQueryBase query = factory.CreateCommand(connection, 1, cacheSql);
				CacheStatementExecutor executor = query as CacheStatementExecutor;
				if (executor != null) {
					executor.Options.bkb = "evdefen_checkcache_temporary_table";
				}
				int rows = -1;
				IResultSet rs = null;
				try {
					rs = query.ExecuteQuery2(parameters);
					rows = rs.GetRowsAffected();
				} finally {
					if (rs != null) rs.Close();
				}
				// No rows were affected when caching the record again from the source, so the row
				// is taken to be gone there and is deleted from the cache.
				if (rows == 0) {
					IDataStatement command = null;
					try {
						command = cacheAccess.CreateStatement(new SQLQuery(SqlParser.Parse(deleteSql), 1));
						rs = cacheAccess.ExecuteQuery(command, parameters, 0);
					} finally {
						if (rs != null) rs.Close();
						if (command != null) command.Close();
					}
				}
			}
			return affected;
		}

		private SqlConditionNode BuildKeyCriteria(SqlCollection<SqlColumn> columns) {
			SqlConditionNode criteria = null;
			for (int i = 0; i < columns.Size(); i++) {
				SqlColumn column = columns.Get(i);
				SqlCriteria equal = new SqlCriteria(column, ComparisonType.EQUAL, new SqlValueExpression("@p" + i));
				if (criteria == null) {
					criteria = equal;
				} else {
					criteria = new SqlCondition(criteria, SqlLogicalOperator.And, equal);
				}
			}
			return criteria;
		}

		private void LogRecord(string format, SqlCollection<SqlColumn> columns, CacheRecord record, int level) {
			// A level of -1 is always logged. Any other level is logged only when it does not
			// exceed the connection's verbosity.
			if (level == -1 || level <= connection.GetVerbosity()) {
				string names = "";
				string values = "";
				// Names and values are joined in parallel. For example, columns id,code with
				// values 7,X give "id,code" and "7,X".
				for (int i = 0; i < columns.Size(); i++) {
					if (names.Length > 0) {
						names += ",";
						values += ",";
					}
					names += columns.Get(i).GetColumnName();
					values += record.Values[i];
				}
				errorSink.SetIntProperty(StringUtil.KM(format, new string[] { names, values }), level);
			}
		}

		private FlexibleDateTime ToDateTime(SqlExpression expression) {
			// A missing bound yields null, which leaves that side of the date range open in
			// LoadRecords.
			if (expression == null) {
				return null;
			}
			if (expression is SqlValueExpression) {
				return FlexibleDateTime.Parse(expression.Evaluate().GetOriginalValue().ToString());
			}
			// A formula is evaluated in the connection's formula context and must produce a
			// FlexibleDateTime; any other result raises an error naming the formula.
			if (expression is SqlFormulaColumn) {
				SqlFormulaColumn formulaColumn = (SqlFormulaColumn)expression;
				FormulaEvaluationContext context = connection.GetFormulaContext();
				IFormula formula = new FormulaBuilder().Build(expression);
				object value = formula.Evaluate(context, null);
				if (value is FlexibleDateTime) {
					return (FlexibleDateTime)value;
				}
				throw ErrorFactory.o("", "The method '{0}' is not supported yet.", new object[] { formulaColumn.GetColumnName() });
			}
			// Any other expression is rejected. The error shows its evaluated text when it can be
			// evaluated, and an empty string otherwise.
			string token = expression.IsEvaluatable() ? expression.Evaluate().GetOriginalValue().ToString() : "";
			throw ErrorFactory.o("", "Unexpected token encountered: [{0}].", new object[] { token });
		}

		internal sealed class CacheRecord {
			/// <summary>
			/// Values holds the match-column values in query order. Timestamp keeps its default
			/// unless LoadRecords reads a timestamp column.
			/// </summary>
			public string[] Values = null;
			public FlexibleDateTime Timestamp = new FlexibleDateTime(0L);

			public CacheRecord() {
			}
		}
	}
}
