using System.Collections.Generic;
using System.Linq;

namespace WebReports.Api.Programmability
{
    public partial class ActionEventCollection
    {
        /// <summary>Removes the events whose code comes from the data source; returns their ids.</summary>
        public List<int> RemoveAllForDataSourceId(int dataSourceId)
        {
            List<int> ids = this.Where(e => e.ServerCode.DataSourceId == dataSourceId).Select(e => e.Id).ToList();
            RemoveAll(e => e.ServerCode.DataSourceId == dataSourceId);
            return ids;
        }
    }

    public partial class ServerEventCollection
    {
        /// <summary>Removes the events whose method comes from the data source; returns their ids.</summary>
        public List<int> RemoveAllForDataSourceId(int dataSourceId)
        {
            List<int> ids = this.Where(e => e.DataSourceId == dataSourceId).Select(e => e.Id).ToList();
            RemoveAll(e => e.DataSourceId == dataSourceId);
            return ids;
        }
    }
}
