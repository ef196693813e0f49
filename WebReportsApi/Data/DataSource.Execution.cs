using System.Collections.Generic;

namespace WebReports.Api.Data
{
    // Members the report execution reads: how to connect to a data source.
    public partial class DataSource
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>Source type as the admin console names it: postgres, mysql, mssql, odbc, oracle, ...</summary>
        public string DbType { get; set; }
        public string DataConnStr { get; set; }
    }

    public partial class DataSourceCollection : List<DataSource>
    {
        public DataSource GetItem(int id)
        {
            return Find(d => d.Id == id);
        }
    }
}
