using System.Reflection;
using System.Xml.Serialization;

namespace WebReports.Api.Programmability
{
    public partial class ServerEvent
    {
        /// <summary>The point where this event runs.</summary>
        [XmlAttribute] public ServerEventType EventType { get; set; }
        /// <summary>The static method the event's code compiles to.</summary>
        [XmlIgnore] public MethodInfo Method { get; set; }

        public object Execute(object[] args)
        {
            return Method == null ? null : Method.Invoke(null, args);
        }
    }
}
