/*
 * Gathers what the schedule report dialog starts from: the active report's id, data and filter
 * description, and which tabs to show. The constructor picks a branch by report type: chained
 * reports supply their XML, ExpressViews supply a client view object and always hide the
 * parameters tab, and any other type reads the page's current report. Tab visibility for
 * recipients and batches is worked out last from the general setup flags. Fields the constructor
 * doesn't touch keep their initial values for callers to fill.
 */
#region Using directives

using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.UI.Client;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Reports;

#endregion


namespace WebReports.UI.Controls
{
    public class ScheduleReportCtrlData
    {
        /// <summary>
        /// showFiltersTab and includeReportAttachment start true and are not changed by the
        /// constructor.
        /// </summary>
        public bool showParametersTab = true;
        public bool showFiltersTab = true;
        public bool showRecipientsTab = true;
        public bool includeReportAttachment = true;

        public string reportId = null;
        public string reportData;
        public ClientExpressView expressViewData;
        public wrReportType reportType;

        public string reportName;
        public string jobId = null;
        public int hostIdx = 0;
        public string passwordRequirement;

        public string[] emailDistributionGroups;
        public string recipientUrl;
        public int recipientHeight = 0;
        public int recipientWidth = 0;
        public string recipientToData;
        public string recipientCcData;
        public string recipientBccData;
        public string recipientReplyToData;

        public bool isEmailWindowActive;
        public string filterDescription;

        public bool showBatchTab;
        public bool isBatchReport;
        public string batchTo;
        public string batchCC;
        public string batchEmailEntity;
        public string batchEmailField;
        public string batchEmailCategory;

        public ClientParameterValueList Parameters;
        public ClientFilterValueList CompositeFilters;
        public List<ClientChainedReportItem> CompositeReportItems;
        public List<ClientReportLevelParameter> ReportLevelParameters;

        public bool dailyOnly;

        public bool isExecutionCache;
        public bool isReadOnly;

        public bool IsShowScheduleDeliveryTypeOptions = false;

        public ScheduleReportCtrlData(PageInfo pageInfo,string jobId, int hostIdx)
        {
            this.jobId = jobId;
            this.hostIdx = hostIdx;

            ReportObject activeReport = pageInfo.ReportObjectFactory.Active;

            // Only one of reportData and expressViewData gets a value: the ExpressView branch
            // fills expressViewData and leaves reportData null, and the other branches do the
            // reverse.
            if (activeReport.ReportType == wrReportType.Chained)
            {
                ChainedReport report = (ChainedReport)activeReport;

                reportId = report.Id;
                reportName = report.Name;

                reportType = wrReportType.Chained;
                reportData = report.GetOuterXml();
                filterDescription = report.FilterDescription;

                // The parameters tab shows only when the chained parameter lookup returns at least
                // one report.
                this.showParametersTab = ChainedDesignCtrl.GetChainedReportParameters(pageInfo).Reports.Count > 0;

            }
            else if (activeReport.ReportType == wrReportType.ExpressView)
            {
                Api.ExpressView.ExpressView report = (Api.ExpressView.ExpressView)activeReport;
                reportId = report.Id;
                reportName = report.Name;

                reportType = wrReportType.ExpressView;
                expressViewData = ClientExpressView.Load(pageInfo, report);
                filterDescription = report.FilterDescription;

                this.showParametersTab = false;
            }
            else
            {
                // Reads from pageInfo.Report instead of the active report object, and the
                // parameters tab follows whether its execution parameters prompt.
                reportId = pageInfo.Report.Id;
                reportData = pageInfo.Report.GetClientSideData(true);
                filterDescription = pageInfo.Report.FilterDescription;

                this.showParametersTab = pageInfo.Report.ExecParameters.Prompt;
            }

            passwordRequirement = pageInfo.SetupData.General.PasswordRequirement;

            // The recipients tab shows if either setup flag is on; the batch tab also needs the
            // recipients tab, so the recipients value has to be computed first.
            this.showRecipientsTab = pageInfo.SetupData.General.IsEmailScheduledReports || pageInfo.SetupData.General.IsShowScheduleDeliveryTypeOptions;
            this.showBatchTab = pageInfo.SetupData.General.IsEnableBatchReports && showRecipientsTab;
        }
    }
}
