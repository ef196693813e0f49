/*
 * Holds one cross-tab row or column grouping as the client sees it and converts it to a
 * ReportCrossTabHeader and back. CreateReportHeader builds fresh source, label and total cells. It
 * takes styles from the styling cross-tab's header at the same position, and formats and
 * conditionals from the stored header at OriginalIndex. SetTotal is shared with ClientCrossTab,
 * which uses it for grand totals. CreateClientHeader records the header's position as
 * OriginalIndex so the next build can find the stored header again.
 */
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.Theme;

namespace WebReports.UI.Client
{
    public class ClientCrossTabHeader
    {
        public string Source = "";
        public string LabelText = "";
        public string TotalPlacement = ClientHelper.TotalPlacementToString(ReportCrossTab.TotalPlacement.None);
        public string TotalText = "Total";
        public string SortMethod = ClientHelper.SortMethodToString(ReportCrossTabHeader.CrossTabSortMethod.None);
        public string SortDirection = "";
        /// <summary>
        /// -1 means there is no stored header. Only CreateClientHeader sets it, so a newly added
        /// group starts without base formats.
        /// </summary>
        public int OriginalIndex = -1;

        public ClientCrossTabHeader()
        {
        }

        /// <summary>
        /// Placeholder header whose source text is the literal "row" or "column"; ClientCrossTab
        /// uses it when an axis is empty.
        /// </summary>
        public ClientCrossTabHeader(bool isRow)
        {
            if (isRow)
            {
                Source = "row";
            }
            else
            {
                Source = "column";
            }
        }

        /// <summary>
        /// Creates a ReportCrossTabHeader based on the client definition
        /// </summary>
        /// <param name="isRow"></param>
        /// <param name="headerIdx"></param>
        /// <param name="pageInfo"></param>
        /// <param name="hasLabels"></param>
        /// <param name="crossTab"></param>
        /// <param name="styleCrossTab">The CrossTab holding the style information, likely a theme or a base CrossTab </param>
        /// <param name="baseCrossTab"></param>
        /// <returns></returns>
        public ReportCrossTabHeader CreateReportHeader(bool isRow, int headerIdx, PageInfo pageInfo, bool hasLabels, ReportCrossTab crossTab, ReportCrossTab styleCrossTab, ReportCrossTab baseCrossTab)
        {
            ReportCrossTabHeader reportHeader = new ReportCrossTabHeader(crossTab);
            ReportCrossTabHeader styleHeader;
            ReportCrossTabHeader baseHeader;

            // Style is matched by headerIdx, the current position, and format by OriginalIndex,
            // the stored position. For example, a header moved from index 0 to 1 takes styling
            // from the style cross-tab's second header but keeps the format and conditionals of
            // the stored first header. An out-of-range index gives null, and nothing is copied
            // from it.
            if (isRow)
            {
                styleHeader = styleCrossTab != null && headerIdx <= styleCrossTab.RowHeaders.Count - 1 ? styleCrossTab.RowHeaders[headerIdx] : null;
                baseHeader = baseCrossTab != null && OriginalIndex >= 0 && OriginalIndex <= baseCrossTab.RowHeaders.Count - 1 ? baseCrossTab.RowHeaders[OriginalIndex] : null;
            }
            else
            {
                styleHeader = styleCrossTab != null && headerIdx <= styleCrossTab.ColumnHeaders.Count - 1 ? styleCrossTab.ColumnHeaders[headerIdx] : null;
                baseHeader = baseCrossTab != null && OriginalIndex >= 0 && OriginalIndex <= baseCrossTab.ColumnHeaders.Count - 1 ? baseCrossTab.ColumnHeaders[OriginalIndex] : null;
            }

            reportHeader.SourceCell = new Cell(pageInfo);
            reportHeader.SourceCell.Text = Source;
            reportHeader.SourceCell.SetType();
            if (styleHeader != null && styleHeader.SourceCell != null)
            {
                reportHeader.SourceCell.Style.CloneStyle(styleHeader.SourceCell.Style);
            }
            if (baseHeader != null && baseHeader.SourceCell != null)
            {
                reportHeader.SourceCell.Format.CloneFormat(baseHeader.SourceCell.Format);
                // Conditionals are assigned directly, while style and format are copied through
                // their Clone calls.
                reportHeader.SourceCell.Conditionals = baseHeader.SourceCell.Conditionals;
            }

            // hasLabels is ClientCrossTab's hasStub; when it is false, no LabelCell is created and
            // LabelText is dropped.
            if (hasLabels)
            {
                reportHeader.LabelCell = new Cell(pageInfo);
                reportHeader.LabelCell.Text = LabelText;
                if (styleHeader != null && styleHeader.LabelCell != null)
                {
                    reportHeader.LabelCell.Style.CloneStyle(styleHeader.LabelCell.Style);
                }
                if (baseHeader != null && baseHeader.LabelCell != null)
                {
                    reportHeader.LabelCell.Format.CloneFormat(baseHeader.LabelCell.Format);
                    reportHeader.LabelCell.Conditionals = baseHeader.LabelCell.Conditionals;
                }
            }

            // For the last header of an axis, ClientCrossTab later overwrites this total with the
            // grand-total settings.
            SetTotal(pageInfo, reportHeader, TotalPlacement, TotalText, styleHeader, baseHeader);

            reportHeader.SortMethod = ClientHelper.StringToSortMethod(SortMethod);

            // The direction is parsed only when a sort method is set, so SortDirection is ignored
            // for unsorted headers.
            if (reportHeader.SortMethod != ReportCrossTabHeader.CrossTabSortMethod.None)
            {
                reportHeader.SortDirection = ClientHelper.StringToSortDirection(SortDirection);
            }
            return reportHeader;
        }


