/*
 * Forward-only result set over a record cursor that reads each column from the cursor's fields
 * shifted by a fixed offset. Values are converted through the shared base conversion, and Close
 * releases the cursor's cached batches.
 */
using EvdeFen.Sql;
namespace MongoDbProvider
{
	internal sealed class OffsetResultSet : ResultSetBase4, IResultSet
	{
		private readonly IRecordCursor cursor;
		private readonly ColumnInfo[] columns;
		private readonly int offset;
		
		public OffsetResultSet(ColumnInfo[] columnsInfo, IRecordCursor cursor, int offset, ValueConverter2 vend, MongoConnectionSettings md) : base(vend, md)
		{
			this.columns = columnsInfo;
			this.cursor = cursor;
			this.offset = offset;
		}
		
		public bool Previous() 
		{
			return false;
		}			
		
		public bool Next() 
		{			
			bool retVal = cursor.Advance();			
			return retVal;
		}
		
		public bool Absolute(int row) 
		{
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
			int dataType = this.columns[ordinal].GetDataType();

			return GetValue(ordinal, dataType);
		}		
			
		public object GetValue(int ordinal, int viewDataType) 
		{
			// Ordinal and field differ by the offset: with offset 2, column 0 reads field 2 and
			// column 3 reads field 5.
			object v = ConvertValue(this.columns[ordinal], viewDataType, this.cursor.GetFieldValue(ordinal + offset));

            // Date values are passed through K() only when the settings ask for GMT conversion.
            if(v is DateTimeValue && base.Options.ConvertDateTimeToGmt)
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
            // Only the two named cursor types accept a page watcher; with any other cursor the
            // watcher is dropped.
            if (cursor is CursorPageResultSet)
            {
                ((CursorPageResultSet) cursor).SetPageWatcher(watcher);
			} else if(cursor is CursorPageResultSet2)
            {
                ((CursorPageResultSet2) cursor).SetNextPageWatcher(watcher);
            }
        }
	}
}
