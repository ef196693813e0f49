/*
 * Gathers parsed INSERT, UPDATE, DELETE and UPSERT statements into in-memory staging tables, one
 * per target table and statement kind, and runs each staging table as a single set-based command.
 * Visit or AddBatch turns a statement into a BatchBinding, a parallel list of columns and values.
 * Bindings with the same staging-table key share one BatchTarget. Each AddBatch call writes one
 * row into that target's staging table in the cache and records a BatchResult both on the target
 * and in the batch-wide list. ExecuteBatch runs the targets by kind, reads per-row outcomes from a
 * result table in the cache and hands them out to the pending results in order. BatchValidator
 * checks UPDATE and DELETE filters and turns null and empty value modes into the option bits that
 * ApplyValueOptions reads.
 */
namespace SqlFunctions
{
	using System;
	using EvdeFen.Sql;
	
	/// <summary>
	/// Holds the pending batch for one connection. A Visit/EndVisit pair fixes one binding for a
	/// run of AddBatch calls. Without Visit, each AddBatch looks up a binding by its SQL text.
	/// </summary>
	internal class MemoryTableBatch : IBatchOperationMgr, ISqlParserVisitor, IRangeSetter
	{
		private DataConnection connection;
	
		/// <summary>
		/// Keyed by the upper-cased bracketed full name of the staging table, so statements whose
		/// table names differ only in letter case share one target and one staging table.
		/// </summary>
		private TypedHashtable<string, BatchTarget> targets;
	
		/// <summary>
		/// Keyed by the parser's original SQL text. Only GetBinding fills it; a binding created by
		/// Visit is kept only in currentBinding.
		/// </summary>
		private TypedHashtable<string, BatchBinding> bindings;
	
		/// <summary>
		/// One entry per AddBatch call, in call order; ExecuteBatch and the GetBatch* accessors
		/// report in this order.
		/// </summary>
		private RecordList<BatchResult> results;
	
		/// <summary>
		/// Set after a successful ExecuteBatch. The next AddBatch then clears the batch before
		/// adding, and a repeated ExecuteBatch returns an empty array without running anything.
		/// </summary>
		private bool executed = false;
	
		private CachingDataAccess4 cache;
	
		/// <summary>
		/// Incremented in the finally block of every ExecuteBatch that runs, and passed as text to
		/// each command that call creates.
		/// </summary>
		private int batchNumber = 1;
	
		/// <summary>
		/// Set by Visit and cleared by EndVisit. While set, AddBatch reuses it, and ClearBatch
		/// empties the staging tables instead of dropping them.
		/// </summary>
		private BatchBinding currentBinding = null;
	
		private bool captureResults = true;
	
		/// <summary>
		/// Bit flags read by ApplyValueOptions for insert bindings, set through SetRange with kind
		/// 1; updateOptions is the same for kind 2.
		/// </summary>
		private int insertOptions = 0;
	
		private int updateOptions = 0;
	
		private System.Globalization.CultureInfo culture;
	
		/// <summary>
		/// Parts of the result table from the most recently processed target, or null after
		/// ClearBatch.
		/// </summary>
		private RecordList<IValueNode> lastResults = null;
	
		/// <summary>
		/// Non-null only when verbosity is at least 4; every log message is built only when it is
		/// set and is passed to connection.SetIntProperty with level 4.
		/// </summary>
		private ILogger logger = null;
	
		public MemoryTableBatch(DataConnection connection)
		{
			this.connection = connection;
			targets = new TypedHashtable<string, BatchTarget>();
			bindings = new TypedHashtable<string, BatchBinding>();
			results = new RecordList<BatchResult>();
			executed = false;
			cache = this.connection.GetSchemaProvider().K();
			insertOptions = 0;
			updateOptions = 0;
			culture = this.connection.ConnectionSettings.M();
			int verbosity = this.connection.GetVerbosity();
			bool flag = verbosity < 4;
			if (!flag)
			{
				logger = this.connection.GetLogger();
			}
		}
	
		/// <summary>
		/// Acts only when no binding is current, so repeated Visit calls keep the first binding.
		/// The filter is validated before the binding is built, and any Initialize failure is
		/// rethrown with the statement's original text in the message.
		/// </summary>
		public void Visit(SqlParser parser)
		{
			bool flag = !(currentBinding == null);
			if (!flag)
			{
				BatchValidator.ValidateUpdateFilter(parser, connection);
				BatchBinding binding = new BatchBinding();
				try
				{
					binding.Initialize(parser.GetStatement(), targets);
				}
				catch (System.Exception ex)
				{
					throw new System.Exception(ErrorFactory.W("The query cannot be executed: {0} is not supported.", new object[]{parser.GetOriginal()}), ex);
				}
				currentBinding = binding;
				flag = logger != null;
				if (flag)
				{
					SqlTextBuilder text = new SqlTextBuilder();
					text.Ym("Inserting data into memory table ").Ym(binding.GetTarget().stagingTable.GetFullName()).Ym(".");
					text.Ym(" Query:").Ym(parser.GetStatement().ToString()).Ym(".");
					connection.SetIntProperty(text.ToString(), 4);
				}
			}
		}
	
		public void SetFlag(bool value)
		{
			captureResults = true;
		}
	
		/// <summary>
		/// currentBinding is cleared first so that ClearBatch takes the path that drops the staging
		/// tables and empties both dictionaries.
		/// </summary>
		public void EndVisit()
		{
			currentBinding = null;
			ClearBatch();
		}
	
		/// <summary>
		/// Null before the first execution and after ClearBatch; otherwise the parts captured while
		/// ExecuteTargets last read a result table.
		/// </summary>
		public RecordList<IValueNode> GetResults()
		{
			RecordList<IValueNode> nodes = lastResults;
			return nodes;
		}
	
