/*
 * Cursor over pages of string rows that converts each column's text into the requested output
 * type. The current page is held in rows and indexed by rowIndex. pageOffset counts the rows of
 * earlier pages, so the absolute position is pageOffset + rowIndex. When a page runs out,
 * MoveToNextPage reuses a page kept in pageCache or asks the pager for more rows, and tells the
 * registered watchers. BuildColumnMap records where each column's value sits in a row, and the
 * column metadata adds formulas and constants. A ColumnReader per column does the final
 * conversion, while binary document columns go through ReadBlob and a per-row byte cache.
 */
using System;
using System.IO;
using System.Collections;

using EvdeFen.Sql;


namespace RedshiftProvider
{
	internal class PagedResultSet : DataReaderBase, INextPageWatcher, IPageResult
	{
		/// <summary>
		/// Rows of the current page only. Close sets it to null, after which Next and Previous
		/// return false.
		/// </summary>
		private ObjectList2<IValueTable> rows;

		/// <summary> the number of rows affected </summary>
		private int rowsAffected = -1;

		/// <summary> the offset of the current page </summary>
		private int pageOffset = 0;

		/// <summary>
		/// Index of the current row (or cache entry) in the result set
		/// </summary>
		protected internal int rowIndex = -1;

		/// <summary>
		/// Zero-based index of the current page within pageCache. Every MoveToNextPage call
		/// increments it, even when no page follows.
		/// </summary>
		private int pageIndex = 0;

		protected internal ObjectList2<INextPageWatcher> nextPageWatchers = new ObjectList2<INextPageWatcher>();

		/// <summary>
		/// Supplies further pages. Without a pager the cursor ends after the current page.
		/// </summary>
		private IPageProvider pager;

		/// <summary>
		/// cache of result set columns
		/// </summary>
		private PagedResultSet.ColumnBinding[] columnBindings;

		/// <summary> the array of column metadata </summary>
		private SqlColumnMeta[] columnMetadata;

		/// <summary> Array of converters for columns </summary>
		private ColumnReader[] readers;

		/// <summary> the page cache </summary>
		private PageCollection pageCache;

		/// <summary>
		/// These three flags pick the key BuildColumnMap uses in a row's column map. With
		/// qualifyColumnNames on and useGeneralizedNames off, the key is the table alias or name
		/// (per useTableAlias) plus "." plus the column name, lower-cased; alias t and column Name
		/// give "t.name".
		/// </summary>
		private bool useGeneralizedNames = false;

		private bool qualifyColumnNames = false;

		private bool useTableAlias;

		/// <summary>
		/// The content stream associated with the current object, or null
		/// </summary>
		private ContentStream contentStream;

		/// <summary>
		/// The index of the current row for which the last blob data was obtained.
		/// </summary>
		private int blobRowIndex;

		/// <summary>
		/// The index of the current column for which the last blob data was obtained.
		/// </summary>
		private int blobColumnIndex;

		/// <summary>
		/// An array used to cache blob data.
		/// </summary>
		private object[] blobCache;

		/// <summary>
		/// ReadValue evaluates columns bound with Ordinal -2 through this object, so it is needed
		/// before any such column is read.
		/// </summary>
		private IValueTable valueSource;

		private ILogger logger;

		public PagedResultSet()
			: base()
		{
		}

		/// <summary>
		/// The starting rows are set before BuildColumnMap, so the first row's column map can fix
		/// the ordinals.
		/// </summary>
		public PagedResultSet(ObjectList2<IValueTable> rows, SqlStatement statement, BaseConnection connection, StatementBase command)
			: this(statement, connection, command)
		{
			this.rows = rows;
			rowsAffected = -1;
			useGeneralizedNames = false;
			useTableAlias = true;
			BuildColumnMap();
			columnMetadata = GetColumnMetadata();
			readers = CreateReaders();
		}

