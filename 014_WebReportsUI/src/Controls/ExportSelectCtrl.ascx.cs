using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Represents an instance of an Export dropdown User Control
    /// </summary>
    public class ExportSelectCtrl : System.Web.UI.UserControl
    {
        protected PopupMenuCtrl PopupMenuCtrl;
        protected HtmlGenericControl ExportSelectCtrlContainer;

        /// <summary>
        /// Loads the Page control and do setup
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // A hidden control does no setup and registers no script.
            if (this.Visible)
                RenderControl();
        }

        void RenderControl()
        {
            UIUtilities.RegisterJavascriptResource(this, "ExportSelectCtrl", true);

            // Starts as the setup default's name. The chain below may replace it, and the result
            // is lowercased for data-initialexporttype.
            string defaultExportType = pageInfo.SetupData.General.DefaultOutputType.ToString();

            ControlCollection topLevel;
            // With client code, the elements go inside the container div. Otherwise they go
            // directly under this control and the container is hidden.
            if (UsesClientCode)
                topLevel = ExportSelectCtrlContainer.Controls;
            else
            {
                topLevel = this.Controls;
                ExportSelectCtrlContainer.Visible = false;
            }

            // Set up the container div.
            ExportSelectCtrlContainer.ID = this.ID;
            if (!string.IsNullOrEmpty(ContainerCssClass))
                ExportSelectCtrlContainer.Attributes["class"] += " " + ContainerCssClass;

            // Determining the default export type, with the following order of priority (unless only one type is allowed).
            // 1) Default output type if it's in the list of includeX.
            // 2) If Excel is included and the setup option allows it, use it.
            // 3) If PDF is included and the setup option allows it, use it.
            // 4) If RTF is included and the setup option allows it, use it.
            // 5) If CSV is included and the setup option allows it, use it.
            // 6) Whatever the default export type is.
            if (includeExcel && pageInfo.SetupData.General.DefaultOutputType == wrExportType.Excel)
                defaultExportType = "Excel";
            else if (includePdf && pageInfo.SetupData.General.DefaultOutputType == wrExportType.Pdf)
                defaultExportType = "Pdf";
            else if (includeRtf && pageInfo.SetupData.General.DefaultOutputType == wrExportType.Rtf)
                defaultExportType = "Rtf";
            else if (includeCsv && pageInfo.SetupData.General.DefaultOutputType == wrExportType.Csv)
                defaultExportType = "Csv";
            else if (includeExcel && pageInfo.SetupData.General.AllowExcelOutput)
                defaultExportType = "Excel";
            else if (includePdf && pageInfo.SetupData.General.AllowPdfOutput)
                defaultExportType = "Pdf";
            else if (includeRtf && pageInfo.SetupData.General.AllowRtfOutput)
                defaultExportType = "Rtf";
            else if (includeCsv && pageInfo.SetupData.General.AllowCsvOutput)
                defaultExportType = "Csv";

            // Left div buttons.
            var leftDiv = new HtmlGenericControl("div");
            leftDiv.Attributes["class"] = "wrExportSelectLeftContainer";
            topLevel.Add(leftDiv);

            var runButton = new HtmlButton { ID = "RunButton" };
            runButton.Attributes["type"]  = "button";
            runButton.Attributes["class"] = "wrExecuteInViewerButton xgButton";

            if (!string.IsNullOrEmpty(size))
                runButton.Attributes["class"] += " xgButton--" + size;

            if (showRunButton)
                runButton.Attributes["class"] += " xgButton--Icon";

            runButton.Attributes["tabIndex"] = "0";

            if (ExecuteButtonTooltipId != null)
                runButton.Attributes["data-languageid"] = ExecuteButtonTooltipId;
            else
                runButton.Attributes["data-languageid"] = "ExecuteInteractiveBtn";

            // The run button is still rendered when hidden, only with display:none.
            if (!includeHtml || !pageInfo.SetupData.General.AllowHtmlOutput)
                runButton.Style["display"] = "none";

            // Runs after the tooltip id is set, so ExpressView designer mode overrides any
            // ExecuteButtonTooltipId.
            if (pageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.ExpressView)
                runButton.Attributes["data-languageid"] = "ExecuteInteractiveBtnEtl";

            leftDiv.Controls.Add(runButton);

            // Export dropdown
            var exportDropdown = new HtmlGenericControl("div") { ID = "ExportDropdown" };
            exportDropdown.Attributes["class"] = "wrExportTypeDropdown xgInputGroup";

            if (!string.IsNullOrEmpty(size))
                exportDropdown.Attributes["class"] += " xgInputGroup--" + size;

            exportDropdown.Attributes["data-initialexporttype"] = defaultExportType.ToLower();

            // Keys match the lowercased export type names used for data-initialexporttype.
            exportDropdown.Attributes["data-initialallowedtypes"] = Json.Serialize(
                new Dictionary<string, bool>
                {
                    { "html",  includeHtml  && pageInfo.SetupData.General.AllowHtmlOutput },
                    { "excel", includeExcel && pageInfo.SetupData.General.AllowExcelOutput },
                    { "pdf",   includePdf   && pageInfo.SetupData.General.AllowPdfOutput },
                    { "rtf",   includeRtf   && pageInfo.SetupData.General.AllowRtfOutput },
                    { "csv",   includeCsv   && pageInfo.SetupData.General.AllowCsvOutput },
                }, false);

            // HTML is not counted. With at most one other type both included and allowed (for
            // example, only PDF), the dropdown is hidden.
            if ((includeExcel && pageInfo.SetupData.General.AllowExcelOutput ? 1 : 0) + (includePdf && pageInfo.SetupData.General.AllowPdfOutput ? 1 : 0) + (includeRtf && pageInfo.SetupData.General.AllowRtfOutput ? 1 : 0) + (includeCsv && pageInfo.SetupData.General.AllowCsvOutput ? 1 : 0) <= 1)
                exportDropdown.Style["display"] = "none";

            leftDiv.Controls.Add(exportDropdown);

            var exportButton = new HtmlButton { ID = "ExportButton" };
            exportButton.Attributes["class"] = "wrExportButton xgInputGroupInput xgInputGroupInput--Prepend";
            exportButton.Attributes["type"]  = "button";
            exportButton.InnerHtml = pageInfo.LanguageDict.GetInfo("ExportTypeMenuPdf", false).Html; // Default to PDF.

            exportDropdown.Controls.Add(exportButton);

            var exportDropdownButton = new HtmlButton { ID = "ExportDropdownButton" };
            exportDropdownButton.Attributes["class"] = "wrExportDropdownButton xgInputGroupButton xgInputGroupButton--Append";
            exportDropdownButton.Attributes["type"]  = "button";
            exportDropdown.Controls.Add(exportDropdownButton);

            // Right div button
            var rightDiv = new HtmlGenericControl("div");
            rightDiv.Attributes["class"] = "wrExportSelectRightContainer";
            topLevel.Add(rightDiv);

            var reloadButton = new HtmlButton { ID = "ReloadCacheBtn" };
            reloadButton.Attributes["class"]    = "wrImageOnlyButton wrUpdateCacheInViewerIcon";
            reloadButton.Attributes["type"]     = "button";
            reloadButton.Attributes["tabIndex"] = "0";
            // The reload button always starts hidden.
            reloadButton.Style["display"]       = "none";
            rightDiv.Controls.Add(reloadButton);

            // Popup menu
            PopupMenuCtrl.PageInfo        = pageInfo;
            PopupMenuCtrl.ID              = popupMenuId;
            PopupMenuCtrl.MenuType        = PopupMenuType.Slim;
            PopupMenuCtrl.IsContextMenu   = false;
            PopupMenuCtrl.ToolbarKey      = emailMenu ? "exporttypeemail" : "exporttype";
            // All four types are added no matter which include flags are set.
            PopupMenuCtrl.AddItem(CreateMenuItem("Excel", "Excel"));
            PopupMenuCtrl.AddItem(CreateMenuItem("Pdf", "PDF"));
            PopupMenuCtrl.AddItem(CreateMenuItem("Rtf", "RTF"));
            PopupMenuCtrl.AddItem(CreateMenuItem("Csv", "CSV"));
            if (ShowSettingsOption)
            {
                PopupMenuCtrl.AddItem(new PopupMenuItem());
                PopupMenuCtrl.AddItem(new PopupMenuItem("ExportSelectSettingsMenuItem", "settings"));
            }

            if (!string.IsNullOrEmpty(onClientClick))
                PopupMenuCtrl.OnClick = onClientClick;
            if (!string.IsNullOrEmpty(onClientClose))
                PopupMenuCtrl.OnClose = onClientClose;

            // Hides the container even though its buttons were built.
            if (!RenderButtons)
                ExportSelectCtrlContainer.Attributes.Add("style", "display:none");
        }

        /// <summary>
        /// Writes the field, not the RenderControl local of the same name. The first call ("Excel")
        /// sets it to "excel", and later calls leave it. Menu ids are built as "ExportTypeMenu" +
        /// tag, for example "ExportTypeMenuPdf" with value "pdf".
        /// </summary>
        private PopupMenuItem CreateMenuItem(string tagName, string tooltip)
        {
            if (string.IsNullOrWhiteSpace(defaultExportType))
                defaultExportType = tagName.ToLower();

            return new PopupMenuItem("ExportTypeMenu" + tagName, tagName.ToLower());
        }

        public bool RenderButtons { get; set; } = true;

        PageInfo pageInfo;
        string popupMenuId;
        string onClientClick;
        string onClientClose;
        bool boxParent;
        bool emailMenu;
        bool subMenu;
        bool showRunButton;

        /// <summary>
        /// All types are offered by default. These must be set before Page_Load, where
        /// RenderControl reads them.
        /// </summary>
        bool autoLoadPopupMenu      = true;
        bool includeHtml            = true;
        bool includeExcel           = true;
        bool includePdf             = true;
        bool includeRtf             = true;
        bool includeCsv             = true;
        string defaultExportType    = "";
        string size                 = "";

        #region Properties

        /// <summary>
        /// The PageInfo object.
        /// </summary>
        public PageInfo PageInfo { set => pageInfo = value; }

        /// <summary>
        /// What the ID of the menu should be that shows the dropdown list of export types.
        /// </summary>
        public string PopupMenuId { set => popupMenuId = value; }

        /// <summary>
        /// On the client side, what code to run when someone clicks any option in the popup.
        /// </summary>
        public string OnClientClick { set => onClientClick = value; }

        /// <summary>
        /// On the client side, what code to run when the popup menu closes.
        /// </summary>
        public string OnClientClose { set => onClientClose = value; }

        /// <summary>
        /// Whether or not to automatically load the popup.  Defaults to true.
        /// </summary>
        public bool AutoLoadPopupMenu { set => autoLoadPopupMenu = value; }

        /// <summary>
        /// Whether or not to set the popup's parent to the box this container is in.  Defaults to false, which means the document is used.
        /// </summary>
        public bool BoxParent { set => boxParent = value; }

        /// <summary>
        /// The visible size of the button.
        /// </summary>
        public string Size { set => size = value; }

        /// <summary>
        /// Whether or not to show the options setting icon at the bottom of the popup.
        /// </summary>
        public bool ShowSettingsOption { get; set; }

        /// <summary>
        /// Whether or not the popup menu is used for e-mailing.
        /// </summary>
        public bool EmailMenu { set => emailMenu = value; }

        /// <summary>
        /// Whether or not the popup menu is a sub menu.
        /// </summary>
        public bool SubMenu { set => subMenu = value; } 

        /// <summary>
        /// Whether or not to include an HTML export option that opens the inline viewer.
        /// </summary>
        public bool IncludeHtml { set => includeHtml = value; }

        /// <summary>
        /// Whether or not to include an Excel option.
        /// </summary>
        public bool IncludeExcel { set => includeExcel = value; }

        /// <summary>
        /// Whether or not to include a PDF option.
        /// </summary>
        public bool IncludePdf { set => includePdf = value; }

        /// <summary>
        /// Whether or not to include an RTF option.
        /// </summary>
        public bool IncludeRtf { set => includeRtf = value; }

        /// <summary>
        /// Whether or not to include an CSV option.
        /// </summary>
        public bool IncludeCsv { set => includeCsv = value; }

        /// <summary>
        /// The CSS class to the apply to the container.
        /// </summary>
        public string CssClass { get; set; }

        /// <summary>
        /// The CSS class to the apply to the container.
        /// </summary>
        public string ContainerCssClass { get; set; }

        /// <summary>
        /// The css style text to apply to the container.
        /// </summary>
        public string StyleText { get; set; }

        /// <summary>
        /// Whether or not the containing user control will use client-side
        /// code from this export selector.
        /// </summary>
        public bool UsesClientCode { get; set; }

        /// <summary>
        /// Provide a custom tooltip for the execute button. This tooltip must
        /// be in the Core language file.
        /// Example: "ExecuteInteractiveBtn"
        /// </summary>
        public string ExecuteButtonTooltipId { get; set; }

        /// <summary>
        /// Provide a custom tooltip for the export button. This tooltip must
        /// be in the Core language file.
        /// Example: "ExportTypeMenuPdf"
        /// </summary>
        public string ExportButtonTooltipId { get; set; }

        /// <summary>
        /// Show the Run button as a small icon to accompany an export button
        /// group. If true, export button group may fail to display correctly
        /// if not initialized before being displayed. Export button group only
        /// needs to be initialized once, even if it's hidden later on.
        /// </summary>
        public bool ShowRunButton { set => showRunButton = value; } 

        public void RemoveControl()
        { }
        #endregion
    }
}
