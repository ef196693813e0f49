/*
 * Sits between a connection and an underlying data source and decides, per query, whether the
 * source runs it directly or this class executes it itself. ExecuteStatement checks that the
 * statement is a SELECT, stores the cache and table in instance fields and calls the connection's
 * data access; ExecuteQuery on this instance takes that cache and routes the query. Passthrough
 * queries, non-SELECTs and SELECTs owned by a session source go to the source. An UPDATE with a
 * FROM clause is first rewritten into a SELECT followed by one UPDATE per row. Other SELECTs are
 * checked against the source's capabilities, then bypassed, resolved by a PushdownAnalyzer or read
 * through a ResultSetReader. Metadata and transaction calls pass through overridable On* hooks to
 * the source, and the static trace members print entered and exited contexts to the console.
 */
using System;
using System.Management;

namespace SqlFunctions {
	internal class ExecModel : IDataSession, EvdeFen.Sql.IDataAccess {
		/// <summary>
		/// Gates all tracing: when false, TraceEnter and TraceExit return at once and
		/// ExecuteStatement and ExecuteQuery print nothing.
		/// </summary>
		public static bool TraceEnabled = false;
		/// <summary>
		/// TraceExit dumps rows only for the context whose id equals this value. TraceEnter
		/// increments contextCounter before using it, so ids start at 1 and the default of 0 dumps
		/// nothing.
		/// </summary>
		public static int TracedContextId = 0;
		/// <summary>
		/// Static initializers run in textual order, so this takes TraceEnabled's value once, at
		/// type initialization. Setting TraceEnabled later does not change it.
		/// </summary>
		public static bool LogUnsupportedElements = TraceEnabled;
		/// <summary>
		/// Stack of open trace contexts; each entry is { context label, context id }, pushed by
		/// TraceEnter and popped from the end by TraceExit.
		/// </summary>
		public static ItemList<object[]> TraceContexts = new ItemList<object[]>();
		private static int contextCounter = 0;
		/// <summary>
		/// Id of the context most recently popped. TraceExit uses it to ignore a second exit for
		/// the same top entry.
		/// </summary>
		private static int lastExitedContext = 0;
		/// <summary>
		/// Cache handed from ExecuteStatement to the next ExecuteQuery on this instance.
		/// ExecuteQuery nulls it on read, so it is used at most once.
		/// </summary>
		private ValueCache pendingCache = null;
		/// <summary>
		/// Post-increment of the static counter: the first instance gets 0, the next 1, and so on.
		/// The id appears only in the trace label built in ExecuteQuery.
		/// </summary>
		private int instanceId = instanceCount++;

		private sealed class Predicates {
			/// <summary>
			/// True only when the parsed statement type compares equal (CompareTo == 0) to SELECT.
			/// </summary>
			public static bool IsSelectQuery(EvdeFen.Sql.SQLQuery query) {
				var parsed = query.GetQuery();
				var statementType = parsed.GetStatementType();
				var selectType = EvdeFen.Sql.StatementType.SELECT;
				var result = statementType.CompareTo(selectType) == 0;
				var indexerResult = result;
				return indexerResult;
			}

			public static bool IsSelectStatement(EvdeFen.Sql.SqlStatement statement) {
				// A UNION statement counts as a SELECT here, so ExecuteStatement accepts it as
				// well.
				var indexerResult = statement is EvdeFen.Sql.SqlSelectStatement || statement is EvdeFen.Sql.SqlSelectUnionStatement;
				return indexerResult;
			}
		}
		/// <summary>
		/// Both checks below run before any other setup, and sourceIsSession is read once here, so
		/// later calls never re-test the source type. Aggregate functions are then registered on
		/// the connection, which may be null.
		/// </summary>
		public ExecModel(EvdeFen.Sql.IDataConnection dataConnection, EvdeFen.Sql.IDataAccess dataSource)
		{
			connection = dataConnection;
			source = dataSource;
			Assertions.Check(!(source == null), "You should pass data source instance to ExecModel c-tor");
			// Every public metadata or transaction method calls an On* hook that forwards to
			// source. If source were this instance, GetDbOption would call OnGetDbOption, which
			// would call GetDbOption again, and so on without end.
			Assertions.Check(!(source == this), "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");

			sourceIsSession = source is IDataSession;

			RegisterFunctions();

		}

