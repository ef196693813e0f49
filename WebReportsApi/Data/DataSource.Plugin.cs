using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace WebReports.Api.Data
{
    // Plug-in's share of the data model until the owner's files land.
    public partial class DataSource
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string DbType { get; set; }
        public string DataConnStr { get; set; }
    }

    public partial class DataSourceCollection : List<DataSource>
    {
        public DataSource GetItem(int id)
        {
            return this.FirstOrDefault(d => d.Id == id);
        }
    }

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
