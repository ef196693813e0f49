using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    // The values a filter dropdown offers.
    public partial class ReportQuery
    {
        /// <summary>The first limit distinct values of a field (Entity.Column), sorted, as text.</summary>
        public static List<string> GetDistinctValues(PageInfo pageInfo, string field, int limit)
        {
            var report = new Report(pageInfo);
            report.Rows.Add(new Row { SectionType = "Detail", Cells = { new Cell { Type = CellType.Data, Text = field } } });
            report.Sorts.Add(new Sort(pageInfo, field, true));
            var q = Build(pageInfo, report, pageInfo.SetupData.Parameters);
            q.Sql = "SELECT DISTINCT" + q.Sql.Substring("SELECT".Length);
            return q.Run(null, 0, limit).Select(r => r[0] == null || r[0] is DBNull ? "" : Convert.ToString(r[0], System.Globalization.CultureInfo.InvariantCulture)).ToList();
        }
    }
}
