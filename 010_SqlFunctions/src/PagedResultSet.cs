/*
 * Presents the pages from a page provider as one continuous cursor over an inner BaseResultSet
 * that holds one page at a time. _currentPage holds the number of rows in all earlier pages, so
 * GetRow adds it to the inner row index. When the inner cursor runs out, _nextRS either restores a
 * cached page state or fetches a new page, notifying watchers, rebinding the inner set and
 * skipping empty pages. An optional PageCache, started by InitPageCache, keeps saved page states
 * so Absolute(-1) can rewind to page 0 while no page has been released.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class PagedResultSet : PagedResultSetBase
	{
		/// <summary>
		/// Holds the saved state of pages in fetch order. Pages beyond the cache size are counted
		/// as released and their state is dropped; their slots stay in the list.
		/// </summary>
		internal sealed class PageCache
		{
			private RecordList<object> pages;
			private int cacheSize;
			private int releasedCount;
			public PageCache(int c)
			{
				// A size of 0 or less turns trimming off: Trim returns at once.
				cacheSize = c;
				pages = new RecordList<object>();
				releasedCount = 0;
			}
			public int GetReleasedCount()
			{
				int c = releasedCount;
				return c;
			}
			public void SetCacheSize2(int c)
			{
				cacheSize = c;
				Trim();
			}
			public int GetCacheSize2()
			{
				int c = cacheSize;
				return c;
			}
			public void AddPage(object c)
			{
				pages.Add(c);
				Trim();
			}
			public object GetPage(int c)
			{
				object f = pages.GetAt(c);
				return f;
			}
			public int GetPageCount()
			{
				int c = pages.CountItems();
				return c;
			}
			private void Trim()
			{

				if (cacheSize <= 0)
				{
					return;
				}

				// Example: size 2 with a fourth page added gives count 4, so slots 0 and 1 are
				// nulled and releasedCount becomes 2; slots stay in place so indexes still match
				// page numbers.
				for (var c = releasedCount; c < GetPageCount() - cacheSize; c++)
				{
					pages.SetAt(c, null);
					releasedCount++;
				}

			}
			public void Reset()
			{
				pages = new RecordList<object>();
				releasedCount = 0;
			}
		}
		private IResultSet2 _daoSource;
		private RecordList<INextPageWatcher> _nextPageWatchers;
		private int cache_index;
		private int _currentPage;
		private PageCache _cache;
		public PagedResultSet(IDataSession conn, IResultSet2 daoSource, BaseResultSet innerRS) : base(conn, innerRS)
		{
			this._daoSource = daoSource;
			this.cache_index = 0;
			this._currentPage = 0;
			this._nextPageWatchers = new RecordList<INextPageWatcher>();
		}
		public void InitPageCache(int size)
		{
			if(size > 0)
			{
				this._cache = new PageCache(size);
				// Page 0's state goes in slot 0 so MoveToFirstPage can restore it.
				this._cache.AddPage(((BaseResultSet)this._innerRS).SaveState());
			}
		}
		public override bool Next()
		{
			bool result;
			if(this._innerRS.Next())
			{
				result = true;
			}
			else
			{
				result = this._nextRS();
			}
			return result;
		}
		public override bool Absolute(int rowIndex)
		{
			bool result;
			if(rowIndex == -1)
			{
				// Rewinding needs the cache; without it, -1 works only while still on the first
				// page.
				if(this._cache != null && this._cache.GetPageCount() > 0)
				{
					result = this.MoveToFirstPage();
				}
				else
				{
					if(this.cache_index > 0)
					{
						result = false;
					}
					else
					{
						this._currentPage = 0;
						result = this._innerRS.Absolute(-1);
					}
				}
			}
			else
			{
				// Rows before the current page cannot be reached and throw; others become
				// page-relative, and the inner Absolute throws past the page's end.
				if(rowIndex < this._currentPage)
				{
					throw new LogException("QueryResultSet", ErrorFactory.Format("Index out of range: The index must be between {0} and {1}.", new object[]
					{
						this._currentPage,
						this._currentPage + ((PagedResultSetBase)this._innerRS).GetCount() - 1
					}));
				}
				int rowIndex2 = rowIndex - this._currentPage;
				result = this._innerRS.Absolute(rowIndex2);
			}
			return result;
		}
		public override void AddNextPageWatcher(INextPageWatcher watcher)
		{
			// Null and already registered watchers are ignored.
			if(watcher != null && !this._nextPageWatchers.Contains(watcher))
			{
				this._nextPageWatchers.Add(watcher);
			}
		}
		public override void Close()
		{
			if(!this.closed)
			{
				if(this._cache != null)
				{
					this._cache.Reset();
				}
				this._nextPageWatchers.Clear();
				this.cache_index = 0;
				this._currentPage = 0;
				if(this._daoSource != null)
				{
					// A failing provider close is logged as a warning so the base close still
					// runs.
					try
					{
						this._daoSource.Close();
					}
					catch(Exception ex)
					{
						base.logger.Log(1, "Warning", StringUtil.GetExceptionMessage(ex));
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
			int result = this._currentPage + ((BaseResultSet)this._innerRS).GetRow();
			return result;
		}
		public override bool SetIndexWithinPage(int rowIndex)
		{
			bool result;
			if(rowIndex >= -1 && rowIndex < this.GetRowsInPage())
			{
				this._innerRS.Absolute(rowIndex);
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
			int result = ((BaseResultSet)this._innerRS).GetCount();
			return result;
		}
		public override void SetCacheSize(int size)
		{
			if(this._cache != null)
			{
				this._cache.SetCacheSize2(size);
			}
		}
		public override int GetCacheSize()
		{
			int result;
			if(this._cache != null)
			{
				result = this._cache.GetCacheSize2();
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
			// Once any slot is released, page 0's state is gone and rewinding returns false.
			if(this._cache != null && this._cache.GetReleasedCount() == 0)
			{
				object session = this._cache.GetPage(0);
				((BaseResultSet)this._innerRS).RestoreState(session);
				this.cache_index = 0;
				this._currentPage = 0;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public override bool NextPage()
		{
			bool result = this._nextRS();
			return result;
		}
		public override bool IsPagingSupport()
		{
			bool result = true;
			return result;
		}
		public IResultSet2 GetPageProvider()
		{
			IResultSet2 result = this._daoSource;
			return result;
		}
		private bool _nextRS()
		{
			// Incremented first so that it indexes the page being moved to.
			this.cache_index++;
			BaseResultSet baseResultSet = (BaseResultSet)this._innerRS;
			bool result;
			if(this._cache != null && this.cache_index < this._cache.GetPageCount())
			{
				object session = this._cache.GetPage(this.cache_index);
				// The outgoing page's count is added before the restore; example: pages of 10 rows
				// each, so on page 1 _currentPage is 10 and inner row 3 reports 13.
				this._currentPage += baseResultSet.GetCount();
				baseResultSet.RestoreState(session);
				result = this._innerRS.Next();
			}
			else
			{
				object files = this._fetchRS();
				if(files == null)
				{
					result = false;
				}
				else
				{
					this._currentPage += baseResultSet.GetCount();
					baseResultSet.Rebind(files);
					// An empty fetched page makes the method recurse to the next one; only pages
					// with rows are cached.
					if(!baseResultSet.Next())
					{
						result = this._nextRS();
					}
					else
					{
						if(this._cache != null)
						{
							this._cache.AddPage(((BaseResultSet)this._innerRS).SaveState());
						}
						result = true;
					}
				}
			}
			return result;
		}
		private object _fetchRS()
		{
			object result;
			if(this._daoSource == null)
			{
				result = null;
			}
			else
			{
				try
				{
					// A false TryFillBuffer ends the data; otherwise watchers are told before the
					// page is read, from the buffered page when the provider offers one.
					if(!this._daoSource.TryFillBuffer())
					{
						result = null;
					}
					else
					{
						for(int i = 0; i < this._nextPageWatchers.CountItems(); i++)
						{
							this._nextPageWatchers.GetAt(i).OnNextPage(this);
						}
						if(this._daoSource is IExtendedRowSet)
						{
							result = ((IExtendedRowSet)this._daoSource).GetBufferedPage();
						}
						else
						{
							result = this._daoSource.ReadPage();
						}
					}
				}
				catch(Exception ex)
				{
					// Any error is logged, then rethrown wrapped in a LogException.
					if(base.logger != null)
					{
						base.logger.LogException(0, "", ex);
					}
					throw new LogException("", ExceptionFormatter.Format(ex), ex);
				}
			}
			return result;
		}
	}
}
