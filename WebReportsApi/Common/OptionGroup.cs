using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace WebReports.Api.Common
{
    /// <summary>A labelled group of options of a drop-down (an HTML optgroup).</summary>
    public partial class OptionGroup
    {
        public OptionGroup(string name) { Name = name; }

        public string Name { get; set; }
        public List<ListItem> Items { get; set; } = new List<ListItem>();
    }
}
