/*
 * A result set with no rows: Next, Previous and Absolute return false, values are null, rows
 * affected is 0 and Close does nothing.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
	internal sealed class EmptyResultSet : IResultSet
	{
		private readonly ColumnInfo[] columns;

        /// <summary>
        /// The parameterless form exposes empty metadata; the other form returns the given columns
        /// from GetMetadata.
        /// </summary>
        public EmptyResultSet() : this(new ColumnInfo[0]){
        }

        public EmptyResultSet(ColumnInfo[] columns){
            this.columns = columns;
        }

		public bool Previous() 
		{
			return false;
		}			
		
		public bool Next() 
		{			
			return false;
		}
		
		public bool Absolute(int row) 
		{
			return false;
		}
			
		public void Close() 
		{	
		}
		
		public ColumnInfo[] GetMetadata() 
		{
			return columns;
		}		
		
		public object GetValue(int ordinal) 
		{
			return null;			
		}		
			
		public object GetValue(int ordinal, int viewDataType) 
		{
			return null;			
		}			
		
		public int GetColumnCount() 
		{
			return 0;			
		}		

		public int GetRowsAffected()
		{
			return 0;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
		}
	}


}
