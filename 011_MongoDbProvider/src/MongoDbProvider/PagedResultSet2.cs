/*
 * Presents a series of pages from an IRowCollection as one continuous result set. An inner
 * ResultSetBase3 holds the current page. When its Next runs out, FetchNextPage advances the
 * collection, notifies the page watchers, swaps the new source into the inner set and adds the
 * left page's row count to rowOffset, so GetRow and Absolute work in overall row numbers. If
 * InitializeBuffer is called with a positive size, the inner set's saved state for each page is
 * kept in a PageBuffer. Absolute(-1) can then rewind to the first page, and pages already seen are
 * replayed from the buffer instead of being fetched again.
 */
using EvdeFen;
using EvdeFen.Sql;
using System;

namespace MongoDbProvider
{
	internal sealed class PagedResultSet2 : ResultSetBase2
	{
		/// <summary>
		/// Holds the saved inner state of each page, indexed by page number, and limits how many of
		/// them stay live.
		/// </summary>
		internal sealed class PageBuffer
		{
			private ItemList<object> pages;

			private int cacheSize;

			/// <summary>
			/// Index of the first page still held; pages below it have been released, and a value
			/// above zero means the first page can no longer be restored.
			/// </summary>
			private int startIndex;

			public PageBuffer(int size)
			{
				this.cacheSize = size;
				this.pages = new ItemList<object>();
				this.startIndex = 0;
			}

			public int GetStartIndex()
			{
				return this.startIndex;
			}

			public void SetCacheSize2(int size)
			{
				this.cacheSize = size;
				this.Trim();
			}

			public int GetCacheSize2()
			{
				int result = this.cacheSize;
				return result;
			}

			public void AddPage(object page)
			{
				this.pages.Add(page);
				this.Trim();
			}

			public object GetPage(int index)
			{
				object result = this.pages.Get(index);
				return result;
			}

			public int GetPageCount()
			{
				int result = this.pages.Size();
				return result;
			}

			/// <summary>
			/// Raises startIndex to the larger of its current value and page count minus cacheSize,
			/// so at most cacheSize pages stay live; a cacheSize of zero or less keeps every page.
			/// Example: with cacheSize 2, five pages and startIndex 0, the loop stops at 3 and
			/// slots 0 to 2 are set to null.
			/// </summary>
			private void Trim()
			{
				bool flag = this.cacheSize <= 0;
				if (!flag)
				{
					int released = this.startIndex;
					int num = this.startIndex;
					while (this.GetPageCount() - this.cacheSize > num)
					{
						this.startIndex = num + 1;
						num++;
					}
					// Pages before startIndex are dropped; their slots stay so page indexes keep their meaning.
					if (this.startIndex > released)
					{
						ItemList<object> kept = new ItemList<object>();
						for (int i = 0; i < this.pages.Size(); i++)
						{
							kept.Add(i < this.startIndex ? null : this.pages.Get(i));
						}
						this.pages = kept;
					}
				}
			}

			public void Clear()
			{
				this.pages = new ItemList<object>();
				this.startIndex = 0;
			}
		}

		private IRowCollection rowCollection;

		private ItemList<INextPageWatcher> pageWatchers;

		private int pageIndex;

		private int rowOffset;

		private PagedResultSet2.PageBuffer pageBuffer;

		public PagedResultSet2(IDbSession session, IRowCollection rows, ResultSetBase3 inner): base(session, inner)
		{
			this.rowCollection = rows;
			this.pageIndex = 0;
			this.rowOffset = 0;
			this.pageWatchers = new ItemList<INextPageWatcher>();
		}

		/// <summary>
		/// Without this call pageBuffer stays null, so the set can only move forward and cannot
		/// return to its first page.
		/// </summary>
		public void InitializeBuffer(int size)
		{
			if (size > 0)
			{
				this.pageBuffer = new PagedResultSet2.PageBuffer(size);
				// Saves the first page's state as page 0 before any further page is fetched, so
				// MoveToFirstPage has something to restore.
				this.pageBuffer.AddPage(((ResultSetBase3)this._innerRS).SaveState());
			}
		}

		public override bool Next()
		{
			bool result;
			if (this._innerRS.Next())
			{
				result = true;
			}
			else
			{
				result = this.FetchNextPage();
			}
			return result;
		}

		public override bool Absolute(int index)
		{
			bool result;
			bool flag = index == -1;
			if (flag)
			{
				// With a buffer, -1 rewinds to the first page; this fails when Trim has already
				// released page 0.
				flag = (this.pageBuffer != null && this.pageBuffer.GetPageCount() > 0);
				if (flag)
				{
					result = this.MoveToFirstPage();
					return result;
				}
				// Without a buffer, going before the first row is only possible while still on the
				// first page.
				flag = (this.pageIndex > 0);
				if (flag)
				{
					result = false;
					return result;
				}
				this.rowOffset = 0;
				result = this._innerRS.Absolute(-1);
				return result;
			}
			else
			{
				// Rows of earlier pages cannot be reached from here, so an index below rowOffset
				// is rejected.
				flag = (index < this.rowOffset);
				if (flag)
				{
					throw new ResolverException("QueryResultSet", MessageFormatter.Format("Index out of range: The index must be between {0} and {1}.", new object[]
					{
						this.rowOffset,
						this.rowOffset + ((ResultSetBase2)this._innerRS).RowCount() - 1
					}));
				}
				// Turns the overall index into a page-local one: with rowOffset 100, index 105
				// becomes 5, and an index past the page end makes the inner Absolute throw.
				int num = index - this.rowOffset;
				result = this._innerRS.Absolute(num);
			}
			return result;
		}

