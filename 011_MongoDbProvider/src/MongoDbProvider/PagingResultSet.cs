/*
 * Forward-only result set that also exposes page control by mapping each page operation onto the
 * record cursor. Next page maps to NextChunk, first page to RewindToFirst, row-in-page to
 * SeekWithinChunk and page size to GetRowCount. Values are converted through the base class
 * without an offset.
 */
using EvdeFen.Sql;
namespace MongoDbProvider
{
	internal sealed class PagingResultSet : ResultSetBase4, IResultSet, IPageResult
	{
		private readonly IRecordCursor cursor;
		private readonly ColumnInfo[] columns;
		
		public PagingResultSet(ColumnInfo[] columnsInfo, IRecordCursor cursor, ValueConverter2 vend, MongoConnectionSettings md) : base(vend, md)
		{
			this.columns = columnsInfo;
			this.cursor = cursor;
		}

		#region IPageResult
		/// <summary>
		/// No range check is made here; the cursor decides, and ChunkedReader accepts any index and
		/// returns true.
		/// </summary>
		public bool SetIndexWithinPage(int row)
		{
			bool success = cursor.SeekWithinChunk(row);
			return success;
		}

		public int GetRowsInPage()
		{
			int numRows = cursor.GetRowCount();
			return numRows;
		}

		/// <summary>
		/// Page caching is not kept here, so the size is ignored and GetCacheSize reports 0.
		/// </summary>
		public void SetCacheSize(int pageCacheSize)
		{
		}

		public int GetCacheSize()
		{
			return 0;
		}

		public bool MoveToFirstPage()
		{
			bool success = cursor.RewindToFirst();
			return success;
		}

		public bool NextPage()
		{
			return cursor.NextChunk();
		}

        public bool IsPagingSupport()
        {
			return true;
        }
		#endregion
		
		public bool Previous() 
		{
			return false;
		}			
		
		public bool Next() 
		{			
			bool retVal = cursor.Advance();			
			return retVal;
		}
		
		/// <summary>
		/// Only -1 is handled, as a rewind to the first page; every other row returns false.
		/// </summary>
		public bool Absolute(int row) 
		{
			if (-1 == row){
				return MoveToFirstPage();
			}
			return false;	
		}		
			
		public void Close() 
		{	
			cursor.ReleaseAll();	
		}
		
		public ColumnInfo[] GetMetadata()
        {
			return this.columns;
		}		
		
		public object GetValue(int ordinal) 
		{
			int dt = this.columns[ordinal].GetDataType();

			return GetValue(ordinal, dt);
		}
			
		public object GetValue(int ordinal, int viewDataType) 
		{
			object v = ConvertValue(this.columns[ordinal], viewDataType, this.cursor.GetFieldValue(ordinal));

			if (v is DateTimeValue && Options.ConvertDateTimeToGmt)
			{
				v = ((DateTimeValue)v).K();
			}
			return v;
		}
		
		public int GetColumnCount() 
		{
			return this.columns.Length;				
		}

		public int GetRowsAffected()
		{
			return -1;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
        {
            // Only a BsonPageResultSet cursor receives the watcher.
            if(cursor is BsonPageResultSet)
            {
                ((BsonPageResultSet) cursor).SetPageWatcher(watcher);
            }
		}
	}
}
