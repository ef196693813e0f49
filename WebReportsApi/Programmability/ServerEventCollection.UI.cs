using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WebReports.Api.Programmability
{
    /// <summary>A configured server event: a static method run at one of the ServerEventType points.</summary>
    public partial class ServerEvent
    {
        public ServerEventType EventType;
        public MethodInfo Method;

        public object Execute(object[] args)
        {
            return Method.Invoke(null, args);
        }
    }

    public partial class ServerEventCollection : List<ServerEvent>
    {
        public List<ServerEvent> GetItems(ServerEventType type)
        {
            return this.Where(e => e.EventType == type).ToList();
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