        /// <summary>
        /// Apply total settings to the given header
        /// </summary>
        /// <param name="header"></param>
        /// <param name="placement"></param>
        /// <param name="text"></param>
        /// <param name="styleHeader">The header from theme or base cross-tab</param>
        public static void SetTotal(PageInfo pageInfo, ReportCrossTabHeader header, string placement, string text, ReportCrossTabHeader styleHeader, ReportCrossTabHeader baseHeader)
        {
            // Placement None creates no total cell and leaves TotalCell as it was. Any other
            // placement gets a new cell with the given text, styled from styleHeader and formatted
            // from baseHeader when those have total cells.
            header.TotalPlacement = ClientHelper.StringToTotalPlacement(placement);
            if (header.TotalPlacement != ReportCrossTab.TotalPlacement.None)
            {
                header.TotalCell = new Cell(pageInfo);
                header.TotalCell.Text = text;
                if (styleHeader != null && styleHeader.TotalCell != null)
                {
                    header.TotalCell.Style.CloneStyle(styleHeader.TotalCell.Style);
                }
                if (baseHeader != null && baseHeader.TotalCell != null)
                {
                    header.TotalCell.Format.CloneFormat(baseHeader.TotalCell.Format);
                    header.TotalCell.Conditionals = baseHeader.TotalCell.Conditionals;
                }
            }
        }

        /// <summary>
        /// Requires a non-null SourceCell. For the last header the total is not copied, leaving
        /// TotalPlacement None and TotalText "Total", because ClientCrossTab holds those values as
        /// grand totals.
        /// </summary>
        public static ClientCrossTabHeader CreateClientHeader(ReportCrossTabHeader reportHeader, int index, bool isLast)
        {
            ClientCrossTabHeader clientHeader = new ClientCrossTabHeader();
            clientHeader.Source = reportHeader.SourceCell.Text;
            if (reportHeader.LabelCell != null)
            {
                clientHeader.LabelText = reportHeader.LabelCell.Text;
            }
            if (!isLast)
            {
                clientHeader.TotalPlacement = ClientHelper.TotalPlacementToString(reportHeader.TotalPlacement);
                if (reportHeader.TotalCell != null)
                {
                    clientHeader.TotalText = reportHeader.TotalCell.Text;
                }
            }
            clientHeader.SortMethod = ClientHelper.SortMethodToString(reportHeader.SortMethod);
            clientHeader.SortDirection = ClientHelper.SortDirectionToString(reportHeader.SortDirection);
            clientHeader.OriginalIndex = index;
            return clientHeader;
        }
    }
}
