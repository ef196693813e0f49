/*
 * List entry for a data source, holding only its id and name.
 */
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    public class DataSourceListItemResource : IClientResource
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
    }
}