		public void AddBatch(SqlParser parser)
		{
			AddBatch(parser, null);
		}
	
		/// <summary>
		/// Queues one row. The binding supplies column names and values, and SqlValueExpression
		/// values are resolved against parameters by BuildValues.
		/// </summary>
		public void AddBatch(SqlParser parser, QueryParameterCollection parameters)
		{
			bool flag = !executed;
			if (!flag)
			{
				// A batch that was already executed is discarded, so this row starts a new batch.
				ClearBatch();
			}
			BatchBinding binding = currentBinding;
			flag = !(binding == null);
			if (!flag)
			{
				binding = GetBinding(parser);
				flag = logger != null;
				if (flag)
				{
					SqlTextBuilder text = new SqlTextBuilder();
					text.Ym("Inserting data into memory table ").Ym(binding.GetTarget().stagingTable.GetFullName()).Ym(".");
					text.Ym(" Query:").Ym(parser.GetStatement().ToString()).Ym(".");
					connection.SetIntProperty(text.ToString(), 4);
				}
			}
			BatchTarget target = binding.GetTarget();
			// The same result object is registered on the target, so ExecuteTargets can fill it,
			// and in the batch-wide list, so callers can read it by position.
			BatchResult result = new BatchResult(null);
			target.AddResult(result);
			results.Add(result);
			// The staging table is created in the cache on this target's first row and reused
			// after that.
			ColumnMap columnMap = target.GetHandle(cache);
			// A binding from Visit keeps values in the binding's own column order and passes 1 to
			// UpdateTableColumns. A looked-up binding maps columns by name into the staging
			// table's positions and passes 0.
			flag = currentBinding != null;
			ValueList row;
			if (flag)
			{
				row = BuildValues(columnMap, binding, parameters, false);
				cache.UpdateTableColumns(columnMap, binding.GetColumns(), row, 1);
			}
			else
			{
				row = BuildValues(columnMap, binding, parameters, true);
				cache.UpdateTableColumns(columnMap, binding.GetColumns(), row, 0);
			}
			flag = logger != null;
			if (flag)
			{
				SqlTextBuilder text = new SqlTextBuilder();
				text.Ym("Inserted data. Parameters:");
				int position = 0;
				while (position < row.T())
				{
					flag = position == 0;
					if (!flag)
					{
						text.Ym(",");
					}
					// The NullValues.o sentinel is logged as EXPLICIT_NULL and a null reference as
					// [null], so the two can be told apart in the log.
					flag = !object.ReferenceEquals(row.S(position), NullValues.o);
					if (!flag)
					{
						text.Ym("EXPLICIT_NULL");
					}
					else
					{
						flag = !(row.S(position) == null);
						if (!flag)
						{
							text.Ym("[null]");
						}
						else
						{
							text.Ym(row.S(position));
						}
					}
					position ++;
				}
				text.Ym(".");
				connection.SetIntProperty(text.ToString(), 4);
			}
		}
	
		/// <summary>
		/// Two modes. With no current binding, every staging table is removed from the cache and
		/// both dictionaries are emptied in a finally block. With a binding, targets and tables
		/// stay and only their rows and pending results are cleared. Exceptions during either walk
		/// are swallowed.
		/// </summary>
		public void ClearBatch()
		{
			bool flag = !(currentBinding == null);
			if (!flag)
			{
				try
				{
					flag = targets != null;
					if (flag)
					{
						IValueSource keys = targets.GetKeyList();
						while (keys.YO())
						{
							string name = (string)keys.Yi();
							BatchTarget target = targets.GetItem(name);
							flag = target != null;
							if (flag)
							{
								// The table is looked up with false as the second argument, and a
								// null map is skipped.
								ColumnMap map = cache.GetOrCreateTable(target.stagingTable, false);
								flag = map != null;
								if (flag)
								{
									cache.RemoveTable(map);
								}
							}
						}
					}
				}
				catch (System.Exception)
				{
				}
				finally
				{
					bindings.Clear();
					targets.Clear();
				}
			}
			else
			{
				try
				{
					flag = targets != null;
					if (flag)
					{
						IValueSource keys = targets.GetKeyList();
						while (keys.YO())
						{
							string name = (string)keys.Yi();
							BatchTarget target = targets.GetItem(name);
							flag = target != null;
							if (flag)
							{
								target.GetResults().Clear();
								ColumnMap map = cache.GetOrCreateTable(target.stagingTable, false);
								flag = map != null;
								if (flag)
								{
									map.Clear();
								}
							}
						}
					}
				}
				catch (System.Exception)
				{
				}
			}
			// Both paths then reset the batch-wide results, the captured parts and the executed
			// flag, so the next ExecuteBatch runs again.
			results.Clear();
			lastResults = null;
			executed = false;
		}
	
