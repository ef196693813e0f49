/*
 * Server side of the report HTML viewer. Page_Load fills the viewer's popup menus and sets up
 * hover images for the paging and search buttons, and every step reads the PageInfo assigned
 * beforehand. The static Ajax methods each start from the session PageInfo. LoadCallback and
 * LoadFromDataCallback render a fresh viewer through ControlLoader. GetPage, GetPageRange, GetMeta
 * and SearchPages look up an execution by its GUID and return its HTML or meta content. An
 * ActiveRemoteExecution is asked directly, and GetPageRange and GetMetaData fall back to
 * HtmlExporter when the remote answer is blank.
 */
using System;
using System.Web.UI;

using System.Web.UI.HtmlControls;
using System.IO;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.Api.Reports;

using WebReports.Api.Export;
using WebReports.Api.Execute;
using System.Text.RegularExpressions;

namespace WebReports.UI.Controls
{
    public partial class HtmlViewer : System.Web.UI.UserControl
    {
        /// <summary>
        /// Shared by the static methods to trace page and meta lookups, mostly at info level.
        /// </summary>
        private static Logger logger = Log.GetLogger("Lanvalin Logger");



        /// <summary>
        /// Runs on every load of the control and dereferences pageInfo throughout, so the PageInfo
        /// setter has to be called before the control loads.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "Widget", "HtmlViewer", "ExecutionManager", "DataFormatCtrl", "ParameterValuesCtrl", "FilterWidgets", "SliderCtrl", "ClientFilterCollection", "MobileChartOptionsCtrl", "MobileChartThemeChooserCtrl", "ColorList", "SimpleReport" }, false);

            // One loader builds the style, chart type, colour theme and sort controls. After
            // LoadControl, its UserControl property holds the control just loaded, which is how
            // StyleCtrl is reached here; the later loads use the return value instead.
            ControlLoader cc = new ControlLoader(pageInfo);
            cc.LoadControl("StyleCtrl");
            StyleCtrl styleCtrl = (StyleCtrl)cc.UserControl;
            styleCtrl.PageInfo = this.pageInfo;

            // The style control itself becomes the content of the cell edit menu item rather than
            // a text entry.
            this.wrExecuteCellEditPopupMenu.AddItem(new PopupMenuItem(styleCtrl, "style", true, true));

            // Save and Save As appear only when the setup flag AllowExecuteSaveToDesign is on.
            if (pageInfo.SetupData.General.AllowExecuteSaveToDesign)
            {
                wrExecuteSaveActionsMenu.AddItem(new PopupMenuItem("HtmlViewerSaveActionSave", "save"));
                wrExecuteSaveActionsMenu.AddItem(new PopupMenuItem("HtmlViewerSaveActionSaveAs", "saveas"));
            }

            // Users must be allowed to have their own reports and must be allowed to save to user repository
            if (pageInfo.SetupData.General.UserAllowUserReports && (pageInfo.SetupData.General.UserPreferenceStorage != WebReports.Api.wrUserPreferenceStorage.SActiveDB))
            {
                wrExecuteSaveActionsMenu.AddItem(new PopupMenuItem("HtmlViewerSaveActionUserSave", "usersave"));
                wrExecuteSaveActionsMenu.AddItem(new PopupMenuItem());
                wrExecuteSaveActionsMenu.AddItem(new PopupMenuItem("HtmlViewerSaveActionUserDelete", "userdelete"));
            }

            wrExecuteClearActionsMenu.AddItem(new PopupMenuItem("HtmlViewerClearActionClearAll", "all"));
            wrExecuteClearActionsMenu.AddItem(new PopupMenuItem("HtmlViewerClearActionClearStyle", "styling"));
            wrExecuteClearActionsMenu.AddItem(new PopupMenuItem("HtmlViewerClearActionClearWidths", "columns"));

