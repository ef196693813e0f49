/*
 * Builds the report filters dialog: a standard tab, plus group and top-N tabs that are only
 * enabled when setup allows them, the active report is not new, and the mode is Design.
 * LoadCallback is the Ajax entry point. It loads the report into the session PageInfo, either by
 * repository name or from posted data, and applies parameters. It then renders a configured custom
 * window (a user control or a URL) or this dialog, with ReportFiltersCallbackData attached. The
 * PageInfo setter must run before Page_Load, because the tab properties read the stored pageInfo.
 * OkCallback reloads the posted report, saves the client filters and an optional top-N item, and
 * returns a JSON array.
 */
using System;
using System.Text.RegularExpressions;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.UI.Callbacks;
using WebReports.UI.Client;
using WebReports.Ajax;
using System.Web.UI;

namespace WebReports.UI.Controls
{
	public class ReportFiltersDialog : System.Web.UI.UserControl
	{
        protected HtmlGenericControl dialogFilters;
        protected HtmlGenericControl MainDiv;
        protected TabCtrl ReportFiltersTabCtrl;
        protected ReportFiltersStandardTabCtrl ReportFiltersStandardTabCtrl;
        protected ReportFiltersTopnTabCtrl ReportFiltersTopnTabCtrl;
        protected ReportFiltersGroupTabCtrl ReportFiltersGroupTabCtrl;

        /// <summary>
        /// Set only through the PageInfo property; ShowGroupTab and ShowTopNTab dereference it, so
        /// reading them before the setter has run fails.
        /// </summary>
        private PageInfo pageInfo;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            UIUtilities.RegisterJavascriptResource(this, new string[] { "ReportFiltersDialog", "ReportFiltersStandardTabCtrl", "ReportFiltersGroupTabCtrl", "ReportFiltersTopNTabCtrl" });    // Registered required scripts if called via callback

            // Group and TopN are tabbed filters
            this.ShowAllFilterTabs = this.ShowGroupTab || this.ShowTopNTab;
            // Disabled tabs are kept but marked by appending a CSS class after a space, so any
            // classes already on the tab survive.
            if (!this.ShowGroupTab)
            {
                this.ReportFiltersTabCtrl.TabItems.GetTabItemByKey("groupTab").TabCssClass += " wrTabDisabled";
            }
            if (!this.ShowTopNTab)
            {
                this.ReportFiltersTabCtrl.TabItems.GetTabItemByKey("topnTab").TabCssClass += " wrTabDisabled";
            }
		}


        #region GridSettings

        #region Public Properties

        /// <summary>
        /// Write-only; hands the same PageInfo instance to all three child tab controls so they
        /// read one shared session state.
        /// </summary>
        public PageInfo PageInfo { set { pageInfo = value; ReportFiltersStandardTabCtrl.PageInfo = value; ReportFiltersGroupTabCtrl.PageInfo = value; ReportFiltersTopnTabCtrl.PageInfo = value; } }

        #endregion



        #region CallBacks