		/// <summary>
		/// Runs every target once and returns affected-row counts in AddBatch order. Returns an
		/// empty array if the batch has already been executed.
		/// </summary>
		public int[] ExecuteBatch()
		{
			bool flag = !executed;
			if (flag)
			{
				bool autoCommitChanged = false;
				try
				{
					// Auto-commit is turned off only when DisableAutoCommitInBatch is true (the
					// default) and auto-commit is currently on. A failure here is logged at level
					// 2 and the batch runs without its own transaction.
					flag = this.connection.GetBoolProperty("DisableAutoCommitInBatch", true) && IsAutoCommit();
					if (flag)
					{
						autoCommitChanged = SetAutoCommit(false);
					}
				}
				catch (System.Exception ex)
				{
					this.connection.SetIntProperty(ex.Message, 2);
				}
				try
				{
					// Kinds run in this order: inserts (1), upserts (4), updates (2), deletes (3).
					ExecuteTargets(1);
					ExecuteTargets(4);
					ExecuteTargets(2);
					ExecuteTargets(3);
					flag = autoCommitChanged;
					if (flag)
					{
						this.connection.CommitTransaction();
					}
					// For example, three added rows whose outcome rows report success give [1, 1,
					// 1]; rows that no outcome row covered report 0.
					int count = 0;
					flag = results != null;
					if (flag)
					{
						count = results.CountItems();
					}
					int[] affected = new int[count];
					int index = 0;
					while (index < count)
					{
						affected[index] = results.GetAt(index).GetAffectedRows();
						index ++;
					}
					executed = true;
					int[] result = affected;
					return result;
				}
				catch (System.Exception ex)
				{
					// Only a transaction this call opened by turning auto-commit off is rolled back.
					flag = autoCommitChanged;
					if (flag)
					{
						this.connection.RollbackTransaction();
					}
					// executed stays false on failure, so the same rows can be executed again.
					throw new LogException("Batch", ExceptionFormatter.T(ex), ex);
				}
				finally
				{
					// Runs on success and on failure: each ExecuteBatch call gets a new number,
					// and auto-commit is switched back on only if this call turned it off.
					batchNumber ++;
					flag = autoCommitChanged;
					if (flag)
					{
						SetAutoCommit(true);
					}
				}
			}
			else
			{
				int[] result = new int[0];
				return result;
			}
		}
	
		/// <summary>
		/// An index outside 0..count-1 yields 0 instead of an exception; GetBatchError returns null
		/// in the same case.
		/// </summary>
		public int GetBatchAffectedRows(int index)
		{
			bool flag = index <= -1 || !(index < results.CountItems());
			int affected;
			if (!flag)
			{
				affected = results.GetAt(index).GetAffectedRows();
			}
			else
			{
				affected = 0;
			}
			return affected;
		}
	
		public System.Exception GetBatchError(int index)
		{
			bool flag = index <= -1 || !(index < results.CountItems());
			System.Exception error;
			if (!flag)
			{
				error = results.GetAt(index).GetError();
			}
			else
			{
				error = null;
			}
			return error;
		}
	
		public int GetBatchCount()
		{
			int count = results.CountItems();
			return count;
		}
	
		/// <summary>
		/// Kind 1 sets the insert options and kind 2 the update options; any other kind is ignored.
		/// </summary>
		public void SetRange(int kind, int options)
		{
			bool flag = !(1 == kind);
			if (!flag)
			{
				insertOptions = options;
			}
			else
			{
				flag = !(2 == kind);
				if (!flag)
				{
					updateOptions = options;
				}
			}
		}
	
		/// <summary>
		/// For each target of the given kind, builds and runs its set-based command with no
		/// parameters. It then reads the result table's Success, ErrorMessage, ErrorStatusCode and
		/// AffectedRows columns and spreads the outcomes over the target's pending results in
		/// order.
		/// </summary>
		private void ExecuteTargets(int kind)
		{
			int verbosity = connection.GetVerbosity();
			RecordList<BatchTarget> kindTargets = GetTargetsOfKind(kind);
			int index = 0;
			while (index < kindTargets.CountItems())
			{
				BatchTarget target = kindTargets.GetAt(index);
				string commandText;
				DataQueryBase command = null;
				bool flag;
				try
				{
					try
					{
						commandText = target.BuildCommandText();
						command = new CommandFactory().CreateCommand(connection, 1, commandText);
						command.SetText("" + batchNumber);
						command.SetAllowCaching(false);
						command.ExecuteQuery2(QueryParameterCollection.Empty);
					}
					catch (System.Exception ex)
					{
						// When verbosity is above 0, the formatted error is logged at level 0
						// before it is rethrown; the finally block still resets the command.
						flag = verbosity > 0;
						if (flag)
						{
							connection.SetIntProperty(ExceptionFormatter.T(ex), 0);
						}
						throw ex;
					}
					RecordList<BatchResult> targetResults = target.GetResults();
					int resultCount = targetResults.CountItems();
					// If no result table exists, every pending result for this target is set to 0
					// and the next target is run.
					ColumnMap resultTable = cache.GetOrCreateTable(BulkRowsManager.ResultInfoTable, false);
					flag = resultTable == null;
					if (flag)
					{
						int pendingIndex = 0;
						while (pendingIndex < resultCount)
						{
							BatchResult pending = targetResults.GetAt(pendingIndex);
							pending.SetAffectedRows(0);
							pendingIndex ++;
						}
						index ++;
						continue;
					}
					RecordList<IValueNode> parts = resultTable.GetParts();
					flag = !captureResults;
					if (!flag)
					{
						// Each target overwrites this, so after ExecuteBatch it holds the parts of
						// the last target processed.
						lastResults = parts;
					}
					DataReaderBase reader = null;
					int successOrdinal = -1;
					int messageOrdinal = -1;
					int statusOrdinal = -1;
					int affectedOrdinal = -1;
					reader = new CachedResultSet(resultTable);
					successOrdinal = reader.GetOrdinal("Success");
					messageOrdinal = reader.GetOrdinal("ErrorMessage");
					statusOrdinal = reader.GetOrdinal("ErrorStatusCode");
					affectedOrdinal = reader.GetOrdinal("AffectedRows");
					int position = 0;
					while (reader.Read())
					{
						System.Exception error = null;
						// AffectedRows is parsed with 1 as the fallback argument, and Success with
						// false.
						int affected = StringUtil.sv(reader.GetStringAt(affectedOrdinal), 1);
						bool success = StringUtil.su(reader.GetStringAt(successOrdinal), false);
						flag = success;
						if (!flag)
						{
							// A failed row gets an exception built from its status code (with
							// BatchException as the fallback argument) and its message, unless
							// StringUtil.Xh holds for the message, in which case the error stays
							// null.
							string statusCode = StringUtil.sR(reader.GetStringAt(statusOrdinal), "BatchException");
							string message = reader.GetStringAt(messageOrdinal);
							flag = StringUtil.Xh(message);
							if (!flag)
							{
								error = ErrorFactory.o(statusCode, message, new object[0]);
							}
						}
						// Each outcome row covers affected results, or one result if affected is 0
						// or less. For example, with three pending results, a row reporting 2 sets
						// results 0 and 1 and the next row sets result 2. Extra rows past
						// resultCount are ignored.
						int end = position + (affected > 0 ? affected : 1);
						while (position < end && position < resultCount)
						{
							BatchResult result = targetResults.GetAt(position);
							// Each covered result gets 1 or 0, not the row's count, so the counts
							// returned by ExecuteBatch are per added row.
							result.SetAffectedRows(success ? 1 : 0);
							result.SetError(error);
							position ++;
						}
					}
				}
				finally
				{
					flag = command != null;
					if (flag)
					{
						command.Reset();
					}
				}
				index ++;
			}
		}
	