		public PagedResultSet(SqlStatement statement, BaseConnection connection, StatementBase command)
			: base(statement, connection, command)
		{
			blobRowIndex = -1;
			blobColumnIndex = -1;
			columnMetadata = GetColumnMetadata();
			readers = CreateReaders();
		}

		/// <summary>
		/// Rebuilds the column map. When paging was already enabled, it also seeds pageCache with
		/// the current page as page 0, so SetPagingEnabled must be called first. Without a
		/// connection, neither the cache nor the logger is set.
		/// </summary>
		public void InitializeCursor()
		{
			BuildColumnMap();
			if (Connection != null)
			{
				if (pagingEnabled)
				{
					pageCache = new PageCollection();
					pageCache.Add(new PagedResultSet.CachedPage(columnBindings, rows));
				}

				logger = Connection.GetLogger();
			}
		}

		public void SetPager(IPageProvider w)
		{
			pager = w;
		}

		public void SetRowsAffected(int rowsAffected)
		{
			this.rowsAffected = rowsAffected;
		}

		private bool pagingEnabled = false;

		public void SetPagingEnabled(bool useCache)
		{
			pagingEnabled = useCache;
		}

		/// <summary>
		/// Sets useGeneralizedNames, which turns off table qualification of lookup keys. Like the
		/// two setters below, it takes effect at the next BuildColumnMap (InitializeCursor or a
		/// newly fetched page).
		/// </summary>
		public void SetQualifyNames(bool useGeneralizedColumnNames)
		{
			useGeneralizedNames = useGeneralizedColumnNames;
		}

		public void SetUseTableAlias(bool pUseSchemaInResultSetMetaData)
		{
			useTableAlias = pUseSchemaInResultSetMetaData;
		}

		/// <summary>
		/// Sets qualifyColumnNames, which adds the table prefix to both lookup keys and fallback
		/// bindings.
		/// </summary>
		public void SetUseColumnAlias(bool pQualifyColumnNames)
		{
			qualifyColumnNames = pQualifyColumnNames;
		}

		public void SetValueSource(IValueTable pExpressionEvaluator)
		{
			valueSource = pExpressionEvaluator;
		}

		internal IPageProvider GetPager()
		{
			return pager;
		}

		/// <summary>
		/// Null and duplicate watchers are ignored.
		/// </summary>
		public override void AddNextPageWatcher(INextPageWatcher nextPageWatcher)
		{
			if (nextPageWatcher == null)
				return;
			// Add if watcher registered.
			if (!nextPageWatchers.Contains(nextPageWatcher))
				nextPageWatchers.Add(nextPageWatcher);
		}

		/// <summary>
		/// Moves back only within the current page. Earlier pages are never reloaded, so on row 0
		/// or before the first row it returns false.
		/// </summary>
		public override bool Previous()
		{
			if (rows == null)
				return false;

			if (rowIndex > 0)
			{
				rowIndex--;
				return true;
			}
			else
				return false;
		}

		public override bool Next()
		{
			if (logger != null)
			{
				int ct = (rows == null) ? 0 : rows.Count();
				// Logs the one-based position before moving. For example, rowIndex 2 on a 10-row
				// page logs "3 of 10".
				logger.Log(6, "", "QueryRS.Cursor: " + (rowIndex + 1) + " of " + ct);
			}

			if (rows == null)
				return false;

			if (rowIndex < rows.Count() - 1)
			{
				rowIndex++;
				return true;
			}
			else
			{
				return MoveToNextPage();
			}
		}