            this.wrExecuteColumnMenu.AddItem(new PopupMenuItem("HtmlViewerColumnHide", "hide", "Images/DeleteReportSmall.png"));
            this.wrExecuteColumnMenu.AddItem(new PopupMenuItem("HtmlViewerColumnShowLeft", "showleft", "Images/PreviousBtn.png"));
            this.wrExecuteColumnMenu.AddItem(new PopupMenuItem("HtmlViewerColumnShowRight", "showright", "Images/NextBtn.png"));


            this.wrExecuteCollapsePopupMenu.AddItem(new PopupMenuItem("HtmlViewerGroupExpand", "expand"));
            this.wrExecuteCollapsePopupMenu.AddItem(new PopupMenuItem("HtmlViewerGroupCollapse", "collapse"));
            this.wrExecuteCollapsePopupMenu.AddItem(new PopupMenuItem());
            this.wrExecuteCollapsePopupMenu.AddItem(new PopupMenuItem("HtmlViewerGroupExpandGroup", "expandgroup"));
            this.wrExecuteCollapsePopupMenu.AddItem(new PopupMenuItem("HtmlViewerGroupCollapseGroup", "collapsegroup"));
            this.wrExecuteCollapsePopupMenu.AddItem(new PopupMenuItem());
            this.wrExecuteCollapsePopupMenu.AddItem(new PopupMenuItem("HtmlViewerGroupExpandAll", "expandall"));
            this.wrExecuteCollapsePopupMenu.AddItem(new PopupMenuItem("HtmlViewerGroupCollapseAll", "collapseall"));

            // The first item is flagged as a header, so it labels the menu above the two
            // row-adding actions.
            this.wrTruncatedDataMenu.AddItem(new PopupMenuItem("TruncatedDataLabel", "label") { IsHeader = true });
            this.wrTruncatedDataMenu.AddItem(new PopupMenuItem());
            this.wrTruncatedDataMenu.AddItem(new PopupMenuItem("TruncatedDataMoreRows", "addmore"));
            this.wrTruncatedDataMenu.AddItem(new PopupMenuItem("TruncatedDataAllRows", "addall"));

            // Chart Popup
            PopupMenuItem changeCType = new PopupMenuItem("ChartEditMenuChangeType", "changecharttype");
            // A Custom submenu type lets the child added below be an arbitrary control instead of
            // plain items.
            changeCType.SubMenuType = PopupMenuType.Custom;
            this.wrHtmlChartEditPopupMenu.AddItem(changeCType);    // Change Type

            // Change Type - custom
            ChartTypeChooserCtrl chartTypeChooserCtrl = (ChartTypeChooserCtrl)cc.LoadControl("ChartTypeChooserCtrl");
            chartTypeChooserCtrl.PageInfo = this.pageInfo;
            chartTypeChooserCtrl.ID = "wrHtmlChartTypeChooserCtrl";
            chartTypeChooserCtrl.CssClass = "wrChartTypeChooserContextMenuItem";
            PopupMenuItem chartType = new PopupMenuItem(chartTypeChooserCtrl, "charttypes", true, false);
            chartType.NoHoverEffect = true;
            chartType.KeepOpen = true;

            // The two-argument AddItem nests the item under the given parent, so the chart type
            // chooser becomes the submenu of Change Type.
            this.wrHtmlChartEditPopupMenu.AddItem(chartType, changeCType);

            // Color
            PopupMenuItem theme = new PopupMenuItem("ChartEditMenuTheme", "theme");
            theme.SubMenuType = PopupMenuType.Custom;
            theme.CssClass = "wrPopupMenu_Custom";
            this.wrHtmlChartEditPopupMenu.AddItem(theme);    // Theme

            ColorThemeChooserCtrl themeColorCtrl = (ColorThemeChooserCtrl)cc.LoadControl("ColorThemeChooserCtrl");
            themeColorCtrl.PageInfo = this.pageInfo;
            themeColorCtrl.ThemeType = WebReports.Api.Theme.ReportTheme.ReportThemeType.rttCustom;
            themeColorCtrl.LayoutType = ColorChoserLayoutType.Compact;
            themeColorCtrl.IncludeCustomColors = true;
            themeColorCtrl.Value = "-2";
            