		/// <summary>
		/// Returns matching targets in the dictionary's key enumeration order, which is the order
		/// ExecuteTargets runs them within one kind.
		/// </summary>
		private RecordList<BatchTarget> GetTargetsOfKind(int kind)
		{
			RecordList<BatchTarget> matches = new RecordList<BatchTarget>();
			bool flag = targets != null;
			if (flag)
			{
				IValueSource keys = targets.GetKeyList();
				while (keys.YO())
				{
					string name = (string)keys.Yi();
					BatchTarget target = targets.GetItem(name);
					flag = !(target.kind == kind);
					if (!flag)
					{
						matches.Add(target);
					}
				}
			}
			RecordList<BatchTarget> result = matches;
			return result;
		}
	
		/// <summary>
		/// Builds one staging-table row from the binding. With mapByName, each column takes the
		/// cache column's index, and unknown columns take new slots after the existing ones. For
		/// example, with 3 existing columns and binding columns A (index 1), X and Y (both
		/// unknown), positions are [1, 3, 4] and the size is 5. Otherwise positions are 0..n-1.
		/// </summary>
		private ValueList BuildValues(ColumnMap columnMap, BatchBinding binding, QueryParameterCollection parameters, bool mapByName)
		{
			SqlCollection<SqlColumn> columns = binding.GetColumns();
			RecordList<object> values = binding.GetValues();
			int options = 0;
			// Only insert and update bindings apply value options; upserts and deletes use 0,
			// which leaves values unchanged.
			bool flag = !(1 == binding.GetTarget().kind);
			if (!flag)
			{
				options = insertOptions;
			}
			else
			{
				flag = !(2 == binding.GetTarget().kind);
				if (!flag)
				{
					options = updateOptions;
				}
			}
			int columnCount = columns.Size();
			int[] positions = new int[columnCount];
			flag = !mapByName;
			int size;
			if (!flag)
			{
				size = columnMap.Count();
				int index = 0;
				while (index < columnCount)
				{
					positions[index] = columnMap.IndexOf(columns.Get(index).GetColumnName());
					flag = positions[index] >= 0;
					if (!flag)
					{
						positions[index] = size ++;
					}
					index ++;
				}
			}
			else
			{
				size = columnCount;
				int index = 0;
				while (index < columnCount)
				{
					positions[index] = index;
					index ++;
				}
			}
			ValueList row = new ValueList(size);
			row.y(size);
			for (int index = 0; index < columnCount; index ++)
			{
				object value = values.GetAt(index);
				flag = !(value is SqlValueExpression);
				if (!flag)
				{
					// Parameter expressions are bound to the first parameter whose name
					// StringUtil.Y matches; if none matches, the whole AddBatch call fails.
					string parameterName = ((SqlValueExpression)value).GetParameterName();
					QueryParameter found = null;
					for (int parameterIndex = 0; parameterIndex < parameters.Size(); parameterIndex ++)
					{
						QueryParameter candidate = parameters.Get(parameterIndex);
						flag = candidate != null && StringUtil.Y(parameterName, 1, candidate.GetName(), 0);
						if (flag)
						{
							found = candidate;
							break;
						}
					}
					flag = !(found == null);
					if (!flag)
					{
						throw new System.Exception(ErrorFactory.W("Unable to bind the parameter: {0}.", new object[]{((SqlValueExpression)value).GetParameterName()}));
					}
					int dataType = found.GetDataType();
					// A parameter of data type 1 keeps its original value. Any other type is
					// converted to a string using the connection's source date-time formats and
					// the culture.
					flag = !(dataType == 1);
					if (!flag)
					{
						value = found.GetOriginalValue();
					}
					else
					{
						value = SqlValue.GetValueAsString(found.GetOriginalValue(), null, connection.GetSourceDateTimeFormats(), culture);
					}
				}
				row.Ow(positions[index], ApplyValueOptions(value, options));
			}
			ValueList result = row;
			return result;
		}
	
		/// <summary>
		/// Options 0 returns the value unchanged. For null: bit 4 returns null, otherwise the
		/// NullValues.o sentinel, replaced by "" when bit 1 is set. For "": bit 8 or bit 2 gives
		/// null. For example, options 5 turns null into null, and options 1 turns null into "".
		/// </summary>
		private object ApplyValueOptions(object value, int options)
		{
			bool flag = options > 0;
			if (flag)
			{
				flag = !(value == null);
				if (!flag)
				{
					flag = (options & 4) > 0;
					if (flag)
					{
						return null;
					}
					value = NullValues.o;
					flag = (options & 1) > 0;
					if (flag)
					{
						value = "";
					}
				}
				else
				{
					flag = !"".Equals(value);
					if (!flag)
					{
						flag = (options & 8) > 0;
						if (flag)
						{
							return null;
						}
						flag = (options & 2) > 0;
						if (flag)
						{
							value = null;
						}
					}
				}
			}
			object result = value;
			return result;
		}
	
