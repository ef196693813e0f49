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

    public partial class Filter
    {
        /// <summary>The field as the database names it: "table.column" (the data object's DbName for its name).</summary>
        public string DbName
        {
            get
            {
                int dot = (FilterText ?? "").IndexOf('.');
                Entity entity = dot > 0 && pageInfo != null ? pageInfo.SetupData.Entities.GetEntity(FilterText.Substring(0, dot)) : null;
                return entity == null ? FilterText : entity.DbName + FilterText.Substring(dot);
            }
        }

        /// <summary>The values as shown to the user, when they differ from Value.</summary>
        public string ValueStr { get; set; }
    }
}