            PopupMenuItem colorType = new PopupMenuItem(themeColorCtrl, "chartcolors", true, false);
            colorType.NoHoverEffect = true;
            colorType.KeepOpen = true;

            this.wrHtmlChartEditPopupMenu.AddItem(colorType, theme);

            // Legend Location
            var menu = new PopupMenuItem("ChartEditMenuLegendLocation", "legend");
            this.wrHtmlChartEditPopupMenu.AddItem(menu);    // Legend Position
            // Each legend position is nested under the Legend Location item.
            this.wrHtmlChartEditPopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendNoLbl", "legendno", null, false, true), menu);
            this.wrHtmlChartEditPopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendRightLbl", "legendright", null, false, true), menu);
            this.wrHtmlChartEditPopupMenu.AddItem(new PopupMenuItem("ChartWizardLegendBottomLbl", "legendbottom", null, false, true), menu);

            // Sort
            PopupMenuItem sortByMenu = new PopupMenuItem("ChartEditMenuSortBy", "sortby");
            sortByMenu.CssClass = "wrPopupMenu_Custom";
            sortByMenu.SubMenuType = PopupMenuType.Custom;
            this.wrHtmlChartEditPopupMenu.AddItem(sortByMenu);    // Sort By - sub menu

            // The sort control is wrapped in a div carrying the wrSortByItemContainer class, and
            // that div becomes the menu item content.
            HtmlGenericControl divSortContainer = new HtmlGenericControl("div")
            {
                Attributes =
                {
                    ["class"] = "wrSortByItemContainer",
                },
            };

            SortTypeSelectCtrl sortCtrl = (SortTypeSelectCtrl)cc.LoadControl("SortTypeSelectCtrl");
            divSortContainer.Controls.Add(sortCtrl);

            PopupMenuItem sortByItem = new PopupMenuItem(divSortContainer, "sortByItem", true, false);

            sortByItem.NoHoverEffect = true;
            sortByItem.KeepOpen = true;

            this.wrHtmlChartEditPopupMenu.AddItem(sortByItem, sortByMenu);
            this.wrHtmlChartEditPopupMenu.AddItem(new PopupMenuItem("ChartEditMenuFlipData", "flipdata"));    // Flip Data

