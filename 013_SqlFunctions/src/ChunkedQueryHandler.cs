/*
 * Runs a SELECT or passthrough SQL and delivers its rows either as parallel chunk jobs or page by
 * page across repeated calls. ExecuteQuery picks the mode. When parallellevel is above 1, the
 * first call schedules one job per result chunk, and each job call, marked by a chunkurl metadata
 * value, runs ChunkDownloader. Otherwise rows are read through a cursor kept in the statestore
 * registry under an iterator key, and a later call with rows@next resumes it. Schema rows reaching
 * Visit build columnIndexes, which data rows use as their column table and which is saved in
 * trunkinfo for resumed calls.
 */
using EvdeFen.Sql;
using System;
using System.Collections;
using System.Linq;
using System.IO.Compression;

namespace SqlFunctions {
	internal class ChunkedQueryHandler : SnowflakeRequestHandler, IQueryBuilder, IRowVisitor {
		public void Visit(ResultRow row) {
			// Only rows whose @isschema value parses strictly as true are treated as schema rows;
			// they are rewritten and emitted as metadata, not data.
			if (Utilities.ParseBoolStrict(row.GetValueByName("@isschema"), false)){
				this.EmitSchemaRow(row);
				return;
			}

			ObjectList values = (ObjectList)row.GetList();
			if (values.GetCount() != this.columnIndexes.GetCount()) {
				values.Truncate(this.columnIndexes.GetCount() > values.GetCount() ? this.columnIndexes.GetCount() : values.GetCount());
			}
			ResultRow item = Context.GetInputItem();
			item.SetReadOnly(true);
			item.SetList(values);
			// The column map is attached instead of the incoming row's table, so values are found
			// by the lowercase keys built in EmitSchemaRow.
			item.SetTable(this.columnIndexes);

			Context.CountRows();
		}

		public string GetName() {
			string name = null;
			return name;
		}

		/// <summary>
		/// This is the same single retry after a fresh sign-in used by the other handlers. The
		/// retry reruns ExecuteQuery, including the mode choice.
		/// </summary>
		public void Build(ISchemaEditor editor) {
			base.Initialize(editor);
			try {

				this.Authenticate();
				this.ExecuteQuery();
			} catch (FilterRule ex) {
				throw ex;
			} catch (DetailedException rothrow) {
				string errorCode = rothrow.GetContext();
				if (base.IsRetryableError(errorCode)) {
					this.ClearSession();
					this.Authenticate();
					this.ExecuteQuery();
				} else {
					throw rothrow;
				}
			} catch (System.Exception nex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(nex));
			}
		}

		private void ExecuteQuery() {
			// A missing or non-numeric parallellevel counts as 0 and selects the sequential path.
			// With 4 and no chunkurl, chunk jobs are scheduled; with 4 and a chunkurl, that one
			// chunk is downloaded.
			int parallelLevel = Utilities.ParseIntOrDefault(this.Parameters.GetValueByName("parallellevel"), 0);
			if (parallelLevel > 1) {
				if (Utilities.IsNullOrEmpty(this.Context.GetMetadataValue("chunkurl"))) {
					this.ScheduleChunks();
					return;
				} else {
					this.Context.Execute(new ChunkDownloader());
					return;
				}
			} else {
				this.ExecuteSequential();
			}
		}

