using System;
using System.Collections.Generic;
using System.Linq;

namespace WebReports.Api.Common
{
    public partial class CustomOption
    {
        /// <summary>The items of a List option, comma separated.</summary>
        public string ListItemStr { get; set; }

        [System.Xml.Serialization.XmlIgnore] public List<CustomOptionListItem> ListItems
        {
            get { return (ListItemStr ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => new CustomOptionListItem { Id = id }).ToList(); }
        }
    }

    /// <summary>An item of a List option.</summary>
    public partial class CustomOptionListItem
    {
        public string Id { get; set; }
    }

    public partial class CustomOptionCollection
    {
        public CustomOption GetCustomOption(string id)
        {
            return Find(o => string.Equals(o.Id, id, StringComparison.OrdinalIgnoreCase));
        }
    }

    public partial class UdfFunction
    {
        public int Weight { get; set; }
    }
}
