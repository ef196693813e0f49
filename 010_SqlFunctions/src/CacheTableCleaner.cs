/*
 * Removes cached metadata tables selected by the script item "CacheType": it either drops a whole
 * cache table or deletes only the rows that match a given "Name". Apply reads the items and gets a
 * query builder from the "connection" context object. It also stores that connection and its
 * logger in fields, which Clean and DropTable use for logging. Both helpers first check through
 * TableExists that the table is there, then build and run one SQL statement. They log success or
 * failure instead of throwing, and they close the statement and result set in every case.
 */
using System;
using System.Text;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal sealed class CacheTableCleaner : ITextSource
	{
		/// <summary>
		/// Set by Apply and read by Clean and DropTable for the sequence id in their log messages,
		/// so those helpers depend on Apply having run first.
		/// </summary>
		private DataConnection connection;
		private ILogger logger;
		
		/// <summary>
		/// Returns null; the class does its work through Apply, not through text.
		/// </summary>
		public string GetText() {
		    return null;
		}

		public void Apply(IScriptContext context)
		{
			string cacheType = context.GetItemText("CacheType");
			connection = (DataConnection)context.GetContextObject("connection");
			logger = connection.GetLogger();
			IDataAccess db;
            try
            {
				// A failure to get the query builder is rethrown as a LogException that wraps the
				// original. It is the only error Apply lets escape, because the helpers catch
				// their own.
				db = connection.GetQueryBuilder(false);
            }
            catch (Exception ex)
            {
                throw new LogException("", StringUtil.qD(ex), ex);
            }
			
			// "ALL", and any value for which StringUtil.Xh holds, drop all four cache tables. A
			// value that matches none of the branches does nothing.
			if (StringUtil.sx("ALL", cacheType) || StringUtil.Xh(cacheType))
			{
				DropTable(db, "sys_tables");
				DropTable(db, "sys_sps");
				DropTable(db, "sys_tablecolumns");
				DropTable(db, "sys_spparams");
			}
			else if (StringUtil.sx("TABLES", cacheType))
			{
				DropTable(db, "sys_tables");
			}
			else if (StringUtil.sx("PROCEDURES", cacheType))
			{
				DropTable(db, "sys_sps");
			}
			else if (StringUtil.sx("TABLECOLUMNS", cacheType))
			{
				// When a "Name" item is given, only that table's rows are deleted from the column
				// cache; otherwise the whole table is dropped.
				string name = context.GetItemText("Name");
				if (StringUtil.Xh(name))
				{
					DropTable(db, "sys_tablecolumns");
				}
				else
				{
					Clean(db, "sys_tablecolumns", "TableName", name);
				}
			}
			else if (StringUtil.sx("PROCEDUREPARAMETERS", cacheType))
			{
				string name = context.GetItemText("Name");
				if (StringUtil.Xh(name))
				{
					DropTable(db, "sys_spparams");
				}
				else
				{
					Clean(db, "sys_spparams", "ProcedureName", name);
				}
			}
		}
		
		/// <summary>
		/// Existence is judged from the column list. A null or empty result, or any exception,
		/// counts as missing, so the helpers skip such tables without logging.
		/// </summary>
		private bool TableExists(IDataAccess db, string tablename)
		{
			try
			{
				ColumnInfo[] columns = db.GetColumns(null, null, tablename);
				return columns != null && columns.Length > 0;
			}
			catch (Exception)
            {
                return false;
            }
		}

		private void Clean(IDataAccess db, string tablename, string column, string value)
		{
			if (!TableExists(db, tablename))
				return;

			IResultSet resultSet = null;
			IDataStatement statement = null;
			StringBuilder query = new StringBuilder();
			try
			{
				QueryParameterCollection ps = new QueryParameterCollection();

                // Table and column names are bracketed and concatenated into the SQL, while the
                // value is passed as parameter p1. For example, Clean(db, "sys_spparams",
                // "ProcedureName", "X") gives DELETE FROM [sys_spparams] WHERE [ProcedureName] =
                // @p1 with p1 = "X".
                query.Append("DELETE FROM [").Append(tablename).Append("]");
                // When either the column or the value fails this check, the WHERE clause is left
                // out and every row of the table is deleted.
                if (!StringUtil.Xh(column) && !StringUtil.Xh(value))
                {
                    query.Append(" WHERE ").Append("[").Append(column).Append("] = @p1");
                    ps.Add(new QueryParameter("p1", 16, value));
                }
				statement = db.CreateStatement(new SQLQuery(SqlParser.Parse(query.ToString()), 1));
				resultSet = db.ExecuteQuery(statement, ps, 0);

                if (logger != null)
                {
                    logger.Log(3, "", "[{0}|Q-Id]\t[{2}|{3}] Cleared the cache table '{1}.'", new string[] { connection.GetSequenceId(), tablename, "META", "Cache " }, "META", "Cache ");
                }
			}
			catch (Exception ex)
			{
                // The error is logged together with the query text and then swallowed, so Apply
                // goes on to its next table.
                if (logger != null)
                {
                    logger.Log(1, "", "[{0}|Q-Id]\t[{4}|{5}] Unable to delete rows from the cache table '{1}'. Query:'{2}', Error: '{3}'", new string[] { connection.GetSequenceId(), tablename, query.ToString(), StringUtil.qD(ex), "META", "Cache " }, "META", "Cache ");
                }
			}
			finally
			{
				// Each close is tried on its own and its exception ignored, so a failing
				// result-set close still lets the statement be closed.
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private void DropTable(IDataAccess db, string tablename)
		{
			if (!TableExists(db, tablename))
				return;

			IResultSet resultSet = null;
			IDataStatement statement = null;
			StringBuilder query = new StringBuilder();
			try
			{
				QueryParameterCollection ps = new QueryParameterCollection();
				// IF EXISTS keeps the statement from failing if the table is gone by the time it
				// runs, after the TableExists check.
				query.Append("DROP TABLE IF EXISTS [").Append(tablename).Append("]");
				statement = db.CreateStatement(new SQLQuery(SqlParser.Parse(query.ToString()), 1));
				resultSet = db.ExecuteQuery(statement, ps, 0);

                if (logger != null)
                {
                    logger.Log(3, "", "[{0}|Q-Id]\t[{2}|{3}] Dropped the cache table '{1}'.", new string[] { connection.GetSequenceId(), tablename, "META", "Cache " }, "META", "Cache ");
                }
			}
			catch (Exception ex)
			{
                if (logger != null)
                {
                    logger.Log(1, "", "[{0}|Q-Id]\t[{4}|{5}] Unable to drop the cache table '{1}'. Query:'{2}', Error: '{3}'", new string[] { connection.GetSequenceId(), tablename, query.ToString(), StringUtil.qD(ex), "META", "Cache " }, "META", "Cache ");
                }
			}
			finally
			{
				if (resultSet != null)
				{
					try
					{
						resultSet.Close();
					}
					catch (Exception)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
