using System;
using System.Collections.Generic;

namespace WebReports.Api.Common
{
    public partial class CustomOption
    {
        /// <summary>The items of a List option, comma separated.</summary>
        public string ListItemStr { get; set; }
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
