using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WebReports.Api.Programmability
{
    /// <summary>The program code of an event: its text and language.</summary>
    public partial class CustomCode
    {
        public string ProgramCode;
        public CodeLanguage Language;
    }

    /// <summary>What an event runs: custom code, or a method of an assembly data source (DataSourceId set).</summary>
    public partial class ServerCode
    {
        public CustomCode CustomCode = new CustomCode();
        public int DataSourceId = -1;
    }

    /// <summary>Code the client runs on a user action; it may come from an assembly data source.</summary>
    public partial class ActionEvent
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
        public ServerCode ServerCode { get; set; } = new ServerCode();
        /// <summary>Names of the client actions the event is bound to.</summary>
        public List<string> Actions { get; set; } = new List<string>();
        [XmlIgnore] public bool HasActions { get { return Actions.Count > 0; } }
    }

    public partial class ActionEventCollection : List<ActionEvent>
    {
        public List<ActionEvent> GetListSortedByName() { return this.OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase).ToList(); }

        /// <summary>Removes the events whose code comes from the data source; returns their ids.</summary>
        public List<int> RemoveAllForDataSourceId(int dataSourceId)
        {
            List<int> ids = this.Where(e => e.ServerCode.DataSourceId == dataSourceId).Select(e => e.Id).ToList();
            RemoveAll(e => e.ServerCode.DataSourceId == dataSourceId);
            return ids;
        }
    }

    public partial class ServerEvent
    {
        /// <summary>The assembly data source the event's method comes from; -1 for code.</summary>
        public int DataSourceId { get; set; } = -1;
        /// <summary>A global event runs for every report (not only those that name it).</summary>
        public bool HasGlobalEvent { get; set; }
        [XmlIgnore] public bool IsUpdatable { get { return true; } }

        /// <summary>The event's code (Code, Language) and assembly source as one.</summary>
        [XmlIgnore] public ServerCode ServerCode
        {
            get
            {
                CodeLanguage language;
                Enum.TryParse(Language ?? "", true, out language);
                return new ServerCode { CustomCode = new CustomCode { ProgramCode = Code, Language = language }, DataSourceId = DataSourceId };
            }
        }
    }

    public partial class ServerEventCollection
    {
        public List<ServerEvent> GetListSortedByName() { return this.OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase).ToList(); }

        /// <summary>Removes the events whose method comes from the data source; returns their ids.</summary>
        public List<int> RemoveAllForDataSourceId(int dataSourceId)
        {
            List<int> ids = this.Where(e => e.DataSourceId == dataSourceId).Select(e => e.Id).ToList();
            RemoveAll(e => e.DataSourceId == dataSourceId);
            return ids;
        }
    }
}
