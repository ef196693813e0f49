using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    /// <summary>A report category of the setup (reports can be filed under one).</summary>
    public partial class ReportCategory
    {
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
    }

    public partial class ReportCategoryCollection : List<ReportCategory>
    {
        public string GetId(string name) { return this.Where(c => c.Name == name).Select(c => c.Id).FirstOrDefault(); }
        public string GetName(string id) { return this.Where(c => c.Id == id).Select(c => c.Name).FirstOrDefault(); }
    }

    public partial class SetupData
    {
        public ReportCategoryCollection Categories { get; set; } = new ReportCategoryCollection();
    }

    public partial class ParameterCollection
    {
        /// <summary>
        /// Sets a parameter's value (and prompt text) from the JavaScript API, adding the parameter when the setup
        /// has none; false when the parameter is hidden (its value cannot be set from outside).
        /// </summary>
        public bool AddOrUpdateVisible(string name, string value, string promptText, string type)
        {
            var parameter = GetParameter(name) ?? NewParameter(name);
            if (parameter.IsHidden) return false;
            parameter.Value = value;
            if (!string.IsNullOrEmpty(promptText)) parameter.PromptText = promptText;
            return true;
        }
    }

    public static partial class Log
    {
        /// <summary>Names the report the thread works on in the log lines it writes (the ReportId property).</summary>
        public static void SetThreadReportId(string reportId)
        {
            log4net.ThreadContext.Properties["ReportId"] = reportId;
        }
    }
}

namespace WebReports.Api.ExpressView
{
    public partial class ExpressViewExportSettings
    {
        /// <summary>What the output shows when no rows qualify.</summary>
        public Reports.Report.ReportNoDataRenderType NoDataQualifiedMode { get; set; } = Reports.Report.ReportNoDataRenderType.ShowMessage;
    }

    public partial class ExpressView
    {
        /// <summary>The report category it is filed under, or null.</summary>
        public string SingleCategoryId { get; set; }
        /// <summary>A data object the JavaScript API gave the ExpressView (its SQL, keys, data source).</summary>
        public Common.wrApiReportOptions ApiReportOptions { get; set; }
        /// <summary>Data objects and joins the ExpressView brings with it, as setup XML.</summary>
        public string CustomEntitiesXml { get; set; }
        public string CustomJoinsXml { get; set; }
        public int DbRowLimitCounter { get; set; }

        /// <summary>After the client's copy is read in: top-N groups that are no longer grouped on are dropped.</summary>
        public void OnDeserialization()
        {
            TopNFilter.ForEachGroups.RemoveAll(g => !GroupByFields.Any(f => f.BreakText == g));
        }
    }

    public static partial class ExpressViewConverter
    {
        /// <summary>
        /// Makes the advanced report the scheduler runs for the ExpressView the session's active report; to an Excel or csv export type
        /// (the view's, which the callers set first) with its groups flattened as the view says.
        /// </summary>
        public static void ConvertForScheduler(Common.PageInfo pageInfo, ExpressView expressView)
        {
            var flatten = expressView.ExportSettings.FlattenGroupsInExcelAndCsv
                && (expressView.ExportType == Common.wrExportType.Excel || expressView.ExportType == Common.wrExportType.Csv);
            var options = new ExpressViewConverterOptions { UseGroupColors = expressView.ExportSettings.UseGroupColors, FlattenGroups = flatten };
            var report = ConvertToAdvancedReport(pageInfo, expressView, options, true);
            report.Name = expressView.Name;
            pageInfo.ReportObjectFactory.Active = report;
        }
    }
}