            // Default hover swap: onmouseover shows the Hover image and onmouseout restores the
            // normal one, with both URLs resolved through GetImageSource for this pageInfo.
            HtmlViewerSearchUpBtn.Attributes["onmouseout"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/SearchUp.png", this.pageInfo));
            HtmlViewerSearchUpBtn.Attributes["onmouseover"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/SearchUpHover.png", this.pageInfo));

            HtmlViewerSearchDownBtn.Attributes["onmouseout"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/SearchDown.png", this.pageInfo));
            HtmlViewerSearchDownBtn.Attributes["onmouseover"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/SearchDownHover.png", this.pageInfo));

            HtmlViewerPageHomeBtn.Attributes["onmouseout"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/PageHome.png", this.pageInfo));
            HtmlViewerPageHomeBtn.Attributes["onmouseover"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/PageHomeHover.png", this.pageInfo));

            HtmlViewerPageEndBtn.Attributes["onmouseout"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/PageEnd.png", this.pageInfo));
            HtmlViewerPageEndBtn.Attributes["onmouseover"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/PageEndHover.png", this.pageInfo));

            HtmlViewerPageUpBtn.Attributes["onmouseout"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/PageUp.png", this.pageInfo));
            HtmlViewerPageUpBtn.Attributes["onmouseover"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/PageUpHover.png", this.pageInfo));

            HtmlViewerPageDownBtn.Attributes["onmouseout"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/PageDown.png", this.pageInfo));
            HtmlViewerPageDownBtn.Attributes["onmouseover"] = string.Format("this.src='{0}'", UIUtilities.GetImageSource("Images/PageDownHover.png", this.pageInfo));

            // Custom Images
            SetButtonCustomImages(HtmlViewerPageHomeBtn);
            // These calls come after the defaults above, so a custom image found for a button
            // replaces both handlers set for it.
            SetButtonCustomImages(HtmlViewerPageUpBtn);
            SetButtonCustomImages(HtmlViewerPageDownBtn);
            SetButtonCustomImages(HtmlViewerPageEndBtn);

            SetButtonCustomImages(HtmlViewerSearchUpBtn);
            SetButtonCustomImages(HtmlViewerSearchDownBtn);

            HtmlViewerFindInput.Attributes["placeholder"] = this.pageInfo.LanguageDict.GetInfo("HtmlViewerFindLbl").Html;
        }

        /// <summary>
        /// Looks up the language dictionary entry keyed by the button's ID. When that entry has a
        /// non-blank Image, the entry supplies the normal image and a hover image named with an _H
        /// suffix; otherwise the button is left unchanged.
        /// </summary>
        private void SetButtonCustomImages(HtmlImage btn)
        {
            var img = pageInfo.LanguageDict.GetInfo(btn.ID);
            if (img != null && !string.IsNullOrWhiteSpace(img.Image))
            {
                // Backslashes are doubled because the path is written inside a single-quoted
                // JavaScript string in the attribute.
                btn.Attributes["onmouseout"] = string.Format("this.src='{0}'", img.Image.Replace("\\", "\\\\"));
                // Example: Image "Images\Custom\Home.png" gives "Images\Custom\Home_H.png", which
                // is emitted as "Images\\Custom\\Home_H.png".
                var hoverImagePath = Path.Combine(Path.GetDirectoryName(img.Image), string.Format("{0}_H", Path.GetFileNameWithoutExtension(img.Image))) + Path.GetExtension(img.Image);
                btn.Attributes["onmouseover"] = string.Format("this.src='{0}'", hoverImagePath.Replace("\\", "\\\\"));
                
            }
        }

        private WebReports.Api.Common.PageInfo pageInfo;
        /// <summary>
        /// Write-only. It stores the value and pushes the same PageInfo into the export selector
        /// and all seven popup menus, which otherwise have none.
        /// </summary>
        public WebReports.Api.Common.PageInfo PageInfo
        {
            set
            {
                this.pageInfo = value;
                this.ExportSelectCtrl.PageInfo = value;
                this.wrExecuteCellEditPopupMenu.PageInfo = value;
                this.wrExecuteClearActionsMenu.PageInfo = value;
                this.wrExecuteSaveActionsMenu.PageInfo = value;
                this.wrHtmlChartEditPopupMenu.PageInfo = value;
                this.wrExecuteColumnMenu.PageInfo = value;
                this.wrExecuteCollapsePopupMenu.PageInfo = value;
                this.wrTruncatedDataMenu.PageInfo = value;
            }
        }

        /// <summary>
        /// Each callback sets PageInfo between LoadControl and Render, so Page_Load finds it when
        /// the control renders.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.WriteRequired)]
        public static ResponseContent LoadCallback()
        {
            WebReports.Api.Common.PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);

            ControlLoader cc = new ControlLoader(pageInfo);

            HtmlViewer v = (HtmlViewer)cc.LoadControl("HtmlViewer");
            v.PageInfo = pageInfo;

            return cc.Render();
        }

        [AjaxMethod(AjaxSessionStateRequirement.WriteRequired)]
        public static ResponseContent LoadFromDataCallback(string reportData)
        {
            WebReports.Api.Common.PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);

            ControlLoader cc = new ControlLoader(pageInfo);

            HtmlViewer v = (HtmlViewer)cc.LoadControl("HtmlViewer");

            // The report deserialized from reportData becomes the active report before the viewer
            // gets PageInfo, so the rendered viewer and the title below reflect it.
            pageInfo.ReportObjectFactory.Active = pageInfo.ReportObjectFactory.LoadFromData(reportData);
            v.PageInfo = pageInfo;

            ResponseContent content = cc.Render();
            // The title is the report's BaseName run through ConvertTextToHtml; the tooltip
            // carries the full Name.
            content.LanguageData.Html = UIUtilities.ConvertTextToHtml(pageInfo.Report.BaseName);
            content.LanguageData.Tooltip = pageInfo.Report.Name;

            return content;
        }

        /// <summary>
        /// executionId must be a GUID string, or new Guid throws FormatException. The null checks
        /// below only log; the result is returned as it is.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.WriteRequired)]
        public static PageResult GetPage(string executionId, int pageNum)
        {
            WebReports.Api.Common.PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);

            IExecution execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));

            logger.Info(string.Format("Got execution of type {0} for executionid {1} page:{2}", execution.GetType().Name, executionId, pageNum));

            PageResult pageResult = GetPage(pageInfo, execution, pageNum);
            if (pageResult == null)
            {
                if (logger.IsInfoEnabled)
                {
                    logger.Info(string.Format("pageResult is NULL for requested page {0}", pageNum));
                }
            }
            else if (pageResult.Html == null)
            {
                if (logger.IsInfoEnabled)
                { 
                    logger.Info(string.Format("HTML Data is NULL for page {0}", pageResult.PageNumber));
                }
            }
            return pageResult;
        }

        /// <summary>
        /// Never returns null, so callers must test Html instead. Both paths ask for pageNum with
        /// -1 as the end page and wrap the HTML with the requested number.
        /// </summary>
        private static PageResult GetPage(WebReports.Api.Common.PageInfo pageInfo, IExecution execution, int pageNum)
        {
            if (execution is ActiveRemoteExecution)
            {
                return new PageResult(((ActiveRemoteExecution)execution).GetPage(pageNum, -1), pageNum);
            }

            /* else */
            return new PageResult(HtmlExporter.GetHtml(pageInfo, execution, null, pageNum, -1), pageNum);
        }

        /// <summary>
        /// Unlike GetPage, a blank remote answer is not returned but falls through to HtmlExporter
        /// for the same execution and range.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.WriteRequired)]
        public static string GetPageRange(string executionId, int startPageNum, int endPageNum)
        {
            WebReports.Api.Common.PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);

            IExecution execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));
            if (execution is ActiveRemoteExecution)
            {
                string html = ((ActiveRemoteExecution)execution).GetPage(startPageNum, endPageNum);

                if (!string.IsNullOrWhiteSpace(html))
                {
                    return html;
                }
            }

            /* else */
            return HtmlExporter.GetHtml(pageInfo, execution, null, startPageNum, endPageNum);
        }

        /// <summary>
        /// By default a missing meta file raises an exception; callers pass false to get null back
        /// instead.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.WriteRequired)]
        public static string GetMeta(string executionId, bool throwExceptionUponError = true)
        {
            WebReports.Api.Common.PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);

            IExecution execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));
            return GetMetaData(pageInfo, execution, throwExceptionUponError);
        }

