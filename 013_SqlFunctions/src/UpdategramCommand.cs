/*
 * Runs the special statements this driver handles itself instead of passing them through, and
 * keeps column metadata in searchable collections. Four command classes derived from
 * DataStatementBase do their work in CreateResultSet and return a RowCountResultSet. The
 * updategram command runs parameterized SQL for each sync block and gathers block failures into
 * one exception. The kill command clears a registry flag, and the reset command clears metadata
 * caches. CacheTableVisitor decides whether a parsed query may be cached, and CacheTableCleaner
 * drops or empties the sys_* cache tables named by a CacheType value. ItemCollection keeps items
 * in a list with a lazily built, upper-cased name index that ColumnInfoCollection uses for lookups
 * by column name.
 */
namespace SqlFunctions
{
	/// <summary>
	/// Turns an updategram's sync blocks into SQL and returns the total affected rows as a row
	/// count; BeginExecution and ProcessResults do nothing, so all work happens in CreateResultSet.
	/// </summary>
	internal sealed class UpdategramCommand : DataStatementBase
	{
		protected internal override void BeginExecution ()
		{
		}

		protected internal override EvdeFen.Sql.IResultSet ProcessResults (EvdeFen.Sql.IResultSet results)
		{
			return results;
		}

		protected internal override EvdeFen.Sql.IResultSet CreateResultSet ()
		{
			// The statement's XML string is the only input: SyncBlockReader splits it into the
			// blocks walked below.
			EvdeFen.Sql.SqlXmlStatement xmlStatement = this.query.GetXml ();
			SyncBlockReader reader = new SyncBlockReader(xmlStatement.GetXmlString());
			TextBuilder errors = new TextBuilder();
			// One-based block label used only in error text; it is incremented after every block,
			// failed or not, so the Nth block is always reported as Sync[N].
			int syncNumber = 1;
			SyncBlock[] blocks = reader.GetSyncBlocks();
			// Zero or one block always passes; two or more are allowed only when
			// IsMultipleSyncsEnabled returns true, which it does when the connection property is
			// unset.
			if (!(blocks.Length <= 1 || this.IsMultipleSyncsEnabled ())) {
				throw ErrorFactory.O("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.");
			}

			// Rows from units or blocks that finished before a failure stay in this sum, but any
			// recorded failure makes the method throw instead of returning it.
			int affectedRows = 0;
			SyncBlock[] array = blocks;
			for (int i = 0; i < array.Length; i++) {
				SyncBlock block = array[i];
				// Each block has its own try, so one failing block does not stop later blocks; all
				// failures are reported together after the loop.
				try {
					// Blocks with more than one step take the unit path: for each unit, a series
					// of parameterized statements and then one final statement whose temp table is
					// dropped. A block with one step runs a single statement, and a block with no
					// steps runs nothing but still consumes a Sync number.
					if (block.GetCount() > 1) {
						ItemList<VU> units = VU.I(block);
						for (int j = 0; j < units.CountItems(); j++) {
							VU unit = units.GetItem(j);
							// The name is field i of the step at the same position j followed by
							// "#Temp", so units and steps are matched by index.
							string tempTable = block.GetItemAt (j).i + "#Temp";
							for (int k = 0; k < unit.n.CountItems(); k++) {
								ItemList<ColumnValue> values = unit.n.GetItem(k);
								// parameters is the shared collection inherited from the base
								// class; clearing it before each statement keeps values from the
								// previous statement from being bound again.
								parameters.Clear();
								SourceEnumerator<ColumnValue> enumerator = values.GetTypedEnumerator();
								try {
									while (enumerator.MoveNext())
									{
										ColumnValue current = enumerator.Current;
										parameters.Add(new EvdeFen.Sql.QueryParameter(current.Name, current.Value));
									}
								} finally {
									if (enumerator != null) {
										((System.IDisposable)enumerator).Dispose();
									}
								}
								// The statement at position k of unit.bcj runs with the value list
								// at position k of unit.n, so both lists must line up by index.
								string sql = unit.bcj.GetItem(k);
								// When the connection option AllowNormalizeSQL is set (it defaults
								// to false here), the SQL is parsed and rebuilt through
								// CreateBuilder before it runs; the same step is repeated for the
								// final statement and for single-step blocks.
								if (connection.GetOptionFlag(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false)) {
									sql = CreateBuilder().Build(EvdeFen.Sql.SqlParser.Parse(sql).GetStatement());
								}
								this.ExecuteSql(sql, parameters);
							}
							// The final statement of a unit runs with an empty parameter
							// collection.
							parameters.Clear();
							string text = unit.I();
							if (connection.GetOptionFlag(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false)) {
								text = CreateBuilder().Build(EvdeFen.Sql.SqlParser.Parse(text).GetStatement());
							}
							// ExecuteAndDropTemp yields the positive affected-row count or 0, and
							// it drops the temp table even when the statement fails.
							affectedRows += this.ExecuteAndDropTemp(text, parameters, tempTable);
						}
					} else {
						if (block.GetCount() == 1) {
							SyncStep step = block.GetItemAt(0);
							string sql = step.g(false);
							if (connection.GetOptionFlag(EvdeFen.Sql.DbOptions.AllowNormalizeSQL, false)) {
								sql = CreateBuilder().Build(EvdeFen.Sql.SqlParser.Parse(sql).GetStatement());
							}
							ItemList<ColumnValue> values = step.V;
							parameters.Clear();
							SourceEnumerator<ColumnValue> enumerator = values.GetTypedEnumerator();
							try {
								while (enumerator.MoveNext())
								{
									ColumnValue current = enumerator.Current;
									parameters.Add(new EvdeFen.Sql.QueryParameter(current.Name, current.Value));
								}
							} finally {
								if (enumerator != null) {
									((System.IDisposable)enumerator).Dispose();
								}
							}
							EvdeFen.Sql.IResultSet resultSet = this.ExecuteSql(sql, parameters);
							// Only positive counts are added, so a zero or negative count from the
							// driver never lowers the total.
							if (resultSet.GetRowsAffected() > 0) {
								affectedRows += resultSet.GetRowsAffected();
							}
						}
					}
				} catch (System.Exception ex) {
					// Each failure appends text of the form "Sync[N]: message", with N the
					// one-based block position; a line break goes in front of it whenever
					// errors.B() is above zero.
					if (errors.B() > 0) {
						errors.uS(System.Environment.NewLine);
					}
					TextBuilder obj = errors;
					object[] array2 = new object[4];
					array2[0] = "Sync[";
					array2[1] = syncNumber;
					array2[2] = "]: ";
					array2[3] = Utilities.GetExceptionMessage(ex);
					obj.uS (string.Concat (array2));
				}
				syncNumber++;
			}
			// Any recorded failure becomes a single ExecutionException carrying every block's
			// message; otherwise the summed count is returned.
			if (errors.B() > 0) {
				string errorType = "ExecutionException";
				string message = "Updategrams error: {0}";
				object[] args = new object[1];
				args[0] = errors.ToString();
				throw ErrorFactory.O(errorType, message, args);
			}
			return new RowCountResultSet(affectedRows);
		}

