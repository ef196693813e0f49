using System;
using System.Data.Common;
using WebReports.Api.Common;
using WebReports.Api.Execute;

namespace WebReports.Api.Data
{
    public partial class DbConnect
    {
        DataSource dataSource;

        /// <summary>A connection helper for a source of that type and connection string.</summary>
        public static DbConnect CreateObject(PageInfo pageInfo, string dbType, string connectStr, string odbcDelim)
        {
            return new DbConnect { ConnectionString = connectStr, dataSource = new DataSource { DbType = dbType, DataConnStr = connectStr, OdbcDelim = odbcDelim } };
        }

        /// <summary>Whether the source has a table or view of that name (case-insensitive).</summary>
        public bool ExistTable(string name)
        {
            using (DbConnection conn = ReportQuery.Open(dataSource))
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = string.Equals(dataSource.DbType, "sqlite", StringComparison.OrdinalIgnoreCase)
                    ? "SELECT COUNT(*) FROM sqlite_master WHERE type IN ('table', 'view') AND LOWER(name) = LOWER(@name)"
                    : "SELECT COUNT(*) FROM information_schema.tables WHERE LOWER(table_name) = LOWER(@name)";
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@name";
                p.Value = name ?? "";
                cmd.Parameters.Add(p);
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
        }
    }
}
