/*
 * Ajax callbacks that the browser client calls to start, re-run, save, schedule, poll, transmit
 * and cancel report executions. Most start methods share one path: take the session PageInfo, set
 * normal function mode and load the language dictionary, then load a Report from the repository or
 * from client-sent data. They then fold in client adjustments and filters, pass an execution
 * object to ExecutionManager.ExecuteAsync, and return a params object whose execution id the
 * client later hands to GetStatus, TransmitExecution or Cancel. AdjustReport is the shared routine
 * that writes client-side changes into a Report, using AdjustFiltersAndParameters and AdjustChart.
 * Several methods change the session PageInfo in place: its active report, setup parameters and
 * row step size.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Charts;
using WebReports.Api.Execute;
using WebReports.Api.Export;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;
using WebReports.Api.Composite;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Data;
using WebReports.Api.Scheduler;
using WebReports.UI.Client;
using WebReports.UI.Controls;
using WebReports.Api.Widgets;

namespace WebReports.UI.Callbacks
{
	public class Execute
	{
        /// <summary>
        /// Used only by GetStatus, which writes each serialized status to it when debug logging is
        /// enabled.
        /// </summary>
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        /// <summary>
        /// Result of StartExecuteStartupReport: the base execution params plus interactive HTML
        /// options built from the same page and report.
        /// </summary>
        public class ExecuteStartupParams : ExecuteParams
        {
            public ExecuteInteractiveHtmlOptions HtmlOptions;

            public ExecuteStartupParams (PageInfo pageInfo, Report report, wrExportType exportType, Guid executionId)
                : base(pageInfo, report, exportType, executionId)
            {
                HtmlOptions = new ExecuteInteractiveHtmlOptions(pageInfo, report);
            }
        }

        /// <summary>
        /// Runs a named repository report through the dashboard-style execution with no caller
        /// filters or parameters, and returns at once with the queued execution's id. It throws a
        /// user message when nothing loads under the name, and a different one when the loaded
        /// object is some other report object type than Report.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ExecuteStartupParams StartExecuteStartupReport(string reportName, bool enableScrolling)
        {
            var pageInfo = SessionVar.GetPageInfo();
            pageInfo.FunctionMode = FunctionMode.Normal;
            pageInfo.LoadLanguageDict();

            var obj = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, false);
            if (obj == null)
                throw new WrUserMessage("ReportNotFoundMsg", reportName);

            var report = obj as Report;
            if (report == null)
                throw new WrUserMessage("DashboardCannotBeIncludedMsg");

            var execution = new ExecuteReportAsDashboard(pageInfo, report);
            // Empty lists mean the run gets no caller-supplied filter or parameter values;
            // CreateExecFilters and CreateExecParameters are still called before queuing, as in
            // every dashboard start method here.
            execution.CreateExecFilters(new List<FilterValue>());
            execution.CreateExecParameters(new List<ParameterValue>());
            // AllowOutputHtml is false only while ExecExportType is read, then restored before
            // ExecuteAsync, so the queued report keeps its own flag while the text sent to the
            // client is taken with HTML output off.
            var allowOutputHtml = report.AllowOutputHtml;
            report.AllowOutputHtml = false;
            var exportType = report.ExecExportType;
            report.AllowOutputHtml = allowOutputHtml;
            var executionId = ExecutionManager.ExecuteAsync(pageInfo, execution);
            // The params are built for Html whatever the report's own type; the type read above
            // reaches the client only as text in ReportInfo.ExportType, and AllowHtml is forced
            // false.
            var executeStartupParams = new ExecuteStartupParams(pageInfo, report, wrExportType.Html, executionId);
            executeStartupParams.ReportInfo.AllowHtml = false;
            executeStartupParams.ReportInfo.ExportType = Utilities.GetExportTypeText(exportType);

            return executeStartupParams;
        }

        /// <summary>
        /// Same load and checks as StartExecuteStartupReport, but nothing is queued: the
        /// dashboard-style execution is built with empty filter and parameter lists and its HTML is
        /// returned straight from this request.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static string GetExecuteHtml(string reportName)
        {
            var pageInfo = SessionVar.GetPageInfo();
            pageInfo.FunctionMode = FunctionMode.Normal;
            pageInfo.LoadLanguageDict();

            var obj = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, false);
            if (obj == null)
                throw new WrUserMessage("ReportNotFoundMsg", reportName);

            var report = obj as Report;
            if (report == null)
                throw new WrUserMessage("DashboardCannotBeIncludedMsg");

            var execution = new ExecuteReportAsDashboard(pageInfo, report);
            execution.CreateExecFilters(new List<FilterValue>());
            execution.CreateExecParameters(new List<ParameterValue>());
            return execution.GetExecuteHtml();
        }


        /// <summary>
        /// Result of the dashboard start methods. Beyond the base params it carries the report's
        /// entity names, whether any entity was cloned, the report's client-side data, and the ids
        /// of linking filters that could not be applied.
        /// </summary>
        public class DashboardExecuteParams : ExecuteParams
        {
            public List<string> ReportEntities = new List<string>();
            public string ReportData = "";
            public ExecuteInteractiveHtmlOptions HtmlOptions;
            /// <summary>
            /// True as soon as at least one entity has a non-empty ClonedFrom; stays false for a
            /// report with no entities.
            /// </summary>
            public bool HasClonedEntities;
            /// <summary>
            /// Null until the start method assigns it; holds tile ids parsed from the Ids of
            /// linking filters whose entities could not be joined.
            /// </summary>
            public List<int> NonValidLinkingFilters;

            public DashboardExecuteParams(PageInfo pageInfo, Report report, wrExportType exportType, Guid executionId)
                : base(pageInfo, report, exportType, executionId)
            {
                // The entity list and client data are read when this constructor runs; the start
                // methods build it after adding entities for linking filters, so those added
                // entities are included.
                HtmlOptions = new ExecuteInteractiveHtmlOptions(pageInfo, report);

                foreach (var entity in report.Entities)
                {
                    ReportEntities.Add(entity.Name);
                    if (!string.IsNullOrEmpty(entity.ClonedFrom))
                        HasClonedEntities = true;
                }
                // Serialized with the report's state at construction time, so later changes to the
                // report are not reflected in ReportData.
                ReportData = report.GetClientSideData(true);
            }
        }

        /// <summary>
        /// Start an execution, stores it to the ExecutionManager waiting list and returns immediately.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static DashboardExecuteParams StartExecuteDashboardReport(ClientDashboardAdvancedReportItem reportItem, ClientCompositeParameterValueCollection parameterValues, ClientCompositeFilterValueCollection filterValues, ClientDashboardExternalFilters externalFilters, ClientReportAdjustments adjustments, bool isPreExecution, ClientJsApiExecuteReportParameterList jsApiParameters)
        {
            // Runs one advanced report tile of a dashboard. Saved tile values are merged with
            // incoming values, client adjustments are applied, external dashboard filters are
            // added, extra entities are joined where needed, and the run is queued. Filters that
            // cannot be applied are reported back by tile id instead of failing the call.
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.FunctionMode = FunctionMode.Normal;
            pageInfo.LoadLanguageDict();

            // Each JS API parameter is added to the setup parameters before the report is loaded
            // below.
            if (jsApiParameters != null)
            {
                foreach (var param in jsApiParameters.ParametersData)
                {
                    pageInfo.SetupData.Parameters.Add(param.Parameter.Name, param.Parameter.Value);
                }
            }

            // Load saved report 
            if (reportItem != null && filterValues != null)
            {
                // Grab the original report if an incoming filter entity is not in the set of registered entities
                foreach (var filterValue in filterValues.Values)
                {
                    // GetEntity with false yields null for a filter name that is not a registered
                    // entity; the first such miss triggers one repository reload and the loop
                    // stops.
                    var entity = pageInfo.SetupData.Entities.GetEntity(filterValue.Name, false);
                    if (entity == null)
                    {
                        // Load original report here to reset, security or met changed saving this visualization
                        pageInfo.ReportObjectFactory.LoadFromRepository(reportItem.ReportName, null);
                        break;
                    }
                }
            }

            // This second load, using the tile's UdfData, produces the object that actually runs.
            ReportObject ro = pageInfo.ReportObjectFactory.LoadFromRepository(reportItem.ReportName, reportItem.UdfData);
            if (ro == null)
                throw new WrUserMessage("ReportNotFoundMsg", reportItem.ReportName);

            // Saved tile filter values come first and incoming ones are appended. For example, two
            // saved and one incoming give three values in that order for CreateExecFilters;
            // parameters are merged the same way below.
            var execFilters = reportItem == null ? new List<FilterValue>() : reportItem.FilterValues.Save(pageInfo);

            if (filterValues != null)
                execFilters.AddRange(filterValues.Save(pageInfo));

            var execParameters = reportItem == null ? new List<ParameterValue>() : reportItem.ParameterValues.Save(pageInfo);

            if (parameterValues != null)
                execParameters.AddRange(parameterValues.Save(pageInfo));

            ro.ParentId = reportItem.ParentId;
            var report = ro as Report;
            if (report == null)
                throw new WrUserMessage("DashboardCannotBeIncludedMsg");

            var execution = new ExecuteReportAsDashboard(pageInfo, report);

            // A pre-execution is queued with the External export type, and the params sent back
            // also say External instead of Html.
            if (isPreExecution)
            {
                execution.ExportType = wrExportType.External;
            }

            execution.CreateExecFilters(execFilters);
            execution.CreateExecParameters(execParameters);

            // No external filters or export type are passed. A null export type is not equal to
            // Html, so hidden-column flags and cell styles from the client are written into the
            // report, while chart transposing is skipped because it needs a known type.
            if (adjustments != null)
                AdjustReport(pageInfo, report, adjustments, null, null, true);

            // Set after AdjustReport, so it overrides the row counter AdjustReport copied from the
            // client.
            report.DbRowLimitCounter = -1;

            var nonValidLinkingFilters = new List<int>();

            // The null-conditional Count comparison is false when Filters is null, so a missing
            // list skips this block the same way as an empty one.
            if (externalFilters != null && externalFilters.Filters?.Count > 0)
            {
                // Starts with the ids of the report's own entities and grows as entities are
                // joined, so each entity is added at most once across all filters.
                var joinedEntities = new HashSet<string>();

                foreach (var entity in report.Entities)
                    joinedEntities.Add(entity.Id);

                foreach (var extraFilter in externalFilters.Filters)
                {
                    if (!string.IsNullOrWhiteSpace(extraFilter.Text))
                    {
                        var filter = extraFilter.Save(pageInfo);

                        var validFilter = true;
                        bool joinAdded = false;

                        // Need to add the right joins
                        filter.Id = extraFilter.Id;

                        if (extraFilter.LinkingInfo != null)
                        {
                            var entityIds = filter.GetEntityIds(pageInfo);
                            // Make sure all the entities used in this filter are part of the report
                            foreach (var entityId in entityIds)
                            {
                                // Only a non-hard linking filter may pull in a missing entity, and
                                // only one that directly joins the report's entities; a hard
                                // filter is usable only if every entity it uses is already
                                // present.
                                if (!extraFilter.LinkingInfo.IsHardFilter && !joinedEntities.Contains(entityId) && report.Entities.DoesDirectlyJoinById(entityId))
                                {
                                    joinedEntities.Add(entityId);
                                    report.Entities.Add(pageInfo.SetupData.Entities.GetById(entityId));
                                    joinAdded = true;
                                }
                                // After the join attempt, any entity still missing makes the whole
                                // filter invalid and ends the loop. A numeric Id such as "12" is
                                // recorded as tile 12; a non-numeric Id records nothing.
                                if (!joinedEntities.Contains(entityId))
                                {
                                    validFilter = false;

                                    if (!Int32.TryParse(extraFilter.Id, out int tileId))
                                        break;
                                    nonValidLinkingFilters.Add(tileId);
                                    break;
                                }
                            }
                            
                            // Joins are rebuilt once per filter, after all of that filter's
                            // entities have been added, and only when at least one was added.
                            if (joinAdded)
                                report.CreateJoins();
                        }

                        if (validFilter)
                        {
                            // A filter without linking info becomes a dynamic filter as saved. A
                            // linking filter is copied into a plain Filter with the same text,
                            // title, operator and values, and ANDed into the run-time filters.
                            if (extraFilter.LinkingInfo == null)
                            {
                                report.DynamicFilters.Add(filter);
                            }
                            else
                            {
                                var filt = new Filter(pageInfo, filter.Text);
                                filt.Title = filter.Title;
                                filt.Operator = filter.Operation;
                                foreach (var value in filter.Values)
                                {
                                    filt.AddValue(value);
                                }

                                report.ExecFilters.AddAnded(filt);
                            }

                            // Function values are converted on the saved filter object after it,
                            // or its copy, has been added to the report.
                            filter.ConvertFilterFunctionValues(pageInfo);
                        }
                    }
                }
            }

            // The same read-with-HTML-off pattern as the startup method, except that a Default
            // type falls back to the setup's DefaultOutputType before it is sent as text.
            var allowOutputHtml = report.AllowOutputHtml;
            report.AllowOutputHtml = false;
            var exportType = report.ExportType;
            if (exportType == wrExportType.Default)
                exportType = pageInfo.SetupData.General.DefaultOutputType;
            report.AllowOutputHtml = allowOutputHtml;

            // The params are built with an empty id before queuing and then receive the real id as
            // a string, so the entity list and client data inside them reflect the report before
            // the run starts.
            var dashboardExecuteParams = new DashboardExecuteParams(pageInfo, report, isPreExecution ? wrExportType.External : wrExportType.Html, Guid.Empty); // Needed if html requested here on clientside
            var executionId = ExecutionManager.ExecuteAsync(pageInfo, execution);
            dashboardExecuteParams.ExecutionId = executionId.ToString(); //For exports, ignored for web render

            dashboardExecuteParams.ReportInfo.AllowHtml = false;
            dashboardExecuteParams.ReportInfo.ExportType = Utilities.GetExportTypeText(exportType);
            dashboardExecuteParams.ReportInfo.ContainsCollapsible = report.Rows.ContainsCollapsible;
            dashboardExecuteParams.ReportInfo.HasCrossTab = report.CrossTabs.Count > 0;
            // Only the first crosstab's column headers are checked for a total placed after; the
            // value is false when the report has no crosstab.
            dashboardExecuteParams.ReportInfo.CrossTabHasRightTotal = dashboardExecuteParams.ReportInfo.HasCrossTab
                    ? report.CrossTabs[0].ColumnHeaders.Any(header => header.TotalPlacement == ReportCrossTab.TotalPlacement.After)
                    : false;
            // Null when the report has no qualifying custom SQL columns, not an empty list.
            dashboardExecuteParams.ReportInfo.CustomSQLDataFields = GetCustomSQLDataFields(report, pageInfo);

            dashboardExecuteParams.NonValidLinkingFilters = nonValidLinkingFilters;

            return dashboardExecuteParams;
        }

        /// <summary>
        /// Runs a dashboard visualization tile. Instead of loading a saved report, it converts the
        /// tile definition into an advanced report sized to the tile, then follows the same adjust,
        /// external-filter and queue steps as StartExecuteDashboardReport. Entities for linking
        /// filters are added through a join graph here rather than only by direct joins.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static DashboardExecuteParams StartExecuteDashboardVisualization(ClientDashboardVisualizationItem reportItem, int tileHeight, int tileWidth, ClientDashboardExternalFilters externalFilters, ClientReportAdjustments adjustments, bool isPreExecution)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.FunctionMode = FunctionMode.Normal;
            pageInfo.LoadLanguageDict();

            // Built from the active report's name, for example "Sales (Visualization)"; with no
            // active report the null name formats as an empty string, giving " (Visualization)".
            // It is used only when the execution has no name of its own.
            string newReportName = string.Format("{0} (Visualization)", pageInfo.ReportObjectFactory.Active?.Name);

            var viz = new DashboardVisualizationItem();
            reportItem.Save(pageInfo, viz);

            // update the data if needed...
            var invertData = false;
            // Only the chart adjustment under key "0" decides whether the converter inverts the
            // data.
            if (adjustments != null && adjustments.Charts != null && adjustments.Charts.ContainsKey("0"))
                invertData = adjustments.Charts["0"].TransposeData;

            List<string> entityIds = new List<string>();
            // Collects the distinct entity ids used by every non-blank external filter, hard or
            // not, so the converter can treat them as joinable when it builds the report.
            if (externalFilters != null)
            {
                // create a unique entity list used by the filters
                var entities = new HashSet<string>();
                foreach (var filter in externalFilters.Filters)
                {
                    if (!string.IsNullOrWhiteSpace(filter.Text))
                    {
                        var filterIds = filter.Save(pageInfo).GetEntityIds(pageInfo);
                        foreach (var entityId in filterIds)
                        {
                            if (!entities.Contains(entityId))
                            {
                                entities.Add(entityId);
                            }
                        }
                    }
                }

                entityIds = entities.ToList();
            }

            var converter = new DashboardVisualizationConverterOptions() { PageInfo = pageInfo, VisualizationItem = viz, Height = tileHeight, Width = tileWidth, InvertData = invertData, JoinableEntities = entityIds};

            Report report = DashboardReport.ConvertVisualizationToAdvancedReport(converter);
            // A tile with an empty title gets the localized default name for a new visualization
            // tile.
            report.Name = string.IsNullOrEmpty(reportItem.Format.Title) ? pageInfo.LanguageDict.GetInfo("DashboardNewTileVisualization").Html : reportItem.Format.Title;
            
            if (report == null)
                throw new WrUserMessage("DashboardCannotBeIncludedMsg");

            var execution = new ExecuteReportAsDashboard(pageInfo, report);

            if (isPreExecution)
            {
                execution.ExportType = wrExportType.External;
            }

            if (string.IsNullOrEmpty(execution.Name))
                execution.Name = newReportName;

            if (adjustments != null)
                AdjustReport(pageInfo, report, adjustments, null, null, true);

            // Forced to -1 after AdjustReport, overriding the client's row counter as in the
            // advanced report tile path.
            report.DbRowLimitCounter = -1;

            var nonValidLinkingFilters = new List<int>();
            if (externalFilters != null)
            {
                var joinedEntities = new HashSet<string>();
                // The graph is built once and shared by all filters. TryAddEntity receives
                // joinedEntities too, and the check just below decides validity only by whether
                // the entity id ended up in that set.
                var graph = ReportJoinCollection.GenerateEntityJoinGraph(pageInfo, null, false);

                foreach (var entity in report.Entities)
                    joinedEntities.Add(entity.Id);

                foreach (var extraFilter in externalFilters.Filters)
                {
                    if (!string.IsNullOrWhiteSpace(extraFilter.Text))
                    {
                        var filter = extraFilter.Save(pageInfo);

                        var validFilter = true;
                        bool joinAdded = false;

                        // Need to add the right joins
                        filter.Id = extraFilter.Id;

                        if (extraFilter.LinkingInfo != null)
                        {
                            var filterEntityIds = filter.GetEntityIds(pageInfo);
                            // Make sure all the entities used in this filter are part of the report
                            foreach (var entityId in filterEntityIds)
                            {
                                if (!extraFilter.LinkingInfo.IsHardFilter && !joinedEntities.Contains(entityId) && report.Entities.TryAddEntity(entityId, graph, joinedEntities))
                                {
                                    joinAdded = true;
                                }
                                if (!joinedEntities.Contains(entityId))
                                {
                                    validFilter = false;
                                    
                                    if (!Int32.TryParse(extraFilter.Id, out int tileId))
                                        break;
                                    nonValidLinkingFilters.Add(tileId);
                                    break;
                                }
                            }


                            if (joinAdded)
                            {
                                report.CreateJoins();
                            }
                        }

                        if (validFilter)
                        {
                            
                            if (extraFilter.LinkingInfo == null)
                            {
                                report.DynamicFilters.Add(filter);
                            }
                            else
                            {
                                var filt = new Filter(pageInfo, filter.Text);
                                filt.Title = filter.Title;
                                filt.Operator = filter.Operation;
                                foreach (var value in filter.Values)
                                {
                                    filt.AddValue(value);
                                }

                                report.ExecFilters.AddAnded(filt);
                            }

                            filter.ConvertFilterFunctionValues(pageInfo);
                        }
                    }
                }
            }

            var allowOutputHtml = report.AllowOutputHtml;
            report.AllowOutputHtml = false;
            var exportType = report.ExportType;
            if (exportType == wrExportType.Default)
                exportType = pageInfo.SetupData.General.DefaultOutputType;
            report.AllowOutputHtml = allowOutputHtml;

            var dashboardExecuteParams = new DashboardExecuteParams(pageInfo, report, isPreExecution ? wrExportType.External : wrExportType.Html, Guid.Empty); // Needed if html requested here on clientside
            var executionId = ExecutionManager.ExecuteAsync(pageInfo, execution);
            dashboardExecuteParams.ExecutionId = executionId.ToString(); //For exports, ignored for web render

            dashboardExecuteParams.ReportInfo.AllowHtml = false;
            dashboardExecuteParams.ReportInfo.ExportType = Utilities.GetExportTypeText(exportType);
            dashboardExecuteParams.ReportInfo.ContainsCollapsible = report.Rows.ContainsCollapsible;
            dashboardExecuteParams.ReportInfo.HasCrossTab = report.CrossTabs.Count > 0;
            dashboardExecuteParams.ReportInfo.CrossTabHasRightTotal = dashboardExecuteParams.ReportInfo.HasCrossTab
                    ? report.CrossTabs[0].ColumnHeaders.Any(header => header.TotalPlacement == ReportCrossTab.TotalPlacement.After)
                    : false;
            dashboardExecuteParams.ReportInfo.CustomSQLDataFields = GetCustomSQLDataFields(report, pageInfo);

            dashboardExecuteParams.NonValidLinkingFilters = nonValidLinkingFilters;

            return dashboardExecuteParams;
        }

        /// <summary>
        /// Lists the visible columns of custom SQL entities (LocalMasterSql affinity and object
        /// type "sql") whose metadata is missing or is neither fully nor partly filterable. A
        /// database connection failure while reading one entity's columns ends that entity's scan
        /// but keeps fields already gathered. The result is null rather than empty when nothing
        /// qualifies.
        /// </summary>
        private static List<DashboardDataField> GetCustomSQLDataFields(Report report, PageInfo pageInfo)
        {
            var fields = new List<DashboardDataField>();

            foreach (var ent in report.Entities)
            {
                if (ent.Affinity == ObjectAffinity.LocalMasterSql)
                {
                    if (ent.ObjectType != "sql")
                        continue;

                    try
                    {
                        foreach (var col in ent.VisibleColumns)
                        {
                            // Metadata is looked up by full column name in the session's current
                            // report entities, not in the report passed in.
                            EntityColumnMetadata meta = pageInfo.Report.AllEntities.GetColumnMetaData(col.FullName);
                            if (meta == null || (meta.IsFilterable != FilterableType.Yes && meta.IsFilterable != FilterableType.Partial))
                            {
                                var field = new DashboardDataField();
                                field.FieldName = col.Name;
                                field.EntityName = ent.Name;
                                field.EntityId = ent.Id;
                                field.DataType = col.FormatDataType;
                                fields.Add(field);
                            }
                        }
                    }
                    catch (WrDbConnectException) { }
                }
            }

            if (fields.Count <= 0)
                return null;

            return fields;
        }

        /// <summary>
        /// Result of StartExecuteLinked; the constructor leaves ReportData and HtmlOptions null,
        /// and the caller fills them with an object initializer.
        /// </summary>
        public class ExecuteLinkedParams : ExecuteParams
        {
            public string ReportData;
            public ExecuteInteractiveHtmlOptions HtmlOptions;

            public ExecuteLinkedParams(PageInfo pageInfo, Report report, wrExportType exportType, Guid executionId)
                : base(pageInfo, report, exportType, executionId)
            {
            }
        }

        /// <summary>
        /// Returns a Linked drill down to a report based on the drill down query.
        /// Used by Graphical Drill Down
        /// </summary>
        /// <param name="linkedReportName">The report to link to</param>
        /// <param name="linkedFieldNameStr">The field that is drilled down on</param>
        /// <param name="linkedValueStr">The value of the field drilled down on</param>
        /// <param name="hasCondition">Does the result of the linked parent search produce values?</param>
        /// <param name="executionId">The parent executionId</param>
        /// <param name="udfData">UDF data as a string</param>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ExecuteLinkedParams StartExecuteLinked(string parentReportData, ClientReportAdjustments parentReportAdjustments, ClientExternalFilters parentExternalFilters, string linkedReportName, string linkedFieldNameStr, string linkedValueStr, bool hasCondition, string executionId, string udfData)
        {
            // Starts a linked drill-down run. It finds the parent run by id, loads the linked
            // report, and rebuilds the parent report only when parent filters or adjustments must
            // be carried over. It then decodes the drilled value and queues the linked execution.
            // Constructing the Guid throws FormatException for a malformed id.
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.FunctionMode = FunctionMode.Normal;
            pageInfo.LoadLanguageDict();
            var parent = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));

            // A parent run that is no longer known gives a null result rather than an error.
            if (parent == null)
                return null;
            
            var obj = pageInfo.ReportObjectFactory.LoadFromRepository(linkedReportName, udfData);
            if (obj == null)
                throw new WrUserMessage("ReportNotFoundMsg", linkedReportName);

            var linkedReport = obj as Report;
            if (linkedReport == null)
                throw new WrUserMessage("DashboardCannotBeIncludedMsg");
            
            // Stays null when no parent filter adjustment is needed, and the linked execution is
            // then built with a null parent report.
            Report parentReport = null;
            if (IsFilterAdjustmentNeeded(parentReportAdjustments, parentExternalFilters))
            {
                if (parentReportData != null) // for combined object on client, passed in with execution object data if the report is a combined object type
                    parentReport = pageInfo.ReportObjectFactory.LoadFromData(parentReportData);
                else
                    parentReport = pageInfo.ReportObjectFactory.LoadFromRepository(parent.Name, udfData) as Report;
                AdjustFiltersAndParameters(pageInfo, parentReport, parentReportAdjustments, parentExternalFilters);
                // Once the parent has been loaded and adjusted, the factory's active report is set
                // to the linked report.
                pageInfo.ReportObjectFactory.Active = linkedReport;
            }

            var allowOutputHtml = linkedReport.AllowOutputHtml;
            linkedReport.AllowOutputHtml = false;
            var exportType = linkedReport.ExecExportType;            
            linkedReport.AllowOutputHtml = allowOutputHtml;

            // Placeholder tokens are decoded first, then Regex.Unescape handles backslash escapes.
            // For example, "A[wrComma] B[wrHyphen]2" becomes "A, B-2". A trailing lone backslash
            // makes Unescape throw.
            linkedValueStr = linkedValueStr.Replace("[wrHyphen]", "-");
            linkedValueStr = linkedValueStr.Replace("[wrComma]", ",");
            linkedValueStr = linkedValueStr.Replace("[wrPercent]", "%");
            linkedValueStr = linkedValueStr.Replace("[wrLeftParen]", "(");
            linkedValueStr = linkedValueStr.Replace("[wrRightParen]", ")");
            linkedValueStr = linkedValueStr.Replace("[wrDoubleQuote]", "\"");
            linkedValueStr = Regex.Unescape(linkedValueStr);
            var execution = new ExecuteReportAsLinked(pageInfo, parentReport, linkedReport, linkedFieldNameStr , linkedValueStr , hasCondition , parent);
            var reportData = linkedReport.GetClientSideData(true);

            var options = new ExecuteInteractiveHtmlOptions(pageInfo, linkedReport);

            // ExecuteAsync runs inside the constructor arguments, so the execution is queued
            // before the params exist; the export type comes from the execution, while the text
            // type comes from the linked report.
            var executeLinkedParams = new ExecuteLinkedParams(pageInfo, linkedReport, execution.ExportType, ExecutionManager.ExecuteAsync(pageInfo, execution)) // Needed if html requested here on clientside
            {
                ReportData = reportData,
                HtmlOptions = options
            };
            executeLinkedParams.ReportInfo.AllowHtml = false;
            executeLinkedParams.ReportInfo.ExportType = Utilities.GetExportTypeText(exportType);

            return executeLinkedParams;
        }

        /// <summary>
        /// Opens a linked dashboard. The target is loaded through the dashboard load callback as
        /// HTML, the drilled value is decoded as in StartExecuteLinked, and linking filters built
        /// from the value and the parent's filters are added to the returned dashboard report. The
        /// callback result is returned unchanged apart from that.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ResponseContent StartExecuteLinkedDashboard(string reportName, string udfData, string linkedFieldNameStr, string linkedValueStr, bool hasCondition, string parentReportData, string parentUdfData, ClientReportAdjustments parentReportAdjustments, ClientExternalFilters parentExternalFilters, string executionId)
        {
            var pageInfo = SessionVar.GetPageInfo();

            var retVal = BaseExecuteCtrl.LoadCallback(reportName, "html", false, true, udfData , null, null, null);

            linkedValueStr = linkedValueStr.Replace("[wrHyphen]", "-");
            linkedValueStr = linkedValueStr.Replace("[wrComma]", ",");
            linkedValueStr = linkedValueStr.Replace("[wrPercent]", "%");
            linkedValueStr = linkedValueStr.Replace("[wrLeftParen]", "(");
            linkedValueStr = linkedValueStr.Replace("[wrRightParen]", ")");
            linkedValueStr = linkedValueStr.Replace("[wrDoubleQuote]", "\"");
            linkedValueStr = Regex.Unescape(linkedValueStr);

            var execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));
            // The cast throws InvalidCastException if the callback's Data is any other type.
            var data = ((DashboardExecuteCtrl.StartDashboardExecuteParams)retVal.Data);

            // GetParentFilters runs as an argument; when the parent execution is not found it
            // yields two nulls.
            data.Report.AddLinkingFilters(pageInfo, linkedFieldNameStr, linkedValueStr, hasCondition, GetParentFilters(pageInfo, parentReportData, parentReportAdjustments, parentExternalFilters, execution, parentUdfData));

            return retVal;
        }

        /// <summary>
        /// Carries a parent report's dynamic filters and run-time filters to AddLinkingFilters;
        /// either field is null when the parent has none.
        /// </summary>
        public class LinkedDashboardParentFilters
        {
            public ReportDynamicFilterCollection InteractiveFilters;
            public ReportFilterCollection Filters;
            public LinkedDashboardParentFilters(ReportDynamicFilterCollection interactiveFilters, ReportFilterCollection filters)
            {
                InteractiveFilters = interactiveFilters;
                Filters = filters;
            }
        }

        /// <summary>
        /// Rebuilds the parent report from client data or from the repository under the parent
        /// run's name, applies the parent's filter changes when needed, and returns its non-empty
        /// dynamic and run-time filter sets. Dynamic filters with no values are dropped first.
        /// </summary>
        private static LinkedDashboardParentFilters GetParentFilters(PageInfo pageInfo, string parentReportData, ClientReportAdjustments parentReportAdjustments, ClientExternalFilters parentExternalFilters, IExecution execution, string udfData)
        {
            if (execution == null)
                return new LinkedDashboardParentFilters(null, null);
                

            Report parentReport = null;
            if (parentReportData != null) // for combined object on client, passed in with execution object data if the report is a combined object type
                parentReport = pageInfo.ReportObjectFactory.LoadFromData(parentReportData);
            else
                parentReport = pageInfo.ReportObjectFactory.LoadFromRepository(execution.Name, udfData) as Report;

            if (IsFilterAdjustmentNeeded(parentReportAdjustments, parentExternalFilters))
                AdjustFiltersAndParameters(pageInfo, parentReport, parentReportAdjustments, parentExternalFilters, true, true);

            if (parentReport != null)
            {
                // a parent run whose filters the user left as they were has no run-time filters yet: they are the report's own
                parentReport.CreateExecFilters(true);
                if( parentReport.DynamicFilters.Count > 0)
                { 
                    // Walks backwards so RemoveAt never shifts entries not yet visited. For
                    // example, [A with no values, B with one, C with none] loses C, then A,
                    // leaving [B].
                    for (int i = parentReport.DynamicFilters.Count - 1; i >= 0; i--)
                    {
                        if (parentReport.DynamicFilters[i].Values.Count == 0)
                            parentReport.DynamicFilters.RemoveAt(i);
                    }
                }
                // Empty collections are reported as null, not as empty sets.
                return new LinkedDashboardParentFilters(parentReport.DynamicFilters.Count > 0 ? parentReport.DynamicFilters : null, parentReport.ExecFilters.Count > 0 ? parentReport.ExecFilters : null);
            }

            return new LinkedDashboardParentFilters(null, null);
        }

        /// <summary>
        /// Re-runs an existing execution with client changes. If the original is already
        /// transmitting, its id is returned and nothing new runs. Otherwise the report is rebuilt
        /// and adjusted, then either run again against the database (optionally resuming a paged
        /// "load more") or re-executed from the original run's data.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ExecuteParams StartReExecute(string reportData, ClientReportAdjustments adjustments, ClientExternalFilters externalFilters, string executionId, string exportType, string parentId, string udfData)
        {
            var pageInfo = SessionVar.GetPageInfo();
            pageInfo.FunctionMode = FunctionMode.Normal;
            pageInfo.LoadLanguageDict();
            
            var origExecution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));

            if (origExecution == null)
                return null;

            var xptp = Utilities.GetExportType(exportType);

            Report report;
            // Client data wins; blank data means the report is loaded from the repository under
            // the original execution's name.
            if (!string.IsNullOrWhiteSpace(reportData))
            {
                report = pageInfo.ReportObjectFactory.LoadFromData(reportData);
            }
            else
            {
                report = pageInfo.ReportObjectFactory.LoadFromRepository(origExecution.Name, udfData) as Report;
            }

            if (report == null)
                return null;

            report.ParentId = parentId;
            // Any non-null parentId, even an empty one, marks the report as opened from the report
            // list.
            report.ParentReportType = parentId != null ? wrParentReportType.FromReportList : wrParentReportType.None;

            var reExecution = new ExecuteReportAsReExecute(pageInfo, report, xptp, origExecution);

            // Any exception from reading the status is swallowed, so the call falls through to a
            // new run; the early return skips adjustments entirely.
            try
            {
                if (origExecution.GetStatus().phase == ExecutionPhase.Transmit)
                {
                    return new ExecuteParams(pageInfo, report, xptp, origExecution.Id);
                }
            }
            catch
            {
            }

            if (adjustments != null)
            {
                // The requested export type is passed through, so an Html re-run skips
                // hidden-column and cell style changes.
                AdjustReport(pageInfo, report, adjustments, externalFilters, xptp);
            }

            Guid executionId2;
            // The database is queried again when the re-execution can aggregate there or the
            // client forces it; otherwise the re-execution built above is queued.
            if (reExecution.CanAggregateInDatabase() || (adjustments != null && adjustments.ForceDbReExecute))
            {
                ExecuteReport execution = null;

                // Whether the original output can resume is read from the metadata stored with the
                // original execution's HTML.
                var metaData = new HtmlExporter.MetaData(HtmlExporter.GetMetaContent(pageInfo, origExecution));
                // Paging applies only when a step size is configured, the original output is
                // resumable and the client forced the database run, which also means adjustments
                // is not null here.
                if (pageInfo.SetupData.General.DbRowLimitStepSize > 0 && metaData.IsResumable && adjustments != null && adjustments.ForceDbReExecute)
                {
                    // Remove the report header section on "load more" as we do not need to render that section
                    if (report.Sections.HasReportHeader)
                    {
                        var rows = report.Sections.ReportHeader.Rows;
                        foreach (var row in rows)
                        {
                            report.Sections.ReportHeader.SuppressRow(row);
                        }
                    }

                    // The report's RowRangeLimit is used if positive, capped at the setup step.
                    // With a setup step of 500, a limit of 200 gives 200 and a limit of 1000 gives
                    // 500. The chosen value is then written back into this PageInfo's setup data.
                    var stepSize = report.RowRangeLimit > 0 ? report.RowRangeLimit : pageInfo.SetupData.General.DbRowLimitStepSize;
                    if (stepSize > pageInfo.SetupData.General.DbRowLimitStepSize)
                        stepSize = pageInfo.SetupData.General.DbRowLimitStepSize;
                    if (stepSize > 0)
                    {
                        pageInfo.SetupData.General.DbRowLimitStepSize = stepSize;
                        // The original execution's id is reused, so the next page is produced
                        // under the same id.
                        execution = new ExecuteReport(pageInfo, origExecution.Id, report, xptp, false, false);

                        // The row counter was copied from the client by AdjustReport. With counter
                        // 2 and step 200, rows run from 401 to 601.
                        execution.ReportObject.RangeStart = report.DbRowLimitCounter * stepSize + 1;
                        execution.ReportObject.RangeEnd = execution.ReportObject.RangeStart + stepSize;
                        execution.ReportObject.ResumeDataPull = true;
                        execution.ReportObject.CurrentLoadedPages = adjustments.TotalLoadedPages;
                    }
                }

                // A fresh execution is used whenever the paging path did not create one.
                if (execution == null)
                    execution = new ExecuteReport(pageInfo, report, xptp, false);

                executionId2 = ExecutionManager.ExecuteAsync(pageInfo, execution);
            }
            else
            {
                executionId2 = ExecutionManager.ExecuteAsync(pageInfo, reExecution);
            }
            return new ExecuteParams(pageInfo, report, xptp, executionId2);
        }
        
        /// <summary>
        /// Saves the viewed report under reportName. Save-as also checks folder permissions and
        /// assigns a new id; a plain save checks the report's read-only flag and, when scheduling
        /// is active, updates the report's schedules. Returns false when the execution or report
        /// cannot be found.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static bool SaveReport(string reportName, string reportData, ClientReportAdjustments adjustments, string executionId, bool saveAs)
        {
            var pageInfo = SessionVar.GetPageInfo();

            pageInfo.LoadLanguageDict();
            // Passing the name only for save-as is what selects the folder checks and new id in
            // SaveReportProcess.
            var report = SaveReportProcess(pageInfo, reportData, adjustments, executionId, saveAs ? reportName : null);

            if (report == null)
                return false;

            report.Name = reportName;
            pageInfo.ReportObjectFactory.SaveToRepository(report);

            // update any schedules
            if (!saveAs && pageInfo.SetupData.General.IsReportSchedulingActive)
            {
                ReportScheduler scheduler = new ReportScheduler(pageInfo);
                scheduler.UpdateReport();
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the report from client data or from the repository under the execution's name,
        /// checks edit and folder rights, and applies client adjustments. A null execution or
        /// report gives null; denied access throws a user message.
        /// </summary>
        public static Report SaveReportProcess(PageInfo pageInfo, string reportData, ClientReportAdjustments adjustments, string executionId, string newReportName)
        {
            var execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));

            if (execution == null)
                return null;

            Report report;
            if (!string.IsNullOrWhiteSpace(reportData))
            {
                report = pageInfo.ReportObjectFactory.LoadFromData(reportData);
            }
            else
            {
                report = pageInfo.ReportObjectFactory.LoadFromRepository(execution.Name, false) as Report;
            }

            if (report == null)
                return null;

            if (!report.IsEditAllowed)
                throw new WrUserMessage("ReportAccessDeniedMsg");

            if (newReportName != null)
            {
                // Lets check the new name (if present) to see if we have the right access
                int i = newReportName.LastIndexOf('\\');
                // The folder is the text before the last backslash: "Sales\Q1\Totals" gives
                // "Sales\Q1", while "Totals" has no folder and skips both folder checks.
                string folder = i == -1 ? null : newReportName.Substring(0, i);

                if (folder != null)
                {
                    if (pageInfo.SetupData.Roles.ActiveRole.Security.Folders.GetFolderAttributes(folder).ReadOnly)
                        throw new WrUserMessage("ReportFolderReadOnlyMsg");

                    if (Api.ReportMgmt.ReportMgmtBase.GetObject(pageInfo).IsReadOnly(folder))
                        throw new WrUserMessage("ReportFolderReadOnlyMsg");
                }

                // Save As
                report.Id = Utilities.GetGuid();
            }
            else
            {
                // Just old fashion check
                if (report.IsReadOnly)
                    throw new WrUserMessage("ReportReadOnlyMsg");                
            }

            // Cell filter values are not saved into the stored report, and the null export type
            // lets hidden columns and cell styles be written.
            AdjustReport(pageInfo, report, adjustments, null, null, false);

            return report;
        }
        
        /// <summary>
        /// Writes client-side changes into a Report in this order: column widths and visibility,
        /// row counter, filters and parameters, sorts, interactive sorts, charts and cell styles.
        /// The adjustments object is read at once, so it must not be null. An export type of Html
        /// skips hidden columns and cell styles.
        /// </summary>
        public static void AdjustReport(PageInfo pageInfo, Report report, ClientReportAdjustments adjustments, ClientExternalFilters externalFilters = null, wrExportType? exportType = null, bool saveCellFilterValues = true)
        {
            // Version 1 clients send bare widths; other versions send per-column infos carrying
            // width and visibility.
            if (adjustments.Version == 1)
            {
                // column widths from the client
                if (adjustments.ColumnWidths != null && adjustments.ColumnWidths.Count > 0)
                {
                    report.Columns.SetWidths(adjustments.ColumnWidths);
                }
            }
            else
            {
                // column widths from the client
                if (adjustments.ColumnInfos != null && adjustments.ColumnInfos.Count > 0)
                {
                    var widths = new List<int>();
                    foreach (var col in adjustments.ColumnInfos)
                    {
                        widths.Add(col.Width);
                    }

                    report.Columns.SetWidths(widths);

                    if (!(exportType == wrExportType.Html))
                    {
                        // Set the hidden columns flags
                        for (var i = 0; i < adjustments.ColumnInfos.Count && i < report.Columns.Count; i++)
                        {
                            report.Columns[i].IsHidden = !adjustments.ColumnInfos[i].IsVisible;
                        }
                    }
                }
            }

            // Copied unconditionally; callers that need another value set it after this call.
            report.DbRowLimitCounter = adjustments.DbRowLimitCounter;

            AdjustFiltersAndParameters(pageInfo, report, adjustments, externalFilters, saveCellFilterValues);

            // set the sort asc/desc flags
            var sortChanged = false;
            // Only report sorts whose SortText is a key are touched. The flag turns true at the
            // first direction that differs and stays true, and CreateExecSorts is told whether any
            // direction changed.
            if (adjustments.Sorts != null && adjustments.Sorts.Count > 0)
            {
                foreach (var sort in report.Sorts)
                {
                    if (adjustments.Sorts.ContainsKey(sort.SortText))
                    {
                        sortChanged = sortChanged ? sortChanged : sort.AscendingFlag != adjustments.Sorts[sort.SortText].IsAscending;
                        sort.AscendingFlag = adjustments.Sorts[sort.SortText].IsAscending;
                    }
                }

                report.CreateExecSorts(sortChanged);
            }

            if (adjustments.InteractiveSorts != null)
            {
                // A non-null list replaces all interactive sorts; an empty list clears them
                // without marking the dynamic sort as changed.
                report.InteractiveSorts.Clear();
                foreach (var sort in adjustments.InteractiveSorts)
                {
                    var newSort = report.InteractiveSorts.NewSort();
                    newSort.SortText = sort.SortText;
                    newSort.AscendingFlag = sort.IsAscending;
                    report.InteractiveSorts.Add(newSort);
                }

                if (adjustments.InteractiveSorts.Count > 0)
                    report.ExecSorts.HasChangedDynamicSort = true;
            }

            // A visualization chart adjustment targets the first widget and takes precedence, so
            // per-cell chart adjustments are ignored then. Both casts throw if the widget is not a
            // FusionChart.
            if (adjustments.VisualizationChart != null)
            {
                AdjustChart((FusionChart)report.Widgets[0], adjustments.VisualizationChart, exportType);
            }
            else if (adjustments.Charts != null)
            {
                foreach (var cellId in adjustments.Charts.Keys)
                {
                    // Keys are cell ids as strings; int.Parse throws on a non-numeric key, and ids
                    // with no cell are skipped.
                    var cell = report.Cells.GetCellById(int.Parse(cellId));
                    if (cell != null)
                    {
                        AdjustChart((FusionChart)report.Widgets.GetById(cell.WidgetId), adjustments.Charts[cellId], exportType);
                    }
                }
            }

            if (adjustments.CellStyles != null)
            {
                if (!(exportType == wrExportType.Html))
                {
                    foreach (var cellId in adjustments.CellStyles.Keys)
                    {
                        var cell = report.Cells.GetCellById(int.Parse(cellId));
                        if (cell != null)
                        {
                            foreach (var op in adjustments.CellStyles[cellId].Keys)
                            {
                                // The "all" key writes the cell style directly. Each value under
                                // it overwrites in turn, so the last value's non-null properties
                                // win.
                                if (op == "all")
                                {
                                    foreach (var val in adjustments.CellStyles[cellId][op].Keys)
                                    {
                                        var css = adjustments.CellStyles[cellId][op][val];
                                        if (css.Name != null) cell.Style.Name = css.Name;
                                        if (css.Size != null) cell.Style.Size = css.Size.Value;
                                        if (css.Bold != null) cell.Style.Bold = css.Bold.Value;
                                        if (css.Italic != null) cell.Style.Italic = css.Italic.Value;
                                        if (css.Underline != null) cell.Style.Underline = css.Underline.Value;
                                        if (css.WrapText != null) cell.WrapTextFlag = css.WrapText.Value;
                                        if (css.VerticalAlign != null) cell.Style.VerticalAlign = ClientHelper.StringToVerticalAlign(css.VerticalAlign);
                                        if (css.HorizontalAlign != null) cell.Style.HorizontalAlign = ClientHelper.StringToHorizontalAlign(css.HorizontalAlign);
                                        if (css.ForegroundColor != null) cell.Style.ForegroundColor = css.ForegroundColor;
                                        if (css.BackgroundColor != null) cell.Style.BackgroundColor = css.BackgroundColor;
                                    }
                                }
                                else
                                {
                                    // Operation keys map to comparison operators; an unknown key
                                    // keeps "=".
                                    var oper = "=";
                                    switch (op)
                                    {
                                        case "equal": oper = "="; break;
                                        case "notequal": oper = "<>"; break;
                                        case "greaterthan": oper = ">"; break;
                                        case "greaterthanequal": oper = ">="; break;
                                        case "lessthan": oper = "<"; break;
                                        case "lessthanequal": oper = "<="; break;
                                    }

                                    foreach (var val in adjustments.CellStyles[cellId][op].Keys)
                                    {
                                        var css = adjustments.CellStyles[cellId][op][val];
                                        // Each non-null property adds one conditional. For
                                        // example, op "greaterthan" with value "100" gives the
                                        // condition CellValue()>"100"; the value is always quoted.
                                        if (css.Name != null) cell.Conditionals.Add(new CellConditional(pageInfo, "CellValue()" + oper + "\"" + val + "\"", CellConditional.ActionType.FontChange, css.Name));
                                        if (css.Size != null) cell.Conditionals.Add(new CellConditional(pageInfo, "CellValue()" + oper + "\"" + val + "\"", CellConditional.ActionType.SizeChange, css.Size.ToString()));
                                        if (css.Bold != null) cell.Conditionals.Add(new CellConditional(pageInfo, "CellValue()" + oper + "\"" + val + "\"", CellConditional.ActionType.BoldChange, css.Bold.ToString()));
                                        if (css.Italic != null) cell.Conditionals.Add(new CellConditional(pageInfo, "CellValue()" + oper + "\"" + val + "\"", CellConditional.ActionType.ItalicChange, css.Italic.ToString()));
                                        if (css.Underline != null) cell.Conditionals.Add(new CellConditional(pageInfo, "CellValue()" + oper + "\"" + val + "\"", CellConditional.ActionType.UnderlineChange, css.Underline.ToString()));
                                        if (css.WrapText != null) cell.Conditionals.Add(new CellConditional(pageInfo, "CellValue()" + oper + "\"" + val + "\"", CellConditional.ActionType.WrapTextChange, css.WrapText.ToString()));
                                        if (css.VerticalAlign != null) cell.Conditionals.Add(new CellConditional(pageInfo, "CellValue()" + oper + "\"" + val + "\"", CellConditional.ActionType.VerticalAlignChange, css.VerticalAlign));
                                        if (css.HorizontalAlign != null) cell.Conditionals.Add(new CellConditional(pageInfo, "CellValue()" + oper + "\"" + val + "\"", CellConditional.ActionType.HorizontalAlignChange, css.HorizontalAlign));
                                        if (css.ForegroundColor != null) cell.Conditionals.Add(new CellConditional(pageInfo, "CellValue()" + oper + "\"" + val + "\"", CellConditional.ActionType.ForegroundChange, css.ForegroundColor));
                                        if (css.BackgroundColor != null) cell.Conditionals.Add(new CellConditional(pageInfo, "CellValue()" + oper + "\"" + val + "\"", CellConditional.ActionType.BackgroundChange, css.BackgroundColor));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// False only when there are no external filters, no filter string, no dock filters, no
        /// cell filters and no parameters; the filters collection on adjustments is not considered.
        /// The adjustments object must not be null.
        /// </summary>
        private static bool IsFilterAdjustmentNeeded(ClientReportAdjustments adjustments, ClientExternalFilters externalFilters)
        {
            if (externalFilters == null && string.IsNullOrWhiteSpace(adjustments.filterStr) && (adjustments.ActiveDockFilters == null || adjustments.ActiveDockFilters.Count <= 0)
                && (adjustments.CellFilters == null || adjustments.CellFilters.Count <= 0) && adjustments.parameters == null)
                return false;

            return true;
        }

        /// <summary>
        /// Applies, in order, dock filters, external non-linking filters, parameter values,
        /// run-time filters from the client collection or filter string, and cell filters. Run-time
        /// filters are rebuilt from the report before the client versions are laid over them, so
        /// the client always has something to replace.
        /// </summary>
        private static void AdjustFiltersAndParameters(PageInfo pageInfo, Report report, ClientReportAdjustments adjustments, ClientExternalFilters externalFilters, bool saveCellFilterValues = true, bool setPromptFiltersFlag = false)
        {
            // Every dynamic filter is first hidden and emptied; each active one is then moved to
            // its client position with the client's values. For example, [A,B,C] with active [C,A]
            // becomes [C,A,B], and B stays hidden with no values.
            if (adjustments.ActiveDockFilters != null)
            {
                foreach (var dynamicFilter in report.DynamicFilters)
                {
                    dynamicFilter.ShouldDisplay = false;
                    dynamicFilter.Values.Clear();
                }

                for (var i = 0; i < adjustments.ActiveDockFilters.Count; i++)
                {
                    var dynamicFilter = report.DynamicFilters.GetById(adjustments.ActiveDockFilters[i].FilterId);
                    if (dynamicFilter != null)
                    {
                        report.DynamicFilters.Remove(dynamicFilter);
                        dynamicFilter.ShouldDisplay = true;
                        dynamicFilter.Values = adjustments.ActiveDockFilters[i].Values;
                        report.DynamicFilters.Insert(i, dynamicFilter);
                    }
                }
            }

            if (externalFilters != null)
            {
                // Filters with linking info are ignored here. Existing dynamic filters with the
                // same id are collected and removed only after all new ones are added.
                var removeFilters = new List<ReportDynamicFilter>();
                foreach (var extraFilter in externalFilters.Filters)
                {
                    if (extraFilter.LinkingInfo == null)
                    {
                        var filter = extraFilter.Save(pageInfo);
                        var removeFilter = report.DynamicFilters.GetById(filter.Id);
                        if (removeFilter != null)
                        {
                            removeFilters.Add(removeFilter);
                        }
                        filter.ConvertFilterFunctionValues(pageInfo);
                        report.DynamicFilters.Add(filter);
                    }
                }

                foreach (var removeFilter in removeFilters)
                {
                    report.DynamicFilters.Remove(removeFilter);
                }
            }

            if (adjustments.parameters != null)
            {
                // Values apply only when the parameter set lists at least one report. Each value
                // sets Value and DisplayValue on every run-time parameter whose Id equals its
                // Name; values with no match are ignored.
                if (adjustments.parameters.Reports.Count > 0)
                {
                    foreach (var parameterValue in adjustments.parameters.Values)
                    {
                        foreach (var param in report.ExecParameters)
                        {
                            if (param.Id == parameterValue.Name)
                            {
                                param.Value = parameterValue.Value;
                                param.DisplayValue = parameterValue.DisplayValue;
                            }
                        }
                    }
                }
            }

            // Currently, the adjustment service will add in filters (even if governed set to prompt) that were NOT originally prompt if they are in the url
            // Hitting "Run Report" not from the url therefore will not include these filters.
            // The run-time filters below start as the report's own where a loaded report has none yet (a save from the viewer).
            report.CreateExecFilters(true);
            if (adjustments.filters != null)
            {
                // The client collection replaces the run-time filters and is validated at once.
                report.ExecFilters.SetFromCollection(adjustments.filters.Save(pageInfo));
                report.ExecFilters.ExecuteValidate();
            }

            if (!string.IsNullOrWhiteSpace(adjustments.filterStr))
            {
                var theFilters = new ReportFilterCollection(pageInfo);
                theFilters.SetFilters(adjustments.filterStr, false, setPromptFiltersFlag);
                // When every run-time filter is promptable, the parsed filters replace both the
                // run-time and saved filters. Otherwise each prompt filter is swapped for the
                // parsed filter whose ExecuteIdx points at it.
                if (report.ExecFilters.AllPromptable)
                {
                    report.ExecFilters = theFilters;
                    report.Filters = theFilters;
                    report.CreateExecFilters(false);
                }
                else
                {
                    // Walks backwards so grouped filters inserted at one prompt index never shift
                    // prompt indexes not yet visited.
                    for (var promptIdx = report.ExecFilters.Count - 1; promptIdx >= 0; promptIdx--)
                    {
                        var filter = report.ExecFilters[promptIdx];
                        if (filter.Prompt)
                        {
                            for (var adjustmentFilterIdx = 0; adjustmentFilterIdx < theFilters.Count; adjustmentFilterIdx++)
                            {
                                if (theFilters[adjustmentFilterIdx].ExecuteIdx == promptIdx)
                                {
                                    report.ExecFilters.RemoveAt(promptIdx);
                                    report.ExecFilters.Insert(promptIdx, theFilters[adjustmentFilterIdx]);
                                    // The replaced filter's opening groups are added to the
                                    // replacement so the nesting is kept.
                                    theFilters[adjustmentFilterIdx].GroupStartCnt += filter.GroupStartCnt;
                                    int i = 1;
                                    // Parsed filters with ExecuteIdx -1 that the previous one
                                    // groups with follow the replacement. For example, F0 (index
                                    // 2, grouped), F1 (-1, grouped), F2 (-1), F3 (5) at promptIdx
                                    // 2 puts F0 at 2, F1 at 3, F2 at 4, then stops because F2 does
                                    // not group onward.
                                    while (theFilters[(adjustmentFilterIdx + i - 1)].GroupWithNext && (adjustmentFilterIdx + i) < theFilters.Count && theFilters[adjustmentFilterIdx + i].ExecuteIdx == -1)
                                    {
                                        report.ExecFilters.Insert(promptIdx + i, theFilters[adjustmentFilterIdx + i]);
                                        theFilters[adjustmentFilterIdx + i].ExecuteIdx = promptIdx;
                                        i++;
                                    }

                                    if (theFilters[adjustmentFilterIdx].ExecuteIdx < report.Filters.Count - 1)
                                    {
                                        // Only do this if it is not the last governing filter (i) is still set from the for loop above
                                        theFilters[adjustmentFilterIdx + i - 1].GroupWithNext = filter.GroupWithNext;
                                        theFilters[adjustmentFilterIdx + i - 1].AndFlag = filter.AndFlag;
                                        theFilters[adjustmentFilterIdx + i - 1].GroupEndCnt += filter.GroupEndCnt;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Each cell filter becomes a single-choice dynamic filter on the cell's text. For a
            // summed cell, "=A+B" becomes "=aggsum(A+B)" and "Amount" becomes "=aggsum({Amount})".
            // The break comes from the cell's section, and an unknown operation keeps Equal.
            // Nothing is added when saveCellFilterValues is false.
            if (adjustments.CellFilters != null && saveCellFilterValues)
            {
                foreach (var cellFilter in adjustments.CellFilters)
                {
                    var cell = report.Cells.GetCellById(int.Parse(cellFilter.CellId));
                    if (cell != null)
                    {
                        ReportDynamicFilter filter = new ReportSingleChoiceDynamicFilter();
                        filter.Id = cellFilter.Id;
                        filter.Text = cell.Text;
                        if (cell.SumFlag)
                        {
                            if (filter.Text.StartsWith("="))
                                filter.Text = "=aggsum(" + filter.Text.Substring(1) + ")";
                            else
                                filter.Text = "=aggsum({" + filter.Text + "})";
                        }
                        filter.Break = report.Sections.GetSection(cell.Row).GroupBreakName;
                        filter.Title = cell.Text;
                        filter.Format = cell.Format;
                        filter.Values = new List<string>() { cellFilter.Value };
                        filter.ShouldDisplay = true;
                        var oper = wrFilterOperator.Equal;
                        switch (cellFilter.Operation)
                        {
                            case "equal": oper = wrFilterOperator.Equal; break;
                            case "notequal": oper = wrFilterOperator.NotEqual; break;
                            case "greaterthan": oper = wrFilterOperator.GreaterThan; break;
                            case "greaterthanequal": oper = wrFilterOperator.GreaterThanEqual; break;
                            case "lessthan": oper = wrFilterOperator.LessThan; break;
                            case "lessthanequal": oper = wrFilterOperator.LessThanEqual; break;
                        }
                        filter.Operation = oper;
                        report.DynamicFilters.Add(filter);
                    }
                }
            }

        }

        /// <summary>
        /// Copies each set client chart value onto the chart. Enum names go through Enum.Parse,
        /// which throws on an unknown name. Transposing can only be switched on, and only when the
        /// export type is known and is not Html.
        /// </summary>
        private static void AdjustChart(FusionChart chart, ClientChart adjustments, wrExportType? exportType)
        {
            if (adjustments.Type != null)
                chart.Type = (ChartType)Enum.Parse(typeof(ChartType), adjustments.Type);

            if (adjustments.IsSpc.HasValue)
                chart.IsSpc = adjustments.IsSpc.Value;

            if (adjustments.Is3d.HasValue)
                chart.Is3d = adjustments.Is3d.Value;

            if (adjustments.LegendLocation.HasValue)
                chart.LegendLocation = (LegacyChartLegendLocation)Enum.Parse(typeof(LegacyChartLegendLocation), adjustments.LegendLocation.ToString());

            if (adjustments.ThemeName != null)
                chart.ThemeName = adjustments.ThemeName;

            if (adjustments.RenderColors != null)
                chart.RenderColors = adjustments.RenderColors;

            if (adjustments.LinearColors != null)
                chart.LinearColors = adjustments.LinearColors;

            if (adjustments.CustomColors != null)
                chart.CustomColors = adjustments.CustomColors;

            if (adjustments.SortType != null)
                chart.DataSortType = (ChartDataSortType)Enum.Parse(typeof(ChartDataSortType), adjustments.SortType.ToString());

            if (adjustments.SortDirection != null)
                chart.DataSortDirection = (ChartDataSortDirection)Enum.Parse(typeof(ChartDataSortDirection), adjustments.SortDirection.ToString());

            if (adjustments.TransposeData && exportType.HasValue && exportType != wrExportType.Html)
                chart.TransposeData = true;

            if (adjustments.ViewRange.HasValue)
                chart.ViewRange = adjustments.ViewRange;

            if (adjustments.ScrollPosition.HasValue)
                chart.ScrollPosition = adjustments.ScrollPosition;
        }

        /// <summary>
        /// JS API parameters are added first. The chained report is then built from the client
        /// definition, made the active report and queued, and the client gets the execution id plus
        /// whether exports open in a tab.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ExecuteChainedParams StartExecuteChained(ClientChainedReport chainedReport, string exportType, string udfData, ClientJsApiExecuteReportParameterList jsApiParameters)
        {
            var pageInfo = SessionVar.GetPageInfo();

            if (jsApiParameters != null)
            {
                jsApiParameters.TryAddJsApiParameters(pageInfo);
            }

            pageInfo.FunctionMode = FunctionMode.Normal;
            pageInfo.LoadLanguageDict();
            var report = chainedReport.Save(pageInfo);
            pageInfo.ReportObjectFactory.Active = report;

            var execution = new ExecuteChained(pageInfo, report, Utilities.GetExportType(exportType), udfData , chainedReport.Id);

            return new ExecuteChainedParams(pageInfo, Utilities.GetExportType(exportType), ExecutionManager.ExecuteAsync(pageInfo, execution));
        }

        /// <summary>
        /// Identifies a started chained report execution for the client.
        /// </summary>
        public class ExecuteChainedParams
        {
            public string ExecutionId;
            /// <summary>
            /// True only when the setup enables it and the export type is Pdf or PdfSnapshot.
            /// </summary>
            public bool ShowExportsInTab;

            public ExecuteChainedParams(PageInfo pageInfo, wrExportType exportType, Guid executionId)
            {
                this.ExecutionId = executionId.ToString();
                this.ShowExportsInTab = pageInfo.SetupData.General.IsShowExportsInTab && (exportType == wrExportType.Pdf || exportType == wrExportType.PdfSnapshot);

             }
        }


        /// <summary>
        /// Builds the chained report from the client definition, makes it the active report, and
        /// asks the scheduler for an immediate run with no adjustments.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static void ScheduleChainedImmediate(ClientChainedReport chainedReport, string exportType, string udfData, string emailAddress)
        {
            var pageInfo = SessionVar.GetPageInfo();
            pageInfo.FunctionMode = FunctionMode.Normal;
            pageInfo.LoadLanguageDict();
            var report = chainedReport.Save(pageInfo);
            pageInfo.ReportObjectFactory.Active = report;

            var scheduler = new ScheduleReportSupport(pageInfo);
            scheduler.CreateScheduleImmediate(exportType, emailAddress, null);
        }

        /// <summary>
        /// Loads the client's report into the session factory, builds a report execution with the
        /// given parameters and filter strings, then reads the session report's SQL statements.
        /// Each statement is paired with the data source at the same index, labelled "Exception"
        /// when the report has no data sources.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static List<SQLData> GetReportSQL(string reportData, string filterStr, string groupFilterStr, ClientParameterValueList parameters , string exportType , bool validateReport , ClientReportAdjustments adjustments)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.ReportObjectFactory.LoadFromData(reportData);
            
            var sqlExecution = new ExecuteReport(pageInfo, pageInfo.Report , wrExportType.External, parameters == null ? null : parameters.Save(pageInfo), filterStr, groupFilterStr);
            var statements = pageInfo.Report.GetExecuteSql(true);

            List<SQLData> execSqls = new List<SQLData>();
            for (var i = 0; i < statements.Length; i++)
            {
                execSqls.Add(new SQLData(pageInfo.Report.DataSources == null ? "Exception" : pageInfo.Report.DataSources[i], statements[i]));
            }
            return execSqls;
        }

        /// <summary>
        /// Same as GetReportSQL but takes filters as a value list instead of filter strings.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static List<SQLData> GetReportSQLSimple(string reportData, ClientFilterValueList filters, ClientParameterValueList parameters, string exportType, bool validateReport, ClientReportAdjustments adjustments)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            pageInfo.ReportObjectFactory.LoadFromData(reportData);

            var sqlExecution = new ExecuteReport(pageInfo, pageInfo.Report, wrExportType.External, parameters == null ? null : parameters.Save(pageInfo), filters == null ? null : filters.Save(pageInfo), null);
            var statements = pageInfo.Report.GetExecuteSql(true);

            List<SQLData> execSqls = new List<SQLData>();
            for (var i = 0; i < statements.Length; i++)
            {
                execSqls.Add(new SQLData(pageInfo.Report.DataSources == null ? "Exception" : pageInfo.Report.DataSources[i] , statements[i]));
            }
            return execSqls;
        }

        /// <summary>
        /// Bundles the session page, the report loaded from client data and the requested export
        /// type for the start and debug methods. The constructor prepares the page, turns on debug
        /// details when asked, loads the report and applies adjustments. With a blank export type,
        /// ExportType keeps the enum's zero value.
        /// </summary>
        private class ExecuteData
        {
            public PageInfo PageInfo;
            public Report Report;
            public wrExportType ExportType;

            public ExecuteData(string reportData, ClientReportAdjustments adjustments, string exportType, bool isDebug, string ticketIdOrUrl = null, string contactEmail = null, string debugReportName = null, string debugReportUdfData = null)
            {
                PageInfo = SessionVar.GetPageInfo(true);

                PageInfo.FunctionMode = FunctionMode.Normal;
                PageInfo.LoadLanguageDict();

                if (isDebug)
                {
                    // Debug runs show error detail and record the debug contact details and report
                    // name on the setup data.
                    Settings.SetValue("ShowErrorDetail", true);
                    PageInfo.SetupData.DebugTicketIdOrUrl = ticketIdOrUrl;
                    PageInfo.SetupData.DebugContactEmail = contactEmail;
                    PageInfo.SetupData.IsClientDebugging = true;
                    PageInfo.SetupData.DebugReportName = debugReportName;
                    PageInfo.SetupData.DebugReportUdfData = debugReportUdfData;
                }

                Report = PageInfo.ReportObjectFactory.LoadFromData(reportData);

                if (adjustments != null)
                {
                    // Defaults apply: no external filters, null export type, and cell filter
                    // values saved.
                    AdjustReport(PageInfo, Report, adjustments);
                }

                if (!string.IsNullOrWhiteSpace(exportType))
                {
                    ExportType = Utilities.GetExportType(exportType);
                }
            }

            /// <summary>
            /// Replaces, in place by index, every prompt filter that the JS API list recognizes
            /// with the list's updated version; other filters are left as they are.
            /// </summary>
            public void ModifyJsApiPromptingFilterValues(ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues)
            {
                for (int i = 0; i < this.Report.Filters.Count; i++)
                {
                    if (this.Report.Filters[i].Prompt && jsApiPromptingFilterValues.IsJsApiPromptingFilter(this.Report.Filters[i]))
                    {
                        this.Report.Filters[i] = jsApiPromptingFilterValues.UpdateFilter(this.Report.Filters[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Entry point from the UI. 
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ExecuteParams StartExecute(string reportData, string filterStr, string groupFilterStr, ClientParameterValueList parameters, string exportType, bool validateReport, ClientReportAdjustments adjustments, ClientJsApiExecuteReportFiltersList newJsApiFilters, ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues, ClientJsApiExecuteReportParameterList jsApiParameters)
        {
            // Builds the report from client data, applies JS API prompt values, parameters and
            // extra filters, and sets up the first page for a resumable HTML run. It then queues
            // the execution and returns its id.
            var pageInfo = SessionVar.GetPageInfo();
            using (new PerfLog("Execute.StartExecute", pageInfo))
            {
                var data = new ExecuteData(reportData, adjustments, exportType, false);
                if (jsApiPromptingFilterValues != null)
                    data.ModifyJsApiPromptingFilterValues(jsApiPromptingFilterValues);
                if (jsApiParameters != null)
                {
                    jsApiParameters.TryAddJsApiParameters(pageInfo);
                }
                if(newJsApiFilters != null)
                {
                    // Extra JS API filters are appended to the report's saved filters before the
                    // execution is built.
                    data.Report.Filters.AddRange(newJsApiFilters.Save(data.PageInfo, false));
                }

                var execution = new ExecuteReport(data.PageInfo, data.Report, data.ExportType, parameters == null ? null : parameters.Save(data.PageInfo), filterStr, groupFilterStr);

                // The first page of a resumable HTML run uses the same capped step size as the
                // re-run path. With step 200 it covers rows 1 to 201.
                if (data.PageInfo.SetupData.General.DbRowLimitStepSize > 0 && exportType == "html" && data.Report.IsResumable)
                {
                    var stepSize = data.Report.RowRangeLimit > 0 ? data.Report.RowRangeLimit : data.PageInfo.SetupData.General.DbRowLimitStepSize;
                    if (stepSize > data.PageInfo.SetupData.General.DbRowLimitStepSize)
                        stepSize = data.PageInfo.SetupData.General.DbRowLimitStepSize;
                    if (stepSize > 0)
                    {
                        data.PageInfo.SetupData.General.DbRowLimitStepSize = stepSize;
                        execution.ReportObject.RangeStart = 1; // We always start at row 1.
                        execution.ReportObject.RangeEnd = execution.ReportObject.RangeStart + stepSize;
                    }
                }

                // Without adjustments the row counter starts at 0; with them AdjustReport already
                // copied the client's counter.
                if (exportType == "html" && adjustments == null)
                {
                    data.Report.DbRowLimitCounter = 0;
                }

                var executionId = ExecutionManager.ExecuteAsync(data.PageInfo, execution);
                return new ExecuteParams(data.PageInfo, data.Report, data.ExportType, executionId);
            }
        }

        /// <summary>
        /// Entry point from the UI. 
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ExecuteParams StartExecuteSimple(string reportData, ClientFilterValueList filters , ClientParameterValueList parameters, string exportType, bool validateReport, ClientReportAdjustments adjustments, ClientJsApiExecuteReportFiltersList newJsApiFilters, ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues, ClientJsApiExecuteReportParameterList jsApiParameters)
        {
            // Differs from StartExecute in taking filters as a value list. The extra JS API
            // filters are both appended to the report and passed to the execution separately, and
            // JS API parameters are added after those filters.
            var pageInfo = SessionVar.GetPageInfo();
            using (new PerfLog("Execute.StartExecuteSimple", pageInfo))
            {
                var data = new ExecuteData(reportData, adjustments, exportType, false);
                if(jsApiPromptingFilterValues != null)
                    data.ModifyJsApiPromptingFilterValues(jsApiPromptingFilterValues);

                ReportFilterCollection newFilters = null;
                if (newJsApiFilters != null)
                {
                    newFilters = newJsApiFilters.Save(data.PageInfo, false);
                    data.Report.Filters.AddRange(newFilters);
                }


                if (jsApiParameters != null)
                {
                    jsApiParameters.TryAddJsApiParameters(pageInfo);
                }

                var execution = new ExecuteReport(data.PageInfo, data.Report, data.ExportType, parameters == null ? null : parameters.Save(data.PageInfo), filters == null ? null : filters.Save(data.PageInfo), newFilters);

                if (data.PageInfo.SetupData.General.DbRowLimitStepSize > 0 && exportType == "html" && data.Report.IsResumable)
                {
                    var stepSize = data.Report.RowRangeLimit > 0 ? data.Report.RowRangeLimit : data.PageInfo.SetupData.General.DbRowLimitStepSize;
                    if (stepSize > data.PageInfo.SetupData.General.DbRowLimitStepSize)
                        stepSize = data.PageInfo.SetupData.General.DbRowLimitStepSize;
                    if (stepSize > 0)
                    {
                        data.PageInfo.SetupData.General.DbRowLimitStepSize = stepSize;
                        execution.ReportObject.RangeStart = 1; // We always start at row 1.
                        execution.ReportObject.RangeEnd = execution.ReportObject.RangeStart + stepSize;
                    }
                }

                if (exportType == "html" && adjustments == null)
                {
                    data.Report.DbRowLimitCounter = 0;
                }

                var executionId = ExecutionManager.ExecuteAsync(data.PageInfo, execution);
                return new ExecuteParams(data.PageInfo, data.Report, data.ExportType, executionId);
            }
        }

        /// <summary>
        /// Entry point from the UI. 
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ExecuteParams StartDebug(string reportData, string filterStr, string groupFilterStr, ClientParameterValueList parameters, string ticketIdOrUrl, string contactEmail, string reportName, string udfData)
        {
            // Debug run: client report data with no adjustments, always rendered as Html, with the
            // debug details and report name recorded on the setup data.
            var data = new ExecuteData(reportData, null , null, true, ticketIdOrUrl, contactEmail, reportName, udfData);

            var execution = new ExecuteReport(data.PageInfo, data.Report, wrExportType.Html, parameters == null ? null : parameters.Save(data.PageInfo), filterStr, groupFilterStr);
            var executionId = ExecutionManager.ExecuteAsync(data.PageInfo, execution);

            return new ExecuteParams(data.PageInfo, data.Report, wrExportType.Html, executionId);
        }

        /// <summary>
        /// Entry point from the UI. 
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ExecuteParams StartDebugSimple(string reportData, ClientFilterValueList filters , ClientParameterValueList parameters, string ticketIdOrUrl, string contactEmail)
        {
            // Like StartDebug but with filters as a value list and without a report name or UDF
            // data.
            var data = new ExecuteData(reportData, null, null, true, ticketIdOrUrl, contactEmail);

            var execution = new ExecuteReport(data.PageInfo, data.Report, wrExportType.Html, parameters == null ? null : parameters.Save(data.PageInfo), filters == null ? null : filters.Save(data.PageInfo), null);
            var executionId = ExecutionManager.ExecuteAsync(data.PageInfo, execution);

            return new ExecuteParams(data.PageInfo, data.Report, wrExportType.Html, executionId);
        }

        /// <summary>
        /// Entry point from the UI. 
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static void ScheduleImmediate(string reportName, string exportTypeStr, string filterStr, ClientParameterValueList parameters, string emailAddress, ClientReportAdjustments adjustments)
        {
            // Loads the named report and asks the scheduler for an immediate run. An ExpressView
            // is first converted to an advanced report carrying the ExpressView's name and id,
            // with group and color settings chosen by export type.
            var pageInfo = SessionVar.GetPageInfo();
            pageInfo.FunctionMode = FunctionMode.Normal;
            
            Report report = null;

            var obj = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, true);
            if (obj == null)
                throw new WrUserMessage("ReportNotFoundMsg", WrUserMessageType.Error, pageInfo);

            if (obj.ReportType == wrReportType.ExpressView)
            {
                var expressView = obj as ExpressView;

                // Flattening applies only to excel or csv when enabled. Group colors start from
                // UseGroupColors and are turned off for excel or csv when flattening or when cell
                // styling is off. For example, excel with flattening off and styling on keeps
                // colors, and pads sections.
                var flattenGroupsInExcelAndCsv = expressView.ExportSettings.FlattenGroupsInExcelAndCsv && (exportTypeStr == "excel" || exportTypeStr == "csv");
                var styleCellsInExcel = expressView.ExportSettings.UseGroupColors;
                if (exportTypeStr == "excel" || exportTypeStr == "csv")
                {
                    if (expressView.ExportSettings.FlattenGroupsInExcelAndCsv || !expressView.ExportSettings.StyleCellsInExcel)
                    {
                        styleCellsInExcel = false;
                    }
                }

                var options = new ExpressViewConverterOptions { IncludeAllAggTypes = false, IncludePageHeader = true, IncludeTotalsText = true, FlattenGroups = flattenGroupsInExcelAndCsv, IncludeColumnHeaderText = true, PadSectionsWithBlankRows = !flattenGroupsInExcelAndCsv, UseGroupColors = styleCellsInExcel };
                report = ExpressViewConverter.ConvertToAdvancedReport(pageInfo, expressView, options, true);
                report.Name = expressView.Name;
                report.Id = expressView.Id;
                // the converted report is the one scheduled (CreateScheduleImmediate takes the active report)
                pageInfo.ReportObjectFactory.Active = report;
            }
            else
            {
                report = obj as Report;
            }

            var exportType = Utilities.GetExportType(exportTypeStr);

            var execution = new ExecuteReport(pageInfo, report, exportType, parameters == null ? null : parameters.Save(pageInfo), filterStr, null);

            // The scheduler receives the export type as text and the client adjustments.
            var scheduler = new ScheduleReportSupport(pageInfo);
            scheduler.CreateScheduleImmediate(exportTypeStr, emailAddress, adjustments);
        }

        /// <summary>
        /// Entry point from the UI. 
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static void ScheduleImmediateSimple(string reportName, string exportTypeStr, ClientFilterValueList filters, ClientParameterValueList parameters, string emailAddress, ClientReportAdjustments adjustments)
        {
            // Like ScheduleImmediate but with filters as a value list and without the ExpressView
            // conversion.
            var pageInfo = SessionVar.GetPageInfo();
            pageInfo.FunctionMode = FunctionMode.Normal;

            var report = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, true) as Report;
            
            var exportType = Utilities.GetExportType(exportTypeStr);
            var execution = new ExecuteReport(pageInfo, report, exportType, parameters == null ? null : parameters.Save(pageInfo), filters == null ? null : filters.Save(pageInfo) , null);

            var scheduler = new ScheduleReportSupport(pageInfo);
            scheduler.CreateScheduleImmediate(exportTypeStr, emailAddress, adjustments);
        }

        /// <summary>
        /// Returns the status of a pending (or completed) report execution.
        /// </summary>
        /// <param name="executionId">The execution Id.</param>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ExecuteStatusData GetStatus(string encryptedTempPath, string executionId , bool isNeedPageInfo)
        {    
            // The decrypted temp path is passed as two arguments, and session page info only when
            // asked for. An unknown execution throws, and each status is logged when debug logging
            // is on.
            var tempPath = SymmetricCryptography.DecryptData(encryptedTempPath , false);
            var execution = ExecutionManager.GetExecution(isNeedPageInfo ? SessionVar.GetPageInfo() : null, tempPath, tempPath, new Guid(executionId));
            if (execution == null)
            {
                throw new Exception("Unable to get execution object");
            }
            var status = execution.GetStatus();
            if (logger.IsDebugEnabled)
            {
                logger.Debug(Json.Serialize(status));
            }
            return status;
        }

        /// <summary>
        /// Sends the report to the client. Used by the in-session mode.
        /// </summary>
        /// <param name="executionId">The execution Id.</param>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static void TransmitExecution(string executionId)
        {
            // A locally active execution transmits first. Otherwise a remote execution found by id
            // transmits, and any other case does nothing.
            var pageInfo = SessionVar.GetPageInfo();
            var activeExec = ExecutionManager.GetActiveExecution(new Guid(executionId));
            if (activeExec != null)
            {
                activeExec.Transmit(pageInfo);
                return;
            }
            var execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));
            if (execution != null && execution is ActiveRemoteExecution)
            {
                ((ActiveRemoteExecution)execution).Transmit(pageInfo);
            }
        }

        /// <summary>
        /// Cancels the specified report execution.
        /// </summary>
        /// <param name="executionId">The execution Id.</param>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static void Cancel(string executionId)
        {
            // Active executions are cancelled unless they are ExecuteReport instances, including
            // subclasses, which keep running. With no active execution, a remote one found by id
            // is cancelled.
            var pageInfo = SessionVar.GetPageInfo();
            var activeExec = ExecutionManager.GetActiveExecution(new Guid(executionId));
            if (activeExec != null)
            {
                if (!(activeExec is ExecuteReport))
                {
                    activeExec.Cancel();
                }
            }
            else
            {
                var execution = ExecutionManager.GetExecution(pageInfo, new Guid(executionId));
                if (execution != null && execution is ActiveRemoteExecution)
                {
                    ((ActiveRemoteExecution)execution).Cancel();
                }
            }
        }

        /// <summary>
        /// Builds the url that runs the specified report through the api.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static string ExecuteToUrl(string reportName, ClientExternalFilters filters, ClientExternalParameters parameters , string exportType, string baseUrl, string webPageName, string udfData)
        {
            // Loads the report through a new Api object over the session page and writes the
            // filters into the report and the parameters into the page. After setting the export
            // type and the run-report action, it stores the report in the Api and joins baseUrl
            // with the Api's URL parameter string.
            var pageInfo = SessionVar.GetPageInfo();
            
            var api = new WebReports.Api.Api(pageInfo);

            var report = api.ReportObjectFactory.LoadFromRepository(reportName, udfData) as Report;

            if (filters != null)
            {
                filters.Save(pageInfo, report);
            }

            if (parameters != null)
            {
                parameters.Save(pageInfo);
            }
            
            report.ExportType = Utilities.GetExportType(exportType);
            api.ReportObjectFactory.SaveToApi(report);
            api.Action = wrApiAction.RunReport;
            api.SetupData.SetSetupTypeToApi();
            var tail = api.GetUrlParamString(webPageName , false);

            return Utilities.CombinePath(baseUrl, tail);
        }

	}
}
