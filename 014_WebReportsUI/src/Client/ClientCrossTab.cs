/*
 * Converts a cross-tab definition between the client form, which keeps row, column and tabulation
 * groups as lists, and the server ReportCrossTab. CreateReportCrossTab resolves a theme cross-tab
 * for styling and the stored cross-tab with the same Id for formats. It then has each header and
 * tabulation build itself, and applies grand totals to the last row and column headers. The two
 * Safe methods first add placeholder groups to this instance's lists so the result has at least
 * one header group and one tabulation. CreateClientCrossTab goes the other way and lifts the
 * grand-total settings out of the last headers.
 */
using WebReports.Api.Common;
using WebReports.Api.Reports;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Theme;

namespace WebReports.UI.Client
{
    public class ClientCrossTab
    {
        public string Id;
        public string Theme;
        public bool HeaderPerPage;
        /// <summary>
        /// Holds the ClientHelper string form of a ReportCrossTab enum, which is parsed back when
        /// the cross-tab is built.
        /// </summary>
        public string RowHeaderPlacement = ClientHelper.RowHeaderPlacementToString(ReportCrossTab.RowHeaderPlacement.SeparateColumn);
        public List<ClientCrossTabHeader> ColumnGroups = new List<ClientCrossTabHeader>();
        public List<ClientCrossTabHeader> RowGroups = new List<ClientCrossTabHeader>();
        public List<ClientCrossTabTabulation> TabulationGroups = new List<ClientCrossTabTabulation>();
        /// <summary>
        /// No client header holds the grand totals; they are applied to, and read from, the last
        /// header of each axis.
        /// </summary>
        public string RowGrandTotalPlacement = ClientHelper.TotalPlacementToString(ReportCrossTab.TotalPlacement.None);
        public string RowGrandTotalText = "Total";
        public string ColumnGrandTotalPlacement = ClientHelper.TotalPlacementToString(ReportCrossTab.TotalPlacement.None);
        public string ColumnGrandTotalText = "Total";

        /// <summary>
        /// Adds a row group only when both axes are empty, so a cross-tab with only column groups
        /// still has no rows and hasStub stays false. A tabulation is added when there is none.
        /// Placeholders go into this instance's lists and stay there for later calls.
        /// </summary>
        public ReportCrossTab CreateSafeReportLister(PageInfo pageInfo)
        {
            if (ColumnGroups.Count == 0 && RowGroups.Count == 0)
            {
                RowGroups.Add(new ClientCrossTabHeader(true));
            }

            if (TabulationGroups.Count == 0)
            {
                TabulationGroups.Add(new ClientCrossTabTabulation());
            }

            return CreateReportCrossTab(pageInfo);
        }

        /// <summary>
        /// Creates a ReportCrossTab based on the client definition and will substitute a default row or column if the table would have nothing otherwise
        /// </summary>
        /// <param name="pageInfo"></param>
        /// <returns></returns>
        public ReportCrossTab CreateSafeReportCrossTab(PageInfo pageInfo)
        {
            // If there are no Column Headers then create an empty one
            if (ColumnGroups.Count == 0)
            {
                ColumnGroups.Add(new ClientCrossTabHeader(false));
            }

            // If there are no Row Headers then create an empty one
            if (RowGroups.Count == 0)
            {
                RowGroups.Add(new ClientCrossTabHeader(true));
            }

            // If there are no Tabulations then create an empty one
            if (TabulationGroups.Count == 0)
            {
                TabulationGroups.Add(new ClientCrossTabTabulation());
            }

            // Both axes now hold at least one group, so hasStub is true in CreateReportCrossTab
            // and every header gets a label cell.
            return CreateReportCrossTab(pageInfo);
        }

