using System.Collections.Generic;
using System.Linq;

namespace WebReports.Api.Reports
{
    // The schedule endpoints' share of Entity: a batch e-mail data object's categories.
    public partial class Entity
    {
        /// <summary>The categories the data object belongs to (Category, comma-separated).</summary>
        public List<string> Categories
        {
            get { return (Category ?? "").Split(',').Select(c => c.Trim()).Where(c => c != "").ToList(); }
        }
    }
}
