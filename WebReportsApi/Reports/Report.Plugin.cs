using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Execute;

namespace WebReports.Api.Reports
{
    // Members that server events (user code) read of a report.
    public partial class ReportObject
    {
        public string Description { get; set; }

        public string GetXml()
        {
            return GetOuterXml();
        }
    }

    public partial class Report
    {
        /// <summary>The parameter values of a run.</summary>
        public ParameterCollection ExecParameters { get; set; } = new ParameterCollection();

        /// <summary>The data objects the report reads, in order of first use.</summary>
        public List<Entity> Entities
        {
            get
            {
                return ReportQuery.GetReportFields(this).Select(f => pageInfo.SetupData.Entities.GetEntity(f.Split('.')[0]))
                    .Where(e => e != null).Distinct().ToList();
            }
        }
    }
}
