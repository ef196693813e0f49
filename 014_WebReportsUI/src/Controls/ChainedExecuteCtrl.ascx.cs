/*
 * Builds the start-up data for running a chained report. LoadForExecute checks that ReportObj is a
 * ChainedReport and hands off to the static GetChainedData. That method loads each item's report,
 * either from the repository (converting a stored ExpressView) or from the item's embedded XML. It
 * merges every item's parameters and filters into shared lists, then applies the chained report's
 * global defaults. Finally it moves JS API prompting filters from the shared list onto the report
 * items they belong to. ReportIds is kept in step with ReportItems by position: an item that
 * cannot be loaded or run adds a null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public partial class ChainedExecuteCtrl : CompositeExecuteCtrl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "ChainedExecute", "FileViewer", "ExecutionManager" });
        }

        protected override StartExecuteParams LoadForExecute()
        {
            // Any other object type stops execution with an exception.
            var chainedReport = ReportObj as ChainedReport;
            if (chainedReport == null)
            {
                throw new Exception("Attempting to load non-report");
            }

            return GetChainedData(PageInfo, chainedReport, ExportType, UdfData, jsApiPromptingFilterValues, this.jsApiParameters);
        }

        private static StartChainedExecuteParams GetChainedData(PageInfo pageInfo, ChainedReport chainedReport, string exportType, string udfData, ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues, ClientJsApiExecuteReportParameterList jsApiParameters)
        {
            var executeParams = new StartChainedExecuteParams();
            executeParams.ReportName = chainedReport.Name;
            executeParams.ReportType = "chained";
            executeParams.ExportType = exportType;
            executeParams.UdfData = udfData;

            // Both flags start false and are OR-ed with each item's LoadParameters and LoadFilters
            // result, so they end true if any item has something to show.
            executeParams.ShowParameters = false;
            executeParams.ShowFilters = false;

            // These collect the values from all items and are added to executeParams only after
            // the global defaults have been applied.
            var parameters = new ClientParameterValueList();
            var filters = new ClientFilterValueList();

            // Stays null when no JS API parameters were passed; later checks treat null as "none
            // supplied".
            HashSet<string> jsApiParamNames = null;

            if (jsApiParameters != null)
            {
                // JS API parameters are registered with pageInfo before their names are collected
                // for the checks below.
                jsApiParameters.TryAddJsApiParameters(pageInfo);

                jsApiParamNames = new HashSet<string>();

                foreach (var jsApiParam in jsApiParameters.ParametersData)
                {
                    jsApiParamNames.Add(jsApiParam.Parameter.Name);
                }
            }

            // The loop index i is used as the item's Index in the load options and fixes its
            // position in ReportIds.
            for (var i = 0; i < chainedReport.ReportItems.Count; ++i)
            {
                var reportItem = chainedReport.ReportItems[i];

                Report report;

                // A named report is loaded from the repository; otherwise the item's embedded XML
                // is parsed, using its ReportType name matched case-insensitively.
                if (reportItem.Report != null)
                {
                    //Look up report definition
                    var stored = pageInfo.ReportObjectFactory.LoadFromRepository(reportItem.Report, reportItem.UdfData, true);
                    // a stored ExpressView (the designer's tree offers them) is its converted report, as GetReportSorts takes it
                    report = stored is ExpressView
                        ? ExpressViewConverter.ConvertToAdvancedReport(pageInfo, (ExpressView)stored, new ExpressViewConverterOptions(), true)
                        : stored as Report;
                }
                else
                {
                    //Use Report Content
                    var reportType = (wrReportType)Enum.Parse(typeof(wrReportType), reportItem.ReportType, true);

                    if (reportType == wrReportType.ExpressView)
                    {
                        var embVE = pageInfo.ReportObjectFactory.LoadFromXml(reportItem.EmbeddedReport, reportType, chainedReport.BaseName + "_viz", true) as ExpressView;
                    
                        // The export type is parsed only on this embedded-ExpressView path,
                        // case-insensitively; an unrecognised name throws here.
                        var exportType2 = (wrExportType)Enum.Parse(typeof(wrExportType), exportType, true);
                        // Groups are flattened only when the view's setting is on and the export
                        // is Excel or Csv. For example, a Pdf export with the setting on gives
                        // false, and sections are then padded with blank rows.
                        var flattenGroups = embVE.ExportSettings.FlattenGroupsInExcelAndCsv && (exportType2 == wrExportType.Excel || exportType2 == wrExportType.Csv);
                        var useGroupColors =  embVE.ExportSettings.UseGroupColors;
                        // For Excel and Csv, group colours are dropped when groups are flattened
                        // or cell styling is off; other exports keep the view's UseGroupColors.
                        if (exportType2 == wrExportType.Excel || exportType2 == wrExportType.Csv)
                        {
                            if (embVE.ExportSettings.FlattenGroupsInExcelAndCsv || !embVE.ExportSettings.StyleCellsInExcel)
                            {
                                useGroupColors = false;
                            }
                        }

                        var veEntity = ExpressViewConverter.ConvertToAdvancedReport(pageInfo, embVE, new ExpressViewConverterOptions()
                        {
                            IncludeAllAggTypes = false,
                            IncludePageHeader = true,
                            IncludeTotalsText = true,
                            FlattenGroups = flattenGroups,
                            IncludeColumnHeaderText = true,
                            PadSectionsWithBlankRows = !flattenGroups,
                            UseGroupColors = useGroupColors
                        }, true);

                        // The converted report takes the embedded view's Id, so that Id is what
                        // ReportIds records for this item.
                        veEntity.Id = embVE.Id;

                        report = veEntity;
                    }
                    else
                    {
                        // The "as Report" cast yields null for non-report objects, and the check
                        // below then treats the item as not runnable.
                        report = pageInfo.ReportObjectFactory.LoadFromXml(reportItem.EmbeddedReport, reportType, chainedReport.BaseName + "_viz", true) as Report;
                    }
                }

                if (jsApiParamNames != null)
                {
                    // Walks backwards so that RemoveAt does not shift entries not yet visited.
                    // This drops the item's own values for parameters the JS API supplies, and it
                    // changes the chained report's items in place. It runs even for items that are
                    // then skipped.
                    for (var index = reportItem.ParameterValues.Count - 1; index >= 0; index--)
                    {
                        var paramName = reportItem.ParameterValues[index].Name;

                        if (jsApiParamNames.Contains(paramName))
                        {
                            reportItem.ParameterValues.RemoveAt(index);
                        }
                    }
                }

                // The null entry keeps ReportIds aligned by position with ReportItems.
                if (report == null || !report.IsExecuteAllowed)
                {
                    executeParams.ReportIds.Add(null);
                    continue;
                }

                // Add the report id
                executeParams.ReportIds.Add(report.Id);

                // Add the report parameters
                executeParams.ShowParameters |= LoadParameters(reportItem.ParameterValues, reportItem.ParameterPrompts,
                    executeParams.Parameters, parameters, new LoadCompositeChildFilterParameterOptions
                    {
                        Report = report,
                        Name = reportItem.Report,
                        DisplayName = reportItem.Report,
                        Index = i,
                        CompositeReport = chainedReport
                    });

                // Add the report filters
                executeParams.ShowFilters |= LoadFilters(pageInfo, reportItem.FilterValues, reportItem.FilterPrompts,
                    executeParams.Filters, filters, new LoadCompositeChildFilterParameterOptions
                    {
                        Report = report,
                        Name = reportItem.Report,
                        DisplayName = reportItem.Report,
                        Index = i,
                        CompositeReport = chainedReport,
                        UdfData = reportItem.UdfData
                    });
            }

            // Set each filter's default values at the GLOBAL level.  We can't do this within the
            // scope of the item iteration above because if multiple report items use the same
            // filter name, the defaults will get incorrectly overridden.  This is okay because
            // any values entered within the scope of a specific report item will have already
            // have been saved.
            foreach (var filterValue in filters.Values)
            {
                // Global filter defaults are matched on the prompt's DisplayName against the
                // filter value's Name, and Find takes the first match. Filters with no match keep
                // their values.
                var filterPrompt = chainedReport.GlobalFilterPromptDefaultValues.Find(pfilter => pfilter.DisplayName == filterValue.Name);


                if (filterPrompt != null)
                {
                    filterValue.Values = filterPrompt.DefaultValues;
                    // The prompt text replaces the description only when it is not blank.
                    if (!string.IsNullOrWhiteSpace(filterPrompt.PromptText))
                    {
                        filterValue.Description =  filterPrompt.PromptText;
                    }
                }
            }

            foreach(var paramValue in parameters.Values)
            {
                // Parameter defaults are matched by Name, with the first match used.
                var paramPrompt = chainedReport.GlobalParameterPromptDefaultValues.Find(pParam => pParam.Name == paramValue.Name);
                if (paramPrompt != null)
                {
                    // A parameter supplied by the JS API keeps its value instead of the global
                    // default.
                    if (jsApiParamNames==null || (jsApiParamNames!=null && !jsApiParamNames.Contains(paramValue.Name)))
                    {
                        paramValue.Value = paramPrompt.DefaultValue;
                        paramValue.DisplayValue = paramPrompt.DefaultDisplayValue;
                    }
                }
            }

            // Append the generated parameter and filter values to the response object.
            executeParams.Parameters.Values.AddRange(parameters.Values);
            executeParams.Filters.Values.AddRange(filters.Values);

            // Compose a ClientChainedReport from what we've loaded.
            executeParams.Report = new ClientChainedReport(pageInfo, chainedReport);

            // Add any JS API filters
            if (jsApiPromptingFilterValues != null)
            {
                // Walks backwards because matched filters are removed from the shared list. Each
                // prompting filter is updated, copied onto each report item it names, and then
                // taken out of the global filter list.
                for (int i = executeParams.Filters.Values.Count - 1; i >= 0; --i)
                {
                    if (jsApiPromptingFilterValues.IsJsApiPromptingFilter(i))
                    {
                        executeParams.Filters.Values[i] = jsApiPromptingFilterValues.UpdateFilter(executeParams.Filters.Values[i]);

                        // Associate this filter definition with each report.  We have to use the filter definition
                        // in the executeParams because they have the actual base filter name which we need
                        // for the associations.
                        foreach (var filterReport in executeParams.Filters.Values[i].Reports)
                        {
                            // The filter's report Id is used as the index into the client report's
                            // ReportItems.
                            executeParams.Report.ReportItems[filterReport.Id].FilterValues.Values.Add(new ClientCompositeFilterValue(executeParams.Filters.Values[i]));
                        }

                        executeParams.Filters.Values.RemoveAt(i);
                    }
                }

                // Validate that all the prompting filters which values have been set
                // are in the client's chained report item filters
                jsApiPromptingFilterValues.Validate();
            }

            return executeParams;
        }

        /// <summary>
        /// Composite execute parameters extended with the client-side chained report.
        /// </summary>
        public class StartChainedExecuteParams : StartCompositeExecuteParams
        {
            public ClientChainedReport Report;
        }
    }
}
