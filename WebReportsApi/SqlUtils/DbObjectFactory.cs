using System.Data;
using Mono.Data.Sqlite;

namespace WebReports.Api.SqlUtils
{
    /// <summary>
    /// Creates the provider objects (connection, command, parameter) for a data source type.
    /// </summary>
    public partial class DbObjectFactory
    {
        public enum DataSourceType
        {
            SQLite
        }

        public static IDbConnection GetConnection(DataSourceType type, string connectionString)
        {
            return new SqliteConnection(connectionString);
        }

        public static IDbDataParameter GetParameter(DataSourceType type, string name, object value)
        {
            return new SqliteParameter(name, value ?? System.DBNull.Value);
        }
    }
}