		private void ExecuteSequential() {
			try {
				string nextRows = this.Parameters.GetValueByName("rows@next");
				// An empty rows@next marks the first page, the only time the SQL is prepared. A
				// resumed call goes straight to the stored cursor.
				if (Utilities.IsNullOrEmpty(nextRows)) {
					this.PrepareJoinAliases();

					if (this.QueryPassthrough) {
						if (this.Parser.GetStatement() == null) {
							this.Parameters.AddPair("sqltext", SnowflakeRequestHandler.EscapeString(this.Parser.GetOriginal()));
						} else {
							SqlBuilder builder = SqlBuilder.CreateBuilder(new SnowflakeDialect());
							builder.SetBuildOptions(ProviderConfiguration.RebuildSettings);
							this.Parameters.AddPair("sqltext", Utilities.EscapeJson(builder.Build(this.Parser.GetStatement()), false));
						}
					} else {
						// The table columns are fetched first because CoveringColumnModifier needs
						// them to find key columns. The modifier runs before the build so its
						// changes reach sqltext.
						this.tableColumns = this.Connection.s(this.Parser.GetStatement());

						CoveringColumnModifier modifier = new CoveringColumnModifier(this.Parser.GetSelect(), this.tableColumns);
						modifier.Modify(this.Parser);
						this.keyColumns = modifier.GetRenamedColumns();

						SqlBuilder builder = SqlBuilder.CreateBuilder(new SnowflakeDialect());
						builder.SetBuildOptions(ProviderConfiguration.RebuildSettings);
						this.Parameters.AddPair("sqltext", Utilities.EscapeJson(builder.Build(this.Parser.GetStatement()), false));

						SqlCollection<SqlValueExpression> parameterList = this.Parser.GetStatement().GetParameterList();
						if (parameterList != null && parameterList.Size() > 0) {
							this.BindParameters(Parameters, parameterList, this.tableColumns);
						}
					}
				}

				// A stored cursor means this is a follow-up page, and rowOffset restarts from
				// rows@next. When MoveNext succeeds, cursorAdvanced stops ReadBufferedRows from
				// advancing again. An exhausted cursor is reset and nothing is read.
				cursor = this.FindActiveCursor();
				if (cursor != null){
					this.rowOffset = Utilities.ParseIntOrDefault(nextRows, 0);
					long startTime = SystemUtil.GetUnixTimeMilliseconds();
					if (cursor.MoveNext()){
						this.cursorAdvanced = true;
						this.ReadBufferedRows(startTime);
					}else{
						this.ResetCursor();
					}
					return;
				}

				// With no stored cursor, the query runs and Visit fills columnIndexes from its
				// schema rows. The map is then saved in trunkinfo, because a resumed call receives
				// no schema rows of its own.
				this.Context.CallWithOptions(new AsyncQueryCommand(), this.Parameters, this);

				ConnectionRegistry registry = (ConnectionRegistry)this.Context.GetContextObject("statestore");

				if (registry.GetSession("trunkinfo") != null) {
					QueryContext trunkInfo = (QueryContext)registry.GetSession("trunkinfo");
					trunkInfo.SetSession(this.columnIndexes);
				}

				ChunkCollection chunks = (ChunkCollection)registry.GetSession("chunknodes");
				if (chunks != null && !chunks.IsEmpty()) {

					// Each chunk URL is added under chunkurl at its own index, so one item carries
					// the whole list to the PagedDownloader cursor. The cursor is registered under
					// the iterator key before the first read, so the next call finds it.
					ResultRow chunkItem = this.Context.CreateReadOnlyItem();
					Utilities.CopyItems(this.Parameters, chunkItem, false);

					TypedList<ChunkInfo> chunkList = chunks.GetChunks();
					for (int i = 0; i < chunkList.GetCount(); i++) {
						chunkItem.AddPairAt("chunkurl", chunkList.GetElement(i).Url, i);
					}
					cursor = this.Context.CreateCursor(new PagedDownloader(), chunkItem);
					cursor.SetLength(1);
					// SetOffset receives the Timeout parameter, or 60 when it is absent or not a
					// number.
					cursor.SetOffset(Utilities.ParseIntOrDefault(this.Parameters.GetValueByName("Timeout"), 60));

					ConnectionSlot slot = new ConnectionSlot();
					slot.ActiveConnection = cursor;
					registry.SetSession(DataHelper.BuildIteratorKey(this.Context, this.Parameters), slot);

					// cursorAdvanced is false here, so ReadBufferedRows advances the cursor itself
					// and reads nothing if it cannot.
					this.ReadBufferedRows(SystemUtil.GetUnixTimeMilliseconds());
				}
			} catch (DetailedException ex) {
				throw ex;
			} catch (System.Exception nex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(nex));
			}
		}

		private void ScheduleChunks() {
			try {
				// The SQL is prepared as on the first sequential page, but without checking
				// rows@next.
				this.PrepareJoinAliases();

				if (this.QueryPassthrough) {
					if (this.Parser.GetStatement() == null) {
						this.Parameters.AddPair("sqltext", SnowflakeRequestHandler.EscapeString(this.Parser.GetOriginal()));
					} else {
						SqlBuilder builder = SqlBuilder.CreateBuilder(new SnowflakeDialect());
						builder.SetBuildOptions(ProviderConfiguration.RebuildSettings);
						this.Parameters.AddPair("sqltext", Utilities.EscapeJson(builder.Build(this.Parser.GetStatement()), false));
					}
				} else {
					this.tableColumns = this.Connection.s(this.Parser.GetStatement());

					CoveringColumnModifier modifier = new CoveringColumnModifier(this.Parser.GetSelect(), this.tableColumns);
					modifier.Modify(this.Parser);
					this.keyColumns = modifier.GetRenamedColumns();

					SqlBuilder builder = SqlBuilder.CreateBuilder(new SnowflakeDialect());
					builder.SetBuildOptions(ProviderConfiguration.RebuildSettings);
					this.Parameters.AddPair("sqltext", Utilities.EscapeJson(builder.Build(this.Parser.GetStatement()), false));

					SqlCollection<SqlValueExpression> parameterList = this.Parser.GetStatement().GetParameterList();
					if (parameterList != null && parameterList.Size() > 0) {
						this.BindParameters(Parameters, parameterList, this.tableColumns);
					}
				}
			} catch (DetailedException ex) {
				throw ex;
			} catch (System.Exception nex) {
				throw new DetailedException("CoreException", Utilities.GetExceptionMessage(nex));
			}

			// This call runs outside the try, so its failures reach Build unwrapped.
			this.Context.CallWithOptions(new AsyncQueryCommand(), this.Parameters, this);
			ConnectionRegistry registry = (ConnectionRegistry)this.Context.GetContextObject("statestore");

			if (registry.GetSession("trunkinfo") != null) {
				this.chunkContext = (QueryContext)registry.GetSession("trunkinfo");
				this.chunkContext.SetSession(this.columnIndexes);
			}

			this.chunkCollection = (ChunkCollection)registry.GetSession("chunknodes");
			PageProviderBase provider = (PageProviderBase)this.Context.GetContextObject("pageprovider");

			if (this.chunkCollection != null) {
				TypedList<ChunkInfo> chunkList = this.chunkCollection.GetChunks();
				int pageSize = Utilities.ParseIntOrDefault(this.Connection.GetConnectionProperty("PageSize"), 5000);

				int pageIndex = 0;
				for (int i = 0; i < chunkList.GetCount(); i++) {
					ChunkInfo chunk = chunkList.GetElement(i);
					ResultRow chunkItem = RecordFactory.CreateEmpty();
					Utilities.CopyItems(this.Parameters, chunkItem, false);

					chunkItem.AddPair("chunkurl", chunk.Url);
					chunkItem.AddPair("chunkindex", Utilities.IntToString(chunk.Index));
					chunkItem.AddPair("rowcount", Utilities.IntToString(chunk.Size));
					chunkItem.AddPair("pageindex", Utilities.IntToString(pageIndex));
					chunkItem.AddPair("chunksize", Utilities.IntToString(chunk.Count));
					RetryingExecutor job = new RetryingExecutor(Utilities.IntToString(chunk.Index), chunkItem);
					((ParallelPageProvider)provider).AddJob(job);

					// Each chunk reserves Size / pageSize + 1 pages, using integer division. With
					// the default PageSize of 5000 and chunks of 12000 and 3000 rows, pageindex is
					// 0 and then 3, and a third chunk would start at 4.
					pageIndex += chunk.Size / pageSize + 1;
				}
			}
		}

		/// <summary>
		/// Gets or creates the shared RowBuffer, sized by PageBufferSize (default 50) and stored
		/// under rowbuffer. It then looks up the slot for this iterator key. When a slot exists,
		/// columnIndexes is restored from trunkinfo, which the call that created the slot stored.
		/// Null means no read is in progress.
		/// </summary>
		private ICommandHandle FindActiveCursor() {
			ConnectionRegistry registry = (ConnectionRegistry)this.Context.GetContextObject("statestore");

			this.rowBuffer = (RowBuffer)registry.GetSession("rowbuffer");
			if (this.rowBuffer == null) {
				int bufferSize = Utilities.ParseIntOrDefault(this.Parameters.GetValueByName("PageBufferSize"), 50);
				this.rowBuffer = new RowBuffer(bufferSize, this.Connection);
				registry.SetSession("rowbuffer", this.rowBuffer);
			}

			string key = DataHelper.BuildIteratorKey(this.Context, this.Parameters);
			ConnectionSlot slot = (ConnectionSlot)registry.GetSession(key);
			if (slot != null) {
				QueryContext trunkInfo = (QueryContext)registry.GetSession("trunkinfo");
				this.columnIndexes = trunkInfo.GetSession();

				return slot.ActiveConnection;
			} else {
				return null;
			}
		}

		private void ResetCursor() {
			this.cursor.Reset();
		}

		private void ReadBufferedRows(long startTime) {
			// Returns without reading when the cursor was not already advanced and cannot move
			// further.
			if (!this.cursorAdvanced && !this.cursor.MoveNext()) {
				return;
			}
			this.cursorAdvanced = false;
			this.cursor.GetCurrent();

			IRowSource rows = this.rowBuffer.f();

			TextBuilder message = new TextBuilder();
			// Logged at level 5 with the row count and the milliseconds since startTime.
			message.uS("[Reading] ").uS(rows.W()).uS("(rows) ").uS(SystemUtil.GetUnixTimeMilliseconds() - startTime).uS(" (ms)");
			ConnectionLogger.WriteConnectionLog(this.Connection, 5, message.ToString());

			RequestContext requestContext = ((OperationCall)this.Context).GetContext();

			// Each row is paired with columnIndexes and passed to the top callback, and rowOffset
			// moves forward once per row.
			for (int i = 0; i < rows.W(); i++) {

				ObjectList values = rows.e(i);
				IndexedAttributes attributes = new IndexedAttributes(false, this.columnIndexes, values, null);
				MirorelItem item = new MirorelItem(null, attributes);

				requestContext.CallTopCallback(item);
				this.rowOffset++;
			}
			this.rowBuffer.A().O(rows);
			ISession session = (ISession)this.Context.GetContextObject("statestore");
			PageTokenList tokens = (PageTokenList)session.GetSession("tokenlist");
			if (tokens == null) {
				tokens = new PageTokenList();
				session.SetSession("tokenlist", tokens);
			}
			// rowOffset after the batch becomes the next page token; resuming at 100 and reading
			// 50 rows adds the token 150.
			tokens.AddToken(this.rowOffset.ToString());
		}

		private void PrepareJoinAliases() {
			// Runs only for a parsed join query. Otherwise isJoinQuery stays false and aliasMap
			// stays null, which the null check in EmitSchemaRow handles.
			if (this.Parser.GetStatement() == null) {
				return;
			}
			SqlQueryStatement select = this.Parser.GetSelect();
			if (select.IsJoinQuery()) {
				this.isJoinQuery = true;
				this.tableAliases = new TypedHashtable<string, string>();

				SqlSelectStatement selectStatement = (SqlSelectStatement)select;
				SqlCollection<SqlTable> tables = selectStatement.GetTables();
				SqlCollection<SqlJoin> joins = selectStatement.GetJoins();

				// FROM tables map their lowercase alias to the alias, and joined tables map their
				// lowercase alias to the table name. JoinAliasModifier rewrites only columns whose
				// table alias is a key here.
				for (int i = 0; i < tables.Size(); i++) {
					SqlTable table = tables.Get(i);
					this.tableAliases.SetItem(table.GetAlias().ToLower(), table.GetAlias());
				}
				for (int j = 0; j < joins.Size(); j++) {
					SqlTable table = joins.Get(j).GetTable();
					this.tableAliases.SetItem(table.GetAlias().ToLower(), table.GetName());
				}
				JoinAliasModifier modifier = new JoinAliasModifier(this.tableAliases);
				modifier.Modify(this.Parser);
				this.aliasMap = modifier.GetAliasMap();
			}
		}

		private void EmitSchemaRow(ResultRow row) {
			string tableName = row.GetValueByName("TableName");
			string columnName = row.GetValueByName("ColumnName");

			if (this.columnIndexes == null) {
				this.columnIndexes = new PropertyMap();
			}

			string key = null;

			// In a join, a column renamed by JoinAliasModifier is keyed by its recorded form, so
			// oid is keyed by o.id. Any other column uses resolved table alias plus resolved
			// column alias. Outside a join the key is the lowercase column name. A known key keeps
			// its ordinal.
			if (this.isJoinQuery) {
				if (this.aliasMap.ContainsKey(columnName.ToLower())) {
					key = this.aliasMap.GetItem(columnName.ToLower());
				} else {
					key = this.ResolveTableAlias(tableName) + "." + this.ResolveColumnAlias(tableName, columnName);
				}
				if (!this.columnIndexes.ContainsKey(key.ToLower())) {
					this.columnIndexes.ReplaceValue(key.ToLower(), this.columnIndexes.GetCount());
				}
			} else {
				key = columnName.ToLower();
				if (!this.columnIndexes.ContainsKey(key)) {
					this.columnIndexes.ReplaceValue(key, this.columnIndexes.GetCount());
				}
			}

			ResultRow item = this.Context.GetInputItem();
			item.SetReadOnly(true);
			item.SetTable(row.GetTable());

			Hashtable columnTable = row.GetTable();
			ObjectList values = (ObjectList)row.GetList().Clone();
			// The emitted schema row shows the pre-rename names. The mapping o.id writes o as
			// table name and id as column name; a one-part mapping changes the column name only.
			if (this.aliasMap != null && this.aliasMap.ContainsKey(columnName.ToLower())) {
				string[] parts = Utilities.SplitString(this.aliasMap.GetItem(columnName.ToLower()), ".");
				if (parts.Length == 2) {
					int index = (int)columnTable["tablename"];
					values.SetAt(index, parts[0]);
					index = (int)columnTable["columnname"];
					values.SetAt(index, parts[1]);
				} else if (parts.Length == 1) {
					int index = (int)columnTable["columnname"];
					values.SetAt(index, parts[0]);
				}
			}
			// Outside a join with no table name, the select's main table alias is filled in.
			// Otherwise names not starting with SYS$ are replaced by the query's aliases where
			// those differ.
			if (Utilities.IsNullOrEmpty(tableName) && !this.isJoinQuery) {
				SqlQueryStatement select = this.Parser.GetSelect();
				if (select != null && select.GetTable() != null) {
					tableName = select.GetTable().GetAlias();

					int index = (int)columnTable["tablename"];
					values.SetAt(index, tableName);
				}
			} else {
				if (!tableName.StartsWith("SYS$")) {
					string tableAlias = this.ResolveTableAlias(tableName);
					if (!Utilities.IsNullOrEmpty(tableAlias) && !tableAlias.Equals(tableName)) {
						int index = (int)columnTable["tablename"];
						values.SetAt(index, tableAlias);
					}
					string columnAlias = this.ResolveColumnAlias(tableName, columnName);
					if (!Utilities.IsNullOrEmpty(columnAlias) && !Utilities.EqualsIgnoreCase(columnAlias, columnName)) {
						int index = (int)columnTable["columnname"];
						values.SetAt(index, columnAlias);
					}
				}
			}
			// Key columns found by CoveringColumnModifier get True written into their iskey value.
			if (this.keyColumns != null && this.keyColumns.ContainsKey(columnName.ToLower())) {
				int keyIndex = (int)columnTable["iskey"];
				values.SetAt(keyIndex, "True");
			}

			item.SetList(values);

			this.Context.CountRows();
		}

		/// <summary>
		/// Returns the given name when there is no select or the table cannot be resolved;
		/// ResolveColumnAlias falls back the same way for columns.
		/// </summary>
		private string ResolveTableAlias(string tableName) {
			SqlQueryStatement select = this.Parser.GetSelect();

			if (select == null) {
				return tableName;
			}
			SqlTable table = select.GetResolvedTable(tableName);
			if (table == null) {
				return tableName;
			}

			return table.GetAlias();
		}

		private string ResolveColumnAlias(string tableName, string columnName) {
			SqlQueryStatement select = this.Parser.GetSelect();
			if (select == null) {
				return columnName;
			}

			SqlColumn column = select.GetResolvedColumn(tableName, columnName);
			if (column == null) {
				return columnName;
			}
			return column.GetAlias();
		}
		private TypedHashtable<string, string> tableAliases;
		private TypedHashtable<string, ColumnInfoCollection> tableColumns;
		private TypedHashtable<string, string> aliasMap;
		private TypedHashtable<string, string> keyColumns;
		private PropertyMap columnIndexes = null;
		private ICommandHandle cursor = null;
		/// <summary>
		/// True when ExecuteSequential has already moved the cursor to the batch about to be read.
		/// </summary>
		private bool cursorAdvanced = false;
		private bool isJoinQuery = false;
		/// <summary>
		/// Running count of delivered rows, starting from rows@next.
		/// </summary>
		private int rowOffset = 0;
		private RowBuffer rowBuffer = null;

		private QueryContext chunkContext = null;
		private ChunkCollection chunkCollection = null;
	}
}