		/// <summary>
		/// Bindings are cached by exact SQL text, so two texts for the same table and kind get
		/// separate bindings but share one target through the staging-table key.
		/// </summary>
		private BatchBinding GetBinding(SqlParser parser)
		{
			string original = parser.GetOriginal();
			bool flag = !bindings.ContainsKey(original);
			BatchBinding binding;
			if (!flag)
			{
				binding = bindings.GetItem(original);
			}
			else
			{
				BatchBinding created = new BatchBinding();
				created.Initialize(parser.GetStatement(), targets);
				bindings.Put(original, created);
				binding = created;
			}
			return binding;
		}
	
		/// <summary>
		/// Without a data access object this reports false, so ExecuteBatch leaves auto-commit
		/// alone.
		/// </summary>
		private bool IsAutoCommit()
		{
			IDataAccess dataAccess = connection.GetDataAccess();
			bool autoCommit;
			bool flag = dataAccess == null;
			if (!flag)
			{
				autoCommit = dataAccess.GetAutoCommit();
			}
			else
			{
				autoCommit = false;
			}
			return autoCommit;
		}
	
		/// <summary>
		/// Returns true when the setting was passed to the data access object, which is what lets
		/// ExecuteBatch commit, roll back and restore.
		/// </summary>
		private bool SetAutoCommit(bool autoCommit)
		{
			IDataAccess dataAccess = connection.GetDataAccess();
			bool flag = dataAccess == null;
			bool changed;
			if (!flag)
			{
				dataAccess.SetAutoCommit(autoCommit);
				changed = true;
			}
			else
			{
				changed = false;
			}
			return changed;
		}
		
		/// <summary>
		/// One parsed statement: its kind, the real and staging tables, and parallel column and
		/// value lists. Each value is a literal string, null, or a parameter expression resolved
		/// when a row is added.
		/// </summary>
		internal sealed class BatchBinding
		{
			private string key = null;
	
			private BatchTarget target = null;
	
			private SqlCollection<SqlColumn> columns = null;
	
			private RecordList<object> values = null;
	
			private SqlTable table;
	
			private SqlTable stagingTable;
	
			private int kind = 0;
	
			public BatchTarget GetTarget()
			{
				BatchTarget result = target;
				return result;
			}
	
			public SqlCollection<SqlColumn> GetColumns()
			{
				SqlCollection<SqlColumn> result = columns;
				return result;
			}
	
			public RecordList<object> GetValues()
			{
				RecordList<object> result = values;
				return result;
			}
	
			/// <summary>
			/// Kind codes are 1 insert, 2 update, 3 delete and 4 upsert. The staging table keeps
			/// the catalog and schema and appends the kind suffix to the name; for example, table
			/// Orders with an insert gives Orders@INSERT. Any other statement type throws.
			/// </summary>
			public void Initialize(SqlStatement statement, TypedHashtable<string, BatchTarget> targets)
			{
				string suffix;
				bool flag = !(statement is SqlInsertStatement);
				if (!flag)
				{
					kind = 1;
					suffix = "@INSERT";
				}
				else
				{
					flag = !(statement is SqlUpdateStatement);
					if (!flag)
					{
						kind = 2;
						suffix = "@UPDATE";
					}
					else
					{
						flag = !(statement is SqlDeleteStatement);
						if (!flag)
						{
							kind = 3;
							suffix = "@DELETE";
						}
						else
						{
							flag = !(statement is SqlUpsertStatement);
							if (!flag)
							{
								kind = 4;
								suffix = "@UPSERT";
							}
							else
							{
								throw new System.Exception(ErrorFactory.W("Unsupported statement type.", new object[0]));
							}
						}
					}
				}
				string catalog = null;
				string schema = null;
				string name = null;
				SqlTable source = statement.GetTable();
				flag = StringUtil.Xh(source.GetCatalog());
				if (!flag)
				{
					catalog = source.GetCatalog();
				}
				flag = StringUtil.Xh(source.GetSchema());
				if (!flag)
				{
					schema = source.GetSchema();
				}
				flag = StringUtil.Xh(source.GetName());
				if (!flag)
				{
					// If the name fails the StringUtil.Xh check, the staging name is left null and
					// no suffix is applied.
					name = source.GetName() + suffix;
				}
				table = source;
				stagingTable = new SqlTable(catalog, schema, name);
				CollectValues(statement);
				string targetKey = GetKey();
				// An existing target under the same key is reused, so every binding for one table
				// and kind writes to the same staging table.
				flag = !targets.ContainsKey(targetKey);
				if (!flag)
				{
					target = targets.GetItem(targetKey);
				}
				else
				{
					target = new BatchTarget(table, stagingTable, kind);
					targets.Put(targetKey, target);
				}
			}
	
			private string GetKey()
			{
				bool flag = !(key == null);
				if (!flag)
				{
					key = BuildKey(stagingTable);
				}
				string result = key;
				return result;
			}
	
			private void CollectValues(SqlStatement statement)
			{
				// Statement columns come first and filter columns follow, so the staging row holds
				// SET or VALUES data and then the key values from the WHERE clause.
				columns = new SqlCollection<SqlColumn>();
				values = new RecordList<object>();
				AddColumns(statement.GetColumns(), columns, values);
				AddCriteria(statement.GetCriteria(), columns, values);
			}
	
			private void AddColumns(SqlCollection<SqlColumn> source, SqlCollection<SqlColumn> targetColumns, RecordList<object> targetValues)
			{
				int count = source.Size();
				int index = 0;
				while (index < count)
				{
					SqlColumn column = source.Get(index);
					targetColumns.Add(new SqlGeneralColumn(column.GetColumnName()));
					// Parameter columns keep their expression for binding at AddBatch time. Other
					// values are evaluated now, with NULL stored as a null reference and anything
					// else stored as a string.
					bool flag = !column.IsValueParameter();
					SqlValue value;
					if (!flag)
					{
						targetValues.Add(column.GetValueExpr());
					}
					else
					{
						value = column.EvaluateValue();
						flag = !(value.GetValueType() == SqlValueType.NULL);
						if (!flag)
						{
							targetValues.Add(null);
						}
						else
						{
							targetValues.Add(value.GetValueAsString(""));
						}
					}
					index ++;
				}
			}
	
