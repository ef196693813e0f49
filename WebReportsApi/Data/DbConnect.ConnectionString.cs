using System.Data.Common;

namespace WebReports.Api.Data
{
    // Plug-in's share of the data model until the owner's files land.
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
