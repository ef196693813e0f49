using System.Data.Common;

namespace WebReports.Api.Data
{
    // What plug-ins read of the data model: a DbConnect's connection string and a SqlObject's DbConnect.
    public partial class DbConnect
    {
        public string ConnectionString { get; set; }

        /// <summary>One key of the connection string, or null when absent.</summary>
        public string GetConnectionStringParam(string key)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            object value;
            return builder.TryGetValue(key, out value) ? value as string : null;
        }
    }

    public partial class SqlObject
    {
        public DbConnect DbConnect { get; set; }
    }
}