			/// <summary>
			/// Walks the filter tree depth-first, left before right. Each leaf comparison
			/// contributes the column on either side, together with either the parameter on the
			/// other side or the literal it evaluates to. A leaf with no plain column on either
			/// side adds nothing.
			/// </summary>
			private void AddCriteria(SqlConditionNode node, SqlCollection<SqlColumn> targetColumns, RecordList<object> targetValues)
			{
				bool flag = !(node is SqlCriteria);
				if (!flag)
				{
					SqlCriteria criteria = (SqlCriteria)node;
					string columnName = null;
					SqlValueExpression parameter = null;
					SqlValue value = null;
					flag = !criteria.IsLeftParameter();
					if (!flag)
					{
						parameter = (SqlValueExpression)criteria.GetLeft();
					}
					else
					{
						flag = !(criteria.GetLeft() is SqlGeneralColumn);
						if (!flag)
						{
							columnName = ((SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
						}
						else
						{
							flag = !(criteria.GetLeft() is SqlValueExpression);
							if (!flag)
							{
								value = ((SqlValueExpression)criteria.GetLeft()).Evaluate();
							}
							else
							{
								flag = !(criteria.GetLeft() is SqlFormulaColumn);
								if (!flag)
								{
									value = ((SqlFormulaColumn)criteria.GetLeft()).Evaluate();
								}
							}
						}
					}
					flag = !criteria.IsRightParameter();
					if (!flag)
					{
						parameter = (SqlValueExpression)criteria.GetRight();
					}
					else
					{
						flag = !(criteria.GetRight() is SqlGeneralColumn);
						if (!flag)
						{
							columnName = ((SqlGeneralColumn)criteria.GetRight()).GetColumnName();
						}
						else
						{
							flag = !(criteria.GetRight() is SqlValueExpression);
							if (!flag)
							{
								value = ((SqlValueExpression)criteria.GetRight()).Evaluate();
							}
							else
							{
								flag = !(criteria.GetRight() is SqlFormulaColumn);
								if (!flag)
								{
									value = ((SqlFormulaColumn)criteria.GetRight()).Evaluate();
								}
							}
						}
					}
					// Only leaves that name a column add a pair, which keeps columns and values
					// the same length.
					flag = StringUtil.Xh(columnName);
					if (!flag)
					{
						targetColumns.Add(new SqlGeneralColumn(columnName));
						flag = parameter == null;
						if (!flag)
						{
							targetValues.Add(parameter);
						}
						else
						{
							flag = !(value.GetValueType() == SqlValueType.NULL);
							if (!flag)
							{
								targetValues.Add(null);
							}
							else
							{
								targetValues.Add(value.GetValueAsString(null));
							}
						}
					}
				}
				else
				{
					flag = !(node is SqlCondition);
					if (!flag)
					{
						SqlCondition condition = (SqlCondition)node;
						flag = !(condition.GetLeft() is SqlConditionNode);
						if (!flag)
						{
							AddCriteria((SqlConditionNode)condition.GetLeft(), targetColumns, targetValues);
						}
						flag = !(condition.GetRight() is SqlConditionNode);
						if (!flag)
						{
							AddCriteria((SqlConditionNode)condition.GetRight(), targetColumns, targetValues);
						}
					}
				}
			}
	
			/// <summary>
			/// Upper-casing the bracketed name is what makes the target key case-insensitive.
			/// </summary>
			private string BuildKey(SqlTable source)
			{
				string fullName = source.GetFullName('[', ']');
				string result = fullName.ToUpper();
				return result;
			}
		}
		
		/// <summary>
		/// One staging table for a table and kind, plus the results of rows written to it. Its
		/// column map is set by GetHandle, which AddBatch calls before ExecuteBatch calls
		/// BuildCommandText.
		/// </summary>
		internal sealed class BatchTarget
		{
			public readonly SqlTable table;
	
			public readonly SqlTable stagingTable;
	
			public readonly int kind;
	
			private ColumnMap columnMap = null;
	
			private RecordList<BatchResult> results = new RecordList<BatchResult>();
	
			public BatchTarget(SqlTable table, SqlTable stagingTable, int kind)
			{
				this.table = table;
				this.stagingTable = stagingTable;
				this.kind = kind;
			}
	
			public ColumnMap GetHandle(CachingDataAccess4 cache)
			{
				bool flag = !(columnMap == null);
				if (!flag)
				{
					columnMap = cache.GetOrCreateTable(stagingTable, true);
				}
				ColumnMap result = columnMap;
				return result;
			}
	
			public void AddResult(BatchResult result)
			{
				results.Add(result);
			}
	
			/// <summary>
			/// Builds the statement that moves the staging rows into the real table. The column
			/// list comes from the staging map, and the source is the staging name with #Temp
			/// appended. For an insert with staging columns Id and Name the shape is INSERT INTO
			/// table ([Id], [Name]) SELECT [Id], [Name] FROM staging#Temp.
			/// </summary>
			public string BuildCommandText()
			{
				SqlTextBuilder columnList = new SqlTextBuilder();
				ColumnInfo[] columns = columnMap.GetColumns();
				int index = 0;
				while (index < columns.Length)
				{
					// A comma goes before every column except the first, detected by the builder
					// still being empty.
					bool separator = columnList.U() <= 0;
					if (!separator)
					{
						columnList.Ym(", ");
					}
					columnList.Ym("[").Ym(columns[index].GetColumnName()).Ym("]");
					index ++;
				}
				string tableName = QuoteTableName(table, '[', ']');
				SqlTable tempTable = new SqlTable(stagingTable.GetCatalog(), stagingTable.GetSchema(), stagingTable.GetName() + "#Temp");
				string tempName = QuoteTableName(tempTable, '[', ']');
				string commandText;
				bool flag = !(kind == 1);
				SqlTextBuilder text;
				if (!flag)
				{
					text = new SqlTextBuilder();
					text.Ym("INSERT INTO ").Ym(tableName).Ym(" (").Ym(columnList.ToString()).Ym(") ");
					text.Ym("SELECT ").Ym(columnList.ToString()).Ym(" FROM ").Ym(tempName);
					commandText = text.ToString();
				}
				else
				{
					flag = !(kind == 2);
					if (!flag)
					{
						text = new SqlTextBuilder();
						text.Ym("UPDATE ").Ym(tableName).Ym(" (").Ym(columnList.ToString()).Ym(") ");
						text.Ym("SELECT ").Ym(columnList.ToString()).Ym(" FROM ").Ym(tempName);
						commandText = text.ToString();
					}
					else
					{
						flag = !(kind == 3);
						if (!flag)
						{
							text = new SqlTextBuilder();
							text.Ym("DELETE FROM ").Ym(tableName).Ym(" ");
							text.Ym("WHERE EXISTS SELECT ").Ym(columnList.ToString()).Ym(" FROM ").Ym(tempName);
							commandText = text.ToString();
						}
						else
						{
							flag = !(kind == 4);
							if (!flag)
							{
								text = new SqlTextBuilder();
								text.Ym("UPSERT INTO ").Ym(tableName).Ym(" (").Ym(columnList.ToString()).Ym(") ");
								text.Ym("SELECT ").Ym(columnList.ToString()).Ym(" FROM ").Ym(tempName);
								commandText = text.ToString();
							}
							else
							{
								throw new System.Exception(ErrorFactory.W("Invalid query [{0}].", new object[]{tableName}));
							}
						}
					}
				}
				return commandText;
			}
	
			public RecordList<BatchResult> GetResults()
			{
				RecordList<BatchResult> result = results;
				return result;
			}
	
			/// <summary>
			/// Wraps each part that passes the StringUtil.Xh check in the given delimiters after
			/// BracketQuoter.TN. A dot goes only between parts already written, so a table with no
			/// catalog starts directly at the schema.
			/// </summary>
			private string QuoteTableName(SqlTable source, char open, char close)
			{
				SqlTextBuilder text = new SqlTextBuilder();
				string catalog = source.GetCatalog();
				string schema;
				bool flag = StringUtil.Xh(catalog);
				if (!flag)
				{
					text.Ym(open).Ym(BracketQuoter.TN(catalog)).Ym(close);
				}
				schema = source.GetSchema();
				flag = StringUtil.Xh(schema);
				if (!flag)
				{
					flag = text.U() == 0;
					if (!flag)
					{
						text.Ym('.');
					}
					text.Ym(open).Ym(BracketQuoter.TN(schema)).Ym(close);
				}
				string name = source.GetName();
				flag = StringUtil.Xh(name);
				if (!flag)
				{
					flag = text.U() == 0;
					if (!flag)
					{
						text.Ym('.');
					}
					text.Ym(open).Ym(BracketQuoter.TN(name)).Ym(close);
				}
				string result = text.ToString();
				return result;
			}
		}
	}
	