		/// <summary>
		/// index is a zero-based absolute position, where -1 means before the first row. With
		/// cached pages, -1 rewinds to the first page; without them, -1 works only while on page 0.
		/// Any other index must fall in the current page: with pageOffset 100 and 50 rows, 120 sets
		/// rowIndex 20 and 160 throws.
		/// </summary>
		public override bool Absolute(int index)
		{
			if (pageCache != null && index == -1 && pageCache.Count() > 0)
			{
				return MoveToFirstPage();
			}
			// Go back to start
			if (index == -1)
			{
				if (pageIndex > 0)
					return false;
				pageIndex = 0; pageOffset = 0; rowIndex = -1;
			}
			int rsIndex = index - pageOffset;
			if ((rsIndex >= -1) && (rsIndex < rows.Count()))
			{
				rowIndex = rsIndex;
				return true;
			}
			else
				throw new DataConnectionException("QueryResultSet", ErrorFactory.Format("Index out of range: The index must be between 1 and {0}.", new object[] { 0, rows.Count() }));
		}

		/// <summary>
		/// Resets all paging state and drops the blob cache before the pager and the base reader
		/// are closed.
		/// </summary>
		public override void Close()
		{
			columnBindings = null;
			rows = null;
			rowIndex = -1;
			pageOffset = 0;
			pageCache = null;
			pageIndex = 0;
			rowsAffected = -1;
			CloseBlobStream();
			if (pager != null)
				pager.Close();
			base.Close();
		}

		public override int GetAbsolutePosition()
		{
			return pageOffset + rowIndex;
		}

		/// <summary>
		/// The clone copies state through CopyStateTo. It gets its own row list, but the row
		/// objects, readers and page cache are shared with this result set.
		/// </summary>
		public override DataReaderBase Clone()
		{
			var serResults = new PagedResultSet();
			CopyStateTo(serResults);
			return serResults;
		}

		/// <summary>
		/// Returns the number of rows affected by the query execution.
		/// </summary>
		/// <returns></returns>
		public override int GetRowsAffected()
		{
			return rowsAffected;
		}

		public void OnNextPage(object resultObj)
		{
			for (int i = 0; i < nextPageWatchers.Count(); i++)
				nextPageWatchers.Get(i).OnNextPage(resultObj);
		}

		public void OnPageEnd(PageInfo pageInfo)
		{
			for (int i = 0; i < nextPageWatchers.Count(); i++)
				nextPageWatchers.Get(i).OnPageEnd(pageInfo);
		}

		/// <summary>
		/// Accepts -1 up to the page's last row index; any other value leaves rowIndex unchanged
		/// and returns false.
		/// </summary>
		public bool SetIndexWithinPage(int indexWithinPage)
		{
			if (indexWithinPage >= -1 && indexWithinPage < GetRowsInPage())
			{
				rowIndex = indexWithinPage;
				return true;
			}
			return false;
		}

		public void SetCacheSize(int cacheSize)
		{
			if (pageCache != null)
				pageCache.SetCacheSize(cacheSize);
		}

		public int GetCacheSize()
		{
			return (pageCache != null) ? pageCache.GetCacheSize() : 0;
		}

		public int GetRowsInPage()
		{
			return (rows != null) ? rows.Count() : 0;
		}

		/// <summary>
		/// Returns false once pageCache has discarded any page, or when paging is off, because page
		/// 0 can then no longer be rebuilt from the cache.
		/// </summary>
		public bool MoveToFirstPage()
		{
			if (pageCache != null && pageCache.GetDiscardedCount() == 0)
			{
				PagedResultSet.CachedPage coll = (CachedPage)pageCache.Get(0);
				columnBindings = coll.Columns;
				rows = coll.Rows;
				pageIndex = 0;
				pageOffset = 0;
				rowIndex = -1;
				return true;
			}
			return false;
		}

		public bool NextPage()
		{
			return MoveToNextPage();
		}

		public bool IsPagingSupport()
		{
			return true;
		}

		#region private/internal methods

