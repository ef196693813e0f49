using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.ExpressView
{
    /// <summary>What the viewer changed on an ExpressView before its export: the column widths.</summary>
    public partial class ExpressViewAdjustments
    {
        public List<int> ColumnWidths { get; set; }
    }

    public partial class ExpressViewConverterOptions
    {
        public ExpressViewAdjustments Adjustments { get; set; }
        /// <summary>The view is a dashboard tile being exported, with the dashboard's filters on it.</summary>
        public bool ExportAsDashboardVisualization { get; set; }
        public List<SerializableFilter> DashboardVisualizationFilters { get; set; }
        /// <summary>Data objects the JS API's filters name; the report holds them too.</summary>
        public List<string> JsApiEntitiesNames { get; set; }
    }

    public partial class ExpressView
    {
        /// <summary>Page width (pixels at 96 dpi) a pdf or rtf export lays the columns out in.</summary>
        public const int ExportPageWidth = 720;

        /// <summary>For pdf and rtf, scales the column widths down so the columns fit the page's width.</summary>
        public static void ScaleColumnWidthsForExport(string exportType, ExpressView expressView)
        {
            if (exportType != "pdf" && exportType != "rtf") return;
            int total = expressView.Columns.Sum(c => c.Width);
            if (total <= ExportPageWidth) return;
            foreach (var c in expressView.Columns) c.Width = c.Width * ExportPageWidth / total;
        }
    }

    public static partial class ExpressViewConverter
    {
        static void ApplyViewerOptions(PageInfo pageInfo, Report report, ExpressViewConverterOptions options)
        {
            if (options == null) return;
            if (options.DynamicFilters != null) report.DynamicFilters.AddRange(options.DynamicFilters);
            if (options.Adjustments != null && options.Adjustments.ColumnWidths != null) report.Columns.SetWidths(options.Adjustments.ColumnWidths);
            foreach (var f in options.DashboardVisualizationFilters ?? new List<SerializableFilter>())
                report.Filters.Add(new Filter(pageInfo, f.FilterText) { Operator = f.Operator, AndFlag = f.AndFlag, Values = new List<string>(f.Values ?? new List<string>()) });
            foreach (var name in options.JsApiEntitiesNames ?? new List<string>())
                if (report.Entities.GetEntity(name) == null) report.Entities.Add(pageInfo.SetupData.Entities.GetEntity(name, false, false), true);
        }
    }
}
