/*
 * Wraps another result set and renames its columns from the SQL select list. Table name, table
 * alias and all type information are kept from the wrapped metadata, and rows and values pass
 * through unchanged by ordinal.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
	internal sealed class ColumnMappedResultSet : IResultSet
	{
		private readonly IResultSet resultSet;
		private ColumnInfo[] columns;
		
		/// <summary>
		/// Entry i of the select list is matched with metadata entry i of the wrapped set, so the
		/// wrapped set needs at least as many columns. Only the column name and alias come from the
		/// list.
		/// </summary>
		public ColumnMappedResultSet(IResultSet rs, SqlCollection<SqlColumn> columns) 
		{
			this.resultSet = rs;
			this.columns = new ColumnInfo[columns.Size()];			
			
			ColumnInfo[] fromColumns = resultSet.GetMetadata();			
			for(int i = 0; i < this.columns.Length; i++)
			{
				MetaInfo meta = new MetaInfo(fromColumns[i].GetOrdinal()
									,fromColumns[i].GetCatalogName()
									,fromColumns[i].GetSchemaName()
									,fromColumns[i].GetTableName()
									,fromColumns[i].GetTableAlias()
									,columns.Get(i).GetColumnName()
									,columns.Get(i).GetAlias()
									,fromColumns[i].GetDataType()
									,fromColumns[i].GetBinaryDataType()
									,fromColumns[i].GetColumnSize()
									,fromColumns[i].GetPrecision()
									,fromColumns[i].GetScale()
									,fromColumns[i].GetIsDbGenerated()
									,fromColumns[i].GetIsOwnedByDB()
									,fromColumns[i].GetIsHidden()
									,fromColumns[i].GetIsNullable()
									,fromColumns[i].GetIsReadonly()
									,fromColumns[i].GetIsKey()
									,fromColumns[i].GetIsAutoIncrement()
									,fromColumns[i].GetDescription()
									,fromColumns[i].GetReference()
									,InfoUtilities.CloneExtraInfo(fromColumns[i]));

				this.columns[i] = meta;
			}
		}
		
		/// <summary>
		/// Navigation is forward only; Previous and Absolute always return false.
		/// </summary>
		public bool Previous() 
		{
			return false;			
		}
		
		public bool Next() 
		{
			return resultSet.Next();
		}
		
		public bool Absolute(int row) 
		{
			return false;
		}
			
		public void Close() 
		{
			resultSet.Close();
		}
		
		public ColumnInfo[] GetMetadata()
        {
			return columns;
		}
		
		public object GetValue(int ordinal) 
		{
			return resultSet.GetValue(ordinal);
		}
			
		public object GetValue(int ordinal, int viewDataType) 
		{
			return resultSet.GetValue(ordinal, viewDataType);
		}
				
		public int GetColumnCount() 
		{
			return columns.Length;
		}		

		public int GetRowsAffected()
		{
			return -1;
		}

		/// <summary>
		/// The watcher is not forwarded to the wrapped set, so this call has no effect.
		/// </summary>
		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
		}
	}
}
