/*
 * Converts a dashboard report item between the API ReportItem and a client form. The constructor
 * passes position, size and style to the base class. It then copies the display flags and the UDF
 * data, and turns the filter and parameter collections into client collections. Save builds a
 * fresh ReportItem from these fields and calls each collection's own Save. ParentId is read from
 * the owning dashboard report, but Save never writes it back.
 */
namespace WebReports.UI.Client
{
    public class ClientDashboardReportItem: ClientDashboardItem
    {
        public string Report;
        public string TitleText;
        public bool AllowSearching;
        public bool AllowScrolling;
        public bool DesignSuppressExecution;
        public bool AutoSizeExecution;
        public int ReloadInterval;
        public string UdfData;
        public string ParentId;

        public ClientCompositeFilterValueCollection FilterValues;
        public ClientCompositeParameterValueCollection ParameterValues;
        public ClientCompositeFilterPromptCollection FilterPrompts;
        public ClientCompositeParameterPromptCollection ParameterPrompts;

        /// <summary>
        /// Strings start empty and the four collections start empty rather than null. Save calls a
        /// method on each collection, so a default-built item can be saved.
        /// </summary>
        public ClientDashboardReportItem()
        {
            Report = "";
            TitleText = "";
            AllowSearching = true;
            AllowScrolling = true;
            DesignSuppressExecution = false;
            AutoSizeExecution = true;
            ReloadInterval = 0;
            UdfData = "";
            ParentId = "";
            FilterValues = new ClientCompositeFilterValueCollection();
            ParameterValues = new ClientCompositeParameterValueCollection();
            FilterPrompts = new ClientCompositeFilterPromptCollection();
            ParameterPrompts = new ClientCompositeParameterPromptCollection();
        }

        public ClientDashboardReportItem(Api.Common.PageInfo pageInfo,
                                        Api.Composite.Dashboard.ReportItem reportReportItem,
                                        Api.Composite.Dashboard.DashboardReport dashboardReport)
            : base(reportReportItem.X, reportReportItem.Y, reportReportItem.Width, reportReportItem.Height, reportReportItem.Style)
        {
            Report = reportReportItem.Report;
            TitleText = reportReportItem.TitleText;
            AllowSearching = reportReportItem.AllowSearching;
            AllowScrolling = reportReportItem.AllowScrolling;
            DesignSuppressExecution = reportReportItem.DesignSuppressExecution;
            AutoSizeExecution = reportReportItem.AutoSizeExecution;
            ReloadInterval = reportReportItem.ReloadInterval;
            UdfData = reportReportItem.UdfData;
            // ParentId comes from the dashboard report passed in, not from the item itself.
            ParentId = dashboardReport.Id;
            FilterValues = new ClientCompositeFilterValueCollection(pageInfo, reportReportItem.FilterValues);
            ParameterValues = new ClientCompositeParameterValueCollection(pageInfo, reportReportItem.ParameterValues);
            FilterPrompts = new ClientCompositeFilterPromptCollection(reportReportItem.FilterPrompts);
            ParameterPrompts = new ClientCompositeParameterPromptCollection(reportReportItem.ParameterPrompts);
        }

        public Api.Composite.Dashboard.ReportItem Save(Api.Common.PageInfo pageInfo)
        {
            Api.Composite.Dashboard.ReportItem result = new Api.Composite.Dashboard.ReportItem(pageInfo);

            result.X = X;
            result.Y = Y;
            result.Width = Width;
            result.Height = Height;
            // Style.Save fills the Style object that the new ReportItem already holds; no new
            // Style is assigned.
            Style.Save(result.Style);
            result.Report = Report;
            // Only TitleText passes through RemoveScriptAttacks. Report and UdfData are copied
            // unchanged.
            result.TitleText = Api.Common.Utilities.RemoveScriptAttacks(TitleText);
            result.AllowSearching = AllowSearching;
            result.AllowScrolling = AllowScrolling;
            result.DesignSuppressExecution = DesignSuppressExecution;
            result.AutoSizeExecution = AutoSizeExecution;
            result.ReloadInterval = ReloadInterval;
            result.UdfData = UdfData;

            result.FilterValues = FilterValues.Save(pageInfo);
            result.ParameterValues = ParameterValues.Save(pageInfo);
            result.FilterPrompts = FilterPrompts.Save(pageInfo);
            // Unlike the other three collections, the parameter prompts are saved without
            // pageInfo.
            result.ParameterPrompts = ParameterPrompts.Save();
            return result;
        }
    }
}
