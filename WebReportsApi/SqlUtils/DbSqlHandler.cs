using System.Collections.Generic;
using System.Data;

namespace WebReports.Api.SqlUtils
{
    /// <summary>
    /// Runs one statement (Stmt) with its parameters (SqlParams) on a fresh connection.
    /// The parameters are used up by each run, so a caller adds them again for the next row
    /// while Stmt stays until it is set again or cleared.
    /// </summary>
    public partial class DbSqlHandler
    {
        private readonly DbObjectFactory.DataSourceType dbType;
        private readonly string connectionString;

        public string Stmt { get; set; }
        public List<IDbDataParameter> SqlParams { get; } = new List<IDbDataParameter>();

        public DbSqlHandler(DbObjectFactory.DataSourceType dbType, string connectionString)
        {
            this.dbType = dbType;
            this.connectionString = connectionString;
        }

        /// <summary>Runs Stmt as a non-query; returns the rows affected.</summary>
        public int ExecuteNQCmd()
        {
            return Run(cmd => cmd.ExecuteNonQuery());
        }

        /// <summary>Runs Stmt and returns every result set as a table of one DataSet.</summary>
        public DataSet ExecuteReadCmd()
        {
            return Run(cmd =>
            {
                DataSet ds = new DataSet();
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    // Load moves the reader to the next result set and closes it after the last.
                    while (!reader.IsClosed)
                    {
                        DataTable table = new DataTable(ds.Tables.Count == 0 ? "Table" : "Table" + ds.Tables.Count);
                        ds.Tables.Add(table);
                        table.Load(reader);
                    }
                }
                return ds;
            });
        }

        public void Clear()
        {
            Stmt = null;
            SqlParams.Clear();
        }

        private T Run<T>(System.Func<IDbCommand, T> action)
        {
            try
            {
                using (IDbConnection conn = DbObjectFactory.GetConnection(dbType, connectionString))
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    conn.Open();
                    cmd.CommandText = Stmt;
                    foreach (IDbDataParameter p in SqlParams)
                    {
                        cmd.Parameters.Add(p);
                    }
                    return action(cmd);
                }
            }
            finally
            {
                SqlParams.Clear();
            }
        }
    }
}