		/// <summary>
		/// This does a shallow copy of very little. Be careful!
		/// </summary>
		/// <param name="results"></param>
		protected internal override void CopyStateTo(DataReaderBase results)
		{
			// Only the row list is new. pager, logger, watchers and the paging flag are private or
			// subclass fields that are not set here, so the clone keeps their defaults.
			PagedResultSet rslt = (PagedResultSet)results;
			rslt.rowsAffected = rowsAffected;
			rslt.rows = new ObjectList2<IValueTable>();
			rslt.rows.AddAll(rows);
			rslt.columnBindings = columnBindings;
			rslt.rowIndex = rowIndex;
			rslt.pageOffset = pageOffset;
			rslt.pageCache = pageCache;
			rslt.pageIndex = pageIndex;
			rslt.columnMetadata = columnMetadata;
			rslt.readers = readers;
			base.CopyStateTo(results);
		}

		/// <summary>
		/// Needs a current row. The raw text is found from the column's binding: Ordinal -2
		/// evaluates through valueSource, Ordinal &gt;= 0 indexes the row's values (a short row
		/// leaves null), and -1 asks the row element when the row has no column map. A formula or
		/// constant then replaces the text. Finally the column's reader converts it, except for
		/// binary document columns.
		/// </summary>
		protected internal override object ReadValue(int colIndex, int resultSetOutputType, int jdbcType)
		{
			if (rowIndex == -1)
				throw new DataConnectionException("CBaseResultSet", ErrorFactory.Format("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
			SqlColumnMeta col = columnMetadata[colIndex];
			if (col == null || rows == null)
				return null;
			PagedResultSet.ColumnBinding qrSum = columnBindings[colIndex];
			int columnNumber = qrSum.Ordinal;
			string columnValue = null;
			if (-2 == columnNumber)
			{
				return valueSource.GetValue(qrSum.Binding.Expression);
			}
			IValueTable rs = rows.Get(rowIndex);
			if (rs == null)
			{
				return null;
			}
			if (columnNumber > -1)
			{
				System.Collections.ArrayList axv = ((ValueRow)rs).GetValues();
				if (axv.Count > columnNumber)
				{
					columnValue = (string)axv[columnNumber];
				}
			}
			else
			{
				if (!rs.HasColumnMap())
					columnValue = ((ValueRow)rs).GetElement().GetValue(qrSum.Binding, true);
			}
			if (col.Formula != null && col.EvaluateFormula)
			{
				try
				{
					// Without a function, returnType stays -99, so the formula result is returned
					// directly only when -99 is requested. Otherwise it is turned into text and
					// passed through the column's reader.
					int returnType = -99;
					Formula f = col.Formula;
					EvdeFen.Sql.IFunction fu = f.GetFunction();
					if (fu != null)
						returnType = col.Formula.GetFunction().GetReturnDataType();
					object val = f.Evaluate(rs);
					if (returnType == resultSetOutputType)
						return val;
					else
						columnValue = Formatter.ToText(val);
				}
				catch (System.Exception e)
				{
					throw new DataConnectionException("", ArchiveException.GetMessage(e), e);
				}
			}
			else if (col.SqlConstant != null && col.EvaluateConstant)
			{
				columnValue = col.SqlConstant.GetValueAsString(null);
			}

			object formattedValue = null;
			ColumnInfo coli = col.GetInfo();
			// Binary data
			if (resultSetOutputType == 1)
			{
				// Binary output of a column with data type 1 and binary type 3 is read as document
				// content, but only when a document converter is available.
				if (coli.GetDataType() == 1 && coli.GetBinaryDataType() == 3)
				{
					DocumentConverter docConv = DocumentProvider?.GetDocumentConverter();
					if (docConv != null)
						return ReadBlob(docConv, coli, colIndex, columnValue);
				}
			}
			try
			{
				ColumnReader data = readers[colIndex];
				formattedValue = data.ReadValue(columnValue, resultSetOutputType, jdbcType);
			}
			catch (System.Exception e)
			{
				string msg = "Error obtaining value for column '" + coli.GetColumnName() + "': " + StringHelper.GetMessage(e);
				// For lenient output types, a failed conversion is logged and read as null. Other
				// types throw an exception naming the column.
				if (IsLenientType(resultSetOutputType))
				{
					if (logger != null)
						logger.Log(0, "", msg);
					return null;
				}
				throw new DataConnectionException("", msg, e);
			}
			return formattedValue;
		}

		#endregion

		/// <summary>
		/// Get the rows of the current page
		/// </summary>
		/// <returns></returns>
		internal ObjectList2<IValueTable> GetRows()
		{
			return rows;
		}

		internal void SetRows(ObjectList2<IValueTable> set)
		{
			rows = set;
		}



		public override int GetRowCount()
		{
			// Counts only the rows of the current page, not the whole result.
			int colCount = (rows == null) ? 0 : rows.Count();
			return colCount;
		}

		#region misc methods

		/// <summary>
		/// Creates the readers that convert the value of each column.
		/// </summary>
		private ColumnReader[] CreateReaders()
		{
			// Builds one reader per statement column, in column order, so readers[i] lines up with
			// columnMetadata[i] and columnBindings[i]. Data types 5, 6 and 17 get date/time
			// readers; all others get the default reader. Every column is expected to have
			// metadata here.
			ColumnReader[] data = null;
			if (base.Statement != null)
			{
				SqlCollection<SqlColumn> cols = base.Statement.GetColumns();
				if (cols.Size() > 0)
				{
					data = new ColumnReader[cols.Size()];
					for (int i = 0; i < data.Length; i++)
					{
						SqlColumnMeta cl = cols.Get(i).GetMetadata();
						ColumnInfo coli = cl.GetInfo();
						ColumnReader d = null;
						switch (coli.GetDataType())
						{
							case 5:
							case 6:
							case 17:
								d = DateTimeReader.Create(Connection, coli);
								break;
							default:
								d = DefaultReader.Create(Connection, coli);
								break;
						}
						data[i] = d;
					}
				}
			}
			return (data == null) ? new ColumnReader[0] : data;
		}

		/// <summary>
		/// Return an array of Column metadata from the native result set.
		/// </summary>
		/// <returns></returns>
		private SqlColumnMeta[] GetColumnMetadata()
		{
			// Entries can be null, and ReadValue returns null for such columns.
			if (base.Statement == null)
				return new SqlColumnMeta[0];

			SqlCollection<SqlColumn> cols = base.Statement.GetColumns();
			SqlColumnMeta[] m = new SqlColumnMeta[cols.Size()];
			for (int i = 0; i < m.Length; i++)
			{
				m[i] = cols.Get(i).GetMetadata();
			}
			return m;
		}

		/// <summary>
		/// Set up the column cache
		/// </summary>
		protected internal void BuildColumnMap()
		{
			// The first row's column map, when present, is used for the whole page, and its values
			// are column ordinals. A key that is not found falls back to the unchanged
			// OriginalName before Ordinal becomes -1.
			Hashtable colNames = null;
			if (rows != null && rows.Count() > 0)
			{
				if (((ValueRow)rows.Get(0)).HasColumnMap())
				{
					colNames = ((ValueRow)rows.Get(0)).GetColumnMap();
				}
			}

			if (base.Statement == null)
				columnBindings = new PagedResultSet.ColumnBinding[0];
			else
			{
				columnBindings = new PagedResultSet.ColumnBinding[base.Statement.GetColumns().Size()];
				for (int i = 0; i < columnBindings.Length; i++)
				{
					ColumnBinding qrSum = new PagedResultSet.ColumnBinding();
					SqlColumnMeta meta = base.Statement.GetColumns().Get(i).GetMetadata();
					if (!StringHelper.IsNullOrEmpty(meta.ExtensionType))
					{
						qrSum.Ordinal = -2;
						qrSum.Binding = StringHelper2.CreateBinding(meta.OriginalName);
					}
					else if (colNames != null && meta.OriginalName != null)
					{
						String key;
						if (!useGeneralizedNames && qualifyColumnNames && meta.Formula == null)
						{
							String table = useTableAlias ? meta.GetInfo().GetTableAlias()
											: meta.GetInfo().GetTableName();

							key = (table + "." + meta.OriginalName).ToLower();
						}
						else
						{
							key = meta.OriginalName.ToLower();
						}

						Object nameOb = null;
						if (colNames.ContainsKey(key))
						{
							nameOb = colNames[key];
						}
						else if (colNames.ContainsKey(meta.OriginalName))
						{
							nameOb = colNames[meta.OriginalName];
						}
						if (nameOb != null)
						{
							qrSum.Ordinal = (int)nameOb;
						}
						else
						{
							qrSum.Ordinal = -1;
						}
					}
					else
					{
						// Without a column map, the value is found by a binding built from
						// "table.column" (when qualifying) or the bare column name. If that
						// binding cannot be created, quotes are stripped from the metadata's
						// OriginalName in place and the binding is tried again.
						qrSum.Ordinal = -1;
						string name = null;
						if (qualifyColumnNames)
						{
							name = meta.GetInfo().GetTableName();
							if (name == null)
							{
								SqlTable table1 = base.Statement.GetTable();
								if (table1 != null)
								{
									name = table1.GetName();
								}
							}
							name = name + "." + meta.OriginalName;
						}
						else
						{
							name = meta.OriginalName;
						}
						if (name != null)
						{
							name = StringHelper.NormalizeName(name, true);
							if (meta != null && (qrSum.Binding = StringHelper2.CreateBinding(name)) == null)
							{
								meta.OriginalName = StringHelper.RemoveQuotes(meta.OriginalName);
								qrSum.Binding = StringHelper2.CreateBinding(meta.OriginalName);
							}
						}
					}
					columnBindings[i] = qrSum;
				}
			}
		}

		/// <summary>
		/// Move on to the next page.
		/// </summary>
		/// <returns> Whether the next page was moved to or not.</returns>
		private bool MoveToNextPage()
		{
			// A later cached page is reused directly. Otherwise the current page's count is saved
			// in currentRows before any clearing and added to pageOffset. For example, after row
			// 49 of a 50-row page 0, a fetched page gives pageOffset 50 and rowIndex 0. With no
			// page left, rows becomes empty and the call returns false. An empty page triggers a
			// further attempt.
			pageIndex++;
			if (pageCache != null && pageIndex < pageCache.Count())
			{
				PagedResultSet.CachedPage coll = (PagedResultSet.CachedPage)pageCache.Get(pageIndex);
				pageOffset += (rows == null) ? 0 : rows.Count();
				columnBindings = coll.Columns;
				rows = coll.Rows;
				rowIndex = 0;
				return true;
			}

			int currentRows = (rows == null) ? 0 : rows.Count();

			if (rows != null && pageCache == null)
				rows.Clear();

			ObjectList2<IValueTable> additionalResults = FetchNextPage();
			if (additionalResults == null)
			{
				rows = new ObjectList2<IValueTable>();
				rowIndex = 0;
				return false;
			}

			if (additionalResults.Count() == 0)
			{
				// Without a cache the old rows were cleared, so their count is added here.
				if (pageCache == null)
					pageOffset += currentRows;
				return MoveToNextPage();
			}

			pageOffset += currentRows;
			rows = additionalResults;
			BuildColumnMap();
			rowIndex = 0;
			if (pageCache != null)
				pageCache.Add(new PagedResultSet.CachedPage(columnBindings, rows));
			return true;
		}

		/// <summary>
		/// Returns null when there is no pager or it reports no next page. Watchers are told, with
		/// this result set as the argument, only after a page arrives. A pager failure is logged
		/// and rethrown as DataConnectionException.
		/// </summary>
		private ObjectList2<IValueTable> FetchNextPage()
		{
			if (pager == null)
				return null;

			try
			{
				if (!pager.HasNextPage())
					return null;

				ObjectList2<IValueTable> set = pager.GetNextPage();

				for (int i = 0; i < nextPageWatchers.Count(); i++)
					nextPageWatchers.Get(i).OnNextPage(this);

				return set;
			}
			catch (Exception e)
			{
				if (logger != null)
					logger.Log(0, "", "Error: " + StringHelper.GetMessage(e));
				throw new DataConnectionException("", ArchiveException.GetMessage(e), e);
			}
		}

		/// <summary>
		/// Caches the blobs of one row at a time; the cache is reset whenever the absolute position
		/// changes. A cached byte array is returned as is, and cached DBNull means no content.
		/// Content is fetched only for a DataConnection and copied in 1024-byte chunks into a byte
		/// array, and the stream is closed afterwards.
		/// </summary>
		private object ReadBlob(DocumentConverter docConv,
						ColumnInfo col,
						int colIndex,
						string val
						)
		{
			object result = null;
			if (blobCache == null
				|| blobRowIndex != GetAbsolutePosition())
			{
				blobCache = new object[GetColumnCount()];
			}
			else
			{
				result = blobCache[colIndex];
				if (result is byte[])
				{
					return result;
				}
				else if (result == System.DBNull.Value)
				{
					return null;
				}
			}
			IValueTable props = ResultRowFactory.Create();
			props.Set("Value", val);
			if (Connection is DataConnection)
			{
				result = docConv.GetContent((DataConnection)Connection, col, props);
			}
			blobRowIndex = GetAbsolutePosition();
			blobColumnIndex = colIndex;
			if (result != null)
			{
				MemoryStream memoStream = new MemoryStream();
				ContentStream stream = (ContentStream)result;

				int BUFFER_SIZE = 1024;
				byte[] buffer = new byte[BUFFER_SIZE];
				while (true)
				{
					int bytesRead = stream.Read(buffer, 0, 1024);
					if (bytesRead > 0)
						memoStream.Write(buffer, 0, bytesRead);
					else
						break;
				}
				stream.Close();
				result = memoStream.ToArray();
			}
			blobCache[colIndex] = (result == null) ? System.DBNull.Value : result;
			return result;
		}

		/// <summary>
		/// Errors from closing the stream are ignored. The blob indexes and cache are reset in
		/// every case.
		/// </summary>
		private void CloseBlobStream()
		{
			if (contentStream != null)
			{
				try
				{
					contentStream.Close();
				}
				catch (System.Exception e)
				{
				}
				finally
				{
					contentStream = null;
				}
			}
			blobRowIndex = -1;
			blobColumnIndex = -1;
			blobCache = null;
		}

		/// <summary>
		/// Keeps a page's rows together with the bindings built for them, because each page may
		/// bring its own column map. rowCount is captured at construction, so GetRowCount still
		/// works after ReleaseRows drops the rows.
		/// </summary>
		internal sealed class CachedPage : PageEntry
		{
			public PagedResultSet.ColumnBinding[] Columns = null;
			public ObjectList2<IValueTable> Rows = null;

			private int rowCount;

			public CachedPage(PagedResultSet.ColumnBinding[] columns,
				   ObjectList2<IValueTable> rows)
			{
				this.Columns = columns;
				this.Rows = rows;
				this.rowCount = rows.Count();
			}

			public override void ReleaseRows()
			{
				this.Rows = null;
			}

			public override int GetRowCount()
			{
				return this.rowCount;
			}
		}

		/// <summary>
		/// Ordinal &gt;= 0 indexes the row's value list. -1 looks the value up through Binding. -2
		/// evaluates Binding.Expression through valueSource.
		/// </summary>
		internal sealed class ColumnBinding
		{
			public int Ordinal;
			public ColumnInfo3 Binding = null;
		}

		#endregion
	}
}