		public EvdeFen.Sql.IDataConnection GetConnection() {
			var indexerResult = connection;
			return indexerResult;
		}

		public EvdeFen.Sql.IDataAccess GetDataAccess() {
			// The connection must implement IConnectionExt; otherwise the cast throws
			// InvalidCastException.
			var indexerResult = ((IConnectionExt)GetConnection()).GetDataAccess();
			return indexerResult;
		}

		virtual public IJoinPlan Compile(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.JoinType joinType) {
			// A session source compiles every non-UNION statement itself. UNIONs, and all
			// statements when the source is not a session, get a plan built here.
			var plan = !DelegatesToSource(statement) ? CreateJoinPlan(statement, table, joinType) : ((IDataSession)source).Compile(statement, table, joinType);
			var indexerResult = plan;
			return indexerResult;
		}

		/// <summary>
		/// Only logs the query text, at level 3 with an empty category, when the connection has a
		/// logger. Nothing is stored.
		/// </summary>
		public void SetSource(System.String query) {
			var currentConnection = GetConnection();
			var logger = currentConnection.GetLogger();

			if (logger != null)
			{
				var level = 3;
				var category = "";
				var args = new System.Object[] { query };
				var message = MessageCatalog.Format("Executing query: [{0}].", args);
				logger.Log(level, category, message);
			}
		}
		/// <summary>
		/// A UNION becomes a UnionResultSet over the parsed union. Any other statement becomes a
		/// PushdownResultReader over the given table, returned directly.
		/// </summary>
		private IJoinPlan CreateJoinPlan(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.JoinType joinType) {
			IJoinPlan plan;
			if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
			{
				EvdeFen.Sql.SqlSelectUnionStatement
				union = (EvdeFen.Sql.SqlSelectUnionStatement)statement;
				plan = new UnionResultSet(source, this, union, joinType);
			}
			else {
				return
							new PushdownResultReader(source, this, table, joinType);
			}
			return plan;
		}
		public static void TraceEnter(System.String context) {
			if (!TraceEnabled)
				return;
			contextCounter++;
			System.Console.Out.WriteLine(string.Format("<< Entering context #{0} [{1}] >>", contextCounter, context));
			TraceContexts.Add(new object[] { context, contextCounter });
		}
		/// <summary>
		/// Pops the innermost context and prints whether it produced a result or failed. When the
		/// popped id equals TracedContextId, it also prints a header row and every data row. With
		/// columns ID and NAME and one row (1, a), it prints "#00000 | ID | NAME " and then "#00001
		/// |1|a".
		/// </summary>
		public static void TraceExit(System.Exception error, EvdeFen.Sql.IResultSet result) {
			if (!TraceEnabled)
				return;
			if (TraceContexts.CountItems() == 0)
				return;
			object[] context = TraceContexts.GetItem(TraceContexts.CountItems() - 1);
			// Returning before RemoveAt leaves the stack unchanged when the same top context is
			// exited twice in a row.
			if (lastExitedContext == (int)context[1])
				return;
			lastExitedContext = (int)context[1];
			TraceContexts.RemoveAt(TraceContexts.CountItems() - 1);
			// On failure, the error is printed and no rows are read.
			if (error != null)
			{
				System.Console.Out.WriteLine(string.Format("<< Exception while getting context #{0} [{1}] result ({2})>>", context[1], context[0], error));
				return;
			}
			System.Console.Out.WriteLine(string.Format("<< Getting context #{0} [{1}] result >>", context[1], context[0]));
			if (context == null || (int)context[1] != TracedContextId)
				return;
			var columns = result.GetMetadata();
			var line = string.Format("#{0:d5} ", 0);
			int column = 0;

			while (column < columns.Length)
			{
				line = string.Format("{0}| {1} ", line, columns[column].GetColumnName());
				column++;
			}
			System.Console.Out.WriteLine(line);
			try
			{
				// Reads rows through result.Next(), so it advances the same result set that the
				// caller receives afterwards.
				for (var row = 0; result.Next(); row++)
				{
					line = string.Format("#{0:d5} ", row + 1);

					for (column = 0;column < columns.Length;column++)
					{
						var value = result.GetValue(column);
						line = string.Format("{0}|{1}", line, value == null ? "<NULL>" : value);
					}
					System.Console.Out.WriteLine(line);
				}
			}
			catch (System.Exception ex)
			{
				// Only the inner message is kept in the new exception; the original exception
				// object is not attached.
				throw new System.Exception("[Tracing info] Getting resultset has been interrupted by exception: " + ex.Message);
			}
		}