		/// <summary>
		/// Each call creates a fresh statement on the same connection and runs it with the given
		/// parameters; the result set is returned open, and callers that need to release it call
		/// Close themselves.
		/// </summary>
		private EvdeFen.Sql.IResultSet ExecuteSql (string sql, EvdeFen.Sql.QueryParameterCollection queryParameters)
		{
			DataStatementBase statement = new StatementFactory ().CreateField (this.connection, 1, sql);
			EvdeFen.Sql.IResultSet result = statement.Execute(queryParameters);
			return result;
		}

		/// <summary>
		/// Returns the statement's affected-row count when it is positive and 0 otherwise. The
		/// finally block then drops the temp table and closes the result set and statement,
		/// ignoring any error from those steps, so cleanup never replaces the result or the
		/// original exception.
		/// </summary>
		private int ExecuteAndDropTemp (string sql, EvdeFen.Sql.QueryParameterCollection queryParameters, string tempTable)
		{
			DataStatementBase statement = null;
			EvdeFen.Sql.IResultSet resultSet = null;
			int result;
			try {
				statement = new StatementFactory ().CreateField (this.connection, 1, sql);
				resultSet= this.ExecuteSql(sql, queryParameters);
				// A zero or negative count falls through past the finally block to the return of 0
				// below.
				if (resultSet.GetRowsAffected() > 0) {
					result = resultSet.GetRowsAffected();
					return result;
				}
			} finally {
				// This runs on every exit path, including the early return above and an exception
				// from ExecuteSql; the DROP TABLE reuses the same parameter collection.
				try {
					if (!Utilities.IsNullOrEmpty(tempTable)) {
						this.ExecuteSql("DROP TABLE " + tempTable, queryParameters);
					}
				} catch (System.Exception) {
				}
				if (resultSet != null) {
					try {
						resultSet.Close();
					} catch (System.Exception) {
					}
				}
				if (statement != null) {
					try {
						statement.CloseResources();
					} catch (System.Exception) {
					}
				}
			}
			result = 0;
			return result;
		}

		/// <summary>
		/// A missing or empty "enablemultiplesyncs" connection property means true; any other value
		/// goes through ParseBoolStrict with false as its fallback argument.
		/// </summary>
		private bool IsMultipleSyncsEnabled ()
		{
			string connectionProperty = this.connection.GetConnectionProperty("enablemultiplesyncs");
			bool result = true;
			if (connectionProperty != null && connectionProperty.Length > 0) {
				result = Utilities.ParseBoolStrict(connectionProperty, false);
			}
			return result;
		}
	}
	/// <summary>
	/// Accepted but does nothing; it always reports 0 affected rows.
	/// </summary>
	internal sealed class NoOpCommand : DataStatementBase
	{
		protected internal override void BeginExecution ()
		{
		}

		protected internal override EvdeFen.Sql.IResultSet ProcessResults (EvdeFen.Sql.IResultSet results)
		{
			return results;
		}

		protected internal override EvdeFen.Sql.IResultSet CreateResultSet ()
		{
			EvdeFen.Sql.IResultSet result = new RowCountResultSet(0);
			return result;
		}
	}
	/// <summary>
	/// Clears the StatementRegistry flag for the query id named in the kill statement; a null or
	/// empty id changes nothing, and the result is always 0 rows.
	/// </summary>
	internal sealed class KillCommand : DataStatementBase
	{
		protected internal override void BeginExecution ()
		{
		}

		protected internal override EvdeFen.Sql.IResultSet ProcessResults (EvdeFen.Sql.IResultSet results)
		{
			return results;
		}

		protected internal override EvdeFen.Sql.IResultSet CreateResultSet ()
		{
			EvdeFen.Sql.SqlKillStatement kill = this.query.GetKill();
			string queryId = kill.GetQueryId();
			bool flag = !Utilities.IsNullOrEmpty(queryId);
			if (flag) {
				StatementRegistry.SetFlag(queryId, false);
			}
			return new RowCountResultSet(0);
		}
	}
	/// <summary>
	/// Does two independent resets, so both can happen in one call, and returns 0 rows; it keeps
	/// the base class's BeginExecution and ProcessResults.
	/// </summary>
	internal sealed class ResetCommand : DataStatementBase
	{
		protected internal override EvdeFen.Sql.IResultSet CreateResultSet ()
		{
			EvdeFen.Sql.SqlResetStatement reset = this.query.GetReset();
			bool flag = reset.GetResetSchemaCache();
			if (flag) {
				MetadataCacheAccess.ResetCache ();
			}
			// Dropping the system tables depends only on the connection's "cachemetadata" flag
			// (default false), not on what the reset statement asked for.
			flag = this.connection.GetFlag("cachemetadata", false);
			if (flag) {
				CachingDataAccess cachingDataAccess = new CachingDataAccess(this.connection, null);
				cachingDataAccess.DropSystemTables ();
			}
			return new RowCountResultSet(0);
		}
	}
	/// <summary>
	/// Walks a parsed SQL tree and records whether it touches a cache or temp table or a known
	/// aggregation. Both flags only go from false to true and are never reset, so an instance
	/// serves one tree, and IsCacheable should be read after the walk.
	/// </summary>
	internal sealed class CacheTableVisitor : EvdeFen.Sql.SqlModifier
	{
		private bool usesCacheTable = false;

