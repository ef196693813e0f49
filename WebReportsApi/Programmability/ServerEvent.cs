using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WebReports.Api.Common;

namespace WebReports.Api.Programmability
{
    /// <summary>Code the server runs on an event (report execution, login, ...).</summary>
    public partial class ServerEvent
    {
        public ServerEvent() { }

        /// <summary>A new event with the next free id of the page info's setup.</summary>
        public ServerEvent(PageInfo pageInfo)
        {
            var events = pageInfo == null || pageInfo.SetupData == null ? null : pageInfo.SetupData.ServerEvents;
            Id = events == null || events.Count == 0 ? 1 : events.Max(e => e.Id) + 1;
        }

        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
        public string Code { get; set; }
        public string Language { get; set; }
        public List<string> Namespaces { get; set; } = new List<string>();
        public List<string> References { get; set; } = new List<string>();
    }

    public partial class ServerEventCollection : List<ServerEvent>
    {
        public ServerEvent GetItem(int id) { return Find(e => e.Id == id); }
    }
}