        /// <summary>
        /// Remote content is returned only when it is non-blank; otherwise HtmlExporter's meta
        /// content is used.
        /// </summary>
        public static string GetMetaData(WebReports.Api.Common.PageInfo pageInfo, IExecution execution, bool throwExceptionUponError = true)
        {
            string meta = null;
            
            if (execution is ActiveRemoteExecution)
            {
                meta = ((ActiveRemoteExecution)execution).GetMetaContent();

                if (!string.IsNullOrWhiteSpace(meta))
                {
                    return meta;
                }
            }

            /* else */
            meta = HtmlExporter.GetMetaContent(pageInfo, execution);
            // Only null counts as missing, so an empty string from HtmlExporter is returned as it
            // is.
            if (meta == null)
            {
                if (throwExceptionUponError)
                {
                    logger.Error(string.Format("Meta data is null for {0}", execution.Id));
                    // The message names the expected meta file via GetMetaFn.
                    throw new Exception(string.Format("Meta file not found: {0}", HtmlExporter.GetMetaFn(execution)));
                }
                else if (logger.IsInfoEnabled)
                {
                    logger.Info(string.Format("Meta data is null for {0}", execution.Id));
                }
            }
            return meta;
        }

        /// <summary>
        /// Walks pages one at a time from the page after currPageNum in the chosen direction and
        /// returns the first page whose cell text contains searchText. It returns null when there
        /// is no hit.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.WriteRequired)]
        public static PageResult SearchPages(string executionId, int currPageNum, string searchText, bool searchDown, bool wrapSearch)
        {
            WebReports.Api.Common.PageInfo pageInfo = WebReports.Api.Common.SessionVar.GetPageInfo(true);

            IExecution execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));
            // The page count is used only by the wrap arithmetic.
            int pageCount = HtmlExporter.GetPageCount(execution);
            
            string html;
            // search through all the pages, starting with the next page in the direction we are searching)
            int pageNum = currPageNum;
            do 
	        {
                // Without wrapping the page number simply moves one step, and the walk stops once
                // GetPage yields null Html, because the while condition tests html.
                if (!wrapSearch)
                {
                    pageNum += searchDown ? 1 : -1;
                }
                else
                {
                    // With wrapping and pageCount 5, a downward search from page 4 visits 5, 1, 2,
                    // 3, 4; an upward search from 2 visits 1, 5, 4, 3, 2. The current page is
                    // checked last, just before the loop condition ends the walk.
                    if (searchDown)
                    {
                        if (pageNum >= pageCount)
                        {
                            pageNum = 0;
                        }
                        pageNum++;
                    }
                    else
                    {
                        if (pageNum <= 1)
                        {
                            pageNum = pageCount + 1;
                        }
                        pageNum--;
                    }
                }

                // The assignment inside the condition keeps html for the loop test at the bottom.
                if ((html = GetPage(pageInfo, execution, pageNum).Html) != null)
                {
                    // Escaping makes the search text literal, so "a.b" matches only that text, and
                    // matching ignores case.
                    Regex regex = new Regex(Regex.Escape(searchText), RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    // Each cell is tested separately. When the cell holds a span, only the span's
                    // inner text is searched, which leaves out the span tag's own markup.
                    foreach (Match match in TdRegex.Matches(html))
                    {
                        string cellHtml = match.Value;
                        Match span = SpanRegex.Match(cellHtml);
                        if (span.Success)
                        {
                            cellHtml = span.Value;
                        }
                        if (regex.IsMatch(cellHtml))
                        {
                            return new PageResult(html, pageNum);
                        }
                    }
                }
            } while ((pageNum != currPageNum) && html != null);
            // Reached when the walk returns to currPageNum or hits a page with null Html without
            // finding a match.
            return null;
        }

        /// <summary>
        /// Result of the page lookups: the page HTML, which may be null, and the page number it was
        /// requested for.
        /// </summary>
        public class PageResult
        {
            public string Html;
            public int PageNumber;

            public PageResult(string html, int pageNumber)
            {
                Html = html;
                PageNumber = pageNumber;
            }
        }
        /// <summary>
        /// Matches the text after an opening td tag up to the nearest closing td. The pattern lacks
        /// Singleline, so a cell whose content spans lines is not matched.
        /// </summary>
        private static Regex TdRegex = new Regex("(?<=<td.*.>).*?(?=</td>)", RegexOptions.Compiled);
        /// <summary>
        /// Same technique for span contents, used to narrow a cell's text before searching.
        /// </summary>
        private static Regex SpanRegex = new Regex("(?<=<span.*.>).*?(?=</span>)", RegexOptions.Compiled);

    }

}