        /// <summary>
        /// Created a ReportCrossTab object based on the current client definition of the cross-tab
        /// </summary>
        /// <returns></returns>
        public ReportCrossTab CreateReportCrossTab(PageInfo pageInfo)
        {
            // Label (stub) cells are created only when both axes have groups; when one axis is
            // empty, no header gets a LabelCell.
            bool hasStub = ColumnGroups.Count > 0 && RowGroups.Count > 0;

            ReportCrossTab report = new ReportCrossTab(pageInfo.Report.Cells);
            ReportCrossTab themeCrossTab = null;
            ReportCrossTab baseCrossTab = null;

            // The row total values and the column total text are passed through RemoveScriptAttacks.
            RowGrandTotalPlacement = Utilities.RemoveScriptAttacks(RowGrandTotalPlacement);
            ColumnGrandTotalText = Utilities.RemoveScriptAttacks(ColumnGrandTotalText);
            RowGrandTotalText = Utilities.RemoveScriptAttacks(RowGrandTotalText); 
            if (Theme == "custom")
                report.Theme = "custom";
            else
                report.Theme = Theme;
            report.HeaderPerPage = HeaderPerPage;
            report.RowPlacement = ClientHelper.StringToRowHeaderPlacement(RowHeaderPlacement);

            // A named theme supplies the styling cross-tab. If the lookup gives no
            // CrossTabReportTheme, the report is marked "custom", but themeCrossTab stays null
            // because the Theme field is unchanged, so no styles are cloned.
            if (Theme != "custom")
            {
                CrossTabReportTheme crossTabReportTheme = ReportTheme.GetTheme(pageInfo, ReportTheme.ReportThemeType.CrossTab, Theme) as CrossTabReportTheme;
                if (crossTabReportTheme != null)
                    themeCrossTab = crossTabReportTheme.CrossTab;
                else
                    report.Theme = "custom";
            }
            // Id points to the stored cross-tab, and int.Parse throws on a non-numeric Id. With a
            // "custom" theme the stored cross-tab also supplies the styles, so its own look
            // carries over.
            if (!string.IsNullOrWhiteSpace(Id))
            {
                baseCrossTab = pageInfo.Report.CrossTabs.GetItem(int.Parse(Id));
                if (Theme == "custom")
                    themeCrossTab = baseCrossTab;
            }

            // Headers are built in list order. headerIdx picks the style header by position, while
            // each header's OriginalIndex picks its base header.
            for (int headerIdx = 0; headerIdx < RowGroups.Count; headerIdx++)
            {
                report.RowHeaders.Add(RowGroups[headerIdx].CreateReportHeader(true, headerIdx, pageInfo, hasStub, report, themeCrossTab, baseCrossTab));
            }
            // Runs after the loop so the grand-total placement and text replace whatever total the
            // last header set from its own fields. Style and format come from the last header of
            // the theme and stored cross-tabs, matched by position.
            if (report.RowHeaders.Count > 0)
            {
                ClientCrossTabHeader.SetTotal(pageInfo,
                                              report.RowHeaders.Last(),
                                              RowGrandTotalPlacement,
                                              RowGrandTotalText,
                                              themeCrossTab != null && themeCrossTab.RowHeaders.Count != 0 ? themeCrossTab.RowHeaders.Last() : null,
                                              baseCrossTab != null && baseCrossTab.RowHeaders.Count != 0 ? baseCrossTab.RowHeaders.Last() : null);
            }
            for (int headerIdx = 0; headerIdx < ColumnGroups.Count; headerIdx++)
            {
                report.ColumnHeaders.Add(ColumnGroups[headerIdx].CreateReportHeader(false, headerIdx, pageInfo, hasStub, report, themeCrossTab, baseCrossTab));
            }
            if (report.ColumnHeaders.Count > 0)
            {
                ClientCrossTabHeader.SetTotal(pageInfo,
                                              report.ColumnHeaders.Last(),
                                              ColumnGrandTotalPlacement,
                                              ColumnGrandTotalText,
                                              themeCrossTab != null && themeCrossTab.ColumnHeaders.Count != 0 ? themeCrossTab.ColumnHeaders.Last() : null,
                                              baseCrossTab != null && baseCrossTab.ColumnHeaders.Count != 0 ? baseCrossTab.ColumnHeaders.Last() : null);
            }
            // Tabulations receive the same style and stored cross-tabs and are matched by their
            // index.
            for (int tabIdx = 0; tabIdx < TabulationGroups.Count; tabIdx++)
            {
                report.Tabulations.Add(TabulationGroups[tabIdx].CreateReportTabulation(tabIdx, pageInfo, report, themeCrossTab, baseCrossTab));
            }
            return report;
        }
        /// <summary>
        /// Creates a ClientCrossTab object based on the ReportCrossTab input
        /// </summary>
        /// <param name="reportCrossTab"></param>
        /// <returns></returns>
        public static ClientCrossTab CreateClientCrossTab(PageInfo pageInfo, ReportCrossTab reportCrossTab)
        {
            // Keeps the stored cross-tab's Id so a later CreateReportCrossTab can find it again
            // through CrossTabs.GetItem.
            ClientCrossTab clientCrossTab = new ClientCrossTab();
            clientCrossTab.Id = reportCrossTab.Id.ToString();
            // A theme that does not exist for cross-tabs comes back as "custom", which makes
            // CreateReportCrossTab take styles from the stored cross-tab itself.
            if (ReportTheme.Exists(pageInfo, ReportTheme.ReportThemeType.CrossTab, reportCrossTab.Theme))
                clientCrossTab.Theme = reportCrossTab.Theme;
            else
                clientCrossTab.Theme = "custom";
            clientCrossTab.HeaderPerPage = reportCrossTab.HeaderPerPage;
            clientCrossTab.RowHeaderPlacement = ClientHelper.RowHeaderPlacementToString(reportCrossTab.RowPlacement);
            for (int i = 0; i < reportCrossTab.ColumnHeaders.Count; i++)
            {
                // The last header of each axis is flagged so its total is left out of the client
                // header and read below as the grand total instead. The index i becomes
                // OriginalIndex.
                clientCrossTab.ColumnGroups.Add(ClientCrossTabHeader.CreateClientHeader(reportCrossTab.ColumnHeaders[i], i, i == reportCrossTab.ColumnHeaders.Count - 1));
            }
            for (int i = 0; i < reportCrossTab.RowHeaders.Count; i++)
            {
                clientCrossTab.RowGroups.Add(ClientCrossTabHeader.CreateClientHeader(reportCrossTab.RowHeaders[i], i, i == reportCrossTab.RowHeaders.Count - 1));
            }
            for (int i = 0; i < reportCrossTab.Tabulations.Count; i++)
            {
                clientCrossTab.TabulationGroups.Add(ClientCrossTabTabulation.CreateClientTabulation(reportCrossTab.Tabulations[i], i));
            }
            if (reportCrossTab.ColumnHeaders.Count > 0)
            {
                var lastHeader = reportCrossTab.ColumnHeaders.Last();
                clientCrossTab.ColumnGrandTotalPlacement = ClientHelper.TotalPlacementToString(lastHeader.TotalPlacement);
                // The placement is always taken from the header, but without a total cell the
                // grand-total text keeps its default "Total".
                if (lastHeader.TotalCell != null)
                {
                    clientCrossTab.ColumnGrandTotalText = lastHeader.TotalCell.Text;
                }
            }
            if (reportCrossTab.RowHeaders.Count > 0)
            {
                var lastHeader = reportCrossTab.RowHeaders.Last();
                clientCrossTab.RowGrandTotalPlacement = ClientHelper.TotalPlacementToString(lastHeader.TotalPlacement);
                if (lastHeader.TotalCell != null)
                {
                    clientCrossTab.RowGrandTotalText = lastHeader.TotalCell.Text;
                }
            }
            return clientCrossTab;
        }

    }
}