	/// <summary>
	/// Outcome of one added row. It stays at 0 affected rows with no error until ExecuteTargets
	/// covers it.
	/// </summary>
	internal class BatchResult
	{
		private SqlParser parser;
	
		private int affectedRows = 0;
	
		private System.Exception error = null;
	
		public BatchResult(SqlParser parser)
		{
			this.parser = parser;
			affectedRows = 0;
		}
	
		public void SetAffectedRows(int value)
		{
			affectedRows = value;
		}
	
		public void SetError(System.Exception value)
		{
			error = value;
		}
	
		public int GetAffectedRows()
		{
			int result = affectedRows;
			return result;
		}
	
		public System.Exception GetError()
		{
			System.Exception result = error;
			return result;
		}
	}
	
	internal sealed class BatchValidator
	{
		/// <summary>
		/// Checking is skipped in passthrough mode, or when AllowNonKeyColumnInWhereClause
		/// (defaulting to the AllowUpdatesWithoutKey option) is true. It is also skipped for a null
		/// parser or statement and for anything other than UPDATE or DELETE. Otherwise the table's
		/// expanded column info is loaded and the filter is checked.
		/// </summary>
		public static void ValidateUpdateFilter(SqlParser parser, DataConnection connection)
		{
			bool passthrough = connection.IsQueryPassthrough();
			bool allowNonKey = connection.GetBoolProperty("AllowNonKeyColumnInWhereClause", connection.GetBoolOption(DbOptions.AllowUpdatesWithoutKey, false));
			bool flag = passthrough ? true : allowNonKey;
			if (!flag)
			{
				flag = parser == null || parser.GetStatement() == null;
				if (!flag)
				{
					flag = StatementType.UPDATE != parser.GetStatementType() && !(StatementType.DELETE == parser.GetStatementType());
					if (!flag)
					{
						SqlStatement statement = parser.GetStatement();
						SqlTable table = statement.GetTable();
						ColumnInfoCollection columns = connection.GetColumnRowsExpanded(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
						ValidateCriteria(statement.GetCriteria(), columns);
					}
				}
			}
		}
	
		/// <summary>
		/// Turns the connection's null and empty value modes into the bits ApplyValueOptions reads.
		/// Kind 1 reads the I() modes, kind 2 the b() modes, and any other kind yields 0. For
		/// example, null mode INSERTASEMPTY with empty mode IGNOREININSERT gives 1 | 8 = 9.
		/// </summary>
		public static int GetOptionFlags(DataConnection connection, int kind)
		{
			int options = 0;
			string nullMode = null;
			string emptyMode = null;
			bool flag = !(1 == kind);
			if (!flag)
			{
				nullMode = connection.NullValueMode.I();
				emptyMode = connection.EmptyValueMode.I();
			}
			else
			{
				flag = !(2 == kind);
				if (!flag)
				{
					nullMode = connection.NullValueMode.b();
					emptyMode = connection.EmptyValueMode.b();
				}
			}
			flag = StringUtil.Xh(nullMode);
			if (!flag)
			{
				flag = !nullMode.Equals("IGNOREININSERT");
				if (!flag)
				{
					options |= 4;
				}
				else
				{
					flag = !nullMode.Equals("INSERTASEMPTY");
					if (!flag)
					{
						options |= 1;
					}
				}
			}
			flag = StringUtil.Xh(emptyMode);
			if (!flag)
			{
				flag = !emptyMode.Equals("IGNOREININSERT");
				if (!flag)
				{
					options |= 8;
				}
				else
				{
					flag = !emptyMode.Equals("INSERTASNULL");
					if (!flag)
					{
						options |= 2;
					}
				}
			}
			// The update-named modes are checked after the insert-named ones, whatever the kind,
			// and their bits are ORed into the same result.
			flag = StringUtil.Xh(nullMode);
			if (!flag)
			{
				flag = !nullMode.Equals("IGNOREINUPDATE");
				if (!flag)
				{
					options |= 4;
				}
				else
				{
					flag = !nullMode.Equals("UPDATETOEMPTY");
					if (!flag)
					{
						options |= 1;
					}
				}
			}
			flag = StringUtil.Xh(emptyMode);
			if (!flag)
			{
				flag = !emptyMode.Equals("IGNOREINUPDATE");
				if (!flag)
				{
					options |= 8;
				}
				else
				{
					flag = !emptyMode.Equals("UPDATETOEMPTY");
					if (!flag)
					{
						options |= 2;
					}
				}
			}
			int result = options;
			return result;
		}
	
		/// <summary>
		/// Accepts only filters whose leaves compare a key column with '=' against a value
		/// expression, joined by AND. A column counts as a key when IsKeyByName holds or its
		/// ValidInWhereMarker extra info parses as true. Any other node, including a null filter
		/// from a statement without WHERE, is rejected.
		/// </summary>
		private static void ValidateCriteria(SqlConditionNode node, ColumnInfoCollection columns)
		{
			bool flag = !(node is SqlCriteria);
			if (!flag)
			{
				bool isKey = false;
				bool isEqual = false;
				bool comparesValue = false;
				string columnName = "";
				SqlCriteria criteria = (SqlCriteria)node;
				flag = !(criteria.GetOperator() == ComparisonType.EQUAL);
				if (!flag)
				{
					isEqual = true;
				}
				flag = !(criteria.GetLeft() is SqlGeneralColumn);
				if (!flag)
				{
					columnName = ((SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
					flag = !(criteria.GetRight() is SqlValueExpression);
					if (!flag)
					{
						comparesValue = true;
					}
				}
				else
				{
					flag = !(criteria.GetRight() is SqlGeneralColumn);
					if (!flag)
					{
						columnName = ((SqlGeneralColumn)criteria.GetRight()).GetColumnName();
						flag = !(criteria.GetLeft() is SqlValueExpression);
						if (!flag)
						{
							comparesValue = true;
						}
					}
				}
				// A column missing from the collection, or a null collection, leaves isKey false,
				// so the leaf is rejected.
				flag = columns == null || !columns.ContainsName(columnName);
				if (!flag)
				{
					flag = !columns.IsKeyByName(columnName);
					if (!flag)
					{
						isKey = true;
					}
					else
					{
						string marker = columns.GetExtraInfo2(columnName, UpdateCommand.ValidInWhereMarker);
						flag = !StringUtil.su(marker, false);
						if (!flag)
						{
							isKey = true;
						}
					}
				}
				// For example, Id = ? with Id a key passes; Id > ? fails on the operator; Name = ?
				// fails unless Name is a key or carries the marker.
				flag = !isKey || !isEqual ? false : comparesValue;
				if (!flag)
				{
					throw ErrorFactory.o("", ErrorFactory.W("Unable to execute the batch query. The filter must only compare primary keys with an \'=\'. The column [{0}] is either not a primary key or not compared with an \'=\'.", new object[]{columnName}), new object[0]);
				}
			}
			else
			{
				flag = !(node is SqlCondition);
				if (!flag)
				{
					SqlCondition condition = (SqlCondition)node;
					// Any logic operator other than AND, such as OR, is rejected before its
					// children are checked.
					flag = condition.GetLogicOp() == SqlLogicalOperator.And;
					if (!flag)
					{
						throw ErrorFactory.o("", ErrorFactory.W("Unable to execute the batch query. The filter must only compare primary keys with an \'=\'. The column [{0}] is either not a primary key or not compared with an \'=\'.", new object[]{""}), new object[0]);
					}
					flag = !(condition.GetLeft() is SqlConditionNode);
					if (!flag)
					{
						ValidateCriteria((SqlConditionNode)condition.GetLeft(), columns);
					}
					flag = !(condition.GetRight() is SqlConditionNode);
					if (!flag)
					{
						ValidateCriteria((SqlConditionNode)condition.GetRight(), columns);
					}
				}
				else
				{
					throw ErrorFactory.o("", ErrorFactory.W("Unable to execute the batch query. The filter must only compare primary keys with an \'=\'. The column [{0}] is either not a primary key or not compared with an \'=\'.", new object[]{""}), new object[0]);
				}
			}
		}
	}
}
