/*
 * Forward-only result set that reads rows from a record cursor and converts each field by column
 * ordinal through the base conversion. Previous and Absolute return false, and page watchers are
 * ignored.
 */
using EvdeFen.Sql;
namespace MongoDbProvider
{
	internal sealed class StreamResultSet : ResultSetBase4, IResultSet
	{
		private readonly IRecordCursor cursor;
        private readonly ColumnInfo[] columns;
		
		public StreamResultSet(ColumnInfo[] columnsInfo, IRecordCursor cursor, ValueConverter2 vend, MongoConnectionSettings md) : base(vend, md)
		{
			this.columns = columnsInfo;
			this.cursor = cursor;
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
			// Hands cleanup to the cursor, which for ChunkedReader clears and drops all cached
			// batches.
			cursor.ReleaseAll();	
		}
		
		public ColumnInfo[] GetMetadata()
        {
			return this.columns;
		}		
		
		/// <summary>
		/// Without an explicit view type, the column's own data type is used, so values come back
		/// in their declared type.
		/// </summary>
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
        }
	}
}
