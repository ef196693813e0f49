using WebReports.Api.Common;
using System.Linq;

namespace WebReports.Api.Theme
{
    public partial class CrossTabReportTheme
    {
        /// <summary>Stores the session's report as the crosstab theme name (its crosstab of that id read back as the theme's).</summary>
        public static void Save(PageInfo pageInfo, int crossTabId, string name)
        {
            Save(pageInfo, ReportThemeType.CrossTab, name, pageInfo.Report);
        }
    }
}