		/// <summary>
		/// Runs a SELECT through a new ResultSetReader using currentTable, which is set only while
		/// ExecuteStatement is running. TraceExit sits in finally so the trace context opened by
		/// TraceEnter is popped on both success and failure.
		/// </summary>
		private EvdeFen.Sql.IResultSet ExecuteWithModel(EvdeFen.Sql.SqlQueryStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int limit, PushdownAnalyzer analyzer, ValueCache cache, System.String context) {
			var reader = new ResultSetReader(connection, this);
			System.Exception error = null;

			try
			{
				TraceEnter(context);

				reader.Execute(statement, parameters, limit, analyzer, cache, currentTable);
			}
			catch (System.Exception ex)
			{
				error = ex;
				throw ex;
			}
			finally
			{
				TraceExit(error, reader);
			}
			var indexerResult = reader;

			return indexerResult;
		}

		private EvdeFen.Sql.IResultSet ExecuteUpdateWithFrom(EvdeFen.Sql.SqlUpdateStatement update, EvdeFen.Sql.QueryParameterCollection parameters, int limit) {
			var table = update.GetTable();

			var fromClause = update.GetFromClause();

			var setColumns = update.GetColumns();
			var selectColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();

			EvdeFen.Sql.SqlColumn
			formulaColumn;

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>
			arguments;

			// Each SET expression is wrapped in a FunctionMarker formula column so the SELECT
			// computes the new value. These columns come first, in SET order, so index i matches
			// setColumns.Get(i) below.
			foreach (var setColumn in setColumns)
			{
				arguments = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
				arguments.Add(setColumn.GetValueExpr());
				formulaColumn = new EvdeFen.Sql.SqlFormulaColumn(FunctionValueSet.FunctionMarker, arguments);
				selectColumns.Add(formulaColumn);
			}
			// The wildcard adds every column of the target table after the SET values. These
			// columns later identify each row in the WHERE clause.
			selectColumns.Add(new EvdeFen.Sql.SqlWildcardColumn(table));
			var select = new EvdeFen.Sql.SqlSelectStatement(selectColumns, null, update.GetCriteria(), null, null, false, fromClause, update.GetParameterList(), false, null, null, true, update.GetDialectProcessor());
			// The criteria and FROM clause are copied from the UPDATE, so only rows the UPDATE
			// would touch are read. Limit 0 and a null cache are passed.
			var rows = ExecuteWithModel(select, parameters, 0, new PushdownAnalyzer(update), null, "select for update");
			var sql = new TextBuilder("UPDATE ");
			var builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			sql.uS(builder.BuildTable(table)).uS(" SET ");
			var big_z_set = new EvdeFen.Sql.QueryParameterCollection();
			System.String name;
			int indexerResult;
			var metadata = rows.GetMetadata();

			// One parameter per result column, named by 1-based position ("1", "2", …). Only the
			// first setColumns.Size() positions go into the SET list; the rest are used in the
			// WHERE clause.
			for (indexerResult = 0; indexerResult < metadata.Length; indexerResult++)
			{
				name = (indexerResult + 1).ToString();
				var columnInfo = metadata[indexerResult];

				var dataType = columnInfo.GetDataType();

				var parameter = new EvdeFen.Sql.QueryParameter(name, dataType, null);

				big_z_set.Add(parameter);
				if (indexerResult < setColumns.Size())
				{
					if (indexerResult > 0)
					{
						sql.uS(", ");
					}

					sql.uS("[").uS(setColumns.Get(indexerResult).GetColumnName()).uS("]");
					sql.uS("=@").uS(name);
				}
			}

			var affectedRows = 0;
			var dataAccess = GetDataAccess();

			// Each row reuses the same parameter collection and SET text; values are overwritten
			// before each UPDATE runs.
			while (rows.Next())
			{
				var statement = new TextBuilder().uS(sql).uS(" WHERE ");
				for (int j = 0; j < metadata.Length; j++)
				{
					var parameter = big_z_set.Get(j);
					var value = rows.GetValue(j);
					parameter.SetValue(value);
					if (j >= setColumns.Size())
					{
						// The first key column (j == setColumns.Size()) opens the WHERE clause,
						// and each later one is prefixed with AND.
						if (j > setColumns.Size())
						{
							statement.uS(" AND ");
						}

						statement.uS("[").uS(metadata[j].GetColumnName()).uS("]");

						// SQL "= NULL" never matches, so a null key value is written as IS NULL
						// and its parameter is left unreferenced.
						if (value == null)
						{
							statement.uS(" IS NULL");
						}
						else {
							statement.uS("=@").uS(parameter.GetName());
						}
					}
				}

				SetSource(statement.ToString());
				// The per-row statement is parsed again and executed through the connection's data
				// access, with the caller's limit.
				var updated = dataAccess.ExecuteQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(statement.ToString()), 1), big_z_set, limit);
				affectedRows = affectedRows + updated.GetRowsAffected();
			}