		public override void AddNextPageWatcher(INextPageWatcher watcher)
		{
			// Null and duplicate watchers are ignored, so each watcher is notified once per page.
			if (watcher != null && !this.pageWatchers.Contains(watcher))
			{
				this.pageWatchers.Add(watcher);
			}
		}

		public override void Close()
		{
			// Runs only once; a second Close finds IsClosed set and does nothing.
			bool flag = !this.IsClosed;
			if (flag)
			{
				flag = (this.pageBuffer != null);
				if (flag)
				{
					this.pageBuffer.Clear();
				}
				this.pageWatchers.Clear();
				this.pageIndex = 0;
				this.rowOffset = 0;
				flag = (this.rowCollection != null);
				if (flag)
				{
					// A failure while closing the row collection is only logged as a warning, so
					// base.Close still runs.
					try
					{
						this.rowCollection.CloseInner();
					}
					catch (Exception ex)
					{
						this.Logger.Log(1, "Warning", StringUtil.GetExceptionMessage(ex));
					}
				}
				base.Close();
			}
		}

		public override int GetColumnCount()
		{
			int result = this._innerRS.GetColumnCount();
			return result;
		}

		public override ColumnInfo[] GetMetadata()
		{
			ColumnInfo[] result = this._innerRS.GetMetadata();
			return result;
		}

		public override int GetRow()
		{
			// Example: 50 rows on earlier pages and inner row 3 give overall row 53.
			int result = this.rowOffset + ((ResultSetBase3)this._innerRS).GetRow();
			return result;
		}

		public override bool SetIndexWithinPage(int index)
		{
			bool result;
			// Unlike Absolute, an index outside -1 to the page's row count minus one returns false
			// instead of throwing.
			if (index >= -1 && index < this.GetRowsInPage())
			{
				this._innerRS.Absolute(index);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public override int GetRowsInPage()
		{
			int result = ((ResultSetBase3)this._innerRS).RowCount();
			return result;
		}

		public override void SetCacheSize(int size)
		{
			// Has no effect until InitializeBuffer has created a buffer; a size of zero or less
			// turns trimming off.
			if (this.pageBuffer != null)
			{
				this.pageBuffer.SetCacheSize2(size);
			}
		}

		public override int GetCacheSize()
		{
			int result;
			if (this.pageBuffer != null)
			{
				result = this.pageBuffer.GetCacheSize2();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public override bool MoveToFirstPage()
		{
			bool result;
			if (this.pageBuffer == null || this.pageBuffer.GetStartIndex() != 0)
			{
				result = false;
			}
			else
			{
				Object page = this.pageBuffer.GetPage(0);
				((ResultSetBase3)this._innerRS).RestoreState(page);
				// Restoring page 0 also resets the inner cursor to -1, so the next Next call
				// returns its first row.
				this.pageIndex = 0;
				this.rowOffset = 0;
				result = true;
			}
			return result;
		}

		public override bool NextPage()
		{
			bool result = this.FetchNextPage();
			return result;
		}

		public override bool IsPagingSupport()
		{
			return true;
		}

		public IRowCollection GetPageSource()
		{
			IRowCollection source = this.rowCollection;
			return source;
		}

		private bool FetchNextPage()
		{
			this.pageIndex++;
			bool result;
			ResultSetBase3 inner = (ResultSetBase3)this._innerRS;
			// A page index already in the buffer means the page was seen before a rewind, so its
			// saved state is replayed instead of being fetched.
			bool flag = this.pageBuffer != null && this.pageIndex < this.pageBuffer.GetPageCount();
			if (flag)
			{
				Object page = this.pageBuffer.GetPage(this.pageIndex);
				// The offset grows by the row count of the page being left, read before the inner
				// source is replaced.
				this.rowOffset += inner.RowCount();
				inner.RestoreState(page);
				result = this._innerRS.Next();
			}
			else
			{
				Object source = this.FetchNextSource();
				flag = (source == null);
				if (flag)
				{
					result = false;
				}
				else
				{
					this.rowOffset += inner.RowCount();
					inner.ReplaceSource(source);
					// An empty page is skipped by fetching the next one at once, so Next only
					// returns false when the collection is exhausted.
					flag = !inner.Next();
					if (flag)
					{
						result = this.FetchNextPage();
					}
					else
					{
						flag = (this.pageBuffer != null);
						if (flag)
						{
							// Only non-empty pages are saved, and saving can make Trim release
							// older pages.
							this.pageBuffer.AddPage(((ResultSetBase3)this._innerRS).SaveState());
						}
						result = true;
					}
				}
			}
			return result;
		}

		private object FetchNextSource()
		{
			object result = null;
			// Without a row collection there is no next page, and null is returned.
			bool flag = this.rowCollection == null;
			if (!flag)
			{
				try
				{
					flag = !this.rowCollection.AdvanceQuery();
					if (flag)
					{
						result = null;
					}
					else
					{
						// Watchers are notified after the query has advanced and before the new
						// page's data is read.
						for (int i = 0; i < this.pageWatchers.Size(); i++)
						{
							this.pageWatchers.Get(i).OnNextPage(this);
						}
						// An IRowSource gives its current buffer; any other collection is asked to
						// Fetch.
						flag = (this.rowCollection is IRowSource);
						if (flag)
						{
							result = ((IRowSource)this.rowCollection).GetCurrentBuffer();
						}
						else
						{
							result = this.rowCollection.Fetch();
						}
					}
				}
				catch (System.Exception exception)
				{
					flag = (this.Logger != null);
					if (flag)
					{
						this.Logger.LogException(0, "", exception);
					}
					// Any failure while advancing, notifying watchers or reading, including a
					// watcher's exception, is logged when a logger exists and rethrown wrapped in
					// a ResolverException.
					throw new ResolverException("", ExceptionFormatter.GetMessage(exception), exception);
				}
			}
			return result;
		}
	}
}
