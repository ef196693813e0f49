/*
 * Converts a chained report between the API's ChainedReport model and client-side objects holding
 * its name, description, prompts, child report items and output options. The ChainedReport
 * constructor and Save walk the same parts in the same order, and each part is handled by a client
 * wrapper with a matching constructor and Save pair. Both directions use
 * pageInfo.ReportObjectFactory: they load a child report from the repository before handling its
 * item, then put back the report object that was active beforehand.
 * ClientCompositeFilterValueCollection converts a list of FilterValue to client values and back,
 * keeping list order.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Client
{
    /// <summary>
    /// Client-side form of a chained report. The parameterless constructor creates only
    /// ReportItems, so Name, Description, both prompt collections and Options must be filled in
    /// before Save is called, because Save calls methods on each of them.
    /// </summary>
    public class ClientChainedReport
    {
        public string Id;
        public ClientReportName Name;
        public ClientReportDescription Description;

        public ClientCompositeFilterPromptCollection FilterPrompts;
        public ClientCompositeParameterPromptCollection ParameterPrompts;
        public List<ClientChainedReportItem> ReportItems;
        public ClientChainedOptions Options;

        public ClientChainedReport()
        {
            ReportItems = new List<ClientChainedReportItem>();
        }

        /// <summary>
        /// Builds the client form from an API chained report. For each child item, the item's
        /// report is first loaded from the repository with that item's UdfData and then converted.
        /// After the loop, the report object that was active on entry is restored, so the factory's
        /// Active report is the same after the constructor as before it.
        /// </summary>
        public ClientChainedReport(PageInfo pageInfo, ChainedReport chainedReport)
        {
            Id = chainedReport.Id;
            Name = ClientReportName.Load(chainedReport);
            Description = ClientReportDescription.Load(chainedReport);
            FilterPrompts = new ClientCompositeFilterPromptCollection(chainedReport.FilterPrompts);
            ParameterPrompts = new ClientCompositeParameterPromptCollection(chainedReport.ParameterPrompts);

            ReportObject origReportObject = pageInfo.ReportObjectFactory.Active;
            ReportItems = new List<ClientChainedReportItem>();
            foreach (var reportReportItem in chainedReport.ReportItems)
            {
                pageInfo.ReportObjectFactory.LoadFromRepository(reportReportItem.Report, reportReportItem.UdfData, true);
                ReportItems.Add(new ClientChainedReportItem(pageInfo, reportReportItem, chainedReport));
            }
            pageInfo.ReportObjectFactory.Active = origReportObject;

            Options = new ClientChainedOptions(chainedReport);
        }

        /// <summary>
        /// Rebuilds an API ChainedReport from the client fields. When Id is null, empty or
        /// whitespace, the report keeps the Id set by the ChainedReport constructor; otherwise the
        /// client Id is copied over it.
        /// </summary>
        public ChainedReport Save(PageInfo pageInfo)
        {
            ChainedReport chainedReport = new ChainedReport(pageInfo);
            if (!string.IsNullOrWhiteSpace(Id))
            {
                chainedReport.Id = Id;
            }
            Name.Save(chainedReport);
            Description.Save(chainedReport);
            chainedReport.FilterPrompts = FilterPrompts.Save(pageInfo);
            chainedReport.ParameterPrompts = ParameterPrompts.Save();

            ReportObject origReportObject = pageInfo.ReportObjectFactory.Active;
            // Items are saved in list order, so the order of ReportItems becomes the order of the
            // chained report's items.
            foreach (var reportReportItem in ReportItems)
            {
                // A child report is loaded with its UdfData only when the item has parameter
                // prompts, parameter values or filter prompts. An item with none of these is saved
                // while the report object active on entry is still active, unless the filter check
                // below loads one.
                if (reportReportItem.ParameterPrompts.Values.Count > 0 || 
                    reportReportItem.ParameterValues.Values.Count > 0 ||
                    reportReportItem.FilterPrompts.Values.Count > 0)
                {
                    pageInfo.ReportObjectFactory.LoadFromRepository(reportReportItem.ReportName, reportReportItem.UdfData, true);
                }
                // If any filter value names a column that pageInfo.SetupData.Entities cannot find,
                // the report is loaded again, this time without UdfData. The break stops at the
                // first unknown column, so this happens at most once per item. Example: with
                // values for columns A and B where only B is unknown, the load happens when B is
                // reached.
                foreach (var filterValue in reportReportItem.FilterValues.Values)
                {
                    if (pageInfo.SetupData.Entities.GetColumn(filterValue.Name, false) == null)
                    {
                        pageInfo.ReportObjectFactory.LoadFromRepository(reportReportItem.ReportName, null, true);
                        break;
                    }
                }
                // The item is saved while its child report, if one was loaded, is active. The
                // reset that follows means each item starts from the report object that was active
                // when Save began, not from the previous child.
                chainedReport.ReportItems.Add(reportReportItem.Save(pageInfo));
                // reset to original report object
                pageInfo.ReportObjectFactory.Active = origReportObject;
            }

            // Options are written last. Their Save also sets Main.ReportNoDataAction on the
            // chained report.
            Options.Save(chainedReport);

            return chainedReport;
        }
    }

    /// <summary>
    /// One child report within a chained report. The parameterless constructor sets every string to
    /// empty and every collection to an empty one. As a result, a new item passes the Count checks
    /// and loops in ClientChainedReport.Save without null errors.
    /// </summary>
    public class ClientChainedReportItem
    {
        public ClientCompositeFilterValueCollection FilterValues;
        public ClientCompositeParameterValueCollection ParameterValues;

        public string ReportName;
        public string ReportType;
        public string EmbeddedReport;

        public string UdfData;
        /// <summary>
        /// Set from the owning chained report's Id when loading. Save does not write it back.
        /// </summary>
        public string ParentId;

        public ClientCompositeFilterPromptCollection FilterPrompts;
        public ClientCompositeParameterPromptCollection ParameterPrompts;

        public ClientChainedReportItem()
        {
            ReportName = "";
            ReportType = "";
            EmbeddedReport = "";
            UdfData = "";
            ParentId = "";
            FilterValues = new ClientCompositeFilterValueCollection();
            ParameterValues = new ClientCompositeParameterValueCollection();
            FilterPrompts = new ClientCompositeFilterPromptCollection();
            ParameterPrompts = new ClientCompositeParameterPromptCollection();
        }

        public ClientChainedReportItem(PageInfo pageInfo, ReportItem reportReportItem, ChainedReport chainedReport)
        {
            ReportName = reportReportItem.Report;
            ReportType = reportReportItem.ReportType;
            UdfData = reportReportItem.UdfData;
            ParentId = chainedReport.Id;
            FilterValues = new ClientCompositeFilterValueCollection(pageInfo, reportReportItem.FilterValues);

            ParameterValues = new ClientCompositeParameterValueCollection(pageInfo, reportReportItem.ParameterValues);
            FilterPrompts = new ClientCompositeFilterPromptCollection(reportReportItem.FilterPrompts);
            ParameterPrompts = new ClientCompositeParameterPromptCollection(reportReportItem.ParameterPrompts);
            EmbeddedReport = reportReportItem.EmbeddedReport;
        }

        /// <summary>
        /// Builds an API ReportItem. ReportType and EmbeddedReport are copied only when
        /// EmbeddedReport is non-empty. Otherwise both keep whatever the new ReportItem holds, so a
        /// ReportType set without an embedded report is not saved.
        /// </summary>
        public ReportItem Save(PageInfo pageInfo)
        {
            ReportItem reportReportItem = new ReportItem(pageInfo);
            reportReportItem.Report = ReportName;
            reportReportItem.UdfData = UdfData;

            reportReportItem.FilterValues = FilterValues.Save(pageInfo);
            reportReportItem.ParameterValues = ParameterValues.Save(pageInfo);
            reportReportItem.FilterPrompts = FilterPrompts.Save(pageInfo);
            // Runs right after the filter prompts are saved, so the flag is set on the same
            // FilterPrompt objects stored in reportReportItem.FilterPrompts.
            SetFilterPromptHasReportLevelParameters(pageInfo, reportReportItem.FilterPrompts);
            reportReportItem.ParameterPrompts = ParameterPrompts.Save();
            if (!string.IsNullOrEmpty(EmbeddedReport))
            {
                reportReportItem.ReportType = ReportType;
                reportReportItem.EmbeddedReport = EmbeddedReport;
            }

            return reportReportItem;
        }
        /// <summary>
        /// Sets HasReportLevelParameter on a filter prompt when any ParamRegex match in its
        /// DisplayName resolves, through SetupData, to a parameter marked IsReportLevelParameter.
        /// Matches that resolve to no parameter are skipped. The break stops at the first
        /// qualifying match. This method sets the flag to true and never clears it.
        /// </summary>
        private void SetFilterPromptHasReportLevelParameters(PageInfo pageInfo, List<FilterPrompt> filterPrompts)
        {
            foreach(var filterPrompt in filterPrompts)
            {
                MatchCollection theseRegex = ParameterCollection.ParamRegex.Matches(filterPrompt.DisplayName);
                foreach (Match item in theseRegex)
                {
                    var param = pageInfo.SetupData.Parameters.GetParameter(item.Value, true);
                    if (param != null && param.IsReportLevelParameter)
                    {
                        filterPrompt.HasReportLevelParameter = true;
                        break;
                    }
                }
            }
                
        }
    }

    /// <summary>
    /// Output options of a chained report. By default the export type is PDF, all four formats are
    /// allowed, a page without data is created with an error, collation is off and page breaks are
    /// on.
    /// </summary>
    public class ClientChainedOptions
    {
        public string ExportType;
        public bool AllowExportExcel;
        public bool AllowExportPdf;
        public bool AllowExportRtf;
        public bool AllowExportCsv;

        public string ReportNoDataRenderAction;
        public bool Collate;
        public string CollateColumn;
        public bool PageBreak;
        public ClientChainedOptions()
        {
            ExportType = Utilities.GetExportTypeText(wrExportType.wrExportTypePdf);
            AllowExportExcel = true;
            AllowExportPdf = true;
            AllowExportRtf = true;
            AllowExportCsv = true;

            ReportNoDataRenderAction = ClientHelper.NoDataRenderActionToString(WebReports.Api.Composite.Chained.ReportNoDataRenderAction.CreatePageWithoutDataError);
            Collate = false;
            CollateColumn = null;

            PageBreak = true;
        }

        public ClientChainedOptions(ChainedReport chainedReport)
        {
            ExportType = Utilities.GetExportTypeText(chainedReport.ExportType);
            AllowExportExcel = chainedReport.AllowOutputExcel;
            AllowExportPdf = chainedReport.AllowOutputPdf;
            AllowExportRtf = chainedReport.AllowOutputRtf;
            AllowExportCsv = chainedReport.AllowOutputCsv;

            ReportNoDataRenderAction = ClientHelper.NoDataRenderActionToString(chainedReport.Main.ReportNoDataAction);
            Collate = chainedReport.Collate;
            CollateColumn = chainedReport.CollateColumn;
            PageBreak = chainedReport.PageBreak;
        }

        /// <summary>
        /// Reverses the loading constructor. ExportType text goes back through
        /// Utilities.GetExportType, and the no-data action is written to chainedReport.Main rather
        /// than to the chained report itself.
        /// </summary>
        public void Save(ChainedReport chainedReport)
        {
            chainedReport.ExportType = Utilities.GetExportType(ExportType);
            chainedReport.AllowOutputExcel = AllowExportExcel;
            chainedReport.AllowOutputPdf = AllowExportPdf;
            chainedReport.AllowOutputRtf = AllowExportRtf;
            chainedReport.AllowOutputCsv = AllowExportCsv;

            chainedReport.Main.ReportNoDataAction = ClientHelper.StringToNoDataRenderAction(ReportNoDataRenderAction);
            chainedReport.Collate = Collate;
            chainedReport.CollateColumn = CollateColumn;
            chainedReport.PageBreak = PageBreak;
            
        }
    }

    /// <summary>
    /// Converts filter values one by one, keeping their order in both directions. An empty list
    /// gives an empty result.
    /// </summary>
    public class ClientCompositeFilterValueCollection
    {
        public List<ClientCompositeFilterValue> Values;

        public ClientCompositeFilterValueCollection()
        {
            Values = new List<ClientCompositeFilterValue>();
        }

        public ClientCompositeFilterValueCollection(PageInfo pageInfo, List<FilterValue> filters)
        {
            Values = new List<ClientCompositeFilterValue>();

            foreach (var filter in filters)
            {
                Values.Add(new ClientCompositeFilterValue(pageInfo, filter));
            }
        }

        public List<FilterValue> Save(PageInfo pageInfo)
        {
            List<FilterValue> filters = new List<FilterValue>();

            foreach (var filterVal in Values)
            {
                filters.Add(filterVal.Save(pageInfo));
            }

            return filters;
        }
    }
}