			var result = new RowCountResultSet(affectedRows);
			return result;
		}

		/// <summary>
		/// Rejects any statement that is not a SELECT or UNION. It sets pendingCache and
		/// currentTable only for the duration of this call; the finally block clears both,
		/// including on the early single-column return and on exceptions.
		/// </summary>
		virtual public EvdeFen.Sql.IResultSet ExecuteStatement(EvdeFen.Sql.SqlQueryStatement statement, EvdeFen.Sql.QueryParameterCollection parameters, int limit, ValueCache cache, EvdeFen.Sql.SqlTable table) {
			if (!ExecModel.Predicates.IsSelectStatement(statement))
				throw new Exception("Provider doesn't support query: " + EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(statement));

			var dataAccess = GetDataAccess();

			pendingCache = cache;
			currentTable = table;
			EvdeFen.Sql.IResultSet result;
			try
			{
				if (TraceEnabled)
				{
					System.Console.Out.WriteLine("*** Executing via IDataAccess chain top entry *** " + statement);
				}
				SetSource(statement.ToString());

				EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser(statement);
				// When the builder yields a ready single-column result, it is returned without
				// running any query.
				var singleColumn = QueryStatementBuilder.BuildSingleColumnResult(parser);
				if (singleColumn != null)
				{
					var built = singleColumn;
					return built;
				}
				result = dataAccess.ExecuteQuery(new EvdeFen.Sql.SQLQuery(parser, 1), parameters, limit);
			}
			finally
			{
				pendingCache = null;
				currentTable = null;
			}
			return result;
		}

		virtual public void Connect() {
			source.Connect();
			QueryExecutionContext.Initialize(connection);
		}

		virtual public void Disconnect() {
			source.Disconnect();
		}

		virtual public EvdeFen.Sql.IDataAccess GetNext() {
			// Returns data source of this ExecModel
			var indexerResult = source;
			return indexerResult;
		}

		/// <summary>
		/// Routes one query. Passthrough is the offline flag for a ConnectionBase; otherwise it is
		/// the "QueryPassthrough" property parsed strictly, defaulting to false. Passthrough sends
		/// everything to the source unchanged, before the pending cache is read.
		/// </summary>
		public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int limit) {
			bool passthrough;
			if (connection is ConnectionBase) {
				var baseConnection = connection as ConnectionBase;
				passthrough = baseConnection.IsOffline();
			}
			else {
				var property = connection.GetConnectionProperty("QueryPassthrough");
				passthrough = Utilities.ParseBoolStrict(property, false);
			}

			if (passthrough)
			{
				return source.ExecuteQuery(query, parameters, limit);
			}

			// The cache is consumed here, so a later ExecuteQuery that did not come through
			// ExecuteStatement sees null.
			var cache = pendingCache;
			pendingCache = null;
			// Handles non-SELECTs, and SELECTs owned by a session source. All of these go to the
			// source, except an UPDATE with a non-empty FROM clause, which is rewritten here.
			if (!(ExecModel.Predicates.IsSelectQuery(query) && !DelegatesToSource(query.GetQuery().GetStatement()))) {
				if (source == null) {
					throw new System.Exception("Provider doesn't support query: " + query.GetQuery().GetOriginal());
				}
				var statement = query.GetQuery().GetStatement();

				if (statement is EvdeFen.Sql.SqlUpdateStatement) {
					EvdeFen.Sql.SqlUpdateStatement update = (EvdeFen.Sql.SqlUpdateStatement)statement;
					var fromClause = update.GetFromClause();
					if ((fromClause != null) && (fromClause.Size() > 0))
					{
						return ExecuteUpdateWithFrom(update, parameters, limit);
					}
				}
				return source.ExecuteQuery(query, parameters, limit);
			}
			System.String context = null;
			if (TraceEnabled)
			{
				context = "Execmodel(" + instanceId + " instance).executeQuery()";
				System.Console.Out.WriteLine(context + " -> " + query.GetQuery().GetStatement());
			}
			var selectStatement = query.GetQuery().GetSelect();
			// A null SELECT means parsing failed. The stored parse exception is rethrown when
			// present; otherwise a generic one is thrown.
			if (selectStatement == null)
			{
				Exception parseError = query.GetQuery().failedParseException;
				if (parseError == null)
					parseError = new System.Exception("Wrong query object");
				throw parseError;
			}
			var analyzer = new PushdownAnalyzer(selectStatement);
			// Capability evaluation runs only without a cache and when the source implements
			// IQueryEvaluation. With a cache, execution goes straight to the model.
			if (cache == null && source is EvdeFen.Sql.IQueryEvaluation)
			{
				var started = SystemUtil.GetUnixTimeMilliseconds();
				var evaluation = (EvdeFen.Sql.IQueryEvaluation)source;
				var evaluationResult = evaluation.CanExecute(query);
				var info = evaluationResult.GetResultInfo();

				if (TraceEnabled)
				{
					var elapsed = string.Format(" (evaluated in {0} msec)", SystemUtil.GetUnixTimeMilliseconds() - started);
					System.Console.Out.WriteLine("Evaluation result -> " + info + elapsed);
				}

				switch (info) {
					// Complete means the source can run the whole query, so it is sent there
					// unchanged, wrapped in its own trace context.
					case EvdeFen.Sql.ResultInfo.Complete:
						EvdeFen.Sql.IResultSet bypassed = null;
						Exception failure = null;
						try
						{
							TraceEnter("Execmodel bypassed");
							bypassed = source.ExecuteQuery(query, parameters, limit);
						}
						catch (System.Exception ex)
						{
							failure = ex;
							throw ex;
						}
						finally
						{
							TraceExit(failure, bypassed);
						}
						return bypassed;

					case EvdeFen.Sql.ResultInfo.Partial:
						// Partial and None both analyze the evaluation result, with the second
						// argument false for Partial and true for None or any other value.
						analyzer.Analyze(evaluationResult, false);
						break;
					case EvdeFen.Sql.ResultInfo.None:
					default:
						analyzer.Analyze(evaluationResult, true);
						break;
				}
				if (LogUnsupportedElements)
				{
					LogUnsupported(evaluationResult.GetUnsupportedElements());
				}
				// When Resolve returns null, control falls through to ExecuteWithModel with the
				// same analyzer.
				EvdeFen.Sql.IResultSet resolved = analyzer.Resolve(selectStatement, parameters, limit, this, connection);
				if (resolved != null)
				{
					EvdeFen.Sql.IResultSet resolvedResult = resolved;
					return resolvedResult;
				}
			}

			return ExecuteWithModel(selectStatement, parameters, limit, analyzer, cache, context);
		}

		/// <summary>
		/// Prints one console line per unsupported element: criteria by operator, columns and
		/// tables by name, the WHERE marker as a partial WHERE, and anything else via ToString.
		/// </summary>
		private void LogUnsupported(ItemList<System.Object> elements) {
			if (elements == null)
				return;
			System.Object element;
			string line;
			using (var enumerator = elements.GetTypedEnumerator())
			{
				for (;enumerator.MoveNext();)
				{
					element = enumerator.get_Current();
					line = "not supported: ";
					if (element is EvdeFen.Sql.SqlCriteria)
					{
						line = line + " operator " + ((EvdeFen.Sql.SqlCriteria)element).GetOperatorAsString();
					}
					else {
						if (element is EvdeFen.Sql.SqlColumn)
						{
							line = line + ((EvdeFen.Sql.SqlColumn)element).GetColumnName();
						}
						else {
							if (element is EvdeFen.Sql.SqlTable)
							{
								line = line + ((EvdeFen.Sql.SqlTable)element).GetName();
							}
							else {
								// Reference comparison against the shared marker object.
								if (element == QueryCapabilityEvaluator.WhereMarker)
								{
									line = line + " WHERE (partial only)";
								}
								else {
									line = line + element;
								}
							}
						}
					}
					System.Console.Out.WriteLine(line);
				}
			}
		}
		/// <summary>
		/// True when the source is a session and the statement is not a UNION. UNIONs are always
		/// compiled and executed here.
		/// </summary>
		private bool DelegatesToSource(EvdeFen.Sql.SqlStatement statement) {
			var indexerResult = sourceIsSession && !(statement is EvdeFen.Sql.SqlSelectUnionStatement);
			return indexerResult;
		}
		/// <summary>
		/// Registers eleven aggregate functions on the connection; with a null connection, nothing
		/// is registered.
		/// </summary>
		private void RegisterFunctions() {
			if (connection == null)
				return;
			var target = connection;
			target.RegisterFunction(new CountFunction ());
			target.RegisterFunction(new CountBigFunction ());
			target.RegisterFunction(new AverageFunction ());
			target.RegisterFunction(new MedianFunction ());
			target.RegisterFunction(new StdDevFunction ());
			target.RegisterFunction(new StdDevPopFunction ());
			target.RegisterFunction(new VarianceFunction ());
			target.RegisterFunction(new VariancePopFunction ());
			target.RegisterFunction(new SumFunction ());
			target.RegisterFunction(new MinFunction ());
			target.RegisterFunction(new MaxFunction ());
		}

		// IDataAccess interface
		public EvdeFen.Sql.IResultSet PrepareQuery(EvdeFen.Sql.SQLQuery query) {
			EvdeFen.Sql.IResultSet indexerResult = null;
			return indexerResult;
		}

		/// <summary>
		/// The public members from here on delegate to the On* hooks, so a subclass changes
		/// behaviour by overriding a hook rather than the public method.
		/// </summary>
		public EvdeFen.Sql.DbOption GetDbOption() {
			var indexerResult = OnGetDbOption();
			return indexerResult;
		}

		public EvdeFen.Sql.TableInfo[] GetViews(System.String catalog, System.String schema, System.String table) {
			var indexerResult = OnGetViews(catalog, schema, table);
			return indexerResult;
		}

		public System.String[] GetCatalogs() {
			var indexerResult = OnGetCatalogs();
			return indexerResult;
		}

		public EvdeFen.Sql.SchemaInfo[] GetSchemas(System.String catalog) {
			var indexerResult = OnGetSchemas(catalog);
			return indexerResult;
		}

		public void TestConnection() {
			OnTestConnection();
		}

		public bool GetAutoCommit() {
			var indexerResult = OnGetAutoCommit();
			return indexerResult;
		}

		public void SetAutoCommit(bool autoCommit) {
			OnSetAutoCommit(autoCommit);
		}

		public void BeginTransaction() {
			OnBeginTransaction();
		}

		public void CommitTransaction() {
			OnCommitTransaction();
		}

		public void RollbackTransaction() {
			OnRollbackTransaction();
		}

		public int GetIsolationLevel() {
			var indexerResult = OnGetIsolationLevel();
			return indexerResult;
		}

		public void SetIsolationLevel(int level) {
			OnSetIsolationLevel(level);
		}

		public void Reset() {

		}

		public EvdeFen.Sql.TableInfo[] GetTables(System.String catalog, System.String schema, System.String table) {
			var indexerResult = OnGetTables(catalog, schema, table);
			return indexerResult;
		}

		public EvdeFen.Sql.ColumnInfo[] GetColumns(System.String catalog, System.String schema, System.String table) {
			var indexerResult = OnGetColumns(catalog, schema, table);
			return indexerResult;
		}

		public EvdeFen.Sql.IndexInfo[] GetIndexes(System.String catalog, System.String schema, System.String table) {
			var indexerResult = OnGetIndexes(catalog, schema, table);
			return indexerResult;
		}

		public EvdeFen.Sql.SpInfo[] GetProcedures(System.String catalog, System.String schema, System.String procedure) {
			var indexerResult = OnGetProcedures(catalog, schema, procedure);
			return indexerResult;
		}

		public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(System.String catalog, System.String schema, System.String procedure) {
			var indexerResult = OnGetProcedureParameters(catalog, schema, procedure);
			return indexerResult;
		}
		/// <summary>
		/// Each hook asserts that source is non-null before forwarding, so a subclass built without
		/// a usable source must override the hook.
		/// </summary>
		virtual protected EvdeFen.Sql.DbOption OnGetDbOption() {
			Assertions.Check(!(source == null), "You should override the method: onGetDbOption");
			var indexerResult = source.GetDbOption();
			return indexerResult;
		}

		virtual protected bool OnGetAutoCommit() {
			Assertions.Check(!(source == null), "You should override the method: onGetAutoCommit");
			var indexerResult = source.GetAutoCommit();
			return indexerResult;
		}

		virtual protected void OnSetAutoCommit(bool autoCommit) {
			Assertions.Check(!(source == null), "You should override the method: onSetAutoCommit");
			source.SetAutoCommit(autoCommit);
		}

		virtual protected void OnBeginTransaction() {
			Assertions.Check(!(source == null), "You should override the method: onBeginTransaction");
			source.BeginTransaction();
		}

		virtual protected void OnCommitTransaction() {
			Assertions.Check(!(source == null), "You should override the method: onCommitTransaction");
			source.CommitTransaction();
		}

		virtual protected void OnRollbackTransaction() {
			Assertions.Check(!(source == null), "You should override the method: onRollbackTransaction");
			source.RollbackTransaction();
		}

		virtual protected int OnGetIsolationLevel() {
			Assertions.Check(!(source == null), "You should override the method: onGetIsolationLevel");
			var indexerResult = source.GetIsolationLevel();
			return indexerResult;
		}

		virtual protected void OnSetIsolationLevel(int level) {
			Assertions.Check(!(source == null), "You should override the method: onSetIsolationLevel");
			source.SetIsolationLevel(level);
		}

		virtual protected EvdeFen.Sql.TableInfo[] OnGetTables(System.String catalog, System.String schema, System.String table) {
			Assertions.Check(!(source == null), "You should override the method: onGetTables");
			var indexerResult = source.GetTables(catalog, schema, table);
			return indexerResult;
		}

		virtual protected EvdeFen.Sql.ColumnInfo[] OnGetColumns(System.String catalog, System.String schema, System.String table) {
			Assertions.Check(!(source == null), "You should override the method: onGetColumns");
			var indexerResult = source.GetColumns(catalog, schema, table);
			return indexerResult;
		}

		protected EvdeFen.Sql.IndexInfo[] OnGetIndexes(System.String catalog, System.String schema, System.String table) {
			Assertions.Check(!(source == null), "You should override the method: onGetIndexes");
			var indexerResult = source.GetIndexes(catalog, schema, table);
			return indexerResult;
		}

		virtual protected EvdeFen.Sql.SpInfo[] OnGetProcedures(System.String catalog, System.String schema, System.String procedure) {
			Assertions.Check(!(source == null), "You should override the method: onGetProcedures");
			var indexerResult = source.GetProcedures(catalog, schema, procedure);
			return indexerResult;
		}

		virtual protected EvdeFen.Sql.SpParameterInfo[] OnGetProcedureParameters(System.String catalog, System.String schema, System.String procedure) {
			Assertions.Check(!(source == null), "You should override the method: onGetProcedureParameters");
			var indexerResult = source.GetProcedureParameters(catalog, schema, procedure);
			return indexerResult;
		}
		virtual public EvdeFen.Sql.TableInfo[] OnGetViews(System.String catalog, System.String schema, System.String table) {
			Assertions.Check(!(source == null), "You should override the method: onGetViews");
			var indexerResult = source.GetViews(catalog, schema, table);
			return indexerResult;
		}

		/// <summary>
		/// Unlike the hooks above, this one and the two after it forward without the source
		/// assertion.
		/// </summary>
		virtual public System.String[] OnGetCatalogs() {
			var indexerResult = source.GetCatalogs();
			return indexerResult;
		}

		virtual public EvdeFen.Sql.SchemaInfo[] OnGetSchemas(System.String catalog) {
			var indexerResult = source.GetSchemas(catalog);
			return indexerResult;
		}

		virtual public void OnTestConnection() {
			source.TestConnection();
		}

		EvdeFen.Sql.IDataConnection connection;

		bool sourceIsSession;
		static int instanceCount;

		/// <summary>
		/// Non-null only inside ExecuteStatement; ExecuteWithModel passes it to the reader.
		/// </summary>
		EvdeFen.Sql.SqlTable currentTable;

		/// <summary>
		/// The wrapped data source. Every hook, passthrough and bypass path forwards to it, and
		/// GetNext returns it.
		/// </summary>
		EvdeFen.Sql.IDataAccess source;
	}
}
