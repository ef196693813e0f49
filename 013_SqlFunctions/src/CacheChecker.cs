/*
 * Compares a table's cached copy with its data source and can bring the cache back in line.
 * RunCheck reads column metadata, picks the columns to match on and a replicate time column, and
 * builds one query for the cache table and one for the source. LoadRecords runs each query with an
 * optional date window and indexes the rows by a length-prefixed key. CompareRecords sorts the
 * differences into three lists held on the instance, and RepairRecords and DeleteRecords then read
 * those lists to re-cache or delete rows. The number returned is the count of differences found,
 * not the count of rows repaired.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class CacheChecker
	{
		internal sealed class CachedRecord
		{
			public string[] columnValues = null;

			/// <summary>
			/// Row version read from the time column; it stays at the zero value when the table has
			/// no time column.
			/// </summary>
			public FlexibleDateTime rowVersion = new FlexibleDateTime(0L);

			//-----------------------------------------------------------//
			// 생성자                                                    //
			//-----------------------------------------------------------//

			public CachedRecord ()
			{
			}
		}

		//-----------------------------------------------------------//
		// 멤버 변수                                                 //
		//-----------------------------------------------------------//

		private ConnectionBase connection;

		/// <summary>
		/// Receives summary and per-record messages; the constructor sets it to the connection
		/// itself.
		/// </summary>
		private IErrorReporter reporter;

		/// <summary>
		/// Set by RunCheck from the cache settings; when true, the date bounds are converted to
		/// universal time before they are bound.
		/// </summary>
		private bool storeGmtDateTime;

		/// <summary>
		/// Source rows with no cache counterpart; these are re-cached when repair is on and
		/// modified rows are not skipped. These three lists are only ever added to, so their
		/// contents build up over every RunCheck call on the same instance.
		/// </summary>
		private ItemList<CachedRecord> missingInCache = new ItemList<CachedRecord>();
		/// <summary>
		/// Cache rows whose key was not found among the source rows; DeleteRecords handles these.
		/// </summary>
		private ItemList<CachedRecord> missingInSource = new ItemList<CachedRecord>();
		/// <summary>
		/// Source rows whose cached version differs or is missing; these are re-cached the same way
		/// as missingInCache.
		/// </summary>
		private ItemList<CachedRecord> outdatedInCache = new ItemList<CachedRecord>();

		//-----------------------------------------------------------//
		// 생성자                                                    //
		//-----------------------------------------------------------//

		public CacheChecker (ConnectionBase connection)
		{
			this.connection = connection;

			reporter = connection;
		}

		//-----------------------------------------------------------//
		// 인터페이스                                                //
		//-----------------------------------------------------------//

		public IResultSet RunCheck (SqlCheckCacheStatement statement)
		{
			// The settings are read here only for the GMT flag, which LoadRecords needs when it
			// binds the date bounds.
			CacheSettings settings = CacheSettings.Create(connection.GetConnectionString(false), null, null);

			this.storeGmtDateTime = settings.StoreGmtDateTime;

			SqlTable sourceTable = statement.GetSourceTable();

			ColumnInfo[] columns = DataHelper.GetColumnsOrThrow(connection, sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName());

			SqlCollection<SqlColumn> keyColumns = GetKeyColumns(columns);

			string timeColumn = FindTimeColumn(columns, sourceTable);

			// Gives the first key column that carries a reference, or null.
			ColumnInfo parentKey = FindParentKeyColumn(columns);

			bool useParentId = connection.GetDbOptionBool(DbOptions.CheckCacheUseParentId);

			// The parent key is used only when the option is on and such a column exists;
			// otherwise both sides are compared on the same key columns.
			bool useKeys = !useParentId || parentKey == null;
			SqlCollection<SqlColumn> cacheColumns, sourceColumns;
			if (!useKeys) {
				cacheColumns = new SqlCollection<SqlColumn>();
				cacheColumns.Add(new SqlGeneralColumn(parentKey.GetColumnName()));

				string[] referenceParts = Utilities.SplitStringOptions(parentKey.GetReference(), true, ".");

				// The second part of the reference names the column matched in the source. For a
				// reference such as "Orders.Id", the source is matched on "Id" while the cache is
				// matched on the parent key column.
				string referencedColumn = referenceParts[1];

				sourceColumns = new SqlCollection<SqlColumn>();
				sourceColumns.Add(new SqlGeneralColumn(referencedColumn));
			} else {
				cacheColumns = keyColumns;
				sourceColumns = keyColumns;
			}

			SqlStatement sourceQuery = BuildSourceQuery(statement, sourceColumns, timeColumn);
			SqlStatement cacheQuery = BuildCacheQuery(statement, cacheColumns, timeColumn);

			// Each LoadRecords call adds the date window to its own query object, so the two
			// queries must stay separate objects.
			TypedHashtable<string, CachedRecord> cacheRecords = LoadRecords(connection.CreateCacheAccess(false), cacheQuery, timeColumn, statement.GetStartDate(), statement.GetEndDate());
			TypedHashtable<string, CachedRecord> sourceRecords = LoadRecords(connection.GetDataAccess(), sourceQuery, timeColumn, statement.GetStartDate(), statement.GetEndDate());

			// Comparing removes matched keys from cacheRecords, so cacheRecords no longer holds
			// every cached row after this call.
			int inconsistencies = CompareRecords(cacheRecords, sourceRecords, sourceColumns, timeColumn);

			// Modified and deleted repairs are switched separately; with repair on and both skips
			// off, all three lists are processed.
			bool repairModified = statement.IsWithRepair() && !statement.IsSkipModified();

			if (repairModified) {
				this.RepairRecords(statement.GetTable(), sourceTable, sourceColumns, missingInCache);
				this.RepairRecords(statement.GetTable(), sourceTable, sourceColumns, outdatedInCache);
			}

			bool repairDeleted = statement.IsWithRepair() && !statement.IsSkipDeleted();

			if (repairDeleted) {
				// Missing-in-source rows carry cache column values. DeleteRecords binds these same
				// values to both its re-cache statement and its delete.
				this.DeleteRecords(statement.GetTable(), sourceTable, sourceColumns, cacheColumns, missingInSource);
			}

			// The in-sync message depends on the instance lists rather than on the returned count.
			bool inSync = missingInCache.CountItems() <= 0 && outdatedInCache.CountItems() <= 0 && missingInSource.CountItems() <= 0;

			if (inSync) {
				reporter.LogMessage("No inconsistencies found. Database is in-sync.", 1);
			}

			reporter.LogMessage("CheckCache complete.", 1);

			IResultSet result = new RowCountResultSet(inconsistencies);
			return result;
		}

		//-----------------------------------------------------------//
		// 구현                                                      //
		//-----------------------------------------------------------//

		private TypedHashtable<string, CachedRecord> LoadRecords (IDataAccess dataAccess, SqlStatement query, string timeColumn, SqlExpression startDate, SqlExpression endDate)
		{
			// Without a time column the date bounds are ignored, and every row the query selects
			// is loaded.
			bool hasTimeColumn = !Utilities.IsNullOrEmpty(timeColumn);

			QueryParameterCollection parameters = new QueryParameterCollection();

			SqlCriteria startCriteria = null, endCriteria = null;
			SqlConditionNode timeFilter = null;

			if (hasTimeColumn) {
				// A null bound leaves that side of the window open; when both bounds are null, no
				// filter is added.
				FlexibleDateTime start = this.EvaluateDate(startDate), end = this.EvaluateDate(endDate);

				if (start != null) {
					// The start bound takes placeholder @1, and the end bound, when present, takes
					// @2. With only an end bound, the end takes @1, so the numbering always starts
					// at 1.
					startCriteria = new SqlCriteria(new SqlGeneralColumn(timeColumn), ComparisonType.BIGGER_EQUAL, new SqlValueExpression("@1"));
					parameters.Add(new QueryParameter("1", 6, this.storeGmtDateTime ? start.ToUniversal() : start));

					if (end != null) {
						endCriteria = new SqlCriteria(new SqlGeneralColumn(timeColumn), ComparisonType.SMALLER_EQUAL, new SqlValueExpression("@2"));
						parameters.Add(new QueryParameter("2", 6, this.storeGmtDateTime ? end.ToUniversal() : end));

						timeFilter = new SqlCondition(startCriteria, SqlLogicalOperator.And, endCriteria);
					} else {
						timeFilter = startCriteria;
					}
				} else {
					if (end != null) {
						endCriteria = new SqlCriteria(new SqlGeneralColumn(timeColumn), ComparisonType.SMALLER_EQUAL, new SqlValueExpression("@1"));
						parameters.Add(new QueryParameter("1", 6, this.storeGmtDateTime ? end.ToUniversal() : end));

						timeFilter = endCriteria;
					}
				}

				// Any existing criteria, such as the criteria of a nested source query, is kept
				// and ANDed with the window.
				if (timeFilter != null) {
					if (query.GetCriteria() != null) {
						query.SetCriteria(new SqlCondition(query.GetCriteria(), SqlLogicalOperator.And, timeFilter));
					} else {
						query.SetCriteria(timeFilter);
					}
				}
			}

			SqlBuilder builder = SqlBuilder.CreateBuilder();
			builder.SetStatement(query);
			// The statement is built to text and parsed again to get the parsed form that
			// ExecuteQuery accepts.
			SqlParser parsed = SqlParser.Parse(builder.Build());
			IResultSet resultSet = null;
			TypedHashtable<string, CachedRecord> records;

			try {
				resultSet = dataAccess.ExecuteQuery(new SQLQuery(parsed, 1), parameters, 0);

				records = new TypedHashtable<string, CachedRecord>();
				int columnCount = resultSet.GetColumnCount();

				while (resultSet.Next()) {
					string key = "";

					CachedRecord record = new CachedRecord();
					// The time column is always the last selected column, because both query
					// builders append it after the compare columns. That is why it is left out of
					// columnValues.
					record.columnValues = hasTimeColumn ? new string[columnCount - 1] : new string[columnCount];

					for (int index = 0; index < columnCount; index++) {
						if (hasTimeColumn && index == columnCount - 1) {
							record.rowVersion = (FlexibleDateTime)resultSet.GetValue(index, 6);
						} else {
							record.columnValues[index] = (string)resultSet.GetValue(index, 16);

							// Each value is prefixed with its length so that different splits give
							// different keys. The values "ab","c" give "2:ab1:c", while "a","bc"
							// give "1:a2:bc". A null value gives "-1:" and an empty string gives
							// "0:", which keeps the two apart.
							key += (record.columnValues[index] == null ? -1 : record.columnValues[index].Length) + ":" + record.columnValues[index];
						}
					}

					records.SetItem(key, record);
				}
			} finally {
				// Closing in finally releases the result set even when a read or a cast throws.
				if (resultSet != null) {
					resultSet.Close();
				}
			}
			return records;
		}

		/// <summary>
		/// Builds the source-side select: the compare columns followed by the time column, if there
		/// is one. When the against-table is a nested query, that query object itself is used and
		/// its column list is replaced.
		/// </summary>
		private SqlStatement BuildSourceQuery (SqlCheckCacheStatement statement, SqlCollection<SqlColumn> columns, string timeColumn)
		{
			SqlStatement query;

			bool useNestedQuery = statement.GetAgainstTable() != null && statement.GetAgainstTable().IsNestedQueryTable();

			if (useNestedQuery) {
				query = statement.GetAgainstTable().GetQuery();
			} else {
				query = new SqlSelectStatement();
				query.SetTable(statement.GetSourceTable());
			}

			// The collection is cloned because cacheColumns and sourceColumns can be the same
			// collection. Adding the time column directly would also add it to the list later used
			// for parameters and logging.
			SqlCollection<SqlColumn> selected = (SqlCollection<SqlColumn>)columns.Clone();

			if (!Utilities.IsNullOrEmpty(timeColumn)) {
				selected.Add(new SqlGeneralColumn(timeColumn));
			}

			query.SetColumns(selected);

			SqlStatement result = query;
			return result;
		}

		/// <summary>
		/// Builds the cache-side select on the statement's target table with the same column layout
		/// as the source query, so the values line up by position.
		/// </summary>
		private SqlStatement BuildCacheQuery (SqlCheckCacheStatement statement, SqlCollection<SqlColumn> columns, string timeColumn)
		{

			SqlStatement query = new SqlSelectStatement ();
			query.SetTable (statement.GetTable());
			SqlCollection<SqlColumn> selected = (SqlCollection<SqlColumn>)columns.Clone ();

			bool noTimeColumn = Utilities.IsNullOrEmpty(timeColumn);
			if (!noTimeColumn) {
				selected.Add(new SqlGeneralColumn(timeColumn));
			}
			query.SetColumns (selected);
			SqlStatement result = query;
			return result;
		}

		/// <summary>
		/// Returns the columns flagged as keys, in metadata order; the collection is empty when the
		/// table has no key column.
		/// </summary>
		private SqlCollection<SqlColumn> GetKeyColumns (ColumnInfo[] columns)
		{

			SqlCollection<SqlColumn> keyColumns = new SqlCollection<SqlColumn>();

			foreach (ColumnInfo column in columns) {
				string name = column.GetColumnName();
				
				if (column.GetIsKey()) {
					SqlColumn keyColumn = new SqlGeneralColumn(name);
					keyColumns.Add(keyColumn);
				}
			}
			
			SqlCollection<SqlColumn> result = keyColumns;
			return result;
		}

		/// <summary>
		/// Returns the first key column, in metadata order, whose reference is not empty, or null
		/// when there is none.
		/// </summary>
		private ColumnInfo FindParentKeyColumn (ColumnInfo[] columns)
		{
			foreach (ColumnInfo column in columns) {
				if (column.GetIsKey()) {
					string reference = column.GetReference();

					if (!Utilities.IsNullOrEmpty(reference)) {
						return column;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Looks up the replicate time columns and returns the first candidate that exists among
		/// the table's columns, compared ignoring case. It returns null when there are no
		/// candidates or none match. The candidate order decides which one wins.
		/// </summary>
		private string FindTimeColumn(ColumnInfo[] columns, SqlTable table)
		{

			string[] timeColumns = DataHelper.GetReplicateTimeColumns(connection, table, connection.GetLogger());

			string found = null;

			if (timeColumns != null) {
				foreach (string candidate in timeColumns) {
					
					foreach (ColumnInfo column in columns) {
						if (Utilities.EqualsIgnoreCase(candidate, column.GetColumnName())) {
							found = candidate;
							
							// This break leaves only the inner loop; the check below stops the
							// outer loop.
							break;
						}
					}
					
					if (!Utilities.IsNullOrEmpty(found)) {
						break;
					}
				}
			}
			
			string result = found;
			return result;
		}

		/// <summary>
		/// A source key that is also in the cache is checked for a changed version, but only when
		/// there is a time column, and is then removed from cacheRecords. A source key missing from
		/// the cache goes to missingInCache, and what remains in cacheRecords afterwards is missing
		/// in the source. For source {A,B} and cache {B,C} with equal versions for B, A and C are
		/// reported and 2 is returned.
		/// </summary>
		private int CompareRecords(TypedHashtable<string, CachedRecord> cacheRecords, TypedHashtable<string, CachedRecord> sourceRecords, SqlCollection<SqlColumn> columns, string timeColumn)
		{
			IObjectHolder sourceKeys = sourceRecords.GetKeyList();
			bool hasTimeColumn = !Utilities.IsNullOrEmpty(timeColumn);
			int count = 0;
			while (sourceKeys.IsDirty())
			{
				string key = (string)sourceKeys.GetObject();
				CachedRecord sourceRecord = sourceRecords.GetItem(key);
				if (cacheRecords.ContainsKey(key))
				{
					if (hasTimeColumn)
					{
						CachedRecord cacheRecord = cacheRecords.GetItem(key);
						// Versions count as equal only when both are present and have the same
						// value; a missing version on either side marks the row as out of date.
						bool upToDate = cacheRecord.rowVersion != null && sourceRecord.rowVersion != null && cacheRecord.rowVersion.EqualsValue(sourceRecord.rowVersion);
						if (!upToDate)
						{
							outdatedInCache.Add(sourceRecord);
							LogRecord("Record from source with [{0}] = '{1}' is out of date in the cache.", columns, sourceRecord, 2);
							count++;
						}
					}
					// Removing the matched key leaves only cache-only rows for the second pass.
					cacheRecords.RemoveItem(key);
				}
				else
				{
					LogRecord("Record from source with [{0}] = '{1}' could not be found in the cache.", columns, sourceRecord, 2);
					missingInCache.Add(sourceRecord);
					count++;
				}
			}
			bool hasRemaining = cacheRecords.GetCount2() > 0;
			if (hasRemaining)
			{
				IObjectHolder cacheKeys = cacheRecords.GetKeyList();
				while (cacheKeys.IsDirty())
				{
					string key = (string)cacheKeys.GetObject();
					CachedRecord cacheRecord = cacheRecords.GetItem(key);
					missingInSource.Add(cacheRecord);
					LogRecord("Record from cache with [{0}] = '{1}' could not be found in the data source.", columns, cacheRecord, 2);
					count++;
				}
			}
			return count;
		}

		private string BuildCacheStatement(SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> keyColumns){
			SqlSelectStatement select = new SqlSelectStatement();
			select.SetTable (sourceTable);
			SqlCollection<SqlColumn> selected = new SqlCollection<SqlColumn>();
			selected.Add (new SqlWildcardColumn());
			select.SetColumns (selected);
			select.SetCriteria (BuildKeyCriteria(keyColumns));

			SqlCacheStatement cache = new SqlCacheStatement ();
			cache.SetTable (cacheTable);
			cache.SetCacheStatement (select);

			SqlBuilder builder = SqlBuilder.CreateBuilder ();
			builder.SetStatement (cache);
			string sql = builder.Build ();

			return sql;
		}

		private string BuildDeleteStatement (SqlTable table, SqlCollection<SqlColumn> keyColumns){
			SqlDeleteStatement delete = new SqlDeleteStatement ();
			delete.SetTable (table);
			delete.SetCriteria (BuildKeyCriteria(keyColumns));

			SqlBuilder builder = SqlBuilder.CreateBuilder ();
			builder.SetStatement (delete);
			string sql = builder.Build ();
			return sql;
		}

		private int RepairRecords (SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> keyColumns, ItemList<CachedRecord> records)
		{
			int affected = 0;

			QueryParameterCollection parameters = new QueryParameterCollection();
			
			for (int index = 0; index < keyColumns.Size(); index++) {
				parameters.Add(new QueryParameter("p" + index, null));
			}
			
			string cacheSql = BuildCacheStatement(cacheTable, sourceTable, keyColumns);

			for (int i = 0; i < records.CountItems(); i++) {
				CachedRecord record = records.GetItem(i);
				
				for (int k = 0; k < parameters.Size(); k++) {
					parameters.Get(k).SetValue(record.columnValues[k]);
				}

				// A new command is created for each record, while the SQL text stays the same.
				DataStatementBase command = new StatementFactory().CreateField(connection, 1, cacheSql);
				IResultSet resultSet = null;

				try {
					resultSet = command.Execute(parameters);
					affected += resultSet.GetRowsAffected();
				} finally {
					if (resultSet != null) {
						resultSet.Close();
					}
				}
			}

			return affected;
		}

		/// <summary>
		/// Each cache-only record is first re-cached from the source. Only when that affects zero
		/// rows is the cached row deleted, matched on the cache columns.
		/// </summary>
		private int DeleteRecords (SqlTable cacheTable, SqlTable sourceTable, SqlCollection<SqlColumn> sourceColumns, SqlCollection<SqlColumn> keyColumns, ItemList<CachedRecord> records)
		{
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			// The re-cache statement matches on source column names and the delete matches on
			// cache column names. With parent-key matching these differ, but both bind the same
			// positional values.
			string stateGroup = BuildCacheStatement(cacheTable, sourceTable, sourceColumns);
			string stateRow = BuildDeleteStatement(cacheTable, keyColumns);
			int i;
			for (i = 0; i < keyColumns.Size(); i++)
			{
				queryParameterCollection.Add(new QueryParameter("p" + i, null));
			}
			StatementFactory factory = new StatementFactory();
			IDataAccess cacheAccess = connection.CreateCacheAccess(false);
			int result = 0;
			for (i = 0; i < records.CountItems(); i++)
			{
				CachedRecord cursor = records.GetItem(i);
				for (int j = 0; j < queryParameterCollection.Size(); j++)
				{
					queryParameterCollection.Get(j).SetValue(cursor.columnValues[j]);
				}
				DataStatementBase command = factory.CreateField(connection, 1, stateGroup);
				int rowsAffected = -1;
				IResultSet resultSet = null;
				try
				{
					resultSet = command.Execute(queryParameterCollection);
					rowsAffected = resultSet.GetRowsAffected();
				}
				finally
				{
					if (resultSet != null)
					{
						resultSet.Close();
					}
				}
				// A non-zero count means the re-cache found the row in the source, so the cached
				// row is kept.
				bool notFound = rowsAffected == 0;
				if (notFound)
				{
					try
					{
						resultSet = cacheAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(stateRow), 1), queryParameterCollection, 0);
					}
					finally
					{
						if (resultSet != null)
						{
							resultSet.Close();
						}
					}
				}
			}
			return result;
		}

		private SqlConditionNode BuildKeyCriteria(SqlCollection<SqlColumn> keyColumns)
		{

			SqlConditionNode condition = null;

			for (int index = 0; index < keyColumns.Size(); index++) {
				SqlColumn column = keyColumns.Get(index);
				SqlCriteria criteria = new SqlCriteria(column, ComparisonType.EQUAL, new SqlValueExpression("@p" + index));
				
				if (condition == null) {
					condition = criteria;
				} else {
					condition = new SqlCondition(condition, SqlLogicalOperator.And, criteria);
				}
			}
			
			SqlConditionNode result = condition;
			return result;
		}

		/// <summary>
		/// Logs when level is -1 or is not above the connection's verbosity; with verbosity 1, a
		/// level 2 message is dropped. Column names and values are joined with commas and fill {0}
		/// and {1} of the format.
		/// </summary>
		private void LogRecord(string format, SqlCollection<SqlColumn> columns, CachedRecord record, int level)
		{
			bool flag = level != -1 && level > connection.GetVerbosity();
			if (!flag)
			{
				string str = "";
				string str2 = "";
				for (int i = 0; i < columns.Size(); i++)
				{
					if (str.Length > 0)
					{
						str += ",";
						str2 += ",";
					}
					str += columns.Get(i).GetColumnName();
					str2 += record.columnValues[i];
				}
				reporter.LogMessage(Utilities.FormatWithArgs(format, new string[]
				{
					str,
					str2
				}), level);
			}
		}

		/// <summary>
		/// Turns a date bound into a value. Null stays null, which means an open bound, and a
		/// literal is parsed from its text. A formula is evaluated and must return a
		/// FlexibleDateTime. Any other expression raises an error that quotes its value when the
		/// value can be evaluated.
		/// </summary>
		private FlexibleDateTime EvaluateDate(SqlExpression expression)
		{
			SqlFormulaColumn formula;
			FormulaEvaluator evaluator;
			object value;
			string token;
			FlexibleDateTime result;
			if (expression != null) {
				if (expression is SqlValueExpression) {
					result = FlexibleDateTime.Parse(expression.Evaluate().GetOriginalValue().ToString());
				} else {
					if (expression is SqlFormulaColumn) {
						formula = (SqlFormulaColumn)expression;
						
						evaluator = FormulaEvaluator.Create(connection, null, formula, null, null, null);

						value = evaluator.Evaluate(null);

						if (value is FlexibleDateTime) {
							result = (FlexibleDateTime)value;
						} else
							throw ErrorFactory.Create ("", "The method '{0}' is not supported yet.", new object[] {
									formula.GetColumnName()
								});
					} else {
						token = expression.IsEvaluatable() ? expression.Evaluate().GetOriginalValue().ToString() : "";

						throw ErrorFactory.Create ("", "Unexpected token encountered: [{0}].", new object[] { token });
					}
				}
			} else {
				result = null;
			}
			return result;
		}
	}
}
