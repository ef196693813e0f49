/*
 * Wraps another result set and replaces its column metadata with names, aliases and table aliases
 * taken from the SQL select list. Rows and values still come from the wrapped set by the same
 * ordinal, and movement is forward only.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
	internal sealed class AliasedResultSet : IResultSet
	{
		private readonly IResultSet resultSet;
		private ColumnInfo[] columns;
		
		/// <summary>
		/// Column i of the select list is paired with metadata entry i of the wrapped set, so the
		/// wrapped set must expose at least as many columns as the list has. All type, size and
		/// flag fields are copied from the wrapped entry.
		/// </summary>
		public AliasedResultSet(IResultSet rs, SqlCollection<SqlColumn> columns) 
		{
			this.resultSet = rs;
			this.columns = new ColumnInfo[columns.Size()];			

			ColumnInfo[] fromColumns = resultSet.GetMetadata();

			for(int i = 0; i < this.columns.Length; i++)
			{
				// A column tied to a table takes that table's alias; otherwise the source column's
				// table alias is kept. The chosen value fills both the table name and table alias
				// slots.
				string tableAlias = (columns.Get(i).GetTable() != null) ? columns.Get(i).GetTable().GetAlias() : fromColumns[i].GetTableAlias();
				
				MetaInfo meta = new MetaInfo(fromColumns[i].GetOrdinal()
									,fromColumns[i].GetCatalogName()
									,fromColumns[i].GetSchemaName()
									,tableAlias
									,tableAlias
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

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
			resultSet.AddNextPageWatcher(watcher);
		}
		
	}
		
}