		private bool usesAggregation = false;

		public bool IsCacheable ()
		{
			return !this.usesCacheTable && !this.usesAggregation;
		}

		/// <summary>
		/// Nested query and nested join tables skip the name test and go straight to base.Visit. A
		/// named cache or temp table sets the flag and returns without calling base.Visit. A null
		/// table is also handed to base.Visit.
		/// </summary>
		protected override EvdeFen.Sql.SqlTable Visit (EvdeFen.Sql.SqlTable table)
		{
			bool flag = table != null;
			EvdeFen.Sql.SqlTable result;
			if (flag) {
				flag = (table.IsNestedQueryTable() || table.IsNestedJoinTable());
				if (!flag) {
					string name = table.GetName();
					flag = (EvdeFen.Sql.SqlUtilities.IsCacheTable(name) || EvdeFen.Sql.SqlUtilities.IsTempTable(name));
					if (flag) {
						this.usesCacheTable = true;
						result = table;
						return result;
					}
				}
			}
			result = base.Visit(table);
			return result;
		}

		protected override EvdeFen.Sql.SqlColumn Visit (EvdeFen.Sql.SqlColumn column)
		{
			// A formula column whose name is a known aggregation sets the flag and stops there;
			// every other column, formula or not, goes to base.Visit.
			bool flag = column is EvdeFen.Sql.SqlFormulaColumn;
			EvdeFen.Sql.SqlColumn result;
			if (flag) {
				string columnName = ((EvdeFen.Sql.SqlFormulaColumn)column).GetColumnName();
				flag = EvdeFen.Sql.SqlUtilities.IsKnownAggragation(columnName);
				if (flag) {
					this.usesAggregation = true;
					result = column;
					return result;
				}
			}
			result = base.Visit(column);
			return result;
		}
	}
	/// <summary>
	/// Clears the metadata cache tables of the connection found in the schema context. GetName
	/// returns null, and Build does all the work.
	/// </summary>
	internal sealed class CacheTableCleaner : IQueryBuilder
	{
		private ConnectionBase connection;

		private EvdeFen.Sql.ILogger logger;

		public string GetName ()
		{
			string result = null;
			return result;
		}

		public void Build (ISchemaEditor schema)
		{
			// CacheType is compared without regard to case. ALL or empty drops all five sys_*
			// tables; TABLES, VIEWS and PROCEDURES drop one table each. TABLECOLUMNS and
			// PROCEDUREPARAMETERS delete only the rows for the metadata Name when one is given,
			// and drop the whole table otherwise. Any other value does nothing.
			string text = schema.GetMetadataValue("CacheType");
			// The connection and its logger are stored in fields before any table work, because
			// DropTable and DeleteRows read both for logging.
			this.connection = (ConnectionBase)schema.GetContextObject("connection");
			this.logger = this.connection.GetLogger();
			EvdeFen.Sql.IDataAccess dataAccess;
			try {
				dataAccess = this.connection.CreateCacheAccess(false);
			} catch (System.Exception ex) {
				// If cache access cannot be created, the failure is rethrown as a
				// DetailedException with an empty code and the original message, and no table is
				// touched.
				throw new DetailedException("", Utilities.GetExceptionMessage(ex), ex);
			}
			// Example: CacheType "tables" matches no branch here, then matches TABLES below, so
			// only sys_tables is dropped.
			bool flag = Utilities.EqualsIgnoreCase("ALL", text) || Utilities.IsNullOrEmpty(text);
			if (flag) {
				this.DropTable(dataAccess, "sys_tables");
				this.DropTable(dataAccess, "sys_views");
				this.DropTable(dataAccess, "sys_sps");
				this.DropTable(dataAccess, "sys_tablecolumns");
				this.DropTable(dataAccess, "sys_spparams");
				return;
			}
			flag = Utilities.EqualsIgnoreCase("TABLES", text);
			if (flag) {
				this.DropTable(dataAccess, "sys_tables");
				return;
			}
			flag = Utilities.EqualsIgnoreCase("VIEWS", text);
			if (flag) {
				this.DropTable(dataAccess, "sys_views");
				return;
			}
			flag = Utilities.EqualsIgnoreCase("PROCEDURES", text);
			if (flag) {
				this.DropTable(dataAccess, "sys_sps");
				return;
			}
			flag = Utilities.EqualsIgnoreCase("TABLECOLUMNS", text);
			if (flag) {
				string text2 = schema.GetMetadataValue("Name");
				flag = Utilities.IsNullOrEmpty(text2);
				if (flag) {
					this.DropTable(dataAccess, "sys_tablecolumns");
					return;
				}
				this.DeleteRows(dataAccess, "sys_tablecolumns", "TableName", text2);
				return;
			} else {
				flag = Utilities.EqualsIgnoreCase("PROCEDUREPARAMETERS", text);
				if (flag) {
					string text3 = schema.GetMetadataValue("Name");
					flag = Utilities.IsNullOrEmpty(text3);
					if (flag) {
						this.DropTable(dataAccess, "sys_spparams");
						return;
					}
					this.DeleteRows(dataAccess, "sys_spparams", "ProcedureName", text3);
				}
			}
		}

