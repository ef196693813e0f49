/*
 * Hosts the chained report designer: a tab control whose tabs include "info" and "reports", a
 * toolbar, and child controls for info, reports and options. Initialize must run before Page_Load
 * so that every child control gets the same PageInfo. Page_Load then decides from the setup data
 * and the active ChainedReport which tabs exist and which one opens first. The Ajax callbacks
 * either create a new chained report and render this control, or hand a client report to the
 * shared save routine. GetChainedReportParameters gathers the parameters of every runnable child
 * report of the active chained report.
 */
using System;
using System.Collections.Generic;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;
using WebReports.UI.Callbacks;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public partial class ChainedDesignCtrl : BaseDesignCtrl
    {
        protected ChainedDesignToolbarCtrl ChainedDesignToolbarCtrl;
        protected TabCtrl ChainedDesignTabCtrl;
        protected ChainedInfoCtrl ChainedInfoCtrl;
        protected ChainedReportsCtrl ChainedReportsCtrl;
        protected ChainedOptionsCtrl ChainedOptionsCtrl;

        /// <summary>
        /// Passes the shared PageInfo to the base and to each child control; Page_Load reads
        /// PageInfo.SetupData, so this must come first.
        /// </summary>
        public override void Initialize(PageInfo pageInfo)
        {
            base.Initialize(pageInfo);
            this.ChainedInfoCtrl.PageInfo = pageInfo;
            this.ChainedReportsCtrl.PageInfo = pageInfo;
            this.ChainedDesignToolbarCtrl.PageInfo = pageInfo;
            this.ChainedOptionsCtrl.PageInfo = pageInfo;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "ChainedDesignCtrl", "ChainedReport", "CompositeReport", "ChainedInfoCtrl" }, false);

            // When the setup supplies a default report name, the info tab is deleted below and
            // must never be chosen as the selected tab.
            var defaultNameSet = !String.IsNullOrEmpty(PageInfo.SetupData.DefaultReportName);

            // Cancel is disabled only in API mode with no OnDesignOpen action event defined; in
            // every other case it stays enabled.
            this.ChainedDesignTabCtrl.IsWizardCancelButtonDisabled = this.IsApi && !PageInfo.SetupData.ActionEvents.IsEventDefined(ActionEventType.OnDesignOpen);

            if (defaultNameSet)
            {
                ChainedDesignTabCtrl.TabItems.DeleteTabItemByKey("info");
            }

            // Only a new report without a default name opens on "info"; all other cases open on
            // "reports". Example: IsNew true and defaultNameSet true gives "reports", which is
            // required because "info" was deleted above.
            ChainedDesignTabCtrl.TabItems.GetTabItemByKey(
                ((ChainedReport)PageInfo.ReportObjectFactory.Active).IsNew && !defaultNameSet ?
                    "info" :
                    "reports"
                ).Selected = true;

            // API mode finishes with a plain save, while other modes save and close.
            this.ChainedDesignTabCtrl.FinishName = this.IsApi ? "SaveBtn" : "SaveAndCloseBtn";
            this.ChainedDesignTabCtrl.TabStripOuterContainerCssClass = "wrChainedTabStripOuterContainer";
        }

        [AjaxMethod]
        public static ResponseContent NewReportCallback(string initialReportPath)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            var rep = (ChainedReport)pageInfo.ReportObjectFactory.Create(wrReportType.ChainedReport, true);
            // The name is the target folder path plus a backslash and NewReport, e.g.
            // "Reports\Sales" becomes "Reports\Sales\NewReport".
            rep.Name = initialReportPath + @"\NewReport";

            // A fresh control instance is loaded and initialized before Render so that its child
            // controls have PageInfo when they load.
            ControlLoader cl = new ControlLoader(pageInfo);
            cl.LoadControl("ChainedDesignCtrl");
            ((ChainedDesignCtrl)cl.UserControl).Initialize(pageInfo);
            return cl.Render("NewChainedReportTab", "TabChainedReportSelected.png");
        }

        [AjaxMethod]
        public static UI.Callbacks.SaveChainedReportResponse SaveCallback(ClientChainedReport clientReport, bool forceSave)
        {
            // Wraps the shared save process, passing the session PageInfo and forceSave through
            // unchanged.
            return UI.Callbacks.ChainedDesign.SaveCallbackProcess(SessionVar.GetPageInfo(true), clientReport, forceSave, true);
        }



        /// <summary>
        /// Loops over the chained report's items and loads each child report from the repository
        /// with the item's UDF data. Items that do not load as a Report, or whose report may not
        /// execute, are skipped. Index keeps the item's original position, so skipped items leave
        /// gaps in the index.
        /// </summary>
        public static ClientParameterValueList GetChainedReportParameters(PageInfo pageInfo)
        {
            ClientParameterValueList cat = new ClientParameterValueList();

            var chainedReport = (ChainedReport)pageInfo.ReportObjectFactory.Active;
            // LoadParameters fills two lists; the values in ppCat are appended after those in cat,
            // so they come last in the result.
            ClientParameterValueList ppCat = new ClientParameterValueList();
            for (int i = 0; i < chainedReport.ReportItems.Count; i++)
            {
                var item = chainedReport.ReportItems[i];
                var report = pageInfo.ReportObjectFactory.LoadFromRepository(item.Report, item.UdfData, true) as WebReports.Api.Reports.Report;
                if (report != null && report.IsExecuteAllowed)
                {
                    CompositeExecuteCtrl.LoadParameters(item.ParameterValues, item.ParameterPrompts, cat, ppCat, new LoadCompositeChildFilterParameterOptions
                    {
                        Report = report,
                        Name = item.Report,
                        DisplayName = item.Report,
                        Index = i,
                        CompositeReport = chainedReport,
                        IncludeFiltersOrParametersWithDefaultValues = true,
                    });
                }
            }

            cat.Values.AddRange(ppCat.Values);

            // Sets Active back to the chained report read at the start, in case loading the child
            // reports through the same factory replaced it.
            pageInfo.ReportObjectFactory.Active = chainedReport;
            return cat;
        }
    }
}
