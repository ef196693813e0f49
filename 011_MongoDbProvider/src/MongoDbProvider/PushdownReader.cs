/*
 * Runs the inner side of a join, or a sub-query, against a data access layer and hands the rows to
 * a paged join base one row at a time. OpenResult picks the path. A ready select statement goes
 * through ExecuteStatement. Anything else goes through ExecuteTable, which returns a metadata-only
 * result, runs a single statement, or groups several statements into a SlicedResultSet. That set
 * loads its statements node by node and drops rows whose key-column hash was already loaded.
 * FetchRow, ResetResult and CountTotalRows share the hasRows flag, so one of the latter two must
 * run before FetchRow yields rows. The file also holds a one-child expression wrapper with a
 * DISTINCT filter, aggregate function descriptors that derive result column types, and a visitor
 * base that forwards to VisitCore.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace MongoDbProvider
{
	/// <summary>
	/// Adapts IResultSet to the paged join base, which calls OpenResult, ResolveColumns, FetchRow,
	/// the row counters and CloseResult on the result it gets back.
	/// </summary>
	internal class PushdownReader : PagedJoinBase<IResultSet>
	{
		private IDataAccess dataAccess;

		private IDataSession session;

		/// <summary>
		/// True only for LEFT_SEMI joins. It is passed to BuildParsers and, for non-serial single
		/// queries, switches execution to the session's semi-join access.
		/// </summary>
		private bool isSemiJoin;

		/// <summary>
		/// Gates FetchRow. It starts false, so no rows come out until ResetResult or a successful
		/// CountTotalRows sets it. FetchRow clears it once the result runs out.
		/// </summary>
		private bool hasRows = false;

		internal PushdownReader(IDataAccess dataAccess, IDataSession join, SqlTable nestedTable, JoinType type, ProgressTracker innerJoinTableImpl) : base(nestedTable, type, innerJoinTableImpl)
		{
			this.dataAccess = dataAccess;
			session = join;
			isSemiJoin = (type == JoinType.LEFT_SEMI);
		}

		/// <summary>
		/// The column list is just the result set's own metadata. The row-set builder plays no
		/// part.
		/// </summary>
		protected override ColumnInfo[] ResolveColumns(IResultSet resultSet, IRowSetBuilder rt)
		{
			ColumnInfo[] columns = resultSet.GetMetadata();
			return columns;
		}

		protected override void CloseResult(IResultSet resultSet)
		{
			if (resultSet != null)
			{
				resultSet.Close();
			}
		}

		/// <summary>
		/// Chooses the statement to run, wraps the run in BeginQuery/EndQuery diagnostics and
		/// returns the opened result. The tail text only feeds those diagnostics.
		/// </summary>
		protected override IResultSet OpenResult(IRowSetBuilder rt, SqlTable table, ColumnInfo[] columns, int metadataQuery)
		{
			string tail = Diagnostics2.IsEnabled ? ("Executing query pushed into " + dataAccess) : "";
			bool pushJoin = false;
			SqlQueryStatement pushedQueryStatement = null;
			if (table.GetNestedJoin() != null)
			{
				string tableName = table.GetName();
				// A nested-join table whose name does not start with the fixed prefix is turned
				// into a statement from the first parser. A prefixed name leaves the statement
				// null and marks the join to be pushed through ExecuteTable.
				if (NameComparer.IsNullOrEmpty(tableName) || !tableName.StartsWith("mj1234567890"))
				{
					pushedQueryStatement = rt.BuildParsers(isSemiJoin, table, true, session.GetDbSession())[0].GetSelect();
				}
				else
				{
					pushJoin = true;
				}
				if (Diagnostics2.IsEnabled)
				{
					tail = (pushJoin ? "*** Pushing join ***" : "*** Executing nested join ***");
				}
			}
			else
			{
				// Without a nested join the table's own query is used. It may be null, and then
				// ExecuteTable handles the table.
				pushedQueryStatement = table.GetQuery();
				if (pushedQueryStatement != null && Diagnostics2.IsEnabled)
				{
					tail = "*** Executing sub-query ***";
				}
			}
			IResultSet result = null;
			Exception error = null;
			IResultSet RETURN;
			try
			{
				Diagnostics2.BeginQuery(tail);
				// Only the three select statement types go to ExecuteStatement. Anything else,
				// including a null statement, goes to ExecuteTable with the pushJoin flag.
				result = ((pushedQueryStatement is SqlSelectStatement || pushedQueryStatement is SqlSelectUnionStatement || pushedQueryStatement is UnionSelectBuilder) ? this.ExecuteStatement(pushedQueryStatement, metadataQuery, rt) : this.ExecuteTable(table, rt, metadataQuery, pushJoin));
				RETURN = result;
			}
			catch (Exception ex)
			{
				// The error is kept so that EndQuery in the finally block can report it. The bare
				// throw rethrows the original exception unchanged.
				error = ex;
				throw;
			}
			finally
			{
				// Runs on success and on failure. On failure result is still null.
				Diagnostics2.EndQuery(error, result);
			}
			return RETURN;
		}

		/// <summary>
		/// Builds parsers for the table and returns one of three things: a metadata-only result
		/// when the builder expects no rows, a union of slices when several parsers come back, or a
		/// single registered statement.
		/// </summary>
		private IResultSet ExecuteTable(SqlTable table, IRowSetBuilder rt, int metadataQuery, bool pushJoin)
		{
			IDbSession parser = session.GetDbSession();
			SqlParser[] parsers = rt.BuildParsers(isSemiJoin, table, pushJoin, parser);
			IResultSet result;
			bool emptyExpected = rt.IsEmptyResultExpected(table);
			if (emptyExpected)
			{
				// No query is sent here. Only the column metadata for the table's catalog, schema
				// and name is read, and it is wrapped as an empty result set.
				ColumnInfo[] metadata = parser.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				if (Diagnostics2.IsEnabled)
				{
					Console.Out.WriteLine("!!! Pushed query suppressed because empty resultset is expected. Metadata request only !!!");
				}
				result = this.CreateMetadataOnlyResult(InfoUtilities.ConvertToMetaInfos(metadata));
			}
			else
			{
				QueryParameterCollection join_params = rt.GetJoinParameters(table);
				bool serial_query = rt.IsSerialQuery(table);
				// Each parser's select becomes one slice of a union, and the union is run as a
				// SlicedResultSet. For example, three parsers give slices 0, 1 and 2 in parser
				// order.
				if (parsers.Length > 1)
				{
					UnionSelectBuilder statement = new UnionSelectBuilder();
					if (Diagnostics2.IsEnabled)
					{
						Console.Out.WriteLine("*** Sliced! Composing united resultset with ");
					}
					for (int i = 0; i < parsers.Length; i++)
					{
						SqlParser parser2 = parsers[i];
						if (Diagnostics2.IsEnabled)
						{
							Console.Out.WriteLine(string.Concat(new object[]
							{
								"   slice (",
								i,
								") >>> ",
								parser2.GetStatement()
							}));
						}
						statement.AddSelect(parser2.GetSelect());
					}
					result = this.ExecuteSliced(statement, join_params, metadataQuery, rt, serial_query);
				}
				else
				{
					if (Diagnostics2.IsEnabled)
					{
						Console.Out.WriteLine(string.Concat(new object[]
						{
							"*** Pushed query ",
							(metadataQuery == 2) ? "(metadata only)" : "",
							"*** ",
							parsers[0].GetSelect()
						}));
					}
					// Single-parser path. The statement is created with the query context options
					// and registered with the session before it runs.
					IDataStatement query = session.CreateStatement(rt.GetQueryContext().GetOptions(), parsers[0]);
					this.session.RegisterStatement(query);
					// Serial queries run on the session. Other queries run on the semi-join access
					// for LEFT_SEMI joins and on the reader's own data access otherwise.
					if (serial_query)
					{
						result = this.session.ExecuteQuery(query, join_params, metadataQuery);
					}
					else
					{
						IDataAccess access = isSemiJoin ? this.session.GetSemiJoinAccess() : this.dataAccess;
						result = access.ExecuteQuery(query, join_params, metadataQuery);
					}
				}
			}
			return result;
		}

		private IResultSet CreateMetadataOnlyResult(ColumnInfo[] columns)
		{
			IResultSet result = new PushdownReader.MetadataOnlyResultSet(columns);
			return result;
		}

		/// <summary>
		/// The node chain is built first, then MoveToFirstSlice loads the first node. That way the
		/// returned set already holds rows and cached metadata.
		/// </summary>
		private IResultSet ExecuteSliced(UnionSelectBuilder my, QueryParameterCollection join_params, int metadataQuery, IRowSetBuilder rt, bool serial_query)
		{
			SlicedResultSet result = new SlicedResultSet(my.GetStatements(), this.dataAccess, this.session, join_params, metadataQuery, rt, serial_query);
			result.MoveToFirstSlice();
			return result;
		}

		/// <summary>
		/// Copies each parameter expression into a QueryParameter carrying its name, data type and
		/// value, then chooses between paged and plain execution.
		/// </summary>
		protected IResultSet ExecuteStatement(SqlQueryStatement statement, int metadataQuery, IRowSetBuilder rt)
		{
			QueryParameterCollection query_paramters = new QueryParameterCollection();
			foreach (SqlValueExpression value_expression in statement.GetParameterList())
			{
				QueryParameter query_parameter = new QueryParameter(value_expression.GetParameterName(), value_expression.GetParameterDataType(), value_expression.GetParameterValue());
				query_paramters.Add(query_parameter);
			}
			IDataStatement pushed_query = this.session.CreateStatement(rt.GetQueryContext().GetOptions(), new SqlParser(statement));
			bool push_down_paging = false;
			// Three cases. A pageable statement that reports IsPageable runs paged with push-down
			// paging on. A pageable statement that does not runs plainly on data access with 0 in
			// place of the caller's metadataQuery. Any other statement runs paged with push-down
			// paging off.
			bool flag = statement is PageableStatement;
			IResultSet result;
			if (flag)
			{
				if (((PageableStatement)statement).IsPageable())
				{
					push_down_paging = true;
					result = this.session.ExecutePagedQuery(pushed_query, query_paramters, metadataQuery, push_down_paging, rt.GetProgress(), null);
				}
				else
				{
					result = this.dataAccess.ExecuteQuery(pushed_query, query_paramters, 0);
				}
			}
			else
			{
				result = this.session.ExecutePagedQuery(pushed_query, query_paramters, metadataQuery, push_down_paging, rt.GetProgress(), null);
			}
			return result;
		}

		/// <summary>
		/// Rewinds the result and turns FetchRow back on for a fresh pass.
		/// </summary>
		protected override void ResetResult(IResultSet resultSet)
		{
			resultSet.Absolute(RowPositions.BeforeFirst);
			this.hasRows = true;
		}

		/// <summary>
		/// Returns null and clears hasRows when there is no result, fetching is off, or Next fails.
		/// Otherwise it appends one LiteralValue per metadata column, in column order, to the given
		/// list and returns that same list.
		/// </summary>
		protected override IRowList FetchRow(IResultSet resultSet, IRowList rows)
		{
			bool flag = resultSet == null || !this.hasRows || !resultSet.Next();
			IRowList result;
			if (flag)
			{
				this.hasRows = false;
				result = null;
			}
			else
			{
				ColumnInfo[] columns = resultSet.GetMetadata();
				for (int i = 0; i < columns.Length; i++)
				{
					rows.AddValue(new LiteralValue(resultSet.GetValue(i), columns[i].GetDataType()));
				}
				result = rows;
			}
			return result;
		}

		protected override int CountRows(IResultSet resultSet)
		{
			// Assumes the result is also an IPageResult. The row count of the current page comes
			// back when SetIndexWithinPage(-1) succeeds; otherwise -1.
			bool flag = ((IPageResult)resultSet).SetIndexWithinPage(-1);
			int result;
			if (flag)
			{
				result = ((IPageResult)resultSet).GetRowsInPage();
			}
			else
			{
				result = -1;
			}
			return result;
		}

		protected override int CountTotalRows(IResultSet resultSet)
		{
			// Moves to the next page first. When that succeeds and positioning works, hasRows is
			// set so FetchRow can read the new page, and the page's row count comes back. When
			// there is no further page, -1 comes back.
			bool flag = ((IPageResult)resultSet).NextPage() && ((IPageResult)resultSet).SetIndexWithinPage(-1);
			int result;
			if (flag)
			{
				this.hasRows = true;
				result = ((IPageResult)resultSet).GetRowsInPage();
			}
			else
			{
				result = -1;
			}
			return result;
		}

		protected override void SetPageWatcher(IResultSet resultSet, INextPageWatcher pageWatcher)
		{
			resultSet.AddNextPageWatcher(pageWatcher);
		}

		/// <summary>
		/// A result set with columns but no rows. Navigation returns false, values are null, and
		/// Close and AddNextPageWatcher do nothing.
		/// </summary>
		private sealed class MetadataOnlyResultSet : IResultSet
		{
			private ColumnInfo[] columns;

			public MetadataOnlyResultSet(ColumnInfo[] meta)
			{
				this.columns = meta;
				// Null metadata becomes an empty column array, so GetColumnCount returns 0 rather
				// than failing.
				if (meta == null)
				{
					this.columns = new ColumnInfo[0];
				}
				else
				{
					ItemList<ColumnInfo> visible = new ItemList<ColumnInfo>();
					foreach (ColumnInfo columnInfo in meta)
					{
						// Columns whose IsPseudoColumn extra info equals "true", ignoring case,
						// are dropped. For example, four columns with one pseudo column leave
						// three.
						bool flag2 = NameComparer.EqualsIgnoreCase(columnInfo.GetExtraInfo("IsPseudoColumn"), "true");
						if (!flag2)
						{
							visible.Add(columnInfo);
						}
					}
					// The filtered copy replaces the input only when something was removed.
					// Otherwise the original array is kept.
					if (visible.GetCount() < this.columns.Length)
					{
						this.columns = (ColumnInfo[])visible.ToArray(typeof(ColumnInfo));
					}
				}
			}

			public bool Previous()
			{
				return false;
			}

			public bool Next()
			{
				return false;
			}

			public bool Absolute(int position)
			{
				return false;
			}

			public void Close()
			{
			}

			public ColumnInfo[] GetMetadata()
			{
				return this.columns;
			}

			public object GetValue(int columnIndex)
			{
				return null;
			}

			public object GetValue(int rowIndex, int columnIndex)
			{
				return null;
			}

			public int GetColumnCount()
			{
				return this.columns.Length;
			}

			public int GetRowsAffected()
			{
				return 0;
			}

			public void AddNextPageWatcher(INextPageWatcher w)
			{
			}
		}
	}

	/// <summary>
	/// Presents several statements as one forward-only result. Statements are grouped into a linked
	/// list of SliceNodes, and each node is loaded in full when it is opened. current stays null
	/// until MoveToFirstSlice.
	/// </summary>
	internal sealed class SlicedResultSet : IResultSet
	{
		private SlicedResultSet.SliceNode head;

		private SlicedResultSet.SliceNode current;

		private ColumnInfo[] metadata;

		/// <summary>
		/// Hashes of key-column values from every row loaded so far, shared by all nodes, so a row
		/// repeated in a later slice is skipped. Close empties it.
		/// </summary>
		private HashSet<int> seenKeys;

		/// <summary>
		/// Fills nodes in statement order and starts a new node whenever the current one refuses a
		/// statement. For example, with MaxQueriesPerSlice at 10, 23 statements give nodes of 10,
		/// 10 and 3. The head node exists even when there are no statements.
		/// </summary>
		public SlicedResultSet(ItemList<SqlQueryStatement> statements, IDataAccess dataAccess, IDataSession join, QueryParameterCollection join_params, int metadataQuery, IRowSetBuilder rt, bool serial_query)
		{
			this.seenKeys = new HashSet<int>();
			SlicedResultSet.SliceNode node = new SlicedResultSet.SliceNode(dataAccess, join, join_params, metadataQuery, rt, serial_query);
			this.head = node;
			using (ItemEnumerator<SqlQueryStatement> enumerator = statements.Enumerate())
			{
				while (enumerator.MoveNext())
				{
					SqlQueryStatement statement = enumerator.Current;
					if (!node.TryAddStatement(statement))
					{
						node = node.SetNextNode(new SlicedResultSet.SliceNode(dataAccess, join, join_params, metadataQuery, rt, serial_query));
						node.TryAddStatement(statement);
					}
				}
			}
		}

		public bool Previous()
		{
			return false;
		}

		/// <summary>
		/// Advances inside the current node. When that node has no more rows it moves to the next
		/// node and tries again, and it returns false once no node is left.
		/// </summary>
		public bool Next()
		{
			while (this.current != null)
			{
				bool flag = this.current.TryAdvance();
				if (flag)
				{
					return true;
				}
				flag = this.MoveToNextSlice();
				if (!flag)
				{
					break;
				}
			}
			return false;
		}

		public bool Absolute(int position)
		{
			// Only position -1 is handled, by reloading from the first slice. Every other position
			// returns false.
			bool flag = position == -1;
			bool result;
			if (flag)
			{
				result = this.MoveToFirstSlice();
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Empties the seen keys and every node's row buffer but keeps the node chain, so the set
		/// can be opened again with MoveToFirstSlice.
		/// </summary>
		public void Close()
		{
			this.seenKeys.Clear();
			SlicedResultSet.SliceNode node = this.head;
			while (node != null)
			{
				node.Reset();
				node = node.GetNextNode();
			}
		}

		/// <summary>
		/// Caches the head node's columns after the first load. If the head has none yet, nothing
		/// is cached and the next call asks again.
		/// </summary>
		public ColumnInfo[] GetMetadata()
		{
			bool flag = this.metadata != null;
			ColumnInfo[] result;
			if (flag)
			{
				result = this.metadata;
			}
			else
			{
				this.metadata = this.head.GetMetadata2();
				result = this.metadata;
			}
			return result;
		}

		public object GetValue(int columnIndex)
		{
			return this.current.GetColumnValue(columnIndex);
		}

		public object GetValue(int rowIndex, int columnIndex)
		{
			return this.current.GetColumnValueAt(rowIndex, columnIndex);
		}

		/// <summary>
		/// Reads only the cache, so it returns 0 until GetMetadata has filled it.
		/// </summary>
		public int GetColumnCount()
		{
			return (this.metadata == null) ? 0 : this.metadata.Length;
		}

		/// <summary>
		/// Walks every node and returns the row count of the last node in the chain.
		/// </summary>
		public int GetRowsAffected()
		{
			int r = 0;
			SlicedResultSet.SliceNode node = this.head;
			while (node != null)
			{
				r = node.GetRowCount();
				node = node.GetNextNode();
			}
			return r;
		}

		/// <summary>
		/// Hands the watcher to each node, whose AddPageWatcher does nothing with it.
		/// </summary>
		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
			SliceNode node = this.head;
			while (node != null)
			{
				node.AddPageWatcher(watcher);
				node = node.GetNextNode();
			}
		}

		/// <summary>
		/// Returns the outcome of opening the head node, and opening always reports true. Opening
		/// also fills the metadata cache.
		/// </summary>
		public bool MoveToFirstSlice()
		{
			// Once a slice was left, cleared slices reload, so every slice and the seen keys start over.
			if (this.current != this.head)
			{
				this.Close();
			}
			this.current = this.head;
			bool result;
			if (this.current != null && this.current.Open(this.seenKeys))
			{
				this.GetMetadata();
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The node being left drops its buffered rows. The next node then loads against the shared
		/// seen keys, so it skips rows already returned by earlier slices.
		/// </summary>
		public bool MoveToNextSlice()
		{
			if (this.current != null)
			{
				this.current.ClearRows();
			}
			this.current = this.current.PeekNextNode();
			return this.current != null && this.current.Open(this.seenKeys);
		}

		/// <summary>
		/// Static limit on statements per node, shared by all instances. A value of -1 removes the
		/// limit.
		/// </summary>
		public static int MaxQueriesPerSlice = 10;

		/// <summary>
		/// For non-serial nodes, selects the session's paged execution instead of running each
		/// statement on data access.
		/// </summary>
		public static bool UsePagedExecution = false;

		private sealed class SliceNode
		{
			public SliceNode(IDataAccess dataAccess, IDataSession join, QueryParameterCollection join_params, int metadataQuery, IRowSetBuilder rt, bool serial_query)
			{
				this.session = join;
				this.dataAccess = dataAccess;
				this.parameters = join_params;
				this.metadataQuery = metadataQuery;
				this.rowSetBuilder = rt;
				this.serialQuery = serial_query;
				this.next = null;
			}

			/// <summary>
			/// Runs only when the node has no buffered rows and has not come back empty before.
			/// Each statement runs through the serial session, paged session or data access path,
			/// and every result is closed in a finally block even when reading fails.
			/// </summary>
			private void LoadRows(HashSet<int> seenKeys)
			{
				bool flag = this.rows.GetCount() > 0 || this.exhausted;
				if (!flag)
				{
					int serial_query_number = 0;
					using (ItemEnumerator<SqlQueryStatement> enumerator = this.statements.Enumerate())
					{
						while (enumerator.MoveNext())
						{
							SqlQueryStatement statement = enumerator.Current;
							IDataStatement query = this.session.CreateStatement(this.rowSetBuilder.GetQueryContext().GetOptions(), new SqlParser(statement));
							IResultSet resultSet;
							if (this.serialQuery)
							{
								resultSet = this.session.ExecuteQuery(query, this.parameters, this.metadataQuery);
							}
							else if (SlicedResultSet.UsePagedExecution)
							{
								resultSet = this.session.ExecutePagedQuery(query, this.parameters, this.metadataQuery, false, this.rowSetBuilder.GetProgress(), null);
							}
							else
							{
								resultSet = this.ExecuteSlice(query, serial_query_number++);
							}
							try
							{
								// Column metadata comes from the first statement's result only.
								// Later results are read with that column count.
								if (this.columns == null)
								{
									this.columns = resultSet.GetMetadata();
									if (Diagnostics2.IsEnabled)
									{
										TextBuffer keys = new TextBuffer();
										for (int j = 0; j < this.columns.Length; j++)
										{
											bool isKey = this.columns[j].GetIsKey();
											if (isKey)
											{
												if (keys.GetLength() > 0)
												{
													keys.Append("|");
												}
												keys.Append(this.columns[j].GetColumnName());
											}
										}
										if (keys.GetLength() > 0)
										{
											Console.Out.WriteLine("*** Sliced resultset will be combined by key: " + keys + " ***");
										}
										else
										{
											Console.Out.WriteLine("*** Sliced resultset will be combined without known key ***");
										}
									}
								}
								while (resultSet.Next())
								{
									object[] array = new object[this.columns.Length];
									// Key hash starts at 1, and each key column applies 31 * hash
									// + value hash, with null counting as 0. For example, key
									// hashes 5 and 7 give 31*1+5 = 36, then 31*36+7 = 1123. With
									// no key columns the hash stays 1 and the row is always kept.
									int num = 1;
									for (int k = 0; k < this.columns.Length; k++)
									{
										object value = resultSet.GetValue(k);
										array[k] = value;
										bool isKey2 = this.columns[k].GetIsKey();
										if (isKey2)
										{
											num = 31 * num + ((value == null) ? 0 : value.GetHashCode());
										}
									}
									if (num == 1)
									{
										this.rows.Add(array);
									}
									else
									{
										if (!seenKeys.Contains(num))
										{
											this.rows.Add(array);
											seenKeys.Add(num);
										}
									}
								}
							}
							finally
							{
								resultSet.Close();
							}
						}
					}
					// A load that yields no rows marks the node exhausted. Later opens, including
					// after Close, do not run its statements again.
					this.exhausted = (this.rows.GetCount() == 0);
				}
			}

			/// <summary>
			/// sqi numbers the slice only in diagnostic output. The statement runs on the node's
			/// data access with the shared parameters.
			/// </summary>
			private IResultSet ExecuteSlice(IDataStatement SQL, int sqi)
			{
				if (Diagnostics2.IsEnabled)
				{
					Console.Out.WriteLine(string.Concat(new object[]
					{
						"*** Pushed query slice (",
						sqi,
						") *** ",
						SQL
					}));
				}
				IResultSet result = this.dataAccess.ExecuteQuery(SQL, this.parameters, this.metadataQuery);
				return result;
			}

			public void ClearRows()
			{
				this.rows.Clear();
			}

			public SlicedResultSet.SliceNode SetNextNode(SlicedResultSet.SliceNode node)
			{
				this.next = node;
				return this.next;
			}

			public SlicedResultSet.SliceNode GetNextNode()
			{
				return this.next;
			}

			/// <summary>
			/// Accepts the statement while the node is under MaxQueriesPerSlice, or when the limit
			/// is -1. Otherwise the constructor starts a new node.
			/// </summary>
			public bool TryAddStatement(SqlQueryStatement statement)
			{
				bool flag = SlicedResultSet.MaxQueriesPerSlice == -1 || this.statements.GetCount() < SlicedResultSet.MaxQueriesPerSlice;
				bool result;
				if (flag)
				{
					this.statements.Add(statement);
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			/// <summary>
			/// Loads rows if needed and puts the cursor before the first row, so the first
			/// TryAdvance lands on row 0.
			/// </summary>
			public bool Open(HashSet<int> seenKeys)
			{
				this.LoadRows(seenKeys);
				this.position = -1;
				return true;
			}

			/// <summary>
			/// Moves forward only while another buffered row exists. For example, with 3 rows the
			/// cursor goes 0, 1, 2 and then TryAdvance returns false.
			/// </summary>
			public bool TryAdvance()
			{
				int a = this.position + 1;
				bool flag = a < this.rows.GetCount();
				bool result;
				if (flag)
				{
					this.position = a;
					result = true;
				}
				else
				{
					result = false;
				}
				return result;
			}

			public void Reset()
			{
				this.ClearRows();
			}

			public ColumnInfo[] GetMetadata2()
			{
				return this.columns;
			}

			public void AddPageWatcher(INextPageWatcher w)
			{
			}

			/// <summary>
			/// Reads from the buffered current row. Past the end of the buffer it returns null.
			/// </summary>
			public object GetColumnValue(int columnIndex)
			{
				bool flag = this.position < this.rows.GetCount();
				object result;
				if (flag)
				{
					result = this.rows.GetAt(this.position)[columnIndex];
				}
				else
				{
					result = null;
				}
				return result;
			}

			/// <summary>
			/// The row number is not used. The value always comes from the current row.
			/// </summary>
			public object GetColumnValueAt(int rowNumber, int columnIndex)
			{
				return this.GetColumnValue(columnIndex);
			}

			public int GetRowCount()
			{
				return this.rows.GetCount();
			}

			public SlicedResultSet.SliceNode PeekNextNode()
			{
				return this.next;
			}

			private IDataSession session;

			private IDataAccess dataAccess;

			private QueryParameterCollection parameters;

			private int metadataQuery;

			private IRowSetBuilder rowSetBuilder;

			private ItemList<SqlQueryStatement> statements = new ItemList<SqlQueryStatement>();

			private ColumnInfo[] columns;

			private ItemList<object[]> rows = new ItemList<object[]>();

			private bool exhausted = false;

			private int position = -1;

			private SlicedResultSet.SliceNode next;

			private bool serialQuery;
		}
	}

	/// <summary>
	/// Wraps one child column node. Built values pass through MapInput and evaluated values through
	/// MapOutput, while aggregate status, text and column info come from the child.
	/// </summary>
	internal abstract class ExpressionWrapper : ExpressionBase
	{
		private IJoinNode child;

		private ItemList<IJoinNode> children;

		protected abstract IObjectNode MapInput(IObjectNode value);

		protected abstract IObjectNode MapOutput(IObjectNode value);

		protected ExpressionWrapper(string funcName, IColumnNode arg) : base(funcName, arg)
		{
		}

		protected IColumnNode GetInner()
		{
			IColumnNode result = this.child as IColumnNode;
			return result;
		}

		/// <summary>
		/// The first argument is not used. The new child replaces the old one, and the cached
		/// children list is dropped so GetChildren rebuilds it.
		/// </summary>
		public override void SetChild(IJoinNode the_ignored_instance, IJoinNode whatever)
		{
			this.child = whatever;
			this.children = null;
		}

		/// <summary>
		/// Builds a one-element list on first use and caches it. With no child it returns null.
		/// </summary>
		public override ItemList<IJoinNode> GetChildren()
		{
			bool flag = this.children != null;
			ItemList<IJoinNode> result;
			if (flag)
			{
				result = this.children;
			}
			else
			{
				if (this.child != null)
				{
					this.children = new ItemList<IJoinNode>();
					this.children.Add(this.child);
				}
				result = this.children;
			}
			return result;
		}

		public override bool IsAggregate()
		{
			bool result = ((IColumnNode)this.child).IsAggregate();
			return result;
		}

		public override string GetExpressionText()
		{
			string result = this.child.GetExpressionText();
			return result;
		}

		public override void Bind(IRowSetBuilder rt)
		{
			((IColumnNode)this.child).Visit(rt);
		}

		protected override IObjectNode BuildExpression(IRowList r)
		{
			IObjectNode result = this.MapInput(((IColumnNode)this.child).Evaluate(r));
			return result;
		}

		public override IObjectNode EvaluateWith(IRowList r)
		{
			IObjectNode result = this.MapOutput(((IColumnNode)this.child).EvaluateWith(r));
			return result;
		}

		protected override ColumnInfo GetColumnInfo(int position, int level)
		{
			// Without a child, falls back to the default column info for the position.
			ColumnInfo result = (this.child == null) ? this.GetDefaultColumnInfo(position) : this.child.GetColumnInfoAt(position, level);
			return result;
		}
	}

	/// <summary>
	/// Filters repeated argument values so each value reaches the aggregate once per row context.
	/// Repeats and nulls are replaced by the skipped marker.
	/// </summary>
	internal class DistinctExpression : ExpressionWrapper
	{
		public DistinctExpression(SqlFormulaColumn column, IColumnNode arg) : base("DISTINCT", arg)
		{
			this.SetFormula(column);
		}

		/// <summary>
		/// A "*" argument makes DISTINCT throw a syntax error. Any other child goes to the base
		/// class.
		/// </summary>
		public override void SetChild(IJoinNode the_ignored_instance, IJoinNode whatever)
		{
			if (whatever != null && whatever is ISqlColumnNode)
			{
				if (NameComparer.EqualsIgnoreCase(((ISqlColumnNode)whatever).GetColumnName(), "*"))
				{
					throw new Exception("Incorrect syntax near '*': " + this.GetText());
				}
			}
			base.SetChild(the_ignored_instance, whatever);
		}

		/// <summary>
		/// After binding the child, every per-row seen table is emptied, so a new evaluation starts
		/// with no values seen.
		/// </summary>
		public override void Bind(IRowSetBuilder rt)
		{
			base.Bind(rt);
			foreach (object obj in this.seenValues.Values)
			{
				((TypedHashtable<object, object>)obj).Clear();
			}
		}

		/// <summary>
		/// Depth goes only to the formula, when there is one.
		/// </summary>
		public override void PropagateDepth(int position)
		{
			if (this.GetFormula() != null)
			{
				this.GetFormula().PropagateDepth(position);
			}
		}

		/// <summary>
		/// Values are tracked per row id: the current row of a join-bound formula, otherwise a
		/// shared default row. For example, the values A, B, A under one row id come out as A, B,
		/// skipped. A null value is always skipped.
		/// </summary>
		protected override IObjectNode MapInput(IObjectNode v)
		{
			bool flag = v == null || v.IsNull();
			IObjectNode result;
			if (flag)
			{
				result = DistinctExpression.skipped;
			}
			else
			{
				IRowList row = (this.GetFormula() != null && this.GetFormula().IsJoinBound()) ? ((IJoinContext)this.GetFormula()).GetCurrentRow() : DistinctExpression.defaultRow;
				if (!this.seenValues.ContainsKey(row.GetRowId()))
				{
					this.seenValues.Replace(row.GetRowId(), new TypedHashtable<object, object>());
				}
				TypedHashtable<object, object> seen = this.seenValues.Get(row.GetRowId());
				if (seen.ContainsKey(v.GetKey()))
				{
					result = DistinctExpression.skipped;
				}
				else
				{
					seen.Replace(v.GetKey(), DistinctExpression.skipped);
					result = v;
				}
			}
			return result;
		}

		/// <summary>
		/// Evaluated values pass through unchanged.
		/// </summary>
		protected override IObjectNode MapOutput(IObjectNode f)
		{
			IObjectNode result = f;
			return result;
		}

		/// <summary>
		/// Marker returned for null and repeated values.
		/// </summary>
		private static IObjectNode skipped = FillMode.Null;

		/// <summary>
		/// Maps a row id to the value keys already seen for that row.
		/// </summary>
		private TypedHashtable<int, TypedHashtable<object, object>> seenValues = new TypedHashtable<int, TypedHashtable<object, object>>();

		private static IRowList defaultRow = new SequencedRow(0);
	}

	/// <summary>
	/// Base for aggregate descriptors that take exactly one argument. Evaluate returns null and the
	/// function is marked server-side, while Prepare works out the result argument.
	/// </summary>
	internal abstract class AggregateFunction : SqlFunctionBase
	{
		protected AggregateFunction(string name, int type) : base(name, type, 1, 1)
		{
		}

		protected AggregateFunction(string name) : base(name, -99, 1, 1)
		{
		}

		/// <summary>
		/// Returns null when the argument has no dynamic binding. Otherwise it builds column info
		/// named after the function that copies the argument's data type and column size.
		/// </summary>
		protected virtual IFunctionArg CreateResultArgument(IFunctionArg[] args)
		{
			ColumnInfo dynamicArgType = args[0].GetDynamicBinding();
			bool flag = dynamicArgType == null;
			IFunctionArg result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = new FunctionArgument(new MetaInfo(-1, "", "", "", "", this.GetName(), this.GetName(), dynamicArgType.GetDataType(), 0, dynamicArgType.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
			}
			return result;
		}

		public override bool AcceptsAnyArguments()
		{
			return true;
		}

		public override object Evaluate(FunctionEvaluationContext evalContext, object[] inArgs)
		{
			return null;
		}

		public override bool IsServerSideFunction()
		{
			return true;
		}

		public override bool IsAggregateFunction()
		{
			return true;
		}

		/// <summary>
		/// Anything other than exactly one argument throws. A typed result from
		/// CreateResultArgument wins. Otherwise the argument's constant is used, or the null value
		/// instance when there is none.
		/// </summary>
		public override IFunctionArg Prepare(IFunctionArg[] inArgs)
		{
			if (inArgs.Length != 1)
			{
				throw new Exception("Wrong list of parameters in the aggregate function " + this.GetName());
			}
			IFunctionArg moreAccurateReturnArg = this.CreateResultArgument(inArgs);
			bool flag2 = moreAccurateReturnArg != null;
			IFunctionArg result;
			if (flag2)
			{
				result = moreAccurateReturnArg;
			}
			else
			{
				SqlValue constantArg = inArgs[0].GetStaticBinding();
				if (constantArg == null)
				{
					constantArg = SqlValue.GetNullValueInstance();
				}
				result = new FunctionArgument(null, constantArg);
			}
			return result;
		}

		public static string AverageName = "AVG";

		public static string StdevName = "STDEV";

		public static string StdevpName = "STDEVP";

		public static string VarName = "VAR";

		public static string VarpName = "VARP";

		public static string MedianName = "MEDIAN";

		public static string SumName = "SUM";

		public static string MaxName = "MAX";

		public static string MinName = "MIN";

		public static string CountName = "COUNT";

		public static string CountBigName = "COUNT_BIG";
	}

	internal sealed class CountFunction2 : AggregateFunction
	{
		public CountFunction2() : base(AggregateFunction.CountName, 11)
		{
		}
	}

	internal sealed class CountBigFunction : AggregateFunction
	{
		public CountBigFunction() : base(AggregateFunction.CountBigName, 12)
		{
		}
	}

	internal sealed class SumFunction2 : AggregateFunction
	{
		public SumFunction2() : base(AggregateFunction.SumName)
		{
		}

		/// <summary>
		/// Remaps the argument's data type: 2 becomes 11, 10 and 11 become 12, and any other type
		/// stays as it is. For example, an argument of type 10 gives a SUM result of type 12. The
		/// column size is kept.
		/// </summary>
		protected override IFunctionArg CreateResultArgument(IFunctionArg[] args)
		{
			ColumnInfo dynamicArgType = args[0].GetDynamicBinding();
			bool flag = dynamicArgType == null;
			IFunctionArg result;
			if (flag)
			{
				result = null;
			}
			else
			{
				int returnArgType = dynamicArgType.GetDataType();
				int num = returnArgType;
				if (num != 2)
				{
					if (num == 10 || num == 11)
					{
						returnArgType = 12;
					}
				}
				else
				{
					returnArgType = 11;
				}
				result = new FunctionArgument(new MetaInfo(-1, "", "", "", "", this.GetName(), this.GetName(), returnArgType, 0, dynamicArgType.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
			}
			return result;
		}
	}

	internal class AverageFunction : AggregateFunction
	{
		public AverageFunction() : base(AggregateFunction.AverageName)
		{
		}

		protected AverageFunction(string name) : base(name)
		{
		}

		/// <summary>
		/// Every argument type other than 7 gives a result of type 8, and 7 stays 7. The column
		/// size is kept. The median, variance and deviation functions below inherit this rule.
		/// </summary>
		protected override IFunctionArg CreateResultArgument(IFunctionArg[] args)
		{
			ColumnInfo dynamicArgType = args[0].GetDynamicBinding();
			bool flag = dynamicArgType == null;
			IFunctionArg result;
			if (flag)
			{
				result = null;
			}
			else
			{
				int returnArgType = dynamicArgType.GetDataType();
				int num = returnArgType;
				if (num != 7)
				{
					returnArgType = 8;
				}
				result = new FunctionArgument(new MetaInfo(-1, "", "", "", "", this.GetName(), this.GetName(), returnArgType, 0, dynamicArgType.GetColumnSize(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
			}
			return result;
		}
	}

	/// <summary>
	/// Only the name differs from AverageFunction. The result type follows the same mapping.
	/// </summary>
	internal sealed class MedianFunction : AverageFunction
	{
		public MedianFunction() : base(AggregateFunction.MedianName)
		{
		}
	}

	internal sealed class StdevFunction : AverageFunction
	{
		public StdevFunction() : base(AggregateFunction.StdevName)
		{
		}
	}

	internal sealed class StdevpFunction : AverageFunction
	{
		public StdevpFunction() : base(AggregateFunction.StdevpName)
		{
		}
	}

	internal sealed class VarFunction : AverageFunction
	{
		public VarFunction() : base(AggregateFunction.VarName)
		{
		}
	}

	internal sealed class VarpFunction : AverageFunction
	{
		public VarpFunction() : base(AggregateFunction.VarpName)
		{
		}
	}

	/// <summary>
	/// MIN and MAX keep the base rule, so their result copies the argument's data type and size.
	/// </summary>
	internal sealed class MinFunction2 : AggregateFunction
	{
		public MinFunction2() : base(AggregateFunction.MinName)
		{
		}
	}

	internal sealed class MaxFunction2 : AggregateFunction
	{
		public MaxFunction2() : base(AggregateFunction.MaxName)
		{
		}
	}

	/// <summary>
	/// Keeps the previous visitor for GetSource. Visit ignores a null mapper, passes any other
	/// mapper to VisitCore, and lets exceptions propagate unchanged.
	/// </summary>
	internal abstract class ForwardingVisitor<TResult> : IVisitorBase<TResult>
	{
		public ForwardingVisitor(IVisitorBase<TResult> previousAggregator)
		{
			this.previous = previousAggregator;
		}

		public void Visit<TSource>(IMapper<TSource, TResult> mapper)
		{
			try
			{
				if (mapper != null)
				{
					this.VisitCore<TSource>(mapper);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public IVisitorBase<TResult> GetSource()
		{
			return this.previous;
		}

		protected abstract void VisitCore<TSource>(IMapper<TSource, TResult> mapper);

		private IVisitorBase<TResult> previous;
	}
}
