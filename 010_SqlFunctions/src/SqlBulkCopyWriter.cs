/*
 * Streams a DataTable into a SQL Server table with SqlBulkCopy, using the connection and optional
 * transaction handed in beforehand. SetConnectionProvider must run before SetDestinationTable,
 * since the table name is built through that connection, and WriteTable uses all the stored state.
 */
using System;
using System.Data;
using System.Data.Common;

using EvdeFen.Sql;

using System.Data.Odbc;
using System.Data.SqlClient;

namespace SqlFunctions
{
	internal sealed class SqlBulkCopyWriter : ITableBinder
	{
		private SqlServerDataAccess con;
		private SqlTransaction txn;
		private String tableName;
		private ColumnInfo[] targetColumns;
	    
	    public void SetConnectionProvider(SqlServerDataAccess con)
	    {
            this.con = con;
	    }
	    
	    public void SetDestinationTable(SqlTable table)
	    {
	        // Without a connection the call is ignored and any earlier table name stays in place.
	        if (this.con != null)
		        this.tableName = this.con.BuildTableName(table);
	    }
	    
	    public void SetColumnMappings(ColumnInfo[] cols)
	    {
            this.targetColumns = cols;
        }
	    
        public String GetDestinationTable()
	    {
		    return tableName;
	    }
	    
	    public void WriteTable(DataTable datatable)
	    {
	        SqlBulkCopy bcp = null;
	        try
	        {
	            bcp = new SqlBulkCopy((SqlConnection)con.GetDbConnection(), SqlBulkCopyOptions.Default, txn);
	            bcp.DestinationTableName = tableName;
	            // The timeout comes from the connection's "commandtimeout" property, with 30
	            // passed to StringUtil.ToInt as the fallback.
	            bcp.BulkCopyTimeout = StringUtil.ToInt(con.dataConnection.GetConnectionProperty("commandtimeout"), 30);
	        
                if (this.targetColumns != null && this.targetColumns.Length > 0)
                {
                    for (int i = 0; i < this.targetColumns.Length; i++)
			        {
			            // Each target column maps to a source column of the same name; with no
			            // columns set, SqlBulkCopy's default ordinal mapping applies.
			            bcp.ColumnMappings.Add(this.targetColumns[i].GetColumnName(), this.targetColumns[i].GetColumnName());
			        }
                }

                bcp.WriteToServer(datatable);
	        }
	        finally
	        {
                // Closed in finally so the bulk copy is released even when WriteToServer throws.
                if (bcp != null)
                    bcp.Close();
	        }
	    }
        
        public void SetTransaction(DbTransaction txn)
        {
            // Any DbTransaction that is not a SqlTransaction fails this cast; null is allowed and
            // leaves the bulk copy outside a transaction.
            this.txn = (SqlTransaction)txn;
        }

        public void Reset()
        {
        }
	}
}