		/// <summary>
		/// True only when GetColumns returns at least one column; any exception counts as false, so
		/// a missing table or a failed lookup makes the callers skip silently.
		/// </summary>
		private bool HasTable (EvdeFen.Sql.IDataAccess dataAccess, string tableName)
		{
			try {
				EvdeFen.Sql.ColumnInfo[] columns = dataAccess.GetColumns(null, null, tableName);
				return columns != null && columns.Length > 0;
			} catch (System.Exception) {
			}
			return false;
		}

		/// <summary>
		/// Deletes rows from an existing cache table, with an optional filter on one column.
		/// Failures are logged at level 1 and swallowed, success is logged at level 3, and the
		/// result set is closed in every case.
		/// </summary>
		private void DeleteRows (EvdeFen.Sql.IDataAccess dataAccess, string tableName, string columnName, string value)
		{
			bool flag = !this.HasTable(dataAccess, tableName);
			if (!flag) {
				EvdeFen.Sql.IResultSet resultSet = null;
				TextBuilder sql = new TextBuilder();
				try {
					EvdeFen.Sql.QueryParameterCollection queryParameterCollection = new EvdeFen.Sql.QueryParameterCollection();
					sql.uS("DELETE FROM [").uS(tableName).uS("]");
					flag = (Utilities.IsNullOrEmpty(columnName) || Utilities.IsNullOrEmpty(value));
					if (!flag) {
						// The value is bound as parameter p1, not spliced into the SQL. Example:
						// ("sys_tablecolumns", "TableName", "Orders") gives DELETE FROM
						// [sys_tablecolumns] WHERE [TableName] = @p1 with p1 = "Orders". An empty
						// column or value leaves out the WHERE clause and deletes every row.
						sql.uS(" WHERE ").uS("[").uS(columnName).uS("] = @p1");
						queryParameterCollection.Add(new EvdeFen.Sql.QueryParameter("p1", 16, value));
					}
					resultSet= dataAccess.ExecuteQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sql.ToString()), 1), queryParameterCollection, 0);
					flag = (this.logger != null);
					if (flag) {
						this.logger.Log(3, "", "[Connection: {0}]\tCleared the cache table '{1}.'", new string[]
						{
							this.connection.GetConnectionId(),
							tableName
						});
					}
				} catch (System.Exception ex) {
					flag = (this.logger != null);
					if (flag) {
						this.logger.Log(1, "", "[Connection: {0}]\tUnable to delete rows from the cache table '{1}'. Query:'{2}', Error: '{3}'", new string[]
						{
							this.connection.GetConnectionId(),
							tableName,
							sql.ToString(),
							Utilities.GetExceptionMessage(ex)
						});
					}
				} finally {
					flag = (resultSet != null);
					if (flag) {
						try {
							resultSet.Close();
						} catch (System.Exception)
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops an existing cache table. It follows the same steps as DeleteRows: check with
		/// HasTable, run the query, log success or failure, and close the result set.
		/// </summary>
		private void DropTable (EvdeFen.Sql.IDataAccess dataAccess, string tableName)
		{
			bool flag = !this.HasTable(dataAccess, tableName);
			if (!flag) {
				EvdeFen.Sql.IResultSet resultSet = null;
				TextBuilder sql = new TextBuilder();
				try {
					EvdeFen.Sql.QueryParameterCollection queryParameterCollection = new EvdeFen.Sql.QueryParameterCollection();
					// IF EXISTS adds a guard against the table disappearing between the HasTable
					// check and this query.
					sql.uS("DROP TABLE IF EXISTS [").uS(tableName).uS("]");
					resultSet= dataAccess.ExecuteQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sql.ToString()), 1), queryParameterCollection, 0);
					flag = (this.logger != null);
					if (flag) {
						this.logger.Log(3, "", "[Connection: {0}]\tDropped the cache table '{1}'.", new string[]
						{
							this.connection.GetConnectionId(),
							tableName
						});
					}
				} catch (System.Exception ex) {
					flag = (this.logger != null);
					if (flag) {
						this.logger.Log(1, "", "[Connection: {0}]\tUnable to drop the cache table '{1}'. Query:'{2}', Error: '{3}'", new string[]
						{
							this.connection.GetConnectionId(),
							tableName,
							sql.ToString(),
							Utilities.GetExceptionMessage(ex)
						});
					}
				} finally {
					flag = (resultSet != null);
					if (flag) {
						try {
							resultSet.Close();
						} catch (System.Exception)
						{
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Base collection that keeps items in a list, with a lazily built index from upper-cased key
	/// to list position. Subclasses supply the key, the ordering and the error messages. Filter,
	/// KeepMatching, AddFrom and AddRange reset the index after they change the list, so the next
	/// name lookup rebuilds it.
	/// </summary>
	internal abstract class ItemCollection<TItem>
	{
		protected internal ItemList<TItem> Items;

		/// <summary>
		/// Null means not built yet; BuildIndex fills it on the first name lookup.
		/// </summary>
		private TypedHashtable<string, int> nameIndex;

		public abstract int Compare (TItem first, TItem second);

		protected internal abstract string GetKey (TItem item);

		/// <summary>
		/// Copies the array into a new list, so later changes to the array do not affect the
		/// collection; a null array throws.
		/// </summary>
		protected internal ItemCollection (TItem[] items)
		{
			this.Items = new ItemList<TItem>();
			TItem[] array = items;
			for (int i = 0; i < array.Length; i++) {
				TItem item = array[i];
				this.Items.Add(item);
			}
		}

		public int GetCount ()
		{
			return this.Items.CountItems();
		}

		public void Sort ()
		{
			// The order comes from the subclass's Compare.
			this.Items.Sort (new System.Comparison<TItem>(this.Compare));
		}

		/// <summary>
		/// Keeps only items that match every pattern: the inner loop stops at the first pattern
		/// that fails. A null or empty pattern list leaves the collection unchanged.
		/// </summary>
		public void Filter (ItemList<LikePattern> patterns)
		{
			bool flag = patterns == null || patterns.CountItems() <= 0;
			if (!flag) {
				ItemList<TItem> kept = new ItemList<TItem>();
				SourceEnumerator<TItem> enumerator = this.Items.GetTypedEnumerator();
				try {
					while (enumerator.MoveNext())
					{
						TItem current = enumerator.Current;
						bool matchesAll = true;
						SourceEnumerator<LikePattern> patternEnumerator = patterns.GetTypedEnumerator();
						try {
							while (patternEnumerator.MoveNext())
							{
								LikePattern current2 = patternEnumerator.Current;
								flag = !this.MatchesFilter(current, current2.kind, current2.pattern, current2.escapeChar);
								if (flag)
								{
									matchesAll = false;
									break;
								}
							}
						} finally {
							flag = patternEnumerator != null;
							if (flag) {
								((System.IDisposable)patternEnumerator).Dispose();
							}
						}
						flag = matchesAll;
						if (flag) {
							kept.Add(current);
						}
					}
				} finally {
					flag = enumerator != null;
					if (flag) {
						((System.IDisposable)enumerator).Dispose();
					}
				}
				// The list is replaced and the index reset only when items were removed; if every
				// item matched, the same list object stays.
				flag = kept.CountItems() != this.Items.CountItems();
				if (flag) {
					this.Items = kept;
					this.InvalidateIndex();
				}
			}
		}

		public void Keep (int matchKind, string pattern)
		{
			this.KeepMatching(matchKind, pattern, null);
		}

		/// <summary>
		/// Keeps items that match a single pattern; a null pattern is treated as empty, and a null
		/// fieldName makes the match use each item's key.
		/// </summary>
		public void KeepMatching (int matchKind, string pattern, string fieldName)
		{
			bool flag = pattern == null;
			if (flag) {
				pattern = "";
			}
			ItemList<TItem> kept = new ItemList<TItem>();
			SourceEnumerator<TItem> enumerator = this.Items.GetTypedEnumerator();
			try {
				while (enumerator.MoveNext())
				{
					TItem current = enumerator.Current;
					flag = this.MatchesFilter(current, matchKind, pattern, fieldName);
					if (flag)
					{
						kept.Add(current);
					}
				}
			} finally {
				flag = enumerator != null;
				if (flag) {
					((System.IDisposable)enumerator).Dispose();
				}
			}
			flag = kept.CountItems() != this.Items.CountItems();
			if (flag) {
				this.Items = kept;
				this.InvalidateIndex();
			}
		}

		public void AddAll (ItemCollection<TItem> other)
		{
			this.AddFrom(other, null);
		}

		/// <summary>
		/// With a name, adds the item of that name from other only if this collection has no item
		/// by that name; a name missing from other throws through other's ThrowKeyNotFound. Without
		/// a name, appends all of other's items, duplicates included.
		/// </summary>
		public void AddFrom (ItemCollection<TItem> other, string name)
		{
			bool flag = name != null;
			if (flag) {
				flag = !this.ContainsName(name);
				if (flag) {
					this.Items.Add (other.GetByName (name));
					this.nameIndex = null;
				}
			} else {
				this.Items.AddRange (other.Items);
				this.nameIndex = null;
			}
		}

		/// <summary>
		/// A null or empty array adds nothing, but the index is reset anyway.
		/// </summary>
		public void AddRange (TItem[] items)
		{
			if (items != null && items.Length > 0) {
				TItem[] array = items;
				for (int i = 0; i < array.Length; i++) {
					TItem item = array[i];
					this.Items.Add(item);
				}
			}
			this.nameIndex = null;
		}

		public void Append (TItem item)
		{
			this.Items.Add(item);
		}

		public void RemoveItem (TItem item)
		{
			this.Items.Remove(item);
		}

		/// <summary>
		/// The four ExtraInfo members throw here; ColumnInfoCollection overrides all of them.
		/// </summary>
		public virtual string GetExtraInfo3 (int index, string name)
		{
			throw ErrorFactory.O("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
		}

		public virtual string GetExtraInfo2 (string key, string name)
		{
			throw ErrorFactory.O("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
		}

		public virtual string[] ListExtraInfoNames3 (int index, string name)
		{
			throw ErrorFactory.O("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
		}

		public virtual string[] ListExtraInfoNames2 (string key)
		{
			throw ErrorFactory.O("ColumnCollection", "ExtraInfo is not implemented on ColumnCollection");
		}

		/// <summary>
		/// A null name becomes the empty key, which BuildIndex never stores, so null or empty names
		/// give false; any exception also gives false.
		/// </summary>
		public bool ContainsName (string name)
		{
			bool result;
			try {
				this.BuildIndex();
				string key = (name == null) ? "" : name.ToUpper();
				result = this.nameIndex.ContainsKey(key);
			} catch (System.Exception) {
				result = false;
			}
			return result;
		}

		public void InvalidateIndex ()
		{
			this.nameIndex = null;
		}

		public bool IsEmpty ()
		{
			return this.Items == null || this.Items.CountItems() <= 0;
		}

		/// <summary>
		/// Valid indexes run from 0 to count minus 1; anything else goes to ThrowIndexOutOfRange,
		/// and the default value is returned only if an override of it returns without throwing.
		/// </summary>
		public TItem GetItem (int index)
		{
			bool flag = index > -1 && index < this.Items.CountItems();
			TItem result;
			if (flag) {
				result = this.Items.GetItem(index);
			} else {
				this.ThrowIndexOutOfRange(index);
				result = default(TItem);
			}
			return result;
		}

		public void SetItem (int index, TItem item)
		{
			if (index > -1 && index < this.Items.CountItems()) {
				this.Items.SetItem(index, item);
			} else {
				this.ThrowIndexOutOfRange(index);
			}
		}

		public int IndexOf (TItem item)
		{
			return this.Items.IndexOf(item);
		}

		internal ItemList<TItem> GetList ()
		{
			return this.Items;
		}

		protected internal virtual void ThrowIndexOutOfRange (int index)
		{
			throw ErrorFactory.O("Collection", "The {0} {1} out of range", new object[]
			{
				"index",
				index
			});
		}

		protected internal virtual void ThrowKeyNotFound (string key)
		{
			throw ErrorFactory.O("Collection", "The key [{0}] does not exist.", new object[]
			{
				key
			});
		}

		/// <summary>
		/// The default returns null, so field-based matching in MatchesFilter fails for kinds 1 to
		/// 5 unless a subclass supplies values.
		/// </summary>
		protected internal virtual string GetValueByName (TItem item, string fieldName)
		{
			return null;
		}

		/// <summary>
		/// Lookup ignores case because the name and every stored key are upper-cased; a missing
		/// name goes to ThrowKeyNotFound.
		/// </summary>
		protected internal TItem GetByName (string name)
		{
			this.BuildIndex();
			string key = (name == null) ? "" : name.ToUpper();
			bool flag = this.nameIndex.ContainsKey(key);
			TItem result;
			if (flag) {
				int index = this.nameIndex.GetItem(key);
				result = this.Items.GetItem(index);
			} else {
				this.ThrowKeyNotFound(name);
				result = default(TItem);
			}
			return result;
		}

		/// <summary>
		/// Both names are lower-cased before comparing, so "Orders" and "ORDERS" compare as 0; a
		/// null first name sorts before a non-null second one, and two nulls compare equal.
		/// </summary>
		protected internal int CompareNames (string first, string second)
		{
			first = ((first == null) ? null : first.ToLower());
			second = ((second == null) ? null : second.ToLower());
			int result;
			bool flag = first != null;
			if (flag) {
				flag = (second == null);
				if (flag) {
					result = 0;
				} else {
					result = first.CompareTo(second);
				}
			} else {
				flag = (second == null);
				if (flag) {
					result = 0;
				} else {
					result = -1;
				}
			}
			return result;
		}

		/// <summary>
		/// Kind 0 matches everything. Kinds 1 to 6 test the value of fieldName when it is given,
		/// and the key otherwise: 1 uses StringSlicer.t (a null value fails); 2, 3 and 4 are
		/// starts-with, ends-with and contains checks; 5 is a wildcard match with the pattern as
		/// the first argument. Any other kind matches nothing.
		/// </summary>
		protected internal virtual bool MatchesFilter (TItem item, int matchKind, string pattern, string fieldName)
		{
			bool flag = 0 == matchKind;
			bool result;
			if (flag) {
				result = true;
			} else {
				flag = (1 == matchKind);
				if (flag) {
					string b = (fieldName != null) ? this.GetValueByName(item, fieldName) : this.GetKey(item);
					result = (b != null && StringSlicer.t(b, pattern));
				} else {
					flag = (2 == matchKind);
					if (flag) {
						string a = (fieldName != null) ? this.GetValueByName(item, fieldName) : this.GetKey(item);
						result = Utilities.StartsWithOption(a, pattern, true);
					} else {
						flag = (3 == matchKind);
						if (flag) {
							string a = (fieldName != null) ? this.GetValueByName(item, fieldName) : this.GetKey(item);
							result = Utilities.EndsWithOption(a, pattern, true);
						} else {
							flag = (4 == matchKind);
							if (flag) {
								string a = (fieldName != null) ? this.GetValueByName(item, fieldName) : this.GetKey(item);
								result = Utilities.ContainsOption(a, pattern, true);
							} else {
								flag = (5 == matchKind);
								if (flag) {
									string b = (fieldName != null) ? this.GetValueByName(item, fieldName) : this.GetKey(item);
									result = Utilities.MatchesWildcard(pattern, b);
								} else {
									flag = (6 == matchKind);
									if (flag) {
										string b = (fieldName != null) ? this.GetValueByName(item, fieldName) : this.GetKey(item);
										// Kind 6 is the exact negation of kind 1, so a null value
										// matches here.
										result = (b == null || !StringSlicer.t(b, pattern));
									} else {
										result = false;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the index only when it is null; items with a null or empty key are left out of
		/// it.
		/// </summary>
		private void BuildIndex ()
		{
			bool flag = this.nameIndex == null;
			if (flag) {
				this.nameIndex = new TypedHashtable<string, int>();
				int position = -1;
				SourceEnumerator<TItem> enumerator = this.Items.GetTypedEnumerator();
				try {
					while (enumerator.MoveNext())
					{
						TItem current = enumerator.Current;
						// The position advances for every item, even unindexed ones, so stored
						// positions always equal list indexes.
						position++;
						string text = this.GetKey(current);
						flag = !Utilities.IsNullOrEmpty(text);
						if (flag) {
							string key = text.ToUpper();
							this.nameIndex.SetItem(key, position);
						}
					}
				} finally {
					flag = enumerator != null;
					if (flag) {
						((System.IDisposable)enumerator).Dispose();
					}
				}
			}
		}
	}
	/// <summary>
	/// Column metadata keyed by column name. By-index accessors go through the base GetItem, so a
	/// bad index raises the column-specific SqlException defined below.
	/// </summary>
	internal class ColumnInfoCollection : ItemCollection<EvdeFen.Sql.ColumnInfo>
	{
		public ColumnInfoCollection (EvdeFen.Sql.ColumnInfo[] columns) : base(columns)
		{
		}

		public ColumnInfoCollection () : base(new EvdeFen.Sql.ColumnInfo[0])
		{
		}

		public EvdeFen.Sql.ColumnInfo GetColumn (int index)
		{
			return base.GetItem(index);
		}

		public EvdeFen.Sql.ColumnInfo RemoveItem (string name)
		{
			return this.GetByName(name);
		}

		public int GetOrdinal2 (int index)
		{
			return base.GetItem(index).GetOrdinal();
		}

		public int GetOrdinalByName (string name)
		{
			return this.GetByName(name).GetOrdinal();
		}

		/// <summary>
		/// This GetItem(int) returns the column's catalog name and hides the base method, which is
		/// why other members here call base.GetItem explicitly to get the ColumnInfo.
		/// </summary>
		public string GetItem (int index)
		{
			return base.GetItem(index).GetCatalogName();
		}

		public string GetSchemaName2 (int index)
		{
			return base.GetItem(index).GetSchemaName();
		}

		public string GetTableName2 (int index)
		{
			return base.GetItem(index).GetTableName();
		}

		public string GetColumnName2 (int index)
		{
			return base.GetItem(index).GetColumnName();
		}

		public string GetColumnNameByName (string name)
		{
			return this.GetByName(name).GetColumnName();
		}

		public string GetColumnAlias2 (int index)
		{
			return base.GetItem(index).GetColumnAlias();
		}

		public int GetDataType3 (int index)
		{
			return base.GetItem(index).GetDataType();
		}

		public int GetDataTypeByName (string name)
		{
			return this.GetByName(name).GetDataType();
		}

		public bool IsDbGenerated (int index)
		{
			return base.GetItem(index).GetIsDbGenerated();
		}

		public bool IsOwnedByDb (int index)
		{
			return base.GetItem(index).GetIsOwnedByDB();
		}

		public bool IsNullable (int index)
		{
			return base.GetItem(index).GetIsNullable();
		}

		public bool IsReadonly (int index)
		{
			return base.GetItem(index).GetIsReadonly();
		}

		public bool IsReadonlyByName (string name)
		{
			return this.GetByName(name).GetIsReadonly();
		}

		public bool IsKey (int index)
		{
			return base.GetItem(index).GetIsKey();
		}

		public bool IsKeyByName (string name)
		{
			return this.GetByName(name).GetIsKey();
		}

		public bool HasColumn (string columnName, string columnAlias)
		{
			return this.CompareNames(columnName, columnAlias) != null;
		}

		/// <summary>
		/// Field names are compared without regard to case; any other name, null included, falls
		/// back to the table name.
		/// </summary>
		protected internal override string GetValueByName (EvdeFen.Sql.ColumnInfo column, string fieldName)
		{
			bool flag = Utilities.EqualsIgnoreCase("CatalogName", fieldName);
			string result;
			if (flag) {
				result = column.GetCatalogName();
			} else {
				flag = Utilities.EqualsIgnoreCase("SchemaName", fieldName);
				if (flag) {
					result = column.GetSchemaName();
				} else {
					flag = Utilities.EqualsIgnoreCase("TableName", fieldName);
					if (flag) {
						result = column.GetTableName();
					} else {
						flag = Utilities.EqualsIgnoreCase("ColumnName", fieldName);
						if (flag) {
							result = column.GetColumnName();
						} else {
							result = column.GetTableName();
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Finds the column through FindOrdinal and returns it, or null when nothing matches or
		/// GetItem throws a DetailedException.
		/// </summary>
		public EvdeFen.Sql.ColumnInfo CompareNames (string columnName, string columnAlias)
		{
			int ordinal = this.FindOrdinal(columnName, columnAlias);
			EvdeFen.Sql.ColumnInfo result;
			try {
				result = ((ordinal > -1) ? base.GetItem(ordinal) : null);
			} catch (DetailedException) {
				result = null;
			}
			return result;
		}

		public int FindOrdinal (string columnName, string columnAlias)
		{
			return this.FindOrdinalIn((string)null, columnName, columnAlias);
		}

		/// <summary>
		/// Returns the index of the first column that matches, or -1 when none does or when any
		/// exception occurs. A non-empty tableAlias first restricts the search to columns with that
		/// table alias.
		/// </summary>
		public int FindOrdinalIn (string tableAlias, string columnName, string columnAlias)
		{
			try {
				// The search uses the alias when one is given and StringSlicer.t(columnAlias,
				// columnName) is false; otherwise it uses the column name, and a null name matches
				// nothing.
				bool matchByAlias = !Utilities.IsNullOrEmpty(columnAlias) && !StringSlicer.t(columnAlias, columnName);
				for (int i = 0; i < this.GetCount(); i++) {
					EvdeFen.Sql.ColumnInfo column = base.GetItem(i);
					bool flag = !Utilities.IsNullOrEmpty(tableAlias);
					if (flag)
					{
						flag = !StringSlicer.t(tableAlias, column.GetTableAlias());
						if (flag)
						{
							continue;
						}
					}
					if (matchByAlias)
					{
						flag = !StringSlicer.t(columnAlias, column.GetColumnAlias());
						if (!flag)
						{
							return i;
						}
						continue;
					}
					else
					{
						flag = (columnName != null && StringSlicer.t(columnName, column.GetColumnName()));
						if (!flag)
						{
							continue;
						}
						return i;
					}
				}
			} catch (System.Exception)
			{
			}
			return -1;
		}

		public EvdeFen.Sql.ColumnInfo[] IsEmpty ()
		{
			return this.Items.ToArray();
		}

		/// <summary>
		/// Builds a new collection; this one is not changed. A pseudo column (extra info
		/// IsPseudoColumn parsed as true) is kept only when its table's rules require it, and
		/// hidden columns are kept only when includeHidden is true. Any failure is rethrown as a
		/// ConnectionException.
		/// </summary>
		public ColumnInfoCollection FilterColumns (string defaultTable, bool includeHidden, string pseudoColumns)
		{
			bool flag = defaultTable == null;
			if (flag) {
				defaultTable = "";
			}
			ItemList<EvdeFen.Sql.ColumnInfo> columns = new ItemList<EvdeFen.Sql.ColumnInfo>();
			try {
				TypedHashtable<string, ItemList<PseudoColumnRule>> rulesByTable = new TypedHashtable<string, ItemList<PseudoColumnRule>>();
				SourceEnumerator<EvdeFen.Sql.ColumnInfo> enumerator = this.Items.GetTypedEnumerator();
				try {
					while (enumerator.MoveNext())
					{
						EvdeFen.Sql.ColumnInfo current = enumerator.Current;
						flag = Utilities.ParseBoolStrict(current.GetExtraInfo("IsPseudoColumn"), false);
						if (flag)
						{
							string text = (current.GetTableName() == null) ? defaultTable : current.GetTableName();
							// Rules are computed once per upper-cased table name and reused, and a
							// column with no table name uses defaultTable (null becomes "").
							// Example: columns from "orders" and "ORDERS" share one
							// FilterPseudoColumns call.
							flag = rulesByTable.ContainsKey(text.ToUpper());
							ItemList<PseudoColumnRule> rules;
							if (flag)
							{
								rules = rulesByTable.GetItem(text.ToUpper());
							}
							else
							{
								rules = SqlMetadataHelper.FilterPseudoColumns(pseudoColumns, text);
								rulesByTable.SetItem(text.ToUpper(), rules);
							}
							flag = SqlMetadataHelper.ContainsRequiredPseudoColumn(rules, current.GetColumnName());
							if (!flag)
							{
								continue;
							}
						}
						// Runs for ordinary columns and for pseudo columns that passed the rule
						// check.
						flag = includeHidden || !current.GetIsHidden();
						if (!flag)
						{
							continue;
						}
						else
						{
							columns.Add(current);
						}
					}
				} finally {
					flag = enumerator != null;
					if (flag) {
						((System.IDisposable)enumerator).Dispose();
					}
				}
			} catch (System.Exception ex) {
				throw new DetailedException("ConnectionException", ExceptionFormatter.L(ex), ex);
			}
			return new ColumnInfoCollection(columns.ToArrayOf(typeof(EvdeFen.Sql.ColumnInfo)));
		}

		public override string GetExtraInfo3 (int index, string name)
		{
			return base.GetItem(index).GetExtraInfo(name);
		}

		public override string GetExtraInfo2 (string key, string name)
		{
			return this.GetByName(key).GetExtraInfo(name);
		}

		public override string[] ListExtraInfoNames3 (int index, string name)
		{
			return base.GetItem(index).ListExtraInfoNames();
		}

		public override string[] ListExtraInfoNames2 (string key)
		{
			return this.GetByName(key).ListExtraInfoNames();
		}

		/// <summary>
		/// Orders by catalog, then schema, then table, then column name, each compared with
		/// CompareNames and without regard to case; if either column is null the result is 0.
		/// </summary>
		public override int Compare (EvdeFen.Sql.ColumnInfo first, EvdeFen.Sql.ColumnInfo second)
		{
			bool flag = first != null && second != null;
			int result;
			if (flag) {
				int comparison = base.CompareNames(first.GetCatalogName(), second.GetCatalogName());
				flag = (comparison != 0);
				if (flag) {
					result = comparison;
				} else {
					comparison = base.CompareNames(first.GetSchemaName(), second.GetSchemaName());
					flag = (comparison != 0);
					if (flag) {
						result = comparison;
					} else {
						comparison = base.CompareNames(first.GetTableName(), second.GetTableName());
						flag = (comparison != 0);
						if (flag) {
							result = comparison;
						} else {
							result = base.CompareNames(first.GetColumnName(), second.GetColumnName());
						}
					}
				}
			} else {
				result = 0;
			}
			return result;
		}

		protected internal override string GetKey (EvdeFen.Sql.ColumnInfo column)
		{
			return column.GetColumnName();
		}

		/// <summary>
		/// When the collection has columns, the message names the table of the first column, for
		/// example index 7 on a set from "Orders" reports table 'Orders'.
		/// </summary>
		protected internal override void ThrowIndexOutOfRange (int index)
		{
			if (this.GetCount() > 0) {
				throw new DetailedException("SqlException", ErrorFactory.Q("Invalid column index [{0}] for table '{1}'.", new object[]
				{
					index,
					this.GetTableName2(0)
				}));
			}
			throw new DetailedException("SqlException", ErrorFactory.Q("Invalid column index [{0}]", new object[]
			{
				index
			}));
		}

		protected internal override void ThrowKeyNotFound (string key)
		{
			bool flag = this.GetCount() > 0;
			if (flag) {
				throw new DetailedException("SqlException", ErrorFactory.Q("Invalid column name '{0}' for table '{1}'.", new object[]
				{
					key,
					this.GetTableName2(0)
				}));
			}
			throw new DetailedException("SqlException", ErrorFactory.Q("Invalid column name '{0}'.", new object[]
			{
				key
			}));
		}

		/// <summary>
		/// Kind 1001 keeps visible columns. Kind 1002 keeps columns that are not pseudo columns,
		/// and a parse error counts as no match. All other kinds use the base matching.
		/// </summary>
		protected internal override bool MatchesFilter (EvdeFen.Sql.ColumnInfo column, int matchKind, string pattern, string fieldName)
		{
			bool result;
			if (matchKind == 1001) {
				result = (false == column.GetIsHidden());
			} else {
				if (matchKind == 1002) {
					try {
						result = (false == Utilities.ParseBoolStrict(column.GetExtraInfo("IsPseudoColumn"), false));
						return result;
					} catch (System.Exception)
					{
						result = false;
						return result;
					}
				}
				result = base.MatchesFilter(column, matchKind, pattern, fieldName);
			}
			return result;
		}
	}
	/// <summary>
	/// Holds three public strings and has no behavior.
	/// </summary>
	internal class ColumnNames
	{
		public string Primary;

		public string Secondary;

		public string Tertiary;
	}
}
