using System;
using System.Collections.Generic;
using System.Linq;

namespace WebReports.Api.Programmability
{
    public partial class ServerEventCollection
    {
        public List<ServerEvent> GetListSortedByName()
        {
            return this.OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>The events set to run at the global point type.</summary>
        public List<ServerEvent> GetItems(ServerEventType type)
        {
            return this.Where(e => e.GlobalEventType == type).ToList();
        }

        /// <summary>Runs the events set for the type; returns the last one's result (null when none is set).</summary>
        public object Execute(ServerEventType type, bool? isReportEvent, params object[] args)
        {
            object result = null;
            foreach (ServerEvent serverEvent in GetItems(type))
                result = serverEvent.Execute(args);
            return result;
        }
    }
}