        #region LoadCallback
        /// <summary>
        /// reportData is a repository report name when isReportName is true, otherwise serialized
        /// report data; the returned content is the rendered markup plus callback data for the
        /// client.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback( string reportData,
                                                    bool isReportName,
                                                    bool isExecute,
                                                    ClientParameterValueList parameters,
                                                    bool isCustomWindow,
                                                    string designGridHtml = null,
                                                    ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues = null,
                                                    ClientJsApiExecuteReportFiltersList jsApiNewFilters = null,
                                                    ClientJsApiExecuteReportParameterList jsApiParameters = null)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo( true );
            // Set before any rendering, because the group and top-N tabs are only enabled in
            // Design mode.
            pageInfo.FunctionMode = isExecute ? FunctionMode.Execute : FunctionMode.Design;
            if (isReportName)
            {
                pageInfo.ReportObjectFactory.LoadFromRepository(reportData, false, null, true);
            }
            else
            {
                // Load report data into session
                pageInfo.ReportObjectFactory.LoadFromData(reportData);

                if (designGridHtml != null)
                {
                    // Make sure the design grid html state and report data state match
                    Design.SaveReportData(pageInfo, reportData, designGridHtml);
                }
            }

            // Runs before the client parameter block, so when both are supplied the client
            // collection is applied last.
            if (jsApiParameters != null)
            {
                jsApiParameters.TryAddJsApiParameters(pageInfo);
            }

            if (parameters != null)
            {
                // ExecParameters is created before SetFromCollection fills it from the client's
                // saved values.
                pageInfo.Report.CreateExecParameters();
                pageInfo.Report.ExecParameters.SetFromCollection(parameters.Save(pageInfo), true);
            }

            ControlLoader loader = new ControlLoader(pageInfo);

            // Window settings come from a ';'-separated parameter string in setup; a non-empty
            // control entry wins over url, and if neither is set the standard dialog below is
            // rendered.
            if (isCustomWindow)
            {
                ParameterString windowProps = new ParameterString(pageInfo.SetupData.General.FilterExecutionWindow);

                // Check control first
                string control = windowProps.GetParam("control", ';');
                if (!string.IsNullOrWhiteSpace(control))
                {
                    loader.LoadControl(control);

                    // Embed * resource since resource is in target user control
                    // not the custom dialog
                    UIUtilities.RegisterJavascriptResource(loader.UserControl, "ReportFiltersCustomDialog");

                    ResponseContent response = loader.Render("ReportFiltersTitleLbl");
                    // Custom-window data: flag true, height and width from the settings (0 when
                    // absent), and the current exec filter string for the custom content.
                    response.Data = new ReportFiltersCallbackData(pageInfo,
                                                                  true,
                                                                  windowProps.GetIntParam("height", 0, ';'),
                                                                  windowProps.GetIntParam("width", 0, ';'),
                                                                  pageInfo.Report.Filters.ExecDelimitedString);

                    // Script execution is delayed only on this control-based path; the URL path
                    // returns without it.
                    response.DelayExecuteScripts = true;
                    return response;
                }

                // Try URL
                string url = windowProps.GetParam("url", ';');
                if (!string.IsNullOrWhiteSpace(url))
                {
                    // The URL variant reuses CustomWindowCtrl, pointing it at the configured page
                    // and naming the client script to run.
                    loader.LoadControl(nameof(CustomWindowCtrl));

                    CustomWindowCtrl dialog = (CustomWindowCtrl)loader.UserControl;
                    dialog.Src = url;
                    dialog.ScriptName = "ReportFiltersCustomDialog";

                    ResponseContent response = loader.Render("ReportFiltersTitleLbl");
                    response.Data = new ReportFiltersCallbackData(pageInfo,
                                                                  true,
                                                                  windowProps.GetIntParam("height", 0, ';'),
                                                                  windowProps.GetIntParam("width", 0, ';'),
                                                                  pageInfo.Report.Filters.ExecDelimitedString);
                    return response;
                }
            }

            loader.LoadControl(nameof(ReportFiltersDialog));

            ReportFiltersDialog dialogControl = (ReportFiltersDialog)loader.UserControl;
            // JS API prompting values and new filters go only to the standard tab control, after
            // the shared PageInfo is set.
            dialogControl.PageInfo = pageInfo;
            dialogControl.ReportFiltersStandardTabCtrl.jsApiPromptingFilterValues = jsApiPromptingFilterValues;
            dialogControl.ReportFiltersStandardTabCtrl.jsApiNewFilters = jsApiNewFilters;

            ResponseContent responseContent = loader.Render( "ReportFiltersTitleLbl" );

            // Standard dialog: not custom, zero height and width, no filter string.
            responseContent.Data = new ReportFiltersCallbackData(pageInfo, false, 0, 0, null);
            return responseContent;
        }
        #endregion

        #region OkCallback

        /// <summary>
        /// Saves the client's filter edits onto the posted report data, which is reloaded first so
        /// the edits land on the client's current report.
        /// </summary>
        [AjaxMethod( AjaxSessionStateRequirement.ReadOnly )]
		public static string OkCallback( ClientReportFilters reportFilters, string reportData, string JsonTopn = null )
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            pageInfo.ReportObjectFactory.LoadFromData(reportData);
            
            reportFilters.Save(pageInfo);

            // Only one top-N item is kept at index 0: an existing first item is overwritten,
            // otherwise the new item is appended.
            if (JsonTopn != null)
            {
                TopNItem topnItem = (TopNItem)Json.Deserialize(JsonTopn, typeof(TopNItem));
                if(pageInfo.Report.TopNItems.Count > 0)
                {
                    pageInfo.Report.TopNItems[0] = topnItem;
                }
                else
                {
                    pageInfo.Report.TopNItems.Add(topnItem);
                }
            }
            // Two-element array: index 0 is the client-side report data, index 1 is the filters'
            // Prompt value as a string.
            string[] retVal = new string[]
            {
                pageInfo.Report.GetClientSideData(),
                pageInfo.Report.Filters.Prompt.ToString()
            };
            return Json.Serialize(retVal);
        }
		#endregion

		#endregion

        /// <summary>
        /// Determine whether this dialog will be tabbed, Single or multiple filters
        /// </summary>
        public bool ShowAllFilterTabs
        {
            set
            {
                // Only false has an effect; setting true leaves ShowTabs as it was, so this
                // property can hide the tab strip but never show it.
                if (!value)
                {
                    ReportFiltersTabCtrl.ShowTabs = false;
                }
            }
        }

        /// <summary>
        /// Determine whether the filter group tab ctrl should be displayed
        /// </summary>
        public bool ShowGroupTab
        {
            get
            {
                // All three conditions must hold; for example, a LoadCallback with isExecute true
                // sets Execute mode, which disables the tab whatever the setup says.
                return pageInfo.SetupData.General.IsShowGroupFilters && pageInfo.ReportObjectFactory.Active.IsNew == false && pageInfo.FunctionMode == FunctionMode.Design;
            }
        }

        /// <summary>
        /// Determine whether the filter top n tab ctrl should be displayed
        /// </summary>
        public bool ShowTopNTab
        {
            get
            {
                // Same rule as ShowGroupTab, but gated by the IsShowTopN setup flag.
                return pageInfo.SetupData.General.IsShowTopN && pageInfo.ReportObjectFactory.Active.IsNew == false && pageInfo.FunctionMode == FunctionMode.Design;
            }
        }

        #endregion
    }
}
