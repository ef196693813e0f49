/*
 * Builds the filter tab of the report designer and answers the dropdown and filter-info requests
 * that the tab's script makes. On page load, LoadData turns each filter of the active report, or
 * of an ExpressView's advanced filters, into one grid row, with its settings stored as data-
 * attributes for client script. The static Ajax methods each take the session's PageInfo, load or
 * rebuild a report from what the client sends, and then run a dropdown query or inspect a formula.
 * Those loads change the session's active report, so later calls in the same session see it. The
 * PageInfo setter and the two jsApi fields have to be set before Page_Load, because Page_Load and
 * LoadData read them.
 */
using System;
using System.Web;
using System.Web.UI;
using WebReports.Api.Data;
using WebReports.UI.Client;
using WebReports.Api.Common;
using WebReports.Api;
using WebReports.Api.Reports;
using ListItem = System.Web.UI.WebControls.ListItem;
using WebReports.Ajax;
using System.Collections.Generic;
using WebReports.Api.ExpressView;
using WebReports.Api.Scheduler;
using WebReports.Api.Composite.Dashboard;
using System.Text.RegularExpressions;
using WebReports.UI.Callbacks;
using System.Data;

namespace WebReports.UI.Controls
{
    public partial class ReportFiltersStandardTabCtrl : UserControl
    {
        /// <summary>
        /// Assigned only through the PageInfo setter, which also hands the same object to the child
        /// controls; Page_Load dereferences it without a null check.
        /// </summary>
        private PageInfo pageInfo;
        /// <summary>
        /// When set, any filter it reports as a JS API prompting filter gets no grid row in
        /// LoadData.
        /// </summary>
        public ClientJsApiPromptingFilterValueList jsApiPromptingFilterValues;
        /// <summary>
        /// When set, its saved filters are appended to the filter collection in LoadData before
        /// rows are built, so they show up as ordinary rows.
        /// </summary>
        public ClientJsApiExecuteReportFiltersList jsApiNewFilters;
        /// <summary>
        /// The order matters: LoadData builds the grid columns and rows before the and/or select is
        /// filled, and the edit area is then hidden so that client script can reveal it for the
        /// selected row.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.RegisterJavascriptResource(new string[] { "FormulaCompletionCtrl", "codemirror", "matchbrackets", "lint", "CodeMirrorLanvalinMode", "codemirror.runmode", "EditCtrl", "ExpressView", "ReportFiltersEditCtrl", "ReportFiltersStandardTabCtrl", "ReportFiltersBetweenEditCtrl", "ReportFiltersNormalEditCtrl", "ReportFiltersOneOfEditCtrl", "ReportCategoriesCtrl", "DashboardReport" });
            // ExpressView reports need three more script resources on top of the common set.
            if (pageInfo.ReportObjectFactory.Active.ReportType == wrReportType.ExpressView)
            {
                this.RegisterJavascriptResource(new string[] { "SimpleReport", "RightPane", "ExpressViewVizMenu" });
            }
            LoadData();
            SetupStandardAndOrDD();
            FiltersStandardEditArea.Style["display"] = "none";
            DataFieldsCtrl.UiWindow = wrUiWindow.Filters;
            // The help button is shown only for a report that is already saved, when filter
            // descriptions are switched on in setup and the description is not blank.
            if (!pageInfo.ReportObjectFactory.Active.IsNew && pageInfo.SetupData.General.IsShowFilterDescription &&
                !string.IsNullOrWhiteSpace(pageInfo.ReportObjectFactory.Active.FilterDescription))
                FilterHelpStandardBtn.Visible = true;
            // The first pane is hidden only in UserFriendly mode when AllowExecuteNewFilters is
            // off; in Design mode it is always visible.
            ReportFiltersSplitterStandard.Panes[0].Visible = pageInfo.FunctionMode != FunctionMode.UserFriendly || pageInfo.SetupData.General.AllowExecuteNewFilters;
            // A request item "reporttype" with value X produces the help key "tabXFilters";
            // without that item the generic "dialogFilters" key is used.
            if (HttpContext.Current.Items["reporttype"] != null)
            {
                this.AddHelpKey(string.Format("tab{0}Filters", HttpContext.Current.Items["reporttype"].ToString()));
            }
            else
            {
                this.AddHelpKey("dialogFilters");
            }
        }

