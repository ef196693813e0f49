using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NodaTime;
using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;
using WebReports.UI.Client;
using DataColumn = WebReports.Api.Common.DataColumn;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Hosts the parameter values grid and serves the ajax callbacks that look up a parameter's
    /// display title and load its dropdown choices from the parameter's configured source.
    /// </summary>
    public class ParameterValuesCtrl : UserControl
    {
        protected HtmlGenericControl MainDiv;
        protected GridCtrl ParameterValuesGrid;

        public PageInfo PageInfo { private get; set; }
        public string ClassName { private get; set; }

        /// <summary>
        /// Reduces payload from dropdown options query to the server when not yet needed
        /// </summary>
        public bool LoadDropDownData { private get; set; }

        /// <summary>
        /// Columns are rebuilt on every load, so PageInfo and ClassName must be set before this
        /// runs or the edit control gets a null PageInfo and the div keeps its default class.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new[] {"ParameterValuesCtrl", "EditCtrl", "NumericEditCtrl", "DateTimeEditCtrl"});
            if (!string.IsNullOrWhiteSpace(ClassName))
            {
                MainDiv.Attributes["class"] = ClassName;
            }

            // Grid column order is name, value, reports, then an unsized button column; the client
            // script reads cells by the keys set here.
            HtmTableColumn nameColumn = ParameterValuesGrid.Columns.AddNewColumn(40);
            nameColumn.Id = "ParameterValueNameLbl";
            nameColumn.Key = "name";
            nameColumn.Resizable = true;
            HtmTableColumn valueColumn = ParameterValuesGrid.Columns.AddNewColumn(60);
            valueColumn.Id = "ParameterValueValueLbl";
            valueColumn.Key = "value";
            valueColumn.Resizable = true;
            valueColumn.Template.TemplateType = HtmlTableColumnTemplateType.CustomUserControl;
            // MangleEditIds is set because one EditCtrl instance is the template for every row, so
            // each rendered editor needs distinct ids.
            EditCtrl valueControl = new EditCtrl();
            valueControl.HideBorder = true;
            valueControl.Id = "EditCtrlContainer";
            valueControl.CssClass = "wrParameterValueEditCtrlContainer";
            valueControl.PageInfo = PageInfo;
            valueControl.ShowDataDropdownBtn = true;
            valueControl.MangleEditIds = true;            

            valueColumn.Template.Custom.UserControl = valueControl;
            HtmTableColumn reportsColumn = ParameterValuesGrid.Columns.AddNewColumn(165);
            reportsColumn.Id = "ParameterValueReportsLbl";
            reportsColumn.Key = "reports";
            reportsColumn.Template.TemplateType = HtmlTableColumnTemplateType.Text;
            HtmTableColumn cancelColumn = ParameterValuesGrid.Columns.AddNewColumn();
            cancelColumn.Template.TemplateType = HtmlTableColumnTemplateType.FaButton;
        }

        /// <summary>
        /// Maps a display value back to its dropdown title. Returns null when a parameter the
        /// dropdown depends on has no value, or when no row matches.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static string LookupParameterValue(string parameterName, string displayValue, bool isInitial = false, ClientParameterValueList clientParams = null, string reportIds = null)
        {
            string result = null;
            PageInfo pageInfo = SessionVar.GetPageInfo();
            // we are trying to perform lookup on parameter name using values in the argument--not necessarily what is in the dialog now -
            // the prior selection might have impacted a catalog or org unit parameter which changed out this parameter's values
            if(clientParams!=null)
            {
                // The loop count does not feed the call, so the same update runs once per report;
                // with zero reports nothing is updated and the cached parameter values are used.
                for(int i=0; i<clientParams.Reports.Count; i++)
                {
                    clientParams.UpdateParameterValues(pageInfo);
                }
            }
            // get parameter with parameter values from input super structure
            Parameter param = pageInfo.SetupData.Parameters.GetParameter(parameterName);
            // First see if we can get the matching entity config
            Entity entityNoParams = pageInfo.SetupData.Entities.GetEntityByDbName(param.DropdownDbName, param.DropdownDataSourceId);
            // Doing this allows us to cache the query results - since it is the same sql as the actual entity
            bool isEntityParamEntity = entityNoParams != null && String.IsNullOrEmpty(param.DropdownSqlStmt);
            // A configured entity is reused only when the dropdown has no custom SQL, so the query
            // matches the entity's and its cached results can be shared; otherwise a throwaway
            // entity under the shared parameter entity name is built.
            Entity entity;
            if(isEntityParamEntity)
                entity = entityNoParams;
            else
            {
                string id = Parameter.ParamEntityName;
                entity = pageInfo.SetupData.Entities.NewEntity(id);
                entity.Id = id; 
            }                
            // These assignments also overwrite the fields of a reused configured entity with the
            // parameter's dropdown settings.
            entity.DbName = param.DropdownDbName;                                                                                                                                                              
            entity.SqlStmt = param.DropdownSqlStmt;                                                                                                                                                            
            entity.ObjectType = param.DropdownObjectType;                                                                                                                                                      
            entity.DataSourceId = param.DropdownDataSourceId;                                                                                                                                                  
            entity.Schema = param.DropdownSchemaName;                                                                                                                                                          
            // NOTE: This is actually the PARAM VALUE and not the PARAM DISPLAY VALUE which is what we want to sort on
            entity.KeyColumns.Add(new KeyColumn(entity.Id, param.DropdownValueField));
            // IMPORTANT set this so the execute will display correctly. Without it will run unescaped
            entity.IsParameterEntity = true;                                                                                                                                                                   
            entity.SchemaAccessType = wrSchemaAccessType.FromParent;
            DataObjectBase dobj = DataObjectBase.GetDataObject(pageInfo, entity, false, true);
            // Run the params sql, make sure all params used are populated (values)
            bool okToRun = true;
            // A stored procedure dropdown cannot run until every listed procedure parameter has a
            // non-empty value; one missing value makes the lookup return null.
            if(dobj.ObjectType == "procedure" && !String.IsNullOrEmpty(param.StoredProcParams))
            {
                string[] split = param.StoredProcParams.Split(',');
                foreach(string storedProcParam in split)
                {
                    entity.Parameters.Add(new EntityParameter(storedProcParam));

                    Parameter realParam = pageInfo.SetupData.Parameters.GetParameter(storedProcParam);
                    if(realParam == null || String.IsNullOrEmpty(realParam.Value))
                        okToRun = false;
                }
            }
            // Same rule for parameters embedded in the dropdown SQL, as GetDropdownValues reads them:
            // each parameter the SQL names must have a value.
            if(!String.IsNullOrEmpty(param.DropdownSqlStmt))
            {
                foreach(string paramName in pageInfo.SetupData.Parameters.GetEmbeddedParameterIds(param.DropdownSqlStmt))
                {
                    Parameter realParam = pageInfo.SetupData.Parameters.GetParameter(paramName);
                    if(realParam == null || String.IsNullOrEmpty(realParam.Value))
                        okToRun = false;
                }
            }
            if(okToRun)
            {
                bool isSingleColumn = false;
                // Main logic changed for outputting separate title and value
                string fullValueColumnName = String.Format("{0}.{1}", isEntityParamEntity ? entityNoParams.Name : entity.Id, param.DropdownValueField);
                string fullDisplayColumnName = String.Format("{0}.{1}", isEntityParamEntity ? entityNoParams.Name : entity.Id, param.DropdownDisplayValueField);

                // When value and display fields are the same column, the query returns one column
                // and the title is read from index 0 instead of 1.
                if(fullValueColumnName == fullDisplayColumnName)
                    isSingleColumn = true;

                if(!isSingleColumn)
                {
                    // Here the display column is added and the filter below matches on it, since
                    // the caller sends the text shown to the user rather than the stored value.
                    dobj.DataColumns.Add(new DataColumn(pageInfo, fullDisplayColumnName));
                }

                dobj.IsParameterDropdown = true;
                dobj.ShouldTenantParameterDropdown = String.IsNullOrEmpty(param.DropdownSqlStmt);

                Filter filter =  new Filter(pageInfo, param.DisplayDataType)
                    {
                        DbName = fullDisplayColumnName, // NOTE we are using the display col to optionsearch on
                        Value = displayValue,
                        Operator = wrFilterOperator.Equals
                    };
                dobj.Filters.Add(filter);                               

                ParameterDropdownContent paramContent = new ParameterDropdownContent
                    {
                        displayColumnName = fullDisplayColumnName, // NOTE we are using the display col to optionsearch on
                        parameterName = parameterName,
                        parameterValue = displayValue, // our parameter display value to search on NOTE: the param value has already been forced into clientParam.UpdateParameterValues(pageInfo) ran above.
                        lookupValue = true,
                        isInitial = isInitial
                    };

                // Remote data sources go through ReportScheduler with the filters and lookup
                // content; local ones query the data object directly. Both search down from an
                // empty start value.
                DataTable dataTable = pageInfo.IsAccessDataSourcesRemotely ? new ReportScheduler(pageInfo, true).GetFilterDropdownData(fullValueColumnName, "", param.DataType, dobj.Filters, DropDownValueSearchDirection.SearchDown, paramContent) : dobj.GetDropdownData(fullValueColumnName, "", param.DataType, DropDownValueSearchDirection.SearchDown);
                // NOTE: Cutting down our data return set to the 0 (first) item since we are ONLY performing a lookup of ID -> Value - multi-matches are not here.
                if(dataTable.Rows.Count > 0)
                {
                    DataRow dataRow = dataTable.Rows[0];
                    if(isSingleColumn)
                        result = dataRow[0].ToString(); // With new out/display that we want the 0th item from the single column ("title with possible HTML")
                    else
                        result = dataRow[1].ToString(); // This is the dropDownOption.Title ("title with possible HTML")
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the dropdown options for a parameter, starting after lastValue in the given
        /// direction, plus whether the procedure uses option searching (null for non-procedure
        /// sources).
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValues(string parameterName, string parameterValue, string lastValue, bool isInitial = false, string reportData = null, ClientParameterValueList clientParams = null, string reportIds = null, DropDownValueSearchDirection ddOptionSearchDirection = DropDownValueSearchDirection.SearchDown)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            if(logger.IsDebugEnabled)
            {
                logger.Debug(String.Format("ParameterName:'{0}' ParameterValue:'{1}' LastValue:'{2}' IsInitial:{3} SearchDirection:{4}", 
                    parameterName, parameterValue, lastValue, isInitial, ddOptionSearchDirection));
            }

            // For the moment, in this server we aren't saving this report only its parameters, we'll use this as a cache to init the report only
            if(reportData != null)
                pageInfo.ReportObjectFactory.LoadFromData(reportData);

            // IMPORTANT - parameter cache will always hold the initial value as it was when the page loaded, it will not update if the value in the control changes.
            // we are trying to perform lookup on parameter name using values in the argument--must update values within pageInfo
            if(clientParams != null)
            {
                // As in the lookup, the update runs once per report regardless of the index and is
                // skipped for an empty list.
                for(int i=0; i<clientParams.Reports.Count; i++)
                {
                    clientParams.UpdateParameterValues(pageInfo);
                }
                // this will force the master report to be loaded when the report is open in the designer - but only if the current report triggers this callback for the parameter dialog
                // parameter dialog processing for the master report also triggers callbacks for linked reports (within the same catalog) - those parameters
                // will not exist within the master report - and it is ok to skip this step and use the values of the master report in clientParams.UpdateParameterValues
                // linked reports to master in other catalogs do not open and parameter value lookups do not apply to them.
                if(reportData==null){
                    // Only the first client value with this name that is report-level triggers a
                    // load, and it loads by its first report's name; a value with no reports would
                    // throw here.
                    foreach(ClientParameterValue cpv in clientParams.Values){
                        if(cpv.Name == parameterName && cpv.IsReportLevelParameter){
                            // load of master report if needed
                            pageInfo.ReportObjectFactory.LoadFromRepository(cpv.Reports[0].Name);
                            break;
                        }
                    }
                }
            }
            // get parameter with parameter values from input super structure
            Parameter param = pageInfo.SetupData.Parameters.GetParameter(parameterName);
            // a boolean parameter should deliver its own list
            if (param.DataType == DataType.Boolean && !param.HasDropdownData)
            {
                return new ReportFilterCollection.EditCtrlDropDownReturnValue(new List<ReportFilterCollection.EditCtrlValue>()
					{
						new ReportFilterCollection.EditCtrlValue(){Value = "0",Title = LanguageDictionary.GetLanguageInfo("False").Html},
						new ReportFilterCollection.EditCtrlValue(){Value = "1", Title = LanguageDictionary.GetLanguageInfo("True").Html},
					}, false);
            }
            // First see if we can get the matching entity config
            Entity entityNoParams = pageInfo.SetupData.Entities.GetEntityByDbName(param.DropdownDbName, param.DropdownDataSourceId);
            // Doing this allows us to cache the query results - since it is the same sql as the actual entity
            bool isEntityParamEntity = entityNoParams != null && String.IsNullOrEmpty(param.DropdownSqlStmt);
            // Same entity selection as in the lookup: reuse the configured entity only when there
            // is no custom SQL so results can be cached.
            Entity entity;
            if(isEntityParamEntity)
                entity = entityNoParams;
            else
            {
                string id = Parameter.ParamEntityName;
                entity = pageInfo.SetupData.Entities.NewEntity(id);
                entity.Id = id;
            }
            entity.DbName = param.DropdownDbName;
            entity.SqlStmt = param.DropdownSqlStmt;
            entity.ObjectType = param.DropdownObjectType;
            entity.DataSourceId = param.DropdownDataSourceId;
            entity.Schema = param.DropdownSchemaName;
            // NOTE: This is actually the PARAM VALUE and not the PARAM DISPLAY VALUE which is what we want to sort on
            entity.KeyColumns.Add(new KeyColumn(entity.Id, param.DropdownValueField));
            // IMPORTANT set this so the execute will display correctly. Without it will run unescaped
            entity.IsParameterEntity = true;
            entity.SchemaAccessType = wrSchemaAccessType.FromParent;
            DataObjectBase dataObject = DataObjectBase.GetDataObject(pageInfo, entity, false, true);
            // Run the params sql, make sure all params used are populated (values)
            bool okToRun = true;

            // If this parameter is associated with a stored procedure, then we need to make sure all non blank
            if(dataObject.ObjectType == "procedure" && !String.IsNullOrEmpty(param.StoredProcParams))
            {
                string[] split = param.StoredProcParams.Split(',');
                foreach(string storedProcParam in split)
                {
                    entity.Parameters.Add(new EntityParameter(storedProcParam));

                    Parameter realParam = pageInfo.SetupData.Parameters.GetParameter(storedProcParam);
                    // need check for isnullorempty for optional procs that might clear out the values if they are removed
                    if(realParam == null || String.IsNullOrEmpty(realParam.Value))
                        okToRun = false;
                }
            }
            if(!String.IsNullOrEmpty(param.DropdownSqlStmt))
            {
                foreach(string paramName in pageInfo.SetupData.Parameters.GetEmbeddedParameterIds(param.DropdownSqlStmt))
                {
                    Parameter realParam = pageInfo.SetupData.Parameters.GetParameter(paramName);
                    if(realParam == null || String.IsNullOrEmpty(realParam.Value))
                        okToRun = false;
                }
            }
            
            // NOTE: Forcing all params to use OptionSearching if ones were entered in the proc - since we have to guarantee parity
            bool? isParameterUsingOptionSearching = !String.IsNullOrEmpty(pageInfo.SetupData.General.CallTypeParamName) &&
                                                    !String.IsNullOrEmpty(pageInfo.SetupData.General.ColumnParamName) &&
                                                    !String.IsNullOrEmpty(pageInfo.SetupData.General.SortParamName) &&
                                                    !String.IsNullOrEmpty(pageInfo.SetupData.General.FilterParamName);
            // Only stored procedures report option searching; any other object type sends null to
            // the client.
            isParameterUsingOptionSearching = dataObject.ObjectType == "procedure" ? isParameterUsingOptionSearching : null; 
                                
            List<ReportFilterCollection.EditCtrlValue> dropDownList = new List<ReportFilterCollection.EditCtrlValue>();
            if(okToRun)
            {
                bool isSingleColumn = false;
                // Main logic changed for outputting separate title and value
                string fullValueColumnName = String.Format("{0}.{1}", isEntityParamEntity ? entityNoParams.Name : entity.Id, param.DropdownValueField);
                string fullDisplayColumnName = String.Format("{0}.{1}", isEntityParamEntity ? entityNoParams.Name : entity.Id, param.DropdownDisplayValueField);

                if(fullValueColumnName == fullDisplayColumnName)
                    isSingleColumn = true;

                if(!isSingleColumn)
                {
                    // Here the value column is added (the lookup adds the display column) because
                    // rows are read as display at index 0 and value at index 1.
                    dataObject.DataColumns.Add(new DataColumn(pageInfo, fullValueColumnName));
                }

                dataObject.IsParameterDropdown = true;
                dataObject.ShouldTenantParameterDropdown = String.IsNullOrEmpty(param.DropdownSqlStmt);

                // Add initial if and only if not default
                if(isInitial && !String.IsNullOrEmpty(param.Value))
                    dataObject.Filters.Add(new Filter(pageInfo, param.DataType){DbName = fullValueColumnName, Value = param.Value, Operator = wrFilterOperator.Equals});

                ParameterDropdownContent paramContent = new ParameterDropdownContent
                    {
                        displayColumnName = fullDisplayColumnName, // NOTE we are using the display col to optionsearch on
                        parameterName = parameterName,
                        parameterValue = parameterValue, // our parameter value to search on
                        lookupValue = false,
                        isInitial = isInitial
                    };

                if(logger.IsDebugEnabled)
                {
                    logger.Debug(String.Format("FullDisplayColumnName:{0} isInitial:{1} lastValue:{2} ddOptionSearchDirection:{3}", 
                        fullDisplayColumnName, isInitial, lastValue, ddOptionSearchDirection));
                }

                // Contains: out (output), display 
                DataTable dataTable = pageInfo.IsAccessDataSourcesRemotely ? new ReportScheduler(pageInfo, true).GetFilterDropdownData(fullDisplayColumnName, isInitial ? "" : lastValue, param.DataType, dataObject.Filters, ddOptionSearchDirection, paramContent) : dataObject.GetDropdownData(fullDisplayColumnName, isInitial ? "" : lastValue, param.DisplayDataType, ddOptionSearchDirection);

                // Title is the first column; Value is the same column for single-column sources or
                // the second otherwise, and goes through RemoveScriptAttacks before being sent.
                dropDownList.AddRange(dataTable.Rows.Cast<DataRow>().Select(dr => new ReportFilterCollection.EditCtrlValue
                    {
                        Title = dr[0].ToString(), // dr[0] = default/implicitly dr[1] - optionally out and display - display
                        // this removeScriptAttacks prevents raw html/script from being displayed in searching list and also prevent XSS so no need to use RemoveScriptAttacks in XMLParser
                        Value = Utilities.RemoveScriptAttacks(isSingleColumn ? dr[0].ToString() : dr[1].ToString()) // dr[0] = default - out = dr[0]/display = dr[1]
                    }));
            }
                        
            return new ReportFilterCollection.EditCtrlDropDownReturnValue(dropDownList, isParameterUsingOptionSearching);
        }

        #region test of slim option search
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ReportFilterCollection.EditCtrlDropDownReturnValue GetDropdownValuesSlim()
        {
            // Returns two fixed sample options and no option searching, without reading session or
            // parameters.
            return new ReportFilterCollection.EditCtrlDropDownReturnValue(new List<ReportFilterCollection.EditCtrlValue>()
            {
                new ReportFilterCollection.EditCtrlValue() {Value = "Value0", Title = "Title0"},
                new ReportFilterCollection.EditCtrlValue() {Value = "Value1", Title = "Title1"}
            }, false);
        }
        #endregion

        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");      
    }

    /// <summary>
    /// Holds one parameter's stored value and its text as shown to the user.
    /// </summary>
    public class ClientParameterData
    {
        public string Value;
        public string DisplayValue;
    }
}
