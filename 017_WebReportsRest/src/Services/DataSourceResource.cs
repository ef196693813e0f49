/*
 * Full data source as exchanged with clients. DbType uses the accessor's enum names, and
 * Connection holds the connection string.
 */
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    public class DataSourceResource : IClientResource
    {
        public string Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string DbType
        {
            get;
            set;
        }

        public string Connection
        {
            get;
            set;
        }

        public string Schema
        {
            get;
            set;
        }
    }
}
