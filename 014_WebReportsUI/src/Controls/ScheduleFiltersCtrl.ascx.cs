/*
 * Sets up the filter tab of a schedule editor and reports filter data for the active composite
 * report. Page_Load shows either the standard filter tab or the composite filter prompt control,
 * chosen by UseCompositeReportInterface. The PageInfo setter must run before the getters, because
 * they read the active report from it and the same PageInfo is passed to every child control.
 * CompositeFilterValues loads each child report from the repository, gathers its filters, and then
 * reassigns the chained report as the active one.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
using WebReports.UI.Client;
using WebReports.Api.Common;
using WebReports.Api;
using WebReports.Api.Scheduler;
using Microsoft.Win32;
using System.Net.Mail;
using System.Web;
using System.Web.Script.Serialization;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public partial class ScheduleFiltersCtrl : System.Web.UI.UserControl
    {
        #region member
        Api.Common.PageInfo pageInfo = null;
        /// <summary>
        /// When true, Page_Load hides the standard filter tab; otherwise it hides the composite
        /// prompt control, so only one of the two is visible.
        /// </summary>
        public bool UseCompositeReportInterface = false;
        #endregion

        #region events
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] { "ScheduleFiltersCtrl" });
            if (UseCompositeReportInterface == true)
            {
                ReportFiltersStandardTabCtrl.Visible = false;
            }
            else
            {
                CompositeReportFiltersPromptCtrl.Visible = false;
            }
            this.AddHelpKey("tabScheduleFilters");
        }
        #endregion

        #region methods
        #endregion

        #region properties

        public Api.Common.PageInfo PageInfo
        {
            // Besides storing the value, the setter passes the same PageInfo to all three child
            // controls.
            set { pageInfo = value; ReportFiltersStandardTabCtrl.PageInfo = value; CompositeReportFiltersPromptCtrl.PageInfo = value; DummyEditCtrl.PageInfo = value; }
        }

        public ClientFilterValueList CompositeFilterValues
        {
            get
            {
                var values = new ClientFilterValueList();
                // Reports that are not composite get an empty list rather than null.
                if (pageInfo.ReportObjectFactory.Active.ReportType != wrReportType.Composite)
                {
                    return values;
                }
                var ParentValues = new ClientFilterValueList();

                // The cast requires every composite active report to be a ChainedReport; any other
                // type throws InvalidCastException here.
                var chainedReport = (Api.Composite.Chained.ChainedReport)pageInfo.ReportObjectFactory.Active;
                for (var i = 0; i < chainedReport.ReportItems.Count; i++)
                {
                    var reportItem = chainedReport.ReportItems[i];

                    var report = pageInfo.ReportObjectFactory.LoadFromRepository(reportItem.Report, reportItem.UdfData, true) as Api.Reports.Report;
                    // A child report is skipped, and its filters left out of the result, if it
                    // does not load as a Report or its IsExecuteAllowed is false.
                    if (report == null || !report.IsExecuteAllowed)
                    {
                        continue;
                    }
                    // Each child's filters go into the shared values and ParentValues lists, which
                    // build up across the loop, and the index i records the child's position in
                    // the chain.
                    Client.CompositeExecuteCtrl.LoadFilters(pageInfo, reportItem.FilterValues, reportItem.FilterPrompts, values, ParentValues,
                        new Client.LoadCompositeChildFilterParameterOptions
                        {
                            Report = report,
                            Name = reportItem.Report,
                            DisplayName = reportItem.Report,
                            Index = i,
                            CompositeReport = chainedReport,
                            IncludeFiltersOrParametersWithDefaultValues = true,
                            UdfData = reportItem.UdfData
                        });
                }
                // Parent values are appended after all child values, so every child entry comes
                // before the parent entries.
                values.Values.AddRange(ParentValues.Values);
                // The loop called LoadFromRepository once per child, so the chained report is set
                // back as the active report before returning.
                pageInfo.ReportObjectFactory.Active = chainedReport;
                return values;
            }
        }

        public List<ClientChainedReportItem> CompositeReportItems
        {
            get
            {
                // Non-composite reports get null here, not the empty list that
                // CompositeFilterValues returns.
                return pageInfo.ReportObjectFactory.Active.ReportType != wrReportType.Composite ? null : new ClientChainedReport(pageInfo, (Api.Composite.Chained.ChainedReport)pageInfo.ReportObjectFactory.Active).ReportItems;
            }
        }
        #endregion
    }
}
