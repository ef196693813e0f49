/*
 * Runs INSERT statements against the resolved table using one of three strategies held in
 * InsertMode: 0 executes the parsed statement directly, 1 stages every VALUES row through the
 * cache reader and then issues an INSERT ... SELECT from the table's temp table, and 2 runs one
 * parameterized single-row INSERT per VALUES row. InitializeStatement applies rewrites, optionally
 * checks read-only columns and sets InsertMode, and OpenResultSet then dispatches on it.
 * WrapResultSet swaps the provider's result for one that carries only the affected-row count.
 * Column metadata is loaded once per instance into ColumnMetadata, so ResolvedTable must already
 * be set when it is first requested.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;
using MongoDbProvider;

namespace MongoDbProvider {
	internal class InsertableTable : QueryExecutor2 {
		/// <summary>
		/// Strategy selector: 0 is the default from the constructor and is left in place for INSERT
		/// ... SELECT and passthrough; otherwise DetermineBatchMode sets it.
		/// </summary>
		protected internal int InsertMode;
		/// <summary>
		/// Filled lazily by LoadColumnMetadata and reused for every later call on this instance.
		/// </summary>
		protected internal EvdeFen.Sql.ColumnInfo[] ColumnMetadata;

		public InsertableTable() : base() {
			InsertMode = 0;
		}

		public override void CloseStatement() {
			// Same handling of the INSERT ... SELECT source table as the finally block in
			// FormatDates, done before the base class closes the statement.
			if (HasInsertSelect() && Verbose) {
				CacheInfoReader cacheReader = Context.R();
				SqlTable table = GetInsertSelectTable();
				if (table != null && cacheReader.x(table)) {
					cacheReader.VV(table);
				}
			}
			base.CloseStatement();
		}

		protected internal override IResultSet OpenResultSet() {
			IResultSet resultSet;
			// Any value other than 0 or 1 falls through to the row-by-row path.
			if (InsertMode == 0) {
				resultSet = this.FormatDates();
			} else if (InsertMode == 1) {
				resultSet = this.ExecuteViaTempTable();
			} else {
				resultSet = ExecuteRowByRow();
			}

			return resultSet;
		}

		protected internal IResultSet FormatDates() {
			// With the readonly property on, writes are refused unless passthrough is enabled.
			if (Context.GetBoolProperty("readonly", false) && !Context.IsPassthroughEnabled()) {
				throw MessageFormatter.n("ExecuteException", "The read-only data source supports only SELECT queries.", new Object[0]);
			} else {
				IDataAccess dataAccess = GetDataAccess();

				IResultSet resultSet;
				try {
					// A prepared statement is reused only when both Statement and PreparedResult
					// exist; otherwise the table is resolved and a fresh statement is created from
					// the parser.
					if (Statement != null && this.PreparedResult != null) {
						resultSet = dataAccess.ExecuteQuery(Statement, Parameters, base.Mode);
					} else {
						this.ResolvedTable = ResolveTable();
						SQLQuery sQLQuery = new SQLQuery(this.Parser, this.Variant, (String) null, this.GetCaption());
						this.Statement = dataAccess.CreateStatement(sQLQuery);
						resultSet = dataAccess.ExecuteQuery(Statement, this.Parameters, base.Mode);
					}
				} finally {
					// Runs whether or not execution threw.
					if (Verbose && this.HasInsertSelect()) {
						CacheInfoReader cacheReader = this.Context.R();
						SqlTable table = this.GetInsertSelectTable();
						if (table != null && cacheReader.x(table)) {
							cacheReader.VV(table);
						}
					}
				}

				// If UpdateCache throws, the open result set is closed first so it is not left
				// open; errors from Close are swallowed so the original exception is the one
				// rethrown.
				try {
					this.UpdateCache();
					return resultSet;
				} catch (Exception) {
					if (resultSet != null) {
						try {
							resultSet.Close();
						} catch (Exception) {
						}
					}

					throw;
				}
			}
		}

		protected internal override void StartTiming() {
			// Only INSERT ... SELECT clears the temp table state before the base class starts
			// timing.
			if (this.HasInsertSelect()) {
				this.CleanupTempTable();
			}

			base.StartTiming();
		}

		protected internal override void InitializeStatement() {
			// With passthrough enabled the statement is left as written: no rewrites, no column
			// check and InsertMode stays 0.
			if (!Context.IsPassthroughEnabled()) {
				base.FormatDates();
				if (this.ApplyRewrites()) {
					ResolvedTable = this.ResolveTable();
				}

				if (Context.GetBoolOptionOrDefault(DbOptions.ValidateInsertColumns, false)) {
					// Only runs when the ValidateInsertColumns option is on, and it loads column
					// metadata, which needs ResolvedTable.
					InsertableTable.ValidateReadOnlyColumns(Parser.GetInsert(), this.LoadColumnMetadata(base.GetMetadata()));
				}

				if (!HasInsertSelect()) {
					InsertMode = DetermineBatchMode(base.GetMetadata(), Parser.GetStatement());
				}
			}
		}

		/// <summary>
		/// Throws in two cases: INSERT under AllowReuse without the p capability, or, outside
		/// passthrough, INSERT ... SELECT that IsBulkInsert does not accept.
		/// </summary>
		protected internal override void OnBeginPrepare() {
			base.OnBeginPrepare();
			if (AllowReuse && !Context.IsPermitted(ProviderCapabilities.p) && Parser.GetInsert() != null) {
				string key = "InsertStatement";
				string message = "The provider does not allow the \"{0}\" operation.";
				Object[] array = new Object[1];
				array[0] = "INSERT";
				throw MessageFormatter.n(key, message, array);
			} else {
				if (!this.Context.IsPassthroughEnabled() && this.HasInsertSelect() && !this.IsBulkInsert()) {
					throw MessageFormatter.n("",
						MessageFormatter.v("Batch operations are not supported.",
							new Object[0]), new Object[0]);
				}
			}
		}

		/// <summary>
		/// The wrapped result is always closed, even if reading the count throws, and callers get
		/// only the count; for example 5 affected rows give a result built from 5.
		/// </summary>
		protected internal override IResultSet WrapResultSet(IResultSet resultSet) {
			resultSet = base.WrapResultSet(resultSet);

			int integer;
			try {
				integer = resultSet.GetRowsAffected();
			} finally {
				resultSet.Close();
			}

			IResultSet nR = new ResultSetBuilder(this.Context, null).T(integer).k();
			return nR;
		}

		public override bool ApplyRewrites() {
			// When the modification checker reports a change, the same parser instance is handed
			// back to ReplaceParser before the base rewrites run.
			if (!Context.IsPassthroughEnabled() && new ModificationChecker(Context).Modify(Parser)) {
				this.ReplaceParser(this.Parser);
			}

			return base.ApplyRewrites();
		}

		/// <summary>
		/// Null-safe check: false when there is no parser, no INSERT, or an INSERT without a SELECT
		/// source.
		/// </summary>
		protected internal virtual bool HasInsertSelect() {
			return this.Parser != null && this.Parser.GetInsert() != null
			                      && this.Parser.GetInsert().GetSelect() != null;
		}

		/// <summary>
		/// Returns null for anything but INSERT ... SELECT, so callers check for null before using
		/// the table.
		/// </summary>
		protected internal virtual SqlTable GetInsertSelectTable() {
			if (this.Parser != null && this.Parser.GetInsert() != null && this.Parser.GetInsert().GetSelect() != null) {
				SqlQueryStatement select = this.Parser.GetInsert().GetSelect();
				return select.GetTable();
			} else {
				return null;
			}
		}

		protected internal virtual bool IsBulkInsert() {
			// True when the BatchOperationMode option is compared against "General" or the
			// statement's bulk operation names are checked for "BULK_INSERT".
			return StringUtil.eq("General", Context.GetStringOption(DbOptions.BatchOperationMode)) ||
			       StringUtil.ef(Context.GetBulkOperationNames(Parser.GetStatement()), "BULK_INSERT");
		}

		/// <summary>
		/// The same column list is written on both sides, so each staged value lands in its own
		/// target column by position; for target T and columns a, b the text reads INSERT INTO T
		/// (a, b) SELECT a, b FROM followed by T's temp table name.
		/// </summary>
		protected internal virtual string BuildInsertSelectSql(SqlCollection<SqlColumn> sqlCollection, ColumnInfo[] columnInfo) {
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			string text = sqlBuilder.BuildColumns(sqlCollection);
			TextBuffer textBuffer = new TextBuffer();
			textBuffer.lz("INSERT INTO ").lz(sqlBuilder.BuildTable(this.ResolvedTable)).lz(" (")
				.lz(text).lz(") ")
				.lz("SELECT ").lz(text).lz(" FROM " +
				                           sqlBuilder.BuildTable(SqlUtilities.BuildTempTable(this.ResolvedTable)));
			string text2 = textBuffer.ToString();
			return text2;
		}

		protected internal virtual int DetermineBatchMode(IDataMetadata dataMetadata, SqlStatement sqlStatement) {
			if (sqlStatement is SqlInsertStatement) {
				SqlInsertStatement sqlInsertStatement = (SqlInsertStatement) sqlStatement;
				SqlCollection<SqlExpression[]> values = sqlInsertStatement.GetValues();
				// Zero or one VALUES row runs directly as mode 0; for example one row gives 0,
				// while three rows give 2 under "General" and otherwise 1 or 2 depending on
				// IsBulkInsert.
				if (values.Size() <= 1) {
					return 0;
				} else if (StringUtil.eq("General", Context.GetStringOption(DbOptions.BatchOperationMode))) {
					return 2;
				} else {
					return this.IsBulkInsert() ? 1 : 2;
				}
			} else {
				return 0;
			}
		}

		protected internal ColumnInfo[] LoadColumnMetadata(IDataMetadata dataMetadata) {
			// If the metadata lookup returns null, the field stays null and the next call queries
			// again.
			if (this.ColumnMetadata == null) {
				this.ColumnMetadata = dataMetadata.GetTableMetadata(this.ResolvedTable.GetCatalog(), this.ResolvedTable.GetSchema(),
					this.ResolvedTable.GetName());
			}

			return this.ColumnMetadata;
		}

		/// <summary>
		/// The statement is rendered back to SQL text and re-parsed and normalized before
		/// execution; the new statement replaces the Statement field, so after a row-by-row run it
		/// holds the last row's statement.
		/// </summary>
		protected internal IResultSet ExecuteStatement(SqlParser sqlParser, QueryParameterCollection queryParameterCollection) {
			SqlStatement statement = sqlParser.GetStatement();
			sqlParser = SqlParser.Parse(SqlBuilder.CreateBuilder().Build(statement));
			SqlParser.Normalize(sqlParser, Context);
			IDataAccess dataAccess = this.GetDataAccess();
			SQLQuery sQLQuery = new SQLQuery(sqlParser, this.GetVariant(), null, null);
			this.Statement = dataAccess.CreateStatement(sQLQuery);
			IResultSet resultSet = dataAccess.ExecuteQuery(this.Statement, queryParameterCollection, this.GetMode());
			return resultSet;
		}

		protected internal void CleanupTempTable() {
			CacheInfoReader cacheReader = this.Context.R();
			if (cacheReader.x(CacheInfoReader.e)) {
				cacheReader.n(CacheInfoReader.e);
			} else {
				cacheReader.w();
			}
		}

		private IResultSet ExecuteViaTempTable() {
			SqlInsertStatement insert = Parser.GetInsert();
			SqlTable table = this.ResolvedTable;
			SqlCollection<SqlColumn> sqlCollection = insert.GetColumns();
			CacheInfoReader cacheReader = this.Context.R();
			ValueProvider valueProvider = this.Context.GetPrimaryFormatter();

			IResultSet nR;
			try {
				// Stages the table together with the metadata for the listed insert columns; the
				// finally block below always calls VV and E on the same reader.
				cacheReader.a(table, this.MatchColumns(insert.GetColumns(), this.LoadColumnMetadata(base.GetMetadata())));
				ParameterMap columnIndexes = new ParameterMap();
				int num = 0;
				SqlCollectionEnum<SqlColumn> sqlCollectionEnum = ((SqlCollection<SqlColumn>) sqlCollection)
					.GetEnumerator();

				try {
					while (true) {
						if (!sqlCollectionEnum.MoveNext()) {
							break;
						}

						SqlColumn sqlColumn = sqlCollectionEnum.Current;
						// Maps each lower-cased column name to its position, so columns Name, Age
						// give name to 0 and age to 1; the staged row values use the same
						// positions.
						columnIndexes.c(sqlColumn.GetColumnName().ToLower(), (object) (num++));
					}
				} finally {
					if (sqlCollectionEnum != null) {
						sqlCollectionEnum.Dispose();
					}
				}

				SqlCollection<SqlExpression[]> sqlCollection1 = insert.GetValues();
				int ival = 0;
				while (true) {
					if (ival >= sqlCollection1.Size()) {
						break;
					}

					SqlExpression[] sqlExpressionArray = sqlCollection1.Get(ival);
					RowValues rowValues = new RowValues();
					int ival1 = 0;
					while (true) {
						if (ival1 >= sqlExpressionArray.Length) {
							break;
						}

						// Literal values are staged directly; any non-literal expression is
						// evaluated, so every value keeps its position relative to columnIndexes.
						if (sqlExpressionArray[ival1] is SqlValueExpression) {
							string text = valueProvider.IT(
								((SqlValueExpression) sqlExpressionArray[ival1]).Evaluate().GetOriginalValue());
							rowValues.Add(text);
						} else {
							rowValues.Add(valueProvider.IT(sqlExpressionArray[ival1].Evaluate().GetOriginalValue()));
						}

						ival1++;
					}

					// Each VALUES row becomes one result row, given the shared column map and its
					// formatted values and handed to the cache reader under the target table.
					ResultRow row = DataSourceFactory.CreateSource();
					row.lQ(true);
					row.lj(columnIndexes);
					row.lG(rowValues);
					cacheReader.x(table, row);
					ival++;
				}

				string text2 = this.BuildInsertSelectSql(sqlCollection, null);
				// The temp-table state is cleared after staging and before the INSERT ... SELECT
				// runs.
				this.CleanupTempTable();
				nR = this.ExecuteStatement(SqlParser.Parse(text2), null);
			} finally {
				cacheReader.VV(table);
				cacheReader.E();
			}

			return nR;
		}

		private IResultSet ExecuteRowByRow() {
			SqlInsertStatement insert = Parser.GetInsert();
			SqlCollection<SqlColumn> columns = insert.GetColumns();
			ColumnInfo[] columnInfoArray = this.MatchColumns(columns, this.LoadColumnMetadata(base.GetMetadata()));
			SqlCollection<SqlExpression[]> values = insert.GetValues();
			TextBuffer textBuffer = new TextBuffer();
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			// The SQL text is built once with one named parameter per column, for example VALUES
			// (@a, @b), and re-parsed for every row.
			textBuffer.lz("INSERT INTO ").lz(this.ResolvedTable.GetFullName()).lz(" (")
				.lz(sqlBuilder.BuildColumns(columns)).lz(") VALUES (");
			for (int num = 0; num < columns.Size(); num++) {
				if (num > 0) {
					textBuffer.lz(", ");
				}

				textBuffer.lz("@" + columns.Get(num).GetColumnName());
			}

			textBuffer.lz(")");
			int num1 = 0;
			for (int num2 = 0; num2 < values.Size(); num2++) {
				SqlExpression[] sqlExpressionArray = values.Get(num2);
				QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
				for (int num3 = 0; num3 < sqlExpressionArray.Length; num3++) {
					object obj = sqlExpressionArray[num3].Evaluate().GetOriginalValue();
					// Parameter i takes its name from insert column i and its type from
					// MatchColumns entry i, so each VALUES row must have no more values than there
					// are matched columns.
					queryParameterCollection.Add(new QueryParameter(
						columns.Get(num3).GetColumnName(), columnInfoArray[num3].GetDataType(), obj));
				}

				IResultSet resultSet = null;
				try {
					resultSet = this.ExecuteStatement(SqlParser.Parse(textBuffer.ToString()), queryParameterCollection);
					// Affected counts are summed across rows; three single-row inserts give 3.
					num1 += resultSet.GetRowsAffected();
				} finally {
					if (resultSet != null) {
						resultSet.Close();
					}
				}
			}

			return new ResultSetBuilder(this.Context, null).T(num1).k();
		}

		/// <summary>
		/// Output follows insert-column order, and each metadata entry whose name matches adds one
		/// entry, so index i lines up with insert column i only when every column matches exactly
		/// one entry.
		/// </summary>
		private ColumnInfo[] MatchColumns(SqlCollection<SqlColumn> sqlCollection, ColumnInfo[] columnInfo) {
			TableMetadata tableMetadata = new TableMetadata();
			SqlCollectionEnum<SqlColumn> sqlCollectionEnum = ((SqlCollection<SqlColumn>) sqlCollection).GetEnumerator();
			try {
				while (true) {
					if (!sqlCollectionEnum.MoveNext()) {
						break;
					}

					SqlColumn sqlColumn = sqlCollectionEnum.Current;
					ColumnInfo[] columnInfoArray = columnInfo;
					for (int i = 0; i < columnInfoArray.Length; i++) {
						ColumnInfo columnInfo1 = columnInfoArray[i];
						if (StringUtil.eq(sqlColumn.GetColumnName(), columnInfo1.GetColumnName())) {
							tableMetadata.q(columnInfo1);
						}
					}
				}
			} finally {
				if (sqlCollectionEnum != null) {
					sqlCollectionEnum.Dispose();
				}
			}

			return tableMetadata.J();
		}

		/// <summary>
		/// Failures are logged at level 4 under META and never reach the caller.
		/// </summary>
		private void UpdateCache() {
			try {
				CacheHandle cacheHandle = this.Context.GetLocationStore().v(false);
				if (cacheHandle != null) {
					cacheHandle.n(StringUtil.cs(this.ResolvedTable.GetName()));
				}
			} catch (Exception ex) {
				this.Context.WriteLog(LocalizedMessages.FormatMessage("Cache failed: {0}", new Object[1] {StringUtil.Pd(ex)}), 4,
					"META", "Cache ");
			}
		}

		private static void ValidateReadOnlyColumns(SqlInsertStatement sqlInsertStatement, ColumnInfo[] columnInfo) {
			// With no INSERT or no metadata, nothing is checked.
			if (sqlInsertStatement == null || columnInfo == null) {
				return;
			}

			SqlCollectionEnum<SqlColumn> sqlCollectionEnum = ((SqlCollection<SqlColumn>) sqlInsertStatement.GetColumns()).GetEnumerator();
			try {
				while (true) {
					if (!sqlCollectionEnum.MoveNext()) {
						break;
					}

					SqlColumn sqlColumn = sqlCollectionEnum.Current;
					ColumnInfo[] columnInfoArray = columnInfo;
					for (int i = 0; i < columnInfoArray.Length; i++) {
						ColumnInfo columnInfo1 = columnInfoArray[i];
						// Throws on the first listed column whose name matches a read-only
						// metadata column, naming that column in the message.
						if (StringUtil.eq(sqlColumn.GetColumnName(), columnInfo1.GetColumnName())
						    && columnInfo1.GetIsReadonly()) {
							throw MessageFormatter.n("ReadOnlyException",
								"Column [{0}] could not be inserted. This column is read-only.", new Object[1] {sqlColumn.GetColumnName()});
						}
					}
				}
			} finally {
				if (sqlCollectionEnum != null) {
					sqlCollectionEnum.Dispose();
				}
			}
		}
	}
}
