namespace WebReports.UI.Callbacks
{
    using WebReports.Api;
    using WebReports.Api.Charts;
    using WebReports.Api.Common;
    using WebReports.Api.ReportBuild;
    using WebReports.Api.Reports;
    using WebReports.UI.Client;
    using System.Collections.Generic;

    /// <summary>
    /// A class that stores report information for interactive HTML execution.
    /// </summary>
    public class ExecuteInteractiveHtmlOptions
    {
        /// <summary>
        /// Boolean - True if report is interactive, false if report is static.
        /// </summary>
        public bool IsInteractive;

        /// <summary>
        /// Boolean - True if dynamic filters dock is open on load, false if closed.
        /// </summary>
        public bool IsDockOpen;

        /// <summary>
        /// String - Location of the dynamic filters dock.
        /// </summary>
        public string DockPlacement;

        /// <summary>
        /// Boolean - True if user is allowed to save the report to design, false if not allowed.
        /// </summary>
        public bool AllowSave;

        /// <summary>
        /// Boolean - True if user is allowed to save the report to design as a new report, false if not allowed.
        /// </summary>
        public bool AllowSaveAs;

        /// <summary>
        /// Boolean - True if user is allowed to save a copy of the report to user saved reports, false if not allowed.
        /// </summary>
        public bool AllowSaveUser;

        /// <summary>
        /// Boolean - True if user is allowed to sort, false if not allowed.
        /// </summary>
        public bool CanSort;

        /// <summary>
        /// Boolean - True if user is allowed to hide columns, false if not allowed.
        /// </summary>
        public bool CanHideColumns;

        /// <summary>
        /// ClientReportDynamicFilters - Report dynamic filters.
        /// </summary>
        public ClientReportDynamicFilters DockFilters;

        /// <summary>
        /// Dictionary - Report cell data.
        /// </summary>
        public Dictionary<string, ClientReportCellData> CellData;

        /// <summary>
        /// ClientReportSorts - Report sort data at the time of execution.
        /// </summary>
        public ClientReportSorts OriginalSorts;

        /// <summary>
        /// Dictionary - Charts at the time of execution.
        /// </summary>
        public Dictionary<string, ClientChart> OriginalCharts;

        /// <summary>
        /// List - Report columns (headers) at the time of execution.
        /// </summary>
        public List<ClientReportColumn> OriginalColumns;

        /// <summary>
        /// ClientColumnSort - Report sort by column at the time of execution.
        /// </summary>
        public ClientColumnSort ColumnSort;

