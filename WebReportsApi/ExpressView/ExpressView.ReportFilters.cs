using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.ExpressView
{
    // An ExpressView as the report filter dialogs read it: its data objects and its filters as report filters.
    public partial class ExpressView
    {
        /// <summary>The setup's data objects the ExpressView's columns, groups and sorts name.</summary>
        public ReportEntityCollection Entities
        {
            get
            {
                var entities = new ReportEntityCollection();
                var report = ExpressViewConverter.ConvertToAdvancedReport(pageInfo, this, new ExpressViewConverterOptions());
                foreach (var name in Execute.ReportQuery.GetReportFields(report).Select(Utilities.GetEntityName).Distinct())
                {
                    var e = pageInfo.SetupData.Entities.GetEntity(name);
                    if (e != null) entities.Add(e);
                }
                return entities;
            }
        }

        /// <summary>The ExpressView's filters (all of them must hold) as report filters.</summary>
        public ReportFilterCollection AdvancedFilters
        {
            get
            {
                var filters = new ReportFilterCollection();
                filters.AddRange(AllFilters.Select(f => new Filter(pageInfo, f.FilterText) { Operator = Filter.FilterOperatorEnum(f.Operator), Values = (f.Values ?? new string[0]).ToList() }));
                return filters;
            }
        }
    }

    public static partial class ExpressViewConverter
    {
        public static Report ConvertToAdvancedReport(PageInfo pageInfo, ExpressView expressView, ExpressViewConverterOptions options)
        {
            return ConvertToAdvancedReport(pageInfo, expressView, options, false);
        }
    }
}
