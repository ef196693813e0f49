/*
 * Formula editor dialog. Each callback first brings the session's report state up to date in its
 * own way, or leaves it as is. It then loads a fresh dialog, hides function categories through
 * RemoveCategories, sets the editor's window and renders under a title label. Aggregate is hidden
 * unless the caller asks for it, or always in the conditional paths. Other/CellValue is hidden in
 * every path except LoadDesignerCallback, where includeCellValue decides. The entities path also
 * hides Formatting and several Other functions. The chart and map callbacks switch the editor into
 * conditional format mode with settings deserialized from JSON.
 */
using System;
using System.Collections.Generic;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.UI.Client;
using WebReports.Api.Reports;
using WebReports.UI.Callbacks;
using WebReports.Api.Programmability;

namespace WebReports.UI.Controls
{
    public partial class FormulaEditorDialog : System.Web.UI.UserControl
    {
        private PageInfo pageInfo;

        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected FormulaEditorCtrl FormulaEditorCtrl;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] {"FormulaEditorDialog"}, false);
            this.AddHelpKey("dialogFormulaEditor");
        }

        /// <summary>
        /// Write-only; it passes the list straight on to the inner editor.
        /// </summary>
        public List<Entity> Entities
        {
          set { this.FormulaEditorCtrl.Entities = value; }
        }

        public PageInfo PageInfo
        {
            set { this.pageInfo = value; this.FormulaEditorCtrl.PageInfo = value; }
        }

        /// <summary>
        /// Marked obsolete as an error, so any call fails to compile; the body throws as well.
        /// </summary>
        [Obsolete("Use FormulaEditorCtrl.RemoveCategories to specify functions and categories to remove from the function list", true)]
        public void SetInclusionParams(bool includeAggregates, bool includeCellValue)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the inner editor's own set, so additions through this property change the editor
        /// directly; adding a name twice has no effect.
        /// </summary>
        public HashSet<string> RemoveCategories
        {
            get { return this.FormulaEditorCtrl.RemoveCategories; }
        }

        [AjaxMethod]
        public static ResponseContent LoadNewReportCallback(ClientReportCategories clientCategories, bool includeAggregates, string uiWindow = null)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            // The client's category changes are saved into the session report and then validated
            // before the dialog is built from it.
            clientCategories.Save(pageInfo);
            pageInfo.Report.Validate(true);

            ControlLoader cl = new ControlLoader(pageInfo);
            cl.LoadControl("FormulaEditorDialog");

            FormulaEditorDialog fe = (FormulaEditorDialog)cl.UserControl;
            fe.PageInfo = pageInfo;

            if (!includeAggregates)
            {
                fe.RemoveCategories.Add("Aggregate");
            }

            // For a new report, cell value is always hidden; includeAggregates controls only
            // Aggregate.
            fe.RemoveCategories.Add("Other/CellValue");

            // A null or empty uiWindow falls back to Design; any other value goes through
            // Enum.Parse, which throws on a name that is not a member, e.g. "Foo".
            wrUiWindow uiWindowEnum = String.IsNullOrEmpty(uiWindow) ? wrUiWindow.Design : (wrUiWindow)Enum.Parse(typeof(wrUiWindow), uiWindow);
            fe.FormulaEditorCtrl.UiWindow = uiWindowEnum;

            return cl.Render("FormulaEditorTitleLbl");
        }

        [AjaxMethod]
        public static ResponseContent LoadDesignerCallback(string reportData, bool includeAggregates, bool includeCellValue, string uiWindow = null)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // Here the session report is rebuilt from the serialized report data sent by the
            // client.
            pageInfo.ReportObjectFactory.LoadFromData(reportData);

            ControlLoader cl = new ControlLoader(pageInfo);
            cl.LoadControl("FormulaEditorDialog");

            FormulaEditorDialog fe = (FormulaEditorDialog)cl.UserControl;
            fe.PageInfo = pageInfo;

            if (!includeAggregates)
            {
                fe.RemoveCategories.Add("Aggregate");
            }

            if (!includeCellValue)
            {
                fe.RemoveCategories.Add("Other/CellValue");
            }

            wrUiWindow uiWindowEnum = String.IsNullOrEmpty(uiWindow) ? wrUiWindow.Design : (wrUiWindow)Enum.Parse(typeof(wrUiWindow), uiWindow);
            fe.FormulaEditorCtrl.UiWindow = uiWindowEnum;

            return cl.Render("FormulaEditorTitleLbl");
        }

        [AjaxMethod]
        public static ResponseContent LoadEntitiesCallback(List<string> clientEntities, string uiWindow, bool includeAggregates)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader cl = new ControlLoader(pageInfo);
            cl.LoadControl("FormulaEditorDialog");

            FormulaEditorDialog fe = (FormulaEditorDialog)cl.UserControl;
            fe.PageInfo = pageInfo;

            if (!includeAggregates)
            {
                fe.RemoveCategories.Add("Aggregate");
            }

            fe.RemoveCategories.Add("Formatting");
            fe.RemoveCategories.Add("Other/Hyperlink");
            fe.RemoveCategories.Add("Other/LoadImage");
            fe.RemoveCategories.Add("Other/StripHtmlTags");
            fe.RemoveCategories.Add("Other/CellValue");

            // Unlike the other callbacks there is no fallback, so a null or unknown uiWindow
            // throws here.
            fe.FormulaEditorCtrl.UiWindow = (wrUiWindow)Enum.Parse(typeof(wrUiWindow), uiWindow);

            List<Entity> entities = new List<Entity>();
            // Ids for which GetEntity returns null are dropped silently; found entities keep the
            // order of clientEntities.
            foreach (var entityId in clientEntities)
            {
                var entity = pageInfo.SetupData.Entities.GetEntity(entityId, false, true);
                if (entity != null)
                {
                    entities.Add(entity);
                }
            }
            fe.Entities = entities;
            return cl.Render("FormulaEditorTitleLbl");
        }

        [AjaxMethod]
        public static ResponseContent LoadDesignerConditionalChartFormatCallback(string reportData, string conditionalChartInfo, string designGridHtml)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // The report data and the design grid HTML are saved into the session before the
            // dialog is built.
            WebReports.UI.Callbacks.Design.SaveReportData(pageInfo, reportData, designGridHtml);
            ControlLoader cl = new ControlLoader(pageInfo);
            cl.LoadControl("FormulaEditorDialog");

            FormulaEditorDialog fe = (FormulaEditorDialog)cl.UserControl;
            fe.PageInfo = pageInfo;

            fe.RemoveCategories.Add("Aggregate");
            fe.RemoveCategories.Add("Other/CellValue");
            // Conditional format mode, with the chart settings deserialized from JSON.
            fe.FormulaEditorCtrl.IsConditionalFormat = true;
            fe.FormulaEditorCtrl.ConditionalChartInfo = (ConditionalChartInfo)Json.Deserialize(conditionalChartInfo, typeof(ConditionalChartInfo));
            return cl.Render("FormulaEditorTitleConditionalChartFormatLbl");
        }

        [AjaxMethod]
        public static ResponseContent LoadDesignerConditionalMapDropPinFormatCallback(string reportData, string conditionalMapInfo, string designGridHtml)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            WebReports.UI.Callbacks.Design.SaveReportData(pageInfo, reportData, designGridHtml);
            ControlLoader cl = new ControlLoader(pageInfo);
            cl.LoadControl("FormulaEditorDialog");

            FormulaEditorDialog fe = (FormulaEditorDialog)cl.UserControl;
            fe.PageInfo = pageInfo;

            fe.RemoveCategories.Add("Aggregate");
            fe.RemoveCategories.Add("Other/CellValue");
            // Same as the chart path, but with map drop-pin settings and its own title label.
            fe.FormulaEditorCtrl.IsConditionalFormat = true;
            fe.FormulaEditorCtrl.ConditionalMapInfo = (ConditionalMapInfo)Json.Deserialize(conditionalMapInfo, typeof(ConditionalMapInfo));
            return cl.Render("FormulaEditorTitleConditionalMapDropPinFormatLbl");
        }
    }
}