        /// <summary>
        /// Write-only. The same PageInfo goes to DataFieldsCtrl and ReportFiltersEditCtrl, so all
        /// three controls work on one report state.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
                DataFieldsCtrl.PageInfo = value;
                ReportFiltersEditCtrl.PageInfo = value;
            }
        }

        private ListItem GetListItem(string langId, string engId)
        {
            return GetListItem(langId, engId, false);
        }

        /// <summary>
        /// The visible text is the localized HTML for langId, the submitted value is the fixed
        /// engId, and the localized tooltip becomes the Title attribute.
        /// </summary>
        private ListItem GetListItem(string langId, string engId, bool setSelected)
        {
            LanguageInfo info = pageInfo.LanguageDict.GetInfo(langId);
            return new ListItem(info.Html, engId) { Attributes = { ["Title"] = info.Tooltip }, Selected = setSelected };
        }

        /// <summary>
        /// The option values "and" and "or" stay constant whatever the display language, so client
        /// code can compare against them.
        /// </summary>
        private void SetupStandardAndOrDD()
        {
            ReportFiltersAndOrSelect.Items.Add(GetListItem("ReportFiltersAndWithNext", "and"));
            ReportFiltersAndOrSelect.Items.Add(GetListItem("ReportFiltersOrWithNext", "or"));
        }

        /// <summary>
        /// Defines the grid columns first and then adds one row per filter; the cell keys "name"
        /// and "title" set here are the ones GetCell looks up later.
        /// </summary>
        private void LoadData()
        {
            // Columns appear in the order they are added: radio button, filter-by name, title box,
            // formula button, and/or, check box, blank.
            FiltersStandardGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.WebReportsRadioButton; // radio button
            HtmTableColumn filterByColumn = FiltersStandardGrid.Columns.AddNewColumn(2);
            filterByColumn.Id = "ReportFiltersFilterBy";
            filterByColumn.Key = "name";
            filterByColumn.Resizable = true;
            filterByColumn.Draggable = true;
			HtmTableColumn titleColumn = FiltersStandardGrid.Columns.AddNewColumn(1);
            titleColumn.Id = "ReportFiltersTitle";
            titleColumn.Key = "title";
            titleColumn.Template.TemplateType = HtmlTableColumnTemplateType.TextBox;
            titleColumn.Resizable = true;
            // The formula column's button reuses the "formula" key, so a click can be matched to
            // this column.
            HtmTableColumn formulaColumn = FiltersStandardGrid.Columns.AddNewColumn(20);
            formulaColumn.Key = "formula";
            formulaColumn.Template.Button.ImageName = "Formula.png";
            formulaColumn.Template.TemplateType = HtmlTableColumnTemplateType.ImageButton;
            formulaColumn.Template.Button.Id = "ReportFilterEditFormulaButton";
            formulaColumn.Template.Button.Key = "formula";
            FiltersStandardGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.AndOr;
            FiltersStandardGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.CheckBox;
            FiltersStandardGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Blank;

            // a chained report (the schedule wizard's, whose filters tab hides this tab) has no filters of its own
            if (pageInfo.ReportObjectFactory.Active?.ReportType != wrReportType.Pivot && pageInfo.ReportObjectFactory.Active?.ReportType != wrReportType.Chained)
            {
                // ExpressView reports keep their filters and entities on the ExpressView object
                // itself; every other type reads them from pageInfo.Report.
                ReportFilterCollection filters = pageInfo.ReportObjectFactory.Active?.ReportType == wrReportType.ExpressView ? ((WebReports.Api.ExpressView.ExpressView)pageInfo.ReportObjectFactory.Active).AdvancedFilters : pageInfo.Report.Filters;
                ReportEntityCollection entities = pageInfo.ReportObjectFactory.Active?.ReportType == wrReportType.ExpressView ? ((WebReports.Api.ExpressView.ExpressView)pageInfo.ReportObjectFactory.Active).Entities : pageInfo.Report.Entities;
                // AddRange works on the collection just read, so the new filters are added to the
                // report's own filter list as well as to the grid.
                if (jsApiNewFilters != null) { filters.AddRange(jsApiNewFilters.Save(pageInfo)); }

                // An index loop is used because filterIdx is the filter's position in the full
                // collection, skipped prompting filters included. That position is what goes into
                // data-filteridx.
                for (int filterIdx = 0; filterIdx < filters.Count; filterIdx++)
                {
                    var filter = filters[filterIdx];
                    var isPromptingFilter = jsApiPromptingFilterValues != null && jsApiPromptingFilterValues.IsJsApiPromptingFilter(filter);
                    // A skipped filter still uses up its index, so the next row's data-filteridx
                    // keeps its true collection position.
                    if (isPromptingFilter) { continue; }

                    HtmTableRow filterById = FiltersStandardGrid.Rows.AddNewRow();
                    // Filter text and title are attribute-encoded because they end up inside HTML
                    // that the grid renders.
                    filterById.Cells.GetCell("name").Text = HttpUtility.HtmlAttributeEncode(filter.FilterText);
                    filterById.Cells.GetCell("title").Value = HttpUtility.HtmlAttributeEncode(filter.Title);
                    var IsFormula = filter.IsFormula;

                    // In UserFriendly mode, a prompting formula filter is shown with its @name@
                    // parameter tokens replaced by the current parameter values.
                    if (pageInfo.FunctionMode == FunctionMode.UserFriendly && filter.IsFormula && filter.Prompt)
                    {
                        // The lookarounds match without consuming the @ signs. In "@A@ and @B@"
                        // the matches are "A", " and " and "B", so text between two tokens is also
                        // looked up as a parameter name.
                        MatchCollection mc = new Regex("(?<=@)[^@]+(?=@)").Matches(filter.FilterText);
                        string filterFormula = filter.FilterText;
                        foreach (var match in mc)
                        {
                            var param = pageInfo.SetupData.Parameters.GetParameter(match.ToString(), true);
                            // Only names that resolve to a parameter that is not hidden get
                            // substituted; any other match leaves the text unchanged.
                            if (param != null && !param.IsHidden)
                            {
                                var matchString = "@" + match.ToString() + "@";
                                // A prompted parameter contributes its display value; any other
                                // parameter contributes its stored value.
                                var value = param.Prompt ? param.DisplayValue : param.Value;
                                // String and date values are wrapped in single quotes. A string
                                // parameter Region with value East turns "x = @Region@" into "x =
                                // 'East'".
                                if (param.DataType == DataType.String || param.DataType == DataType.Date) // String Or Date
                                    value = "'" + value + "'";
                                // String.Replace swaps every occurrence, so a token used twice is
                                // substituted in both places.
                                filterFormula = filterFormula.Replace(matchString, value);
                            }
                        }
                        filterById.Cells.GetCell("name").Text = HttpUtility.HtmlAttributeEncode(filterFormula);
                        filterById.Attributes["data-name"] = HttpUtility.HtmlAttributeEncode(filterFormula);
                    }
                    else
                    {
                        filterById.Attributes["data-name"] = HttpUtility.HtmlAttributeEncode(filter.FilterText);
                    }

                    // In UserFriendly mode, rows for non-prompting filters are hidden; in Design
                    // mode every row is shown.
                    filterById.Hidden = pageInfo.FunctionMode == FunctionMode.UserFriendly && !filter.Prompt;
                    filterById.Attributes["data-isvisible"] = filterById.Hidden ? "false" : "true";
                    filterById.Attributes["data-title"] = HttpUtility.HtmlAttributeEncode(filter.Title);
                    filterById.Attributes["data-operator"] = ClientHelper.FilterOperatorToString(filter.Operator);
                    filterById.Attributes["data-andor"] = filter.AndOrValue;
                    // The booleans are lowercased, giving "true" or "false" as the client reads
                    // them.
                    filterById.Attributes["data-isformula"] = IsFormula ? true.ToString().ToLowerInvariant() : false.ToString().ToLowerInvariant();
                    filterById.Attributes["data-prompt"] = filter.Prompt ? true.ToString().ToLowerInvariant() : false.ToString().ToLowerInvariant();
                    // In UserFriendly mode the value is formatted for execution; in Design mode it
                    // is formatted for design.
                    filterById.Attributes["data-value"] = pageInfo.FunctionMode == FunctionMode.UserFriendly ? HttpUtility.HtmlAttributeEncode(filter.FilterGridValue(DataValue.ValueType.Execute)) : HttpUtility.HtmlAttributeEncode(filter.FilterGridValue(DataValue.ValueType.Design));
                    // This default is always overwritten at the end of the loop body, once the
                    // column data is available.
                    filterById.Attributes["data-usecomparevalue"] = "false";
                    // data-filteridx is written only in UserFriendly mode.
                    if (pageInfo.FunctionMode == FunctionMode.UserFriendly) { filterById.Attributes["data-filteridx"] = filterIdx.ToString(); }
                    filterById.Attributes["data-group"] = filter.GroupWithNext ? "true" : "false";
                    filterById.Attributes["data-groupstart"] = filter.GroupStartCnt.ToString();
                    filterById.Attributes["data-groupend"] = filter.GroupEndCnt.ToString();
                    // The entity column is found by the filter text. Only its length, data type
                    // and compare-column properties are read, and only for non-formula filters.
                    var firstCol = entities.EntityColumns.GetColumn(filter.FilterText, entities);
                    // A formula row takes the formula's data type and reports 0 for every length,
                    // because there is no single column to measure.
                    filterById.Attributes["data-datatype"] = IsFormula ? filter.GetFormulaDataType().ToString() : firstCol.FormatDataType.ToString();
                    filterById.Attributes["data-datalen"] = IsFormula ? "0" : firstCol.DataLength.ToString();
                    filterById.Attributes["data-integerlen"] = IsFormula ? "0" : firstCol.IntegerLength.ToString();
                    filterById.Attributes["data-decimallen"] = IsFormula ? "0" : firstCol.DecimalLength.ToString();
                    Entity entityToCheck = null;
                    // The entity used for the dropdown check is the one named first in the
                    // filter's EntityNames, and only when the filter has at least one entity.
                    if (filter.Entities.Count > 0) { entityToCheck = entities.GetEntity(filter.EntityNames[0]); }
                    bool filterCanTranslateFormulaToSql = filter.Entities.Count > 0 ? filter.CanTranslateFormulaToSql() : false;
                    // bool.ToString here yields "True" or "False" with a capital first letter,
                    // unlike the lowercased attributes above. A formula shows a dropdown only if
                    // it has entities and can be translated to SQL.
                    filterById.Attributes["data-showdropdown"] = IsFormula ? filterCanTranslateFormulaToSql.ToString() : entityToCheck.CanFilterDropdown.ToString();
                    // Formulas always use a compare value; a column filter uses one only when its
                    // column names a FilterCompareColumnName.
                    filterById.Attributes["data-usecomparevalue"] = IsFormula ? true.ToString() : !string.IsNullOrEmpty(firstCol.FilterCompareColumnName) ? "true" : "false";
                }
            }
        }

        /// <summary>
        /// Resolves the data object for the target filter's column, adds constraints from the other
        /// filters, applies the client's parameter values, runs the dropdown query, and returns
        /// distinct values with localized titles for boolean columns.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValues(ClientFilterValueList filterValueList, ClientFilterValue targetFilter, string filterValue, ClientParameterValueList parameters, wrReportFilterSearchMode searchMode, DropDownValueSearchDirection ddOptionSearchDirection, bool onlyUsePromptingFiltersForDependency = false, ClientJsApiExecuteReportFiltersList jsApiNewFilters = null)
        {
            // The session PageInfo is shared, so the report loads below replace whatever report
            // the session currently has active.
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

			// Query data for the filter target column to get the dropdown values
            int dataType = targetFilter.DataType;
            string objectName = targetFilter.Name;

            // If this target filter is a formula, than we cannot do a dropdown 
            if (targetFilter.DataType == (int)wrDataType.Boolean && targetFilter.IsFormula && !targetFilter.CanTranslateFormulaToSql)
            {
                // Such a boolean formula cannot be queried, so a fixed pair is returned: "0"
                // titled False and "1" titled True.
                return new ReportFilterCollection.EditCtrlDropDownReturnValue(new List<ReportFilterCollection.EditCtrlValue>
                {
                    new ReportFilterCollection.EditCtrlValue { Value = "0", Title = LanguageDictionary.GetLanguageInfo("False").Html },
                    new ReportFilterCollection.EditCtrlValue { Value = "1", Title = LanguageDictionary.GetLanguageInfo("True").Html }
                }, false);
            }

            DataObjectBase dataObject;
            // When the first listed report has a name and the target name is not a setup entity,
            // every listed report is loaded into memory before the first report is loaded again
            // below.
            if (!string.IsNullOrWhiteSpace(filterValueList.Reports[0].Name) && pageInfo.SetupData.Entities.GetEntity(objectName) == null)
            {
				// Make sure all of the reports in the list are in memory
                foreach (ClientFilterValueReport filterReport in filterValueList.Reports)
                {
                    pageInfo.ReportObjectFactory.LoadFromRepository(filterReport.Name);
                }
            }

            // With no report name, the target name is looked up directly as a setup entity, and no
            // other filters constrain the query.
            if (string.IsNullOrWhiteSpace(filterValueList.Reports[0].Name)) // Use base entity of dropdown filter
            {
                Entity entity = pageInfo.SetupData.Entities.GetEntity(objectName);
                dataObject = DataObjectBase.GetDataObject(pageInfo, entity, false);
            }
            else // Use the Report that is defined in the ClientFilterValueReport
            {
                // Serialized report data from the client takes priority; without it, the report is
                // loaded from the repository with its UDF data.
                if (string.IsNullOrWhiteSpace(filterValueList.Reports[0].Data))
                {
                    pageInfo.ReportObjectFactory.LoadFromRepository(filterValueList.Reports[0].Name, filterValueList.Reports[0].UdfData);
                }
                else
                {
                    pageInfo.ReportObjectFactory.LoadFromData(filterValueList.Reports[0].Data);
                }

                // The entity comes from the first filter whose FilterText equals the target name,
                // taking that filter's first entity.
                Entity entity = null;
                if (jsApiNewFilters != null) { pageInfo.Report.Filters.AddRange(jsApiNewFilters.Save(pageInfo)); }

                foreach (var filter in pageInfo.Report.Filters)
                {
                    if (objectName == filter.FilterText)
                    {
                        entity = filter.Entities[0];
                        break;
                    }
                }
                dataObject = DataObjectBase.GetDataObject(pageInfo, entity, false);

                // Flagging Data API to know this is returning data from filter entity.
                dataObject.IsFilterDropdownObject = entity.HasFilterData;

                // Each ReportFilterIndex contributes at most one filter, even if several filters
                // or client values point to it.
                var addedIndexes = new HashSet<int>();
                foreach (var filter in pageInfo.Report.Filters)
                {
                    // Optionally we only add prompting filters for dependency dropdown
                    if (!onlyUsePromptingFiltersForDependency && targetFilter.Id != filter.Id && !filter.Prompt && !addedIndexes.Contains(filter.ReportFilterIndex))
                    {
                        // Unless only prompting filters are wanted, every non-prompting filter
                        // other than the target is copied unchanged as a query constraint.
                        addedIndexes.Add(filter.ReportFilterIndex);
                        dataObject.Filters.Add(new Filter(pageInfo, filter));
                        continue;
                    }
                    
                    // Prompting filters, and all filters when onlyUsePromptingFiltersForDependency
                    // is set, take their current values from the client instead.
                    foreach (var clientFilterValue in filterValueList.Values)
                    {
                        // For the operators "oo" and "noo", an empty value list gets one empty
                        // string, so the copied filter carries at least one value.
                        if (clientFilterValue.Operator == "oo" || clientFilterValue.Operator == "noo")
                        {
                            if (clientFilterValue.Values.Count == 0)
                            {
                                clientFilterValue.Values.Add("");
                            }
                        }

                        // Only filters placed before the target count. With the target at index 3,
                        // a filter at index 1 qualifies and one at index 4 does not; a target
                        // index of -1 turns this off.
                        var preceedingFilterValuesExist = targetFilter.ReportFilterIndex != -1 &&
                                                          clientFilterValue.ReportFilterIndex == filter.ReportFilterIndex &&
                                                          filter.ReportFilterIndex < targetFilter.ReportFilterIndex;

                        // A client value applies only if it names this filter, lists the currently
                        // loaded report, and belongs to an earlier filter.
                        if (clientFilterValue.Name == filter.FilterText &&
                            clientFilterValue.Reports.Exists(report => report.Name == pageInfo.Report.Name) && preceedingFilterValuesExist)
                        {
                            if (addedIndexes.Contains(filter.ReportFilterIndex))
                            {
                                break;
                            }
                            // The copy keeps the filter definition but takes the client's operator
                            // and values. Each UI string is converted through DataValue.SetUIValue
                            // before it is added.
                            Filter newFilter = new Filter(pageInfo, filter);
                            newFilter.Operator = ClientHelper.StringToFilterOperator(clientFilterValue.Operator);
                            newFilter.DataValues.Clear();
                            var dataValue = new DataValue(pageInfo, filter);
                            foreach (var v in clientFilterValue.Values)
                            {
                                dataValue.SetUIValue(v);
                                newFilter.AddValue(dataValue.Value);
                            }
                            dataObject.Filters.Add(newFilter);
                            addedIndexes.Add(filter.ReportFilterIndex);
                            break;
                        }
                    }
                }
            }
           
            // Then we need to evaluate if any prompted params exist
            // We have most recent prompting filter values on the client, we should send those
            // down and set the corresponding filter's prompting values before running the dropdown data.
            if (parameters != null)
            {
                // CreateExecParameters runs before SetFromCollection, so the client values go into
                // a fresh execution parameter set.
                pageInfo.Report.CreateExecParameters();
                pageInfo.Report.ExecParameters.SetFromCollection(parameters.Save(pageInfo));
            }

            // Now execute the dropdown filter query
            DataTable dropdownData;

            // With remote data-source access, the query goes through ReportScheduler, and the
            // collected filters and search direction are passed explicitly; searchMode is used
            // only on the local path.
            dropdownData = pageInfo.IsAccessDataSourcesRemotely ? 
                new ReportScheduler(pageInfo).GetFilterDropdownData(objectName, filterValue, dataType, dataObject.Filters, ddOptionSearchDirection) : 
                dataObject.GetDropdownData(objectName, filterValue, dataType, ddOptionSearchDirection, searchMode);
            
            // Values are de-duplicated on the string form of the first column, so rows "A", "A",
            // "B" produce two entries.
            var distinctValues = new HashSet<string>();
            var dropdownValues = new List<ReportFilterCollection.EditCtrlValue>();
            foreach (DataRow row in dropdownData.Rows)
            {
                if (!distinctValues.Contains(row[0].ToString()))
                {
                    distinctValues.Add(row[0].ToString());
                    ReportFilterCollection.EditCtrlValue val = new ReportFilterCollection.EditCtrlValue();
                    val.Value = row[0].ToString();
                    val.Title = row[0].ToString();

                    // Boolean
                    if (targetFilter.DataType == (int)wrDataType.Boolean)
                    {
                        // "0" and "false" in any letter case get the False label; any other value,
                        // "1" or an empty string for example, gets True.
                        val.Title = val.Value == "0" || val.Value.Equals("false", StringComparison.CurrentCultureIgnoreCase) ?
                            LanguageDictionary.GetLanguageInfo("False").Html :
                            LanguageDictionary.GetLanguageInfo("True").Html;
                    }
                    dropdownValues.Add(val);
                }
            }

            distinctValues.Clear();

            // Paging counts as possible only when all four setup parameter names are non-empty.
            bool? ddCanPage = new bool?(!string.IsNullOrEmpty(pageInfo.SetupData.General.CallTypeParamName) &&
                !string.IsNullOrEmpty(pageInfo.SetupData.General.ColumnParamName) &&
                !string.IsNullOrEmpty(pageInfo.SetupData.General.SortParamName) &&
                !string.IsNullOrEmpty(pageInfo.SetupData.General.FilterParamName));

            // The paging flag is sent only for data objects of type "procedure"; for every other
            // type it is null.
            return new ReportFilterCollection.EditCtrlDropDownReturnValue(dropdownValues, dataObject.ObjectType == "procedure" ? ddCanPage : (bool?)null);
        }

        /// <summary>
        /// Loads the report from client-serialized data, sets the function mode, applies
        /// parameters, and hands the lookup to ReportFilterCollection.GetDropdownValues.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValuesFromReport(string filterDelimitedString, string dataTypeDelimitedString, int dropdownIdx, string editValue, string reportData, ClientParameterValueList parameters, bool isExecute, wrReportFilterSearchMode searchMode = wrReportFilterSearchMode.MinValue, DropDownValueSearchDirection ddOptionSearchDirection = DropDownValueSearchDirection.Ascending)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // isExecute selects UserFriendly mode; otherwise the session switches to Design mode,
            // which stays in effect for later calls.
            pageInfo.FunctionMode = isExecute ? FunctionMode.UserFriendly : FunctionMode.Design;
            pageInfo.ReportObjectFactory.LoadFromData(reportData);
            if (parameters != null)
            {
                pageInfo.Report.CreateExecParameters();
                pageInfo.Report.ExecParameters.SetFromCollection(parameters.Save(pageInfo));
            }

            return ReportFilterCollection.GetDropdownValues(pageInfo, filterDelimitedString, dataTypeDelimitedString, dropdownIdx, editValue, ddOptionSearchDirection, false, searchMode);
        }

        /// <summary>
        /// Writes the client's category state into the session report and validates it, so the
        /// dropdown query runs against the grid's current unsaved layout.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValuesFromGrid(string filterDelimitedString, string dataTypeDelimitedString, int dropdownIdx, string editValue, ClientReportCategories clientCategories, ClientParameterValueList parameters, bool isExecute, wrReportFilterSearchMode searchMode, DropDownValueSearchDirection ddOptionSearchDirection)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            clientCategories.Save(pageInfo);
            pageInfo.Report.Validate(true);
            if (parameters != null)
            {
                pageInfo.Report.CreateExecParameters();
                pageInfo.Report.ExecParameters.SetFromCollection(parameters.Save(pageInfo));
            }

            return ReportFilterCollection.GetDropdownValues(pageInfo, filterDelimitedString, dataTypeDelimitedString, dropdownIdx, editValue, ddOptionSearchDirection, false, searchMode);
        }

        /// <summary>
        /// Rebuilds the ExpressView from client state and converts it to an advanced report. That
        /// report is serialized and passed to GetDropdownValuesFromReport, which loads it back into
        /// the session.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValuesFromExpressView(string filterDelimitedString, string dataTypeDelimitedString, int dropdownIdx, string editValue, ClientExpressView clientExpressView, ClientParameterValueList parameters, bool isExecute, wrReportFilterSearchMode searchMode, DropDownValueSearchDirection ddOptionSearchDirection)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            WebReports.Api.ExpressView.ExpressView expressView = new WebReports.Api.ExpressView.ExpressView(pageInfo);
            clientExpressView.Save(pageInfo, expressView);

            Report advancedReport = ExpressViewConverter.ConvertToAdvancedReport(pageInfo, expressView, new ExpressViewConverterOptions { IncludeAllAggTypes = true, IncludePageHeader = false, IncludeTotalsText = false, FlattenGroups = false, IncludeColumnHeaderText = false, PadSectionsWithBlankRows = false, UseGroupColors = false });
            return GetDropdownValuesFromReport(filterDelimitedString, dataTypeDelimitedString, dropdownIdx, editValue, advancedReport.GetClientSideData(), parameters, isExecute, searchMode, ddOptionSearchDirection);
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValuesFromDashboard(string filterDelimitedString, string dataTypeDelimitedString, int dropdownIdx, string editValue, ClientDashboardReport clientDashboard, ClientParameterValueList parameters, bool isExecute, wrReportFilterSearchMode searchMode, DropDownValueSearchDirection ddOptionSearchDirection)
        {
            // Before the lookup, reloads the custom SQL reports that the client lists by item id,
            // using the first layout item with each id.
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            DashboardReport report = clientDashboard.Save(pageInfo);
            if (clientDashboard.CustomSQLReportsToLoad != null)
            {
                foreach (int reportId in clientDashboard.CustomSQLReportsToLoad)
                {
                    foreach (DashboardAdvancedReportItem item in report.Layout.AdvancedReportItems)
                    {
                        if (item.Id == reportId)
                        {
                            pageInfo.ReportObjectFactory.LoadFromRepository(item.Report, item.UdfData);
                            break;
                        }
                    }
                }
            }

            // Refresh the report level parameters report
            if (clientDashboard.ReportLevelParametersReportToLoad != -1)
            {
                // Also reloads the report that holds report-level parameters, unless the client
                // sent -1.
                foreach (DashboardAdvancedReportItem item in report.Layout.AdvancedReportItems)
                {
                    if (item.Id == clientDashboard.ReportLevelParametersReportToLoad)
                    {
                        pageInfo.ReportObjectFactory.LoadFromRepository(item.Report, item.UdfData);
                        break;
                    }
                }
            }

            return ReportFilterCollection.GetDropdownValues(pageInfo, filterDelimitedString, dataTypeDelimitedString, dropdownIdx, editValue, ddOptionSearchDirection, false, searchMode);
        }
        
        /// <summary>
        /// Splits the delimited filter names on "|^|" and collects their metadata, dropping null
        /// results. Default values that start with "=" are evaluated into concrete values.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static DashboardInteractiveFilterInfo GetFilterMetaFromDashboard(string filterDelimitedString, int filterDataType, List<string> defaultFilterValues)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // A null list is treated as empty, so the result always has a DefaultValues array.
            if (defaultFilterValues == null)
            {
                defaultFilterValues = new List<string>();
            }
            List<string> metaData = new List<string>();
            if (!string.IsNullOrEmpty(filterDelimitedString))
            {
                foreach (string s in Utilities.SplitString(filterDelimitedString, "|^|"))
                {
                    string meta = HtmlViewer.GetMeta(s);
                    if (meta != null)
                    {
                        metaData.Add(meta);
                    }
                }
            }

            // For functions of any nature, we try to get the value and return that so the filter set etc works
            for (int i = 0; i < defaultFilterValues.Count; i++)
            {
                // Only values beginning with "=" are evaluated; all others are returned unchanged
                // and in place.
                if (defaultFilterValues[i].StartsWith("="))
                {
                    // Do the evaluation
                    switch (filterDataType)
                    {
                        // Codes 1, 8 and 9 go to the date evaluator, 2 to the integer one, 5, 6
                        // and 11 to the double one, and 0 to the string one.
                        case 1:
                        case 8:
                        case 9:
                            defaultFilterValues[i] = EditCtrl.GetDateFunctionValue(defaultFilterValues[i]);
                            break;
                        case 2:
                            defaultFilterValues[i] = EditCtrl.GetIntegerFunctionValue(defaultFilterValues[i]).ToString();
                            break;
                        case 5:
                        case 6:
                        case 11:
                            defaultFilterValues[i] = EditCtrl.GetDoubleFunctionValue(defaultFilterValues[i]).ToString();
                            break;
                        case 0:
                            defaultFilterValues[i] = EditCtrl.GetStringFunctionValue(defaultFilterValues[i]).ToString();
                            break;
                        default:
                            // An unlisted code throws only when at least one default value starts
                            // with "="; otherwise the code is never checked.
                            throw new Exception("Unhandled filter data type: " + filterDataType);
                    }
                }
            }

            return new DashboardInteractiveFilterInfo { MetaData = metaData.ToArray(), DefaultValues = defaultFilterValues.ToArray() };
        }
        
        /// <summary>
        /// Parses filterText as a filter and reports its formula data type and whether it can be
        /// translated to SQL.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static FormulaFilterInfo GetFormulaFilterInfo(string filterText, string reportData)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            // With a null reportData, the filter is built against the report already active in the
            // session.
            if (reportData != null)
            {
                // We need to load the report from client data
                pageInfo.ReportObjectFactory.LoadFromData(reportData);
            }

            Filter filter = new Filter(pageInfo, filterText);
            if (filter.Formula.HasSyntaxError)
                return new FormulaFilterInfo(0, false);
            return new FormulaFilterInfo(filter.GetFormulaDataType(), filter.CanTranslateFormulaToSql());
        }
    }
}
