using System.Collections.Generic;
using System.Xml.Serialization;

namespace WebReports.Api.Reports
{
    public partial class Join
    {
        /// <summary>Comes from a static (parent) configuration: shown, not edited.</summary>
        [XmlIgnore] public bool IsStatic { get; set; }
        // The joins name their data objects by id (which is the name until an id is set).
        [XmlIgnore] public string EntityFromId { get { return EntityFromName; } set { EntityFromName = value; } }
        [XmlIgnore] public string EntityToId { get { return EntityToName; } set { EntityToName = value; } }
        [XmlIgnore] public string DisplayFromName { get { return EntityFromName; } }
        [XmlIgnore] public string DisplayToName { get { return EntityToName; } }
    }

    public partial class JoinCollection
    {
        public List<Join> GetListSortedByFromName()
        {
            var list = new List<Join>(this);
            list.Sort((a, b) => string.Compare(a.DisplayFromName + "=>" + a.DisplayToName, b.DisplayFromName + "=>" + b.DisplayToName, System.StringComparison.OrdinalIgnoreCase));
            return list;
        }
    }
}
