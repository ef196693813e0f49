/*
 * Serves the group-filter tab of the report filter dialog and answers client requests for filter
 * dropdown values. On page load it builds the group-filter grid from the report's group filters,
 * fills the minimum/maximum dropdown with localized items, and picks a help key from the request's
 * report type. The Ajax entry points rebuild the report in the session page state from serialized
 * report data, from grid categories, or from an Express View converted to an advanced report. Each
 * then applies any execution parameters and queries the distinct values of one filter. The shared
 * private GetDropdownValues keeps only the filters before the one being dropped down, and
 * GetDropdownSql reuses it to collect the generated SQL instead of the data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;
using WebReports.Ajax;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public class ReportFiltersGroupTabCtrl : System.Web.UI.UserControl
    {
        #region controls
        protected HtmlGenericControl MainDivGroupTab;
        protected HtmlGenericControl ReportFiltersSelectFiltersLbl;
        protected SplitterCtrl ReportFiltersSplitterGroup;
        protected DataFieldsCtrl DataFieldsGroupCtrl;
        protected ImageBtn AddBtn;
        protected HtmlImage FilterHelpGroupBtn;
        protected GridCtrl FiltersGroupGrid;
        protected HtmlGenericControl FiltersGroupEditArea;
        protected HtmlSelect MinMaxDD;
        protected HtmlGenericControl ReportFiltersForeachLabel;
        protected HtmlGenericControl FiltersGroupDataField;
        protected HtmlGenericControl GroupDDDiv;
        protected HtmlGenericControl ReportFiltersSummaryLabel;
        protected HtmlGenericControl FilterFormula;
        #endregion

        /// <summary>
        /// Must be set before page load, because Page_Load and LoadData read pageInfo without a
        /// null check; the data fields control gets the same instance.
        /// </summary>
        public PageInfo PageInfo { set { pageInfo = value; DataFieldsGroupCtrl.PageInfo = value; } }
        #region events
        protected void Page_Load(object sender, System.EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "EditCtrl", "ExpressView", "ReportFiltersEditCtrl", "ReportFiltersStandardTabCtrl", "ReportFiltersBetweenEditCtrl", "ReportFiltersNormalEditCtrl", "ReportFiltersOneOfEditCtrl", "ReportCategoriesCtrl", "DashboardReport" }, false);

            LoadData();
            SetupGroupMinMaxDD();
            // The group dropdown is built as finished HTML from the page state and its report, and
            // is placed straight into the div.
            GroupDDDiv.InnerHtml = DesignGroupCtrlDDHtml.GetData(pageInfo, pageInfo.Report);

            FiltersGroupEditArea.Style["display"] = "none";
            DataFieldsGroupCtrl.UiWindow = Callbacks.wrUiWindow.Filters;
            // The filter help button is turned on only for a report that is not new, when setup
            // enables filter descriptions and the report has a non-blank description; otherwise it
            // keeps its markup visibility.
            if (!pageInfo.ReportObjectFactory.Active.IsNew && pageInfo.SetupData.General.IsShowFilterDescription
                && !string.IsNullOrWhiteSpace(pageInfo.ReportObjectFactory.Active.FilterDescription))
            {
                FilterHelpGroupBtn.Visible = true;
            }
            // The first splitter pane is hidden only in Execute mode when setup does not allow new
            // filters at execution; it stays visible in Design and every other mode.
            ReportFiltersSplitterGroup.Panes[0].Visible = (pageInfo.FunctionMode != FunctionMode.Execute || pageInfo.SetupData.General.AllowExecuteNewFilters);
            // The help key follows a report type stored in the request's Items, so a value of
            // Chart would give tabChartFilters; without one, the general dialog key is used.
            if (System.Web.HttpContext.Current.Items["reporttype"] != null)
            {
                this.AddHelpKey(string.Format("tab{0}Filters", System.Web.HttpContext.Current.Items["reporttype"].ToString()));
            }
            else
            {
                this.AddHelpKey("dialogFilters");
            }

        }
        #endregion
        #region private properties
        PageInfo pageInfo;
        #endregion
        #region private methods

        /// <summary>
        /// Shorthand for an item that is not selected.
        /// </summary>
        private ListItem GetListItem(string langId, string engId)
        {
            return GetListItem(langId, engId, false);
        }
        /// <summary>
        /// Builds an option whose text is the localized HTML for langId, whose value is the fixed
        /// key engId, and whose Title attribute carries the localized tooltip.
        /// </summary>
        private ListItem GetListItem(string langId, string engId, bool setSelected)
        {
            LanguageInfo li = pageInfo.LanguageDict.GetInfo(langId, false);
            return new ListItem(li.Html, engId) { Attributes = { ["Title"] = li.Tooltip }, Selected = setSelected };
        }

        /// <summary>
        /// The option values stay min and max whatever the display language; only the text and
        /// tooltips are localized.
        /// </summary>
        public void SetupGroupMinMaxDD()
        {
            MinMaxDD.Items.Add(GetListItem("Minimum", "min"));
            MinMaxDD.Items.Add(GetListItem("Maximum", "max"));
        }

        private void LoadData()
        {
            //Adding two <td> to make room for the dummy <td>  and the dummy <th> send by _loadThFilters in table.js.
            FiltersGroupGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.DummyTh;
            // This is the only column given an id and key. Rows fill it through GetCell with the
            // same "name" key, so the two must stay in step; the index comes from the FilterBy
            // table location.
            HtmTableColumn col3 = FiltersGroupGrid.Columns.AddNewColumn((int)ReportFiltersTableLocation.FilterBy);
            col3.Id = "ReportFiltersFilterBy";
            col3.Key = "name";
            col3.Resizable = true;
            col3.Draggable = true;
            FiltersGroupGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.DummyTd;
            FiltersGroupGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Banner;
            FiltersGroupGrid.Columns.AddNewColumn().Template.TemplateType = HtmlTableColumnTemplateType.Buttons;

            //Populate the rows
            ReportObject activeReport = pageInfo.ReportObjectFactory.Active;
            // Group filters are listed when there is no active report object or its type is
            // anything but DynamicGrid. For a DynamicGrid the grid keeps its columns but gets no
            // rows.
            if (activeReport == null || activeReport.ReportType != wrReportType.DynamicGrid)
            {
                foreach (GroupFilter filter in pageInfo.Report.GroupFilters)
                {
                    // Each row carries the filter's name, group, operator text and
                    // ignore-other-groups flag as data- attributes; the flag is written as the
                    // lowercase strings "true" or "false".
                    HtmTableRow tableRow = FiltersGroupGrid.Rows.AddNewRow();
                    tableRow.Cells.GetCell("name").Text = filter.Name;
                    tableRow.Attributes["data-name"] = filter.Name;
                    tableRow.Attributes["data-groupname"] = filter.GroupName;
                    tableRow.Attributes["data-operator"] = filter.OperatorText;
                    tableRow.Attributes["data-ignoreothergroups"] = filter.IgnoreOtherGroups ? "true" : "false";
                }
            }
        }

        #endregion

        #region ajax
        /// <summary>
        /// Returns the distinct values of the filter named filterName. With a blank report name,
        /// the filter name is resolved directly as a setup entity. Otherwise a report is loaded so
        /// the filter's entity can be found and the filters that narrow the query can be rebuilt.
        /// Only Reports[0] of the client list is read.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.WriteAccess)]
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValues(ClientFilterValueList filterValueList, string filterName, int filterDataType, string filterValue, ClientParameterValueList parameters, DropDownValueSearchDirection ddOptionSearchDirection)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            // When execution parameters arrive, the report is first loaded from the client's data
            // so the parameters can be attached to it.
            if (parameters != null)
            {
                pageInfo.ReportObjectFactory.LoadFromData(filterValueList.Reports[0].Data);
                pageInfo.Report.CreateExecParameters();
                pageInfo.Report.ExecParameters.SetFromCollection(parameters.Save(pageInfo), true);
            }

            DataObjectBase dataObject;
            if (string.IsNullOrWhiteSpace(filterValueList.Reports[0].Name))
            {
                Entity ent = pageInfo.SetupData.Entities.GetEntity(filterName, false, true);
                dataObject = Api.Data.DataObjectBase.GetDataObject(pageInfo, ent, false, true);
            }
            else
            {
                //Need to load a report just to get the filter entity. This is not to clutter the
                //session with reports
                if (string.IsNullOrWhiteSpace(filterValueList.Reports[0].Data))
                {
                    // Without client data, the report is read from the repository by name together
                    // with its UDF data.
                    pageInfo.ReportObjectFactory.LoadFromRepository(filterValueList.Reports[0].Name, filterValueList.Reports[0].UdfData, true);
                }
                else
                {
                    pageInfo.ReportObjectFactory.LoadFromData(filterValueList.Reports[0].Data);
                }

                // If no report filter's text equals filterName, ent stays null and is passed to
                // GetDataObject as is.
                Entity ent = null;
                ClientFilterValue currentFilter = null;

                //We need to find the entity related to the filter.
                foreach (Api.Reports.Filter filter in pageInfo.Report.Filters)
                {
                    if (filterName == filter.FilterText)
                    {
                        ent = filter.Entities[0];
                        break;
                    }
                }

                //Find the client side filter
                foreach (ClientFilterValue v in filterValueList.Values)
                {
                    // currentFilter stays null when no client value has this name; the rebuild
                    // loop below then never stops early on it.
                    if (filterName == v.Name)
                    {
                        currentFilter = v;
                        break;
                    }
                }

                dataObject = Api.Data.DataObjectBase.GetDataObject(pageInfo, ent, false, true);

                // A non-prompted filter other than the dropped one is copied unchanged. A prompted
                // filter, or the dropped filter itself, takes its operator and values from the
                // client value of the same name. Client values are scanned in order and the scan
                // stops at the dropped filter's own entry, so a filter is added only if its entry
                // comes earlier. For example, with client values A, B (dropped), C and both A and
                // C prompted, A is applied while B and C are left out.
                foreach (Api.Reports.Filter filter in pageInfo.Report.Filters)
                {
                    //Filters other than the current one that have no prompt are copied as they are.
                    if (filterName != filter.FilterText && !filter.Prompt)
                    {
                        dataObject.Filters.Add(new Api.Reports.Filter(pageInfo, filter));
                    }
                    else //add the matching ClientFilter data to the data object.
                    {
                        Api.Reports.Filter f = new Api.Reports.Filter(pageInfo, filter);
                        foreach (ClientFilterValue v in filterValueList.Values)
                        {
                            //Filter to be dropped down - so lets get out of here.
                            if (v == currentFilter)
                                break;

                            if (v.Name == filter.FilterText)
                            {
                                f.Operator = ClientHelper.StringToFilterOperator(v.Operator);
                                f.DataValues.Clear();
                                // One DataValue is reused to turn each UI string into its stored
                                // form before that form is added to f.
                                DataValue value = new DataValue(pageInfo, filter);
                                foreach (string val in v.Values)
                                {
                                    value.SetUIValue(val);
                                    f.AddValue(value.Value);
                                }
                                dataObject.Filters.Add(f);
                                break;
                            }
                        }
                    }
                }
            }
            // With remote data-source access the query goes through a ReportScheduler along with
            // the rebuilt filters; otherwise the data object runs it locally with the filters it
            // holds.
            DataTable resultTable = pageInfo.IsAccessDataSourcesRemotely ?
                new ReportScheduler(pageInfo, true).GetFilterDropdownData(filterName, filterValue, filterDataType, dataObject.Filters, ddOptionSearchDirection) :
                dataObject.GetDropdownData(filterName, filterValue, filterDataType, ddOptionSearchDirection);

            // Only the first column is read, and each value doubles as its own title. A repeated
            // value is dropped, so rows X, Y, X give the two items X and Y in that order.
            HashSet<String> seenValues = new HashSet<string>();

            List<ReportFilterCollection.EditCtrlValue> values = new List<ReportFilterCollection.EditCtrlValue>();

            foreach (DataRow row in resultTable.Rows)
            {
                if (!seenValues.Contains(row[0].ToString()))
                {
                    seenValues.Add(row[0].ToString());
                    values.Add(new ReportFilterCollection.EditCtrlValue() { Value = row[0].ToString(), Title = row[0].ToString() });
                }
            }
            seenValues.Clear();

            // True only when all four parameter names in setup are non-empty. It is returned only
            // for a procedure data object; any other object type returns null.
            bool? callTypeUsed = (!string.IsNullOrEmpty(pageInfo.SetupData.General.CallTypeParamName)
                && !string.IsNullOrEmpty(pageInfo.SetupData.General.ColumnParamName)
                    && !string.IsNullOrEmpty(pageInfo.SetupData.General.SortParamName)
                        && !string.IsNullOrEmpty(pageInfo.SetupData.General.FilterParamName));

            //Filter dropdowns uses procedures will set CallTypeUsed to true.
            return new ReportFilterCollection.EditCtrlDropDownReturnValue(values, dataObject.ObjectType == "procedure" ? callTypeUsed : new bool?());
        }

        /// <summary>
        /// Loads the report from the client's serialized data, in Execute mode when isExecute is
        /// set and Design mode otherwise, attaches any execution parameters, then hands off to the
        /// shared query.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.WriteAccess)]
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValuesFromReport(string filterDelimitedString, string dataTypeDelimitedString, int dropdownIdx, string editValue, string reportData, ClientParameterValueList parameters, bool isExecute, DropDownValueSearchDirection ddOptionSearchDirection)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            pageInfo.FunctionMode = (isExecute ? FunctionMode.Execute : FunctionMode.Design);
            pageInfo.ReportObjectFactory.LoadFromData(reportData);
            if (parameters != null)
            {
                pageInfo.Report.CreateExecParameters();
                pageInfo.Report.ExecParameters.SetFromCollection(parameters.Save(pageInfo), true);
			}
            return GetDropdownValues(pageInfo, filterDelimitedString, dataTypeDelimitedString, dropdownIdx, editValue, ddOptionSearchDirection);
        }

        /// <summary>
        /// Rebuilds the report from the grid categories sent by the client and validates it before
        /// querying. isExecute is not read here, so the page state keeps its current mode.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.WriteAccess)]
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValuesFromGrid(string filterDelimitedString, string dataTypeDelimitedString, int dropdownIdx, string editValue, ClientReportCategories clientCategories, ClientParameterValueList parameters, bool isExecute, DropDownValueSearchDirection ddOptionSearchDirection)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            clientCategories.Save(pageInfo);
            pageInfo.Report.Validate(true);

            if (parameters != null)
            {
                pageInfo.Report.CreateExecParameters();
                pageInfo.Report.ExecParameters.SetFromCollection(parameters.Save(pageInfo), true);
            }
            return GetDropdownValues(pageInfo, filterDelimitedString, dataTypeDelimitedString, dropdownIdx, editValue, ddOptionSearchDirection);
        }

        /// <summary>
        /// The Express View is saved into a new ExpressView object, converted to an advanced report
        /// with the options listed, and serialized back to client-side data, so it takes the same
        /// path as a report request.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.WriteAccess)]
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValuesFromExpressView(string filterDelimitedString, string dataTypeDelimitedString, int dropdownIdx, string editValue, ClientExpressView clientExpressView, ClientParameterValueList parameters, bool isExecute, DropDownValueSearchDirection ddOptionSearchDirection)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            Api.ExpressView.ExpressView expressView = new Api.ExpressView.ExpressView(pageInfo);
            clientExpressView.Save(pageInfo, expressView);
            Api.Reports.Report convertedReport = Api.ExpressView.ExpressViewConverter.ConvertToAdvancedReport(
                                                                pageInfo, 
                                                                expressView, 
                                                                new Api.ExpressView.ExpressViewConverterOptions()
                                                                {
                                                                    IncludeAllAggTypes = true,
                                                                    IncludePageHeader = false,
                                                                    IncludeTotalsText = false,
                                                                    FlattenGroups = false,
                                                                    IncludeColumnHeaderText = false,
                                                                    PadSectionsWithBlankRows = false,
                                                                    UseGroupColors = false
                                                                },
                                                                true);
            return GetDropdownValuesFromReport(filterDelimitedString, dataTypeDelimitedString, dropdownIdx, editValue, convertedReport.GetClientSideData(), parameters, isExecute, ddOptionSearchDirection);
        }

        /// <summary>
        /// Returns the SQL the dropdown query would run instead of its data. The shared method is
        /// called with sqlGenerationOnly set, and the statements arrive inside a
        /// WrAllSqlStatementsGeneratedException. If that exception is not thrown the result is an
        /// empty array; other exceptions pass through.
        /// </summary>
        public static string[] GetDropdownSql(PageInfo pageInfo, string filterDelimitedString, string dataTypeDelimitedString, int dropdownIdx, DropDownValueSearchDirection ddOptionSearchDirection)
        {
            try
            {
                GetDropdownValues(pageInfo, filterDelimitedString, dataTypeDelimitedString, dropdownIdx, "", ddOptionSearchDirection, true);
            }
            catch (WrAllSqlStatementsGeneratedException genException)
            {
                for (int i = 0; i < genException.SqlStatements.Length; i++)
                {
                    //Replace newlines with spaces, since the client-side does not display them correctly.
                    genException.SqlStatements[i] = genException.SqlStatements[i].Replace("\r\n", " ");
                }
                return genException.SqlStatements;
            }
            return new string[] { };
        }

        /// <summary>
        /// Queries the filter at dropdownIdx in the delimited filter chain. The chain is cut after
        /// that index and the dropped filter is removed, so only earlier filters narrow the values.
        /// For example, with filters A, B, C and dropdownIdx 1, B's values are listed under filter
        /// A alone. The dropped filter's field name, data type and first entity are read before it
        /// is removed.
        /// </summary>
        private static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValues(PageInfo pageInfo, string filterDelimitedString, string dataTypeDelimitedString, int dropdownIdx, string editValue, DropDownValueSearchDirection ddOptionSearchDirection, bool sqlGenerationOnly = false)
        {
            ReportFilterCollection filters = new ReportFilterCollection(pageInfo);
            filters.DelimitedString = filterDelimitedString;
            filters.DataTypeDelimitedString = dataTypeDelimitedString;

            //Only use the entities of the filter chain up to the dropdown
            Filter filterToDrop = filters[dropdownIdx];
            Entity ent = filterToDrop.Entities[0];
            filters.RemoveAllAfter(dropdownIdx);

            string fieldName = filterToDrop.FilterText;
            int dataType = filterToDrop.DataType;
            filters.Remove(filterToDrop);

            //Validate any guid filters to ensure proper filter parameter values.
            foreach (Filter filter in filters)
            {
                // A Guid filter without a like-type operator must hold values in the 8-4-4-4-12
                // hexadecimal form, in either case; empty values pass. The first bad value stops
                // the call with a user message that names it.
                if (filter.DataType == (int)wrDataType.Guid)
                {
                    foreach (DataValue dataVal in filter.DataValues)
                    {
                        if (!(filter.IsLikeOperatorType) && !string.IsNullOrEmpty(dataVal.Value) && !System.Text.RegularExpressions.Regex.IsMatch(dataVal.Value, @"^[0-9A-F]{8}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{12}$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                    throw new WrUserMessage("InvalidFilterGuidValueMsg", new string[] { dataVal.Value });
                }
			}
		}
            }

            DataTable resultTable;
            if (pageInfo.IsAccessDataSourcesRemotely)
            {
                resultTable = new ReportScheduler(pageInfo, true).GetFilterDropdownData(fieldName, editValue, dataType, filters, ddOptionSearchDirection);
            }
            else
            {
                // Locally, the dropped filter's first entity supplies the data object. That object
                // is flagged for SQL generation when asked and is given a copy of the remaining
                // filters before the query runs.
                DataObjectBase dataObject = Api.Data.DataObjectBase.GetDataObject(pageInfo, ent, false, true);
                dataObject.IsSqlGenerationOnly = sqlGenerationOnly;
                dataObject.Filters.Copy(filters);
                resultTable = dataObject.GetDropdownData(fieldName, editValue, dataType, ddOptionSearchDirection);
            }

            HashSet<String> seenValues = new HashSet<string>();

            List<ReportFilterCollection.EditCtrlValue> values = new List<ReportFilterCollection.EditCtrlValue>();

            // Rows are deduplicated on the first column, and the title from a value's first row is
            // kept. For example, rows (1, Red) and (1, Rouge) give one item 1 titled Red.
            foreach (DataRow row in resultTable.Rows)
            {
                var val = row[0].ToString();
                if (!seenValues.Contains(val))
                {
                    // A second column supplies the display title; a one-column table (the field's
                    // values alone) gives the value as its title.
                    var title = resultTable.Columns.Count > 1 ? row[1].ToString() : val;
                    seenValues.Add(val);
                    values.Add(new ReportFilterCollection.EditCtrlValue()
                    {
                        Value = val,
                        Title = title
                    });
                }
            }
            // Same rule as the public overload, except that the procedure check reads the entity's
            // object type rather than a data object's.
            bool? callTypeUsed = (!string.IsNullOrEmpty(pageInfo.SetupData.General.CallTypeParamName)
                && !string.IsNullOrEmpty(pageInfo.SetupData.General.ColumnParamName)
                    && !string.IsNullOrEmpty(pageInfo.SetupData.General.SortParamName)
                        && !string.IsNullOrEmpty(pageInfo.SetupData.General.FilterParamName));

            //Filter dropdowns uses procedures will set CallTypeUsed to true.
            return new ReportFilterCollection.EditCtrlDropDownReturnValue(values, ent.ObjectType == "procedure" ? callTypeUsed : new bool?());
        }

        #endregion
    }
}
