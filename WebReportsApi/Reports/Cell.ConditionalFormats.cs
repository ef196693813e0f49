using System.Collections.Generic;
using System.Linq;

namespace WebReports.Api.Reports
{
    public partial class Cell
    {
        /// <summary>The cell's conditional formats (Conditionals, each formula~action~value) as formula, action and value.</summary>
        public IEnumerable<string[]> ConditionalFormats
        {
            get
            {
                return Conditionals.Select(c => c.Split('~')).Where(p => p.Length >= 3)
                    .Select(p => new[] { string.Join("~", p.Take(p.Length - 2)), p[p.Length - 2], p[p.Length - 1] });
            }
        }
    }
}