        /// <summary>
        /// Creates a new instance of the ExecuteInteractiveHtmlOptions class.
        /// </summary>
        /// <param name="pageInfo">PageInfo - PageInfo object.</param>
        /// <param name="report">Report - Report object.</param>
        public ExecuteInteractiveHtmlOptions(PageInfo pageInfo, Report report)
        {
            bool showToolbar = ExecuteParamsHelper.GetExecShowHtmlToolbar(pageInfo, report);

            IsInteractive = pageInfo.SetupData.General.AllowInteractiveHtml;
            // Every user permission below also needs the HTML toolbar, so hiding the toolbar turns
            // off sorting, column hiding and all saving at once.
            CanSort = report.ShowInteractiveSorts && showToolbar;

            if (CanSort && report.TopNItems != null && report.TopNItems.Count > 0 && report.TopNItems[0].UseTopNItem)
            {
                CanSort = false;
            }

            // Column hiding is offered only when HTML paging is enabled in setup.
            CanHideColumns = (report.AllowColumnHide && pageInfo.SetupData.General.IsHtmlPaging) && showToolbar;
            AllowSave = (report.IsEditAllowed && !report.IsReadOnly && pageInfo.SetupData.General.AllowExecuteSaveToDesign) && showToolbar;
            // Unlike AllowSave, this ignores the report's edit and read-only flags, because it
            // creates a new report and leaves this one unchanged.
            AllowSaveAs = pageInfo.SetupData.General.AllowExecuteSaveToDesign && showToolbar;
            // Saving to user reports is refused when user preferences are stored in metadata.
            AllowSaveUser = (pageInfo.SetupData.General.UserAllowUserReports && (pageInfo.SetupData.General.UserPreferenceStorage != wrUserPreferenceStorage.Metadata)) && showToolbar;
            CellData = new Dictionary<string, ClientReportCellData>();
            OriginalCharts = new Dictionary<string, ClientChart>();

            foreach (Cell cell in report.Cells)
            {
                // The cell id text is the key in both CellData and OriginalCharts. Add throws on a
                // duplicate key, so two cells with the same id stop the constructor.
                CellData.Add(cell.Id.ToString(), new ClientReportCellData(pageInfo, report, cell));

                // A WidgetId of -1 means the cell holds no widget. Only chart widgets are
                // recorded, so OriginalCharts may have fewer entries than CellData.
                if (cell.WidgetId != -1 && report.Widgets.GetById(cell.WidgetId) is WebReports.Api.Widgets.FusionChart)
                {
                    WebReports.Api.Widgets.FusionChart chart = (WebReports.Api.Widgets.FusionChart)report.Widgets.GetById(cell.WidgetId);
                    ClientChart originalChart = new ClientChart()
                    {
                        Type = chart.Type.ToString(),
                        IsSpc = chart.IsSpc,
                        Is3d = chart.Is3d,
                        LegendLocation = chart.LegendLocation,
                        ThemeName = chart.ThemeName,
                        RenderColors = chart.RenderColors,
                        LinearColors = chart.LinearColors,
                        CustomColors = chart.CustomColors,
                        SortType = chart.DataSortType.ToString(),
                        SortDirection = chart.DataSortDirection.ToString(),
                        ViewRange = chart.ViewRange,
                        ScrollPosition = chart.ScrollPosition
                    };
                    OriginalCharts.Add(cell.Id.ToString(), originalChart);
                }
            }

            ExpressReportBuilder expressBuilder = null;

            // is this asset an express report?
            if (report.ReportType == wrReportType.Express)
            {
                // The builder is created only for express reports and is then used to take each
                // column's header text from its data header cell.
                expressBuilder = new ExpressReportBuilder(pageInfo, report.Cells, report.Rows, report.Columns);
            }

            OriginalColumns = new List<ClientReportColumn>();

            for (int i = 0; i < report.Columns.Count; i++)
            {
                Column column = report.Columns[i];

                if (expressBuilder != null)
                {
                    // set express column header
                    Cell cell = expressBuilder.GetDataHeaderCell(i);

                    if (cell != null)
                    {
                        // Writes the express header text back onto the report's column, so the
                        // label is changed on the report itself and not only in the values
                        // recorded here.
                        column.Label = cell.Text;
                    }
                }

                OriginalColumns.Add(new ClientReportColumn()
                {
                    Width = column.Width,
                    IsVisible = !column.IsHidden,
                    Header = !string.IsNullOrWhiteSpace(column.Label) ? column.Label : Utilities.GetExcelLabel(i),
                    Label = !string.IsNullOrWhiteSpace(column.Label) ? column.Label : string.Format(pageInfo.LanguageDict.GetInfo("HtmlViewerDocColumnLabel", false).Html, Utilities.GetExcelLabel(i)),
                    SortBy = column.SortBy
                });

                // Only the first interactive sort is matched against the columns. If several
                // columns share that SortBy text, the last one wins, because each match replaces
                // ColumnSort. When nothing matches, ColumnSort stays null.
                if (report.InteractiveSorts.Count > 0 && report.InteractiveSorts[0].SortText == column.SortBy)
                {
                    ColumnSort = new ClientColumnSort
                    {
                        Index = i,
                        IsAscending = report.InteractiveSorts[0].AscendingFlag
                    };
                }
            }

            IsDockOpen = pageInfo.SetupData.General.DefaultIsDockOpen;
            DockPlacement = ClientHelper.DockLocationToString(pageInfo.SetupData.General.DockPlacement);
            DockFilters = new ClientReportDynamicFilters(pageInfo, report.DynamicFilters, true);
            OriginalSorts = new ClientReportSorts(report.Sorts, true);
        }
    }
}
