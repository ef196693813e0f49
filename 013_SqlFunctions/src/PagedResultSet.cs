/*
 * Exposes provider rows as a cursor that moves through them one page at a time, optionally keeping
 * fetched pages in a PageCache so Absolute(-1) can rewind. currentIndex is the position within the
 * current page, and rowOffset counts the rows of earlier pages. When Next reaches a page's end,
 * FetchNextPage replays a cached page or asks the page source for new rows and notifies watchers.
 * ConvertValue reads one cell through its ColumnBinding, optionally applies a formula or constant,
 * and hands the text to the column's ColumnAccessor, while binary values go through
 * ReadBinaryValue's per-row cache.
 */
using System;
using System.Collections;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
	///<summary>
	///A QueryResultSet is an enumerator over a result set of data returned from the provider.
	///</summary>
	internal class PagedResultSet : ResultSetBase2, INextPageWatcher, IPageResult
	{
		/// <summary>
		/// Rows of the current page only; replaced on every page change and cleared in place when
		/// no cache holds the list.
		/// </summary>
		private ItemList<ResultRow> rows;

		///<summary>
		///Used to manage paging state
		///</summary>
		private ITransaction pageSource;

		/// <summary>
		/// Metadata of the columns return by the IResultSet
		/// </summary>
		private ColumnBinding[] columnBindings;

		/// <summary>
		/// the SqlColumnMeta info store at runtime for performance
		/// </summary>
		private EvdeFen.Sql.SqlColumnMeta[] columnMetas;

		/// <summary>
		/// Parallel to columnMetas and columnBindings, one entry per statement column, indexed by
		/// columnIndex in ConvertValue.
		/// </summary>
		private ColumnAccessor[] columnAccessors;

		/// <summary>
		/// Created only by InitializeCache when cacheEnabled is set. While null, fetched pages are
		/// not kept and Absolute(-1) cannot rewind after the first page.
		/// </summary>
		private PageCache pageCache;

		/// <summary>
		/// With singleTable set or qualifyColumns off, BuildColumnBindings looks columns up by
		/// their bare name.
		/// </summary>
		private bool singleTable;

		private bool useTableAlias;

		/// <summary>
		/// a temp file used to store cached streams
		/// </summary>
		private StreamWrapper cacheStream;

		/// <summary>
		/// the row whose values are currently cached
		/// </summary>
		private int cachedRowIndex;

		private int cachedColumnIndex;

		/// <summary>
		/// an array of cached data
		/// </summary>
		private object[] cachedValues;

		/// <summary>
		/// a flag for whether or not to use the cache (cursor)
		/// </summary>
		private bool cacheEnabled;

		private ResultRow valueSource;

		private ILogger logger;

		/// <summary>
		/// -1 until SetRowsAffected is called; Close resets it to -1.
		/// </summary>
		private int rowsAffected = -1;

		/// <summary>
		/// Total rows in the pages before the current one, so CurrentRow is rowOffset +
		/// currentIndex.
		/// </summary>
		private int rowOffset = 0;

		/// <summary>
		/// -1 means before the first row of the page; ConvertValue refuses to read in that state.
		/// </summary>
		protected internal int currentIndex = -1;

		/// <summary>
		/// Index of the current page in pageCache, advanced by FetchNextPage and reset by rewinds.
		/// </summary>
		private int pageIndex = 0;

		protected internal ItemList<INextPageWatcher> nextPageWatchers = new ItemList<INextPageWatcher>();

		private bool qualifyColumns = false;

		public PagedResultSet()
		{
			
		}

		/// <summary>
		/// Delegates to the other constructor, then rebuilds bindings, metas and accessors once the
		/// rows are known; bindings depend on the rows because hash-based rows supply name
		/// positions.
		/// </summary>
		public PagedResultSet(ItemList<ResultRow> rows, EvdeFen.Sql.SqlStatement statement, IConnectionExt connection,
			DataStatementBase owner) : this(statement, connection, owner)
		{
			this.rows = rows;
			rowsAffected = -1;
			singleTable = false;
			useTableAlias = true;
			BuildColumnBindings();
			columnMetas = GetColumnMetas();
			columnAccessors = CreateColumnAccessors();
		}

		/// <summary>
		/// No rows exist yet, so bindings are not built here; they are built later by
		/// InitializeCache or by a page change.
		/// </summary>
		public PagedResultSet(EvdeFen.Sql.SqlStatement statement, IConnectionExt connection, DataStatementBase owner) : base(statement,
			connection, owner)
		{
			cachedRowIndex = -1;
			cachedColumnIndex = -1;
			columnMetas = GetColumnMetas();
			columnAccessors = CreateColumnAccessors();
		}

		/* Access methods */

		public void InitializeCache()
		{
			// Bindings are rebuilt against the current rows first. SetCacheEnabled must be called
			// before this, because only here is the page cache created, holding the current rows
			// as page 0. The logger used by Next and the error paths is also set only here.
			BuildColumnBindings();
			bool flag = connection == null;
			if (!flag)
			{
				flag = !cacheEnabled;
				if (!flag)
				{
					pageCache = new PageCache();
					pageCache.AddPage(new CachedPage(columnBindings, rows));
				}

				logger = connection.GetLogger();
			}
		}

		public void SetPageSource(ITransaction source)
		{
			pageSource = source;
		}

		public void SetRowsAffected(int count)
		{
			rowsAffected = count;
		}

		public void SetCacheEnabled(bool value)
		{
			cacheEnabled = value;
		}

		public void SetSingleTable(bool value)
		{
			singleTable = value;
		}

		public void SetUseTableAlias(bool value)
		{
			useTableAlias = value;
		}

		public void SetQualifyColumns(bool value)
		{
			qualifyColumns = value;
		}

		public void SetValueSource(ResultRow source)
		{
			valueSource = source;
		}

		/// <summary>
		/// returns the page manager instance
		/// </summary>
		/// <returns></returns>
		internal ITransaction GetPageSource()
		{
			ITransaction source = pageSource;
			return source;
		}

		/// <summary>
		/// Null and already registered watchers are ignored.
		/// </summary>
		public override void AddNextPageWatcher(INextPageWatcher watcher)
		{
			bool flag = !(watcher == null);
			if (!flag)
			{
				return;
			}

			flag = false == this.nextPageWatchers.Contains(watcher);
			if (flag)
			{
				this.nextPageWatchers.Add(watcher);
			}
		}

		/// <summary>
		/// Make the cursor is positioned on the previous row thus return true if
		/// the cursor is on a valid row and else return false
		/// </summary>
		public override bool Previous()
		{
			// Moves only within the current page; at index 0 or before it returns false and never
			// loads an earlier page.
			bool result;
			bool flag = !(rows == null);
			if (!flag)
			{
				result = false;
			}
			else
			{
				flag = this.currentIndex > 0;
				if (!flag)
				{
					result = false;
				}
				else
				{
					this.currentIndex--;
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Logs the 1-based position before moving, e.g. "QueryRS.Cursor: 3 of 10" when
		/// currentIndex is 2 on a ten-row page. At the last row of the page it defers to
		/// FetchNextPage, so crossing into the next page is invisible to the caller.
		/// </summary>
		public override bool Next()
		{
			int count;
			bool result;
			bool flag = logger == null;
			if (!flag)
			{
				count = rows == null ? 0 : rows.CountItems();
				ILogger log = logger;
				int level = 6;

				string category = "";
				object[] parts = new object[4];
				parts[0] = "QueryRS.Cursor: ";
				parts[1] = this.currentIndex + 1;
				parts[2] = " of ";
				parts[3] = count;
				log.Log(level, category, string.Concat(parts));
			}

			flag = !(rows == null);
			if (!flag)
			{
				result = false;
			}
			else
			{
				flag = this.currentIndex >= rows.CountItems() - 1;
				if (!flag)
				{
					this.currentIndex++;
					result = true;
				}
				else
				{
					result = FetchNextPage();
				}
			}

			return result;
		}

		/// <summary>
		///Returns a boolean value identifying whether or not the cursor is moved as requested
		/// </summary>
		public override bool Absolute(int index)
		{
			// The index is relative to the whole result. The position inside the page is index -
			// rowOffset and must lie in -1..rows-1; with rowOffset 100 and a 50-row page, 99..149
			// are accepted and 120 lands on currentIndex 20. Index -1 rewinds through
			// MoveToFirstPage when pages are cached, otherwise only while still on the first page.
			int pagePosition;
			bool result;
			bool flag = pageCache == null || index != -1 ||
						       false == (pageCache.GetPageCount() > 0);
			if (!flag)
			{
				result = MoveToFirstPage();
			}
			else
			{
				flag = !(index == -1);
				if (!flag)
				{
					flag = pageIndex <= 0;
					if (!flag)
					{
						return false;
					}

					pageIndex = 0;
					rowOffset = 0;
					this.currentIndex = -1;
				}

				pagePosition = index - rowOffset;
				flag = pagePosition < -1 || !(pagePosition < rows.CountItems());
				if (!flag)
				{
					this.currentIndex = pagePosition;
					result = true;
				}
				else
				{
					string source = "QueryResultSet";
					string format = "Index out of range: The index must be between 1 and {0}.";
					object[] args = new object[2];
					args[0] = 0;
					args[1] = rows.CountItems();
					throw new DetailedException(source, ErrorFactory.Q(format, args));
				}
			}

			return result;
		}

		/// <summary>
		/// Drops rows, bindings and cache and resets the cursor and counters before releasing the
		/// cached stream; if a page source was set, its Begin is called before base.Close.
		/// </summary>
		public override void Close()
		{
			columnBindings = null;
			rows = null;
			this.currentIndex = -1;
			rowOffset = 0;
			pageCache = null;
			pageIndex = 0;
			rowsAffected = -1;
			this.ReleaseCachedStream();
			bool flag = pageSource == null;
			if (!flag)
			{
				pageSource.Begin();
			}

			base.Close();
		}

		/// <summary>
		/// returns the current index in the collection
		/// </summary>
		public override int CurrentRow()
		{
			// With rowOffset 100 and currentIndex 4 this gives 104; before the first row of a page
			// it yields rowOffset - 1.
			int row = rowOffset + this.currentIndex;
			return row;
		}

		public override ResultSetBase2 GetInnerResult()
		{
			// Builds an empty instance through the parameterless constructor and fills it through
			// CopyStateTo.
			PagedResultSet copy = new PagedResultSet();
			CopyStateTo(copy);
			ResultSetBase2 result = copy;
			return result;
		}

		public override int GetRowsAffected()
		{
			int count = rowsAffected;
			return count;
		}

		//================================================
		//
		// INextPageWatcher Interface Implementation
		//
		//================================================

		/// <summary>
		/// Provide a callback method that can be use to determine if another page is about to be
		/// fetched.
		/// <param name="rs">The page result set used to fetch the pages</param>
		/// </summary>
		public void OnNextPage(object rs)
		{
			// Forwards the notification to every registered watcher in registration order.
			for (int i = 0; i < this.nextPageWatchers.CountItems(); i++)
			{
				this.nextPageWatchers.GetItem(i).OnNextPage(rs);
			}
		}

		public void OnPageEnd(PageInfo info)
		{
			for (int i = 0; i < this.nextPageWatchers.CountItems(); i++)
			{
				this.nextPageWatchers.GetItem(i).OnPageEnd(info);
			}
		}

		/// <summary>
		/// Accepts -1 up to GetRowsInPage() - 1; any other index leaves currentIndex unchanged and
		/// returns false.
		/// </summary>
		public bool SetIndexWithinPage(int index)
		{
			bool result;
			bool flag = index < -1 || !(index < GetRowsInPage());
			if (!flag)
			{
				this.currentIndex = index;
				result = true;
			}
			else
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Set the maximum number of pages of a page cache. If the size of the cache is less than or
		/// equal to 0, it means that no page is cached, only the current page will ever held in
		/// memory.
		/// <param name="size">size of the cache</param>
		/// </summary>
		public void SetCacheSize(int size)
		{
			// Without a page cache the size is ignored, and GetCacheSize then reports 0.
			bool flag = pageCache == null;
			if (!flag)
			{
				pageCache.SetMaxPageCount(size);
			}
		}

		/// <summary>
		/// Get the maximum number of pages cached.
		/// </summary>
		public int GetCacheSize()
		{
			int size;
			bool flag = pageCache == null;
			if (!flag)
			{
				size = pageCache.GetMaxPageCount();
			}
			else
			{
				size = 0;
			}

			return size;
		}

		/// <summary>
		/// Returns the number of rows returned by the current page
		/// </summary>
		public int GetRowsInPage()
		{
			int count;
			bool flag = rows == null;
			if (!flag)
			{
				count = rows.CountItems();
			}
			else
			{
				count = 0;
			}

			return count;
		}

		/// <summary>
		/// Move to the first page in the cache.
		/// </summary>
		/// <returns>true if found the first page or false otherwise</returns>
		public bool MoveToFirstPage()
		{
			CachedPage page;
			bool result;
			// Rewinding needs a cache that reports zero released pages; page 0 then becomes
			// current with the cursor before its first row.
			bool flag = pageCache == null || pageCache.GetReleasedCount() != 0;
			if (!flag)
			{
				page = (CachedPage)pageCache.GetPage(0);
				columnBindings = page.Bindings;
				rows = page.Rows;
				pageIndex = 0;
				rowOffset = 0;
				this.currentIndex = -1;
				result = true;
			}
			else
			{
				result = false;
			}

			return result;
		}

		public bool NextPage()
		{
			bool result = FetchNextPage();
			return result;
		}

		/// <summary>
		/// Tells if the result implements page support.
		/// </summary>
		/// <returns>true if the providers implements a page support</returns>
		public bool IsPagingSupport()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Copy the content of this QueryResultSet in the specified collection.
		/// </summary>
		/// <param name="dest">the results set in which to copy data</param>
		protected internal override void CopyStateTo(ResultSetBase2 dest)
		{
			// dest must be a PagedResultSet, or the cast throws. Rows are copied into a new list
			// holding the same row objects, while bindings, metas, accessors and pageCache are
			// shared references.
			PagedResultSet copy = (PagedResultSet)dest;
			copy.rowsAffected = rowsAffected;
			copy.rows = new ItemList<ResultRow>();
			copy.rows.AddRange(rows);
			copy.columnBindings = columnBindings;
			copy.columnMetas = columnMetas;
			copy.columnAccessors = columnAccessors;
			copy.currentIndex = this.currentIndex;
			copy.rowOffset = rowOffset;
			copy.pageCache = pageCache;
			copy.pageIndex = pageIndex;
			base.CopyStateTo(dest);
		}

		/// <summary>
		/// Reads one cell of the current row. The raw text is located by the column's binding and
		/// may be replaced by a formula result or a constant. It is then handed to the column's
		/// accessor, or to ReadBinaryValue for type 1 columns of binary type 3 when the filter
		/// context supplies a value factory. Throws before the first row is reached, and returns
		/// null when the column has no metadata, no rows are loaded or the row slot is null.
		/// </summary>
		protected internal override object ConvertValue(int columnIndex, int requestedType, int mode)
		{
			EvdeFen.Sql.SqlColumnMeta meta;
			ColumnBinding binding;
			int position;
			string text;
			ResultRow row;
			System.Collections.ArrayList values;
			int returnType;
			EvdeFen.Sql.IFunction function;
			object evaluated;
			Exception error;
			EvdeFen.Sql.ColumnInfo info;
			IValueFactory factory;
			ColumnAccessor accessor;
			string message;
			object result;
			bool flag = !(this.currentIndex == -1);
			if (!flag)
			{
				throw new DetailedException("CBaseResultSet",
					ErrorFactory.Q("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			}

			meta = columnMetas[columnIndex];
			flag = meta != null && rows != null;
			if (!flag)
			{
				result = null;
			}
			else
			{
				binding = columnBindings[columnIndex];
				position = binding.Index;
				text = null;
				// Index -2 marks an extension column whose value comes from valueSource by name,
				// bypassing formulas and accessors.
				flag = !(-2 == position);
				if (!flag)
				{
					result = valueSource.GetValueByName(binding.ColumnName.N);
				}
				else
				{
					row = rows.GetItem(this.currentIndex);
					flag = !(row == null);
					if (!flag)
					{
						result = null;
					}
					else
					{
						// An index of 0 or more reads that position from the row's array, leaving
						// text null when the row is shorter; -1 looks the name up, but only in
						// hash-based rows.
						flag = position <= -1;
						if (!flag)
						{
							values = ((RssItem) row).GetArrayList();
							flag = values.Count <= position;
							if (!flag)
							{
								text = (string) values[position];
							}
						}
						else
						{
							flag = row.IsHashBased();
							if (!flag)
							{
								text = ((RssItem) row).GetItem().Cb(binding.ColumnName, true);
							}
						}

						// A formula result is returned as is when the function's return type
						// equals requestedType; otherwise it is formatted to text and passes
						// through the accessor like stored text. Without a function the return
						// type stays -99, so the text route is taken unless -99 is requested. Any
						// formula error is rethrown wrapped.
						flag = meta.Formula == null || !meta.EvaluateFormula;
						if (!flag)
						{
							try
							{
								returnType = -99;
								function = meta.Formula.GetFunction();
								flag = function == null;
								if (!flag)
								{
									returnType = meta.Formula.GetFunction().GetReturnDataType();
								}

								evaluated = meta.Formula.Evaluate(row);
								flag = !(returnType == requestedType);
								if (!flag)
								{
									return evaluated;
								}

								text = fallbackConverter.FormatValue(evaluated);
							}
							catch (Exception ex)
							{
								error = ex;
								throw new DetailedException("", ExceptionFormatter.L(error), error);
							}
						}
						else
						{
							// An enabled constant replaces whatever text was read from the row.
							flag = meta.SqlConstant == null || !meta.EvaluateConstant;
							if (!flag)
							{
								text = meta.SqlConstant.GetValueAsString(null);
							}
						}

						info = meta.GetInfo();
						flag = !(requestedType == 1);
						if (!flag)
						{
							flag = info.GetDataType() != 1 || !(info.GetBinaryDataType() == 3);
							if (!flag)
							{
								factory = this.filterContext == null ? null : this.filterContext.O();
								flag = factory == null;
								if (!flag)
								{
									return ReadBinaryValue(factory, info, columnIndex, text);
								}
							}
						}

						// Accessor failures for requested types that IsIgnoredType accepts are
						// logged and yield null; all others are rethrown with the column name in
						// the message.
						try
						{
							accessor = columnAccessors[columnIndex];
							result = accessor.ReadValue(text, requestedType, mode);
						}
						catch (Exception ex)
						{
							error = ex;
							message = "Error obtaining value for column '" + info.GetColumnName() + "': " + Utilities.GetExceptionMessage(error);
							flag = !IsIgnoredType(requestedType);
							if (!flag)
							{
								flag = logger == null;
								if (!flag)
								{
									logger.Log(0, "", message);
								}

								return null;
							}

							throw new DetailedException("", message, error);
						}
					}
				}
			}

			return result;
		}

		internal ItemList<ResultRow> GetRows()
		{
			ItemList<ResultRow> result = rows;
			return result;
		}

		internal void SetRows(ItemList<ResultRow> value)
		{
			rows = value;
		}

		/// <summary>
		/// returns the size of the queried data
		/// </summary>
		public override int GetInnerRowCount()
		{
			int count = rows == null ? 0 : rows.CountItems();
			return count;
		}

		/// ================ Private methods ==============

		/// 
		/// <summary> Construct an array of 'Val' objects containing the result value
		/// for each column present in this result set.
		/// </summary>

		private ColumnAccessor[] CreateColumnAccessors()
		{
			// Data types 5, 6 and 17 get date-time accessors (17 a TimeAccessor) and every other
			// type a DefaultAccessor. A null statement or an empty column list gives an empty
			// array, not null.
			ColumnAccessor[] accessors = null;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns;
			EvdeFen.Sql.SqlColumnMeta meta;
			EvdeFen.Sql.ColumnInfo info;
			ColumnAccessor accessor;
			ColumnAccessor[] result;
			bool flag = statement == null;
			if (!flag)
			{
				columns = statement.GetColumns();
				flag = columns.Size() <= 0;
				if (!flag)
				{
					accessors = new ColumnAccessor[columns.Size()];
					for (int i = 0; i < accessors.Length; i++)
					{
						meta = columns.Get(i).GetMetadata();
						info = meta.GetInfo();
						accessor = null;
						switch (info.GetDataType())
						{
							case 5:
							case 6:
							case 17:
								accessor = DateTimeAccessor.Create(connection,
									info);
								break;
							default:
								accessor = DefaultAccessor.Create(connection,
									info);
								break;
						}

						accessors[i] = accessor;
					}
				}
			}

			result = accessors == null ? new ColumnAccessor[0] : accessors;
			return result;
		}

		/// <summary> Construct an array of 'SQLColumnMeta' objects containing the
		/// description for each column present in this result set.
		/// </summary>
		private EvdeFen.Sql.SqlColumnMeta[] GetColumnMetas()
		{
			// One entry per statement column in order, and an empty array when there is no
			// statement.
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns;
			EvdeFen.Sql.SqlColumnMeta[] metas;
			EvdeFen.Sql.SqlColumnMeta[] result;
			bool flag = !(statement == null);
			if (!flag)
			{
				result = new EvdeFen.Sql.SqlColumnMeta[0];
			}
			else
			{
				columns = statement.GetColumns();
				metas = new EvdeFen.Sql.SqlColumnMeta[columns.Size()];
				for (int i = 0; i < metas.Length; i++)
				{
					metas[i] = columns.Get(i).GetMetadata();
				}

				result = metas;
			}

			return result;
		}

		/// <summary> Initialize the column meta data array
		/// Initialize the data buffer array.
		/// </summary>
		protected internal void BuildColumnBindings()
		{
			// Positions are taken from the first row's hashtable, and only when that row is
			// hash-based; the other rows of the page are read with the same positions. This runs
			// again for each newly loaded page.
			System.Collections.Hashtable positions = null;
			ColumnBinding binding;
			EvdeFen.Sql.SqlColumnMeta meta;
			string key, tableName;
			object position;
			string name;
			EvdeFen.Sql.SqlTable table;
			bool flag = rows == null || rows.CountItems() <= 0
					 || !((RssItem) rows.GetItem(0)).IsHashBased();
			if (!flag)
			{
				positions = ((RssItem) rows.GetItem(0)).GetHashtable();
			}

			flag = !(statement == null);
			if (!flag)
			{
				columnBindings = new ColumnBinding[0];
			}
			else
			{
				columnBindings = new ColumnBinding[statement.GetColumns().Size()];
				for (int i = 0; i < statement.GetColumns().Size(); i++)
				{
					binding = new ColumnBinding();
					meta = statement.GetColumns().Get(i).GetMetadata();
					// A non-empty ExtensionType binds to -2 with the parsed original name, and the
					// value is later read from valueSource.
					flag = Utilities.IsNullOrEmpty(meta.ExtensionType);
					if (!flag)
					{
						binding.Index = -2;
						binding.ColumnName = MelmeTroUtils.ParseItemName(meta.OriginalName);
					}
					else
					{
						flag = positions == null || meta.OriginalName == null;
						if (!flag)
						{
							// Qualified keys are used only with qualifyColumns on, singleTable off
							// and no formula. For example, with useTableAlias on, alias "o" and
							// name "Total" give "o.total". The lookup tries the lower-cased key,
							// then the original name with its case, and falls back to -1.
							flag = singleTable || !qualifyColumns ||
										 meta.Formula != null;
							if (!flag)
							{
								tableName = useTableAlias
									? meta.GetInfo().GetTableAlias()
									: meta.GetInfo().GetTableName();
								key = (tableName + "." + meta.OriginalName).ToLower();
							}
							else
							{
								key = meta.OriginalName.ToLower();
							}

							position = null;
							flag = !positions.ContainsKey(key);
							if (!flag)
							{
								position = positions[key];
							}
							else
							{
								flag = !positions.ContainsKey(meta.OriginalName);
								if (!flag)
								{
									position = positions[meta.OriginalName];
								}
							}

							flag = position == null;
							if (!flag)
							{
								binding.Index = (int) position;
							}
							else
							{
								binding.Index = -1;
							}
						}
						else
						{
							// Without positions or without a name, the column is read by name from
							// hash-based rows. The name is qualified with the column's table, or
							// with the statement's table when the column's table is missing.
							binding.Index = -1;
							flag = !qualifyColumns;
							if (!flag)
							{
								tableName = meta.GetInfo()
									.GetTableName();
								flag = !(tableName == null);
								if (!flag)
								{
									table = statement.GetTable();
									flag = table == null;
									if (!flag)
									{
										tableName = table.GetName();
									}
								}

								name = tableName + "." + meta.OriginalName;
							}
							else
							{
								name = meta.OriginalName;
							}

							flag = name == null;
							if (!flag)
							{
								name = Utilities.ToKeyNameOptions(name, true);
								// The parsed name is assigned inside the condition. Only when
								// parsing returns null is meta.OriginalName itself rewritten with
								// ToKeyName and parsed again, which changes the shared metadata.
								flag = meta == null ||
											(binding.ColumnName =
												MelmeTroUtils.ParseItemName(
													name)) != null;
								if (!flag)
								{
									meta.OriginalName =
										Utilities.ToKeyName(
											meta.OriginalName);
									binding.ColumnName = MelmeTroUtils.ParseItemName(
										meta.OriginalName);
								}
							}
						}
					}

					columnBindings[i] = binding;
				}
			}
		}

		private bool FetchNextPage()
		{
			// Pages already in the cache are replayed without asking the source, adding the
			// finished page's row count to rowOffset. Otherwise the current list is cleared only
			// when no cache keeps it, and new rows are loaded. No rows ends the cursor on an empty
			// page, an empty page is skipped by recursing, and a non-empty page becomes current at
			// index 0 with rebuilt bindings and is added to the cache.
			pageIndex++;
			CachedPage page;
			int previousCount;
			ItemList<ResultRow> nextRows;
			bool result;
			bool flag = pageCache == null || !(pageIndex < pageCache.GetPageCount());
			if (!flag)
			{
				page = (CachedPage)pageCache.GetPage(pageIndex);
				columnBindings = page.Bindings;
				rowOffset += rows == null ? 0 : rows.CountItems();
				rows = page.Rows;
				this.currentIndex = 0;
				result = true;
			}
			else
			{
				previousCount = rows == null ? 0 : rows.CountItems();
				flag = rows == null || pageCache != null;
				if (!flag)
				{
					rows.Clear();
				}

				nextRows = LoadNextPage();
				flag = !(nextRows == null);
				if (!flag)
				{
					rows = new ItemList<ResultRow>();
					this.currentIndex = 0;
					result = false;
				}
				else
				{
					flag = !(nextRows.CountItems() == 0);
					if (!flag)
					{
						// Without a cache the list was just cleared, so its count is added now,
						// because the recursive call sees zero rows; with a cache the list is
						// intact and is counted by the recursive call instead.
						if (pageCache == null)
						{
							rowOffset += previousCount;
						}

						result = FetchNextPage();
					}
					else
					{
						rowOffset += previousCount;
						rows = nextRows;
						BuildColumnBindings();
						this.currentIndex = 0;
						flag = pageCache == null;
						if (!flag)
						{
							pageCache.AddPage(new CachedPage(columnBindings, rows));
						}

						result = true;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns null without a source or when the source is not active. Otherwise it takes the
		/// source's inserted rows and notifies every watcher with this result set before returning
		/// them. Errors are logged when a logger exists and rethrown wrapped.
		/// </summary>
		private ItemList<ResultRow> LoadNextPage()
		{
			ItemList<ResultRow> page;
			ItemList<ResultRow> result;
			bool flag = !(pageSource == null);
			if (!flag)
			{
				result = null;
			}
			else
			{
				try
				{
					flag = pageSource.IsActive();
					if (!flag)
					{
						return null;
					}

					page = pageSource.GetInserted();
					for (int i = 0; i < this.nextPageWatchers.CountItems(); i++)
					{
						this.nextPageWatchers.GetItem(i).OnNextPage(this);
					}

					result = page;
				}
				catch (Exception ex)
				{
					flag = logger == null;
					if (!flag)
					{
						logger.Log(0, "", "Error: " + Utilities.GetExceptionMessage(ex));
					}

					throw new DetailedException("", ExceptionFormatter.L(ex), ex);
				}
			}

			return result;
		}

		/// <summary>
		/// gets the content of the result in a form of binary
		/// </summary>
		private object ReadBinaryValue(IValueFactory factory, EvdeFen.Sql.ColumnInfo
			info, int columnIndex, string text)
		{
			// Values are cached per row: the array is reallocated whenever CurrentRow differs from
			// cachedRowIndex, and a stored byte array is returned directly. DBNull marks a column
			// already found to have no value, so null is returned without rebuilding.
			object value = null;
			ResultRow row;
			System.IO.MemoryStream buffer;
			StreamWrapper stream;
			byte[] chunk;
			int read;
			bool flag = cachedValues != null && cachedRowIndex == CurrentRow();
			if (!flag)
			{
				cachedValues = new object[GetColumnCount()];
			}
			else
			{
				value = cachedValues[columnIndex];
				flag = !(value is byte[]);
				if (!flag)
				{
					return value;
				}

				flag = value != System.DBNull.Value;
				if (!flag)
				{
					return null;
				}
			}

			// The text is wrapped in a one-field record named "Value" for the factory, which is
			// called only when the connection is a ConnectionBase.
			row = RecordFactory.CreateEmpty();
			row.SetField("Value", text);
			flag = !(connection is ConnectionBase);
			if (!flag)
			{
				value = factory.CreateValue((ConnectionBase) connection, info, row);
			}

			cachedRowIndex = CurrentRow();
			cachedColumnIndex = columnIndex;
			flag = value == null;
			if (!flag)
			{
				// The returned stream is drained in 1024-byte blocks until ReadBlock returns 0 or
				// less, then closed, and its bytes are kept as an array.
				buffer = new System.IO.MemoryStream();
				stream = (StreamWrapper) value;
				chunk = new byte[1024];
				while (true)
				{
					read = stream.ReadBlock(chunk, 0, 1024);
					flag = read <= 0;
					if (flag)
					{
						break;
					}

					buffer.Write(chunk, 0, read);
				}

				stream.Close();
				value = buffer.ToArray();
			}

			cachedValues[columnIndex] = value == null ? System.DBNull.Value : value;
			return value;
		}

		/// <summary> Clean up the internal file used to store cached
		/// streams if such file has been created.
		/// </summary>
		private void ReleaseCachedStream()
		{
			// Errors while closing the stream are ignored, and the field is cleared either way;
			// the per-row value cache is reset whether or not a stream existed.
			bool flag = cacheStream == null;
			if (!flag)
			{
				try
				{
					cacheStream.Close();
				}
				catch (Exception)
				{
				}
				finally
				{
					cacheStream = null;
				}
			}

			cachedRowIndex = -1;
			cachedColumnIndex = -1;
			cachedValues = null;
		}

		/// <summary>
		/// Index values: 0 or more is a position in an array-based row, -1 a name lookup in a
		/// hash-based row, and -2 a value from valueSource.
		/// </summary>
		internal sealed class ColumnBinding
		{
			public int Index;
			public FieldInfo2 ColumnName;
		}

		internal sealed class CachedPage : global::SqlFunctions.CachedPage
		{
			public ColumnBinding[] Bindings;
			public ItemList<ResultRow> Rows;
			/// <summary>
			/// Captured at construction so GetSize keeps reporting the row count after Release
			/// drops the rows.
			/// </summary>
			private int size;
			public CachedPage(ColumnBinding[] bindings, ItemList<ResultRow> rows)
			{
				this.Bindings = bindings;
				Rows = rows;
				size = rows.CountItems();
			}

			public override void Release()
			{
				Rows = null;
			}

			public override int GetSize()
			{
				int result = size;
				return result;
			}
		}
	}
}
