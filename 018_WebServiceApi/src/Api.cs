/*
 * Exposes the reporting library as a SOAP web service in which every web method is a
 * single-statement pass-through to a static helper class: WsApi, WsRole, WsDataSource, WsEntity,
 * WsJoin, WsParameter, WsReportObject, WsDashboard, WsReport or WsFolder. A client first gets an
 * apiId from InitializeApi or InitializeApi2. It then passes that ID as the first argument of
 * every other call except BatchCall and BatchCallJson. The class holds no fields, so any
 * per-client state lives behind that ID in the helpers. Numbered and ForArchiving variants fill
 * the arguments they omit with fixed values before delegating. No method here catches exceptions.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace WebServiceApi
{
    /// <summary>
    /// WR API
    /// </summary>
    [WebService(Namespace = "http://www.reportservice.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class Api : System.Web.Services.WebService
    {
        /// <summary>
        /// Initializes this API and returns an ID that is used in subsequent calls
        /// </summary>
        /// <returns>apiId</returns>
        [WebMethod]
        public string InitializeApi()
        {
            // Passing null as the config path leaves the choice of config file to
            // WsApi.Initialize. InitializeApi2 makes the same call with a caller-supplied path.
            return WsApi.Initialize(null);
        }

        /// <summary>
        /// Initializes this API and returns an ID that is used in subsequent calls
        /// </summary>
        /// <param name="configFn">optional full path to the WR config file</param>
        /// <returns>apiId</returns>
        [WebMethod]
        public string InitializeApi2(string configFn)
        {
            // configFn is forwarded unchanged, so a null or empty value reaches WsApi.Initialize
            // as is. The returned string is the apiId that later calls expect.
            return WsApi.Initialize(configFn);
        }

        /// <summary>
        /// Set the operation mode for the given action
        /// </summary>
        [WebMethod]
        public bool SetAction(string apiId, int action, string defaultFolderName)
        {
            // showTabs is fixed to true here, and callers that need it false use SetAction2. The
            // int action is forwarded with no range check in this layer.
            return WsApi.SetAction(apiId, action, defaultFolderName, true);
        }

        /// <summary>
        /// Set the operation mode for the given action
        /// </summary>
        [WebMethod]
        public bool SetAction2(string apiId, int action, string defaultFolderName, bool showTabs)
        {
            // Same call as SetAction, but the caller's showTabs value is passed instead of the
            // fixed true.
            return WsApi.SetAction(apiId, action, defaultFolderName, showTabs);
        }

        /// <summary>
        /// Set the default report name to use when creating convvert-to url params
        /// </summary>
        [WebMethod]
        public bool SetDefaultReportName(string apiId, string defaultReportName)
        {
            // The name is stored against the session identified by apiId. Any validation of it
            // happens in WsApi.
            return WsApi.SetDefaultReportName(apiId, defaultReportName);
        }

        /// <summary>
        /// Get the url param string needed to load a report
        /// </summary>
        [WebMethod]
        public string GetUrlParamString(string apiId)
        {
            // Equivalent to calling GetUrlParamString2 with a null page name and showErrorDetail
            // set to false.
            return WsApi.GetUrlParamString(apiId, null, false);
        }

        /// <summary>
        /// Extended form of GetUrlParamString that lets the caller name the web page and ask for
        /// error detail. Both values are forwarded unchanged.
        /// </summary>
        [WebMethod]
        public string GetUrlParamString2(string apiId, string webPageName, bool showErrorDetail)
        {
            return WsApi.GetUrlParamString(apiId, webPageName, showErrorDetail);
        }

        /// <summary>
        /// Get the API key that need to be used when building a convert-to url
        /// </summary>
        [WebMethod]
        public string GetApiKey(string apiId)
        {
            // The key comes from WsApi for the given session, and nothing is cached in this class.
            return WsApi.GetApiKey(apiId);
        }

        /// <summary>
        /// Name and value travel as plain strings, so any conversion to the property's real type
        /// happens inside WsApi.SetGeneralProperty.
        /// </summary>
        [WebMethod]
        public bool SetGeneralProperty(string apiId, string propertyName, string propertyValue)
        {
            return WsApi.SetGeneralProperty(apiId, propertyName, propertyValue);
        }

        /// <summary>
        /// Bulk form of SetGeneralProperty taking two arrays that are forwarded as given. How they
        /// are paired, and what happens on unequal lengths or null arrays, is decided by
        /// WsApi.SetGeneralProperties.
        /// </summary>
        [WebMethod]
        public bool SetGeneralProperties(string apiId, string[] propertyNames, string[] propertyValues)
        {
            return WsApi.SetGeneralProperties(apiId, propertyNames, propertyValues);
        }

        /// <summary>
        /// Per WsRole.Activate, a null or empty roleId deactivates the current role instead of
        /// activating one. An ID that matches no role raises an exception.
        /// </summary>
        [WebMethod]
        public bool Role_Activate(string apiId, string roleId)
        {
            return WsRole.Activate(apiId, roleId);
        }

        /// <summary>
        /// Creates a role with the given folder and data-object security flags, activates it and
        /// saves. The Role_Set* and Role_Add* calls that follow act on the active role.
        /// </summary>
        [WebMethod]
        public bool Role_Add(string apiId, bool includeAllFolders, bool foldersReadOnly, bool allowFolderManagement, bool includeAllDataObjects)
        {
            return WsRole.Add(apiId, includeAllFolders, foldersReadOnly, allowFolderManagement, includeAllDataObjects);
        }

        /// <summary>
        /// Returns the roles as one XML string read from the session's setup data, not a list of
        /// objects.
        /// </summary>
        [WebMethod]
        public string Role_GetRoles(string apiId)
        {
            return WsRole.GetRolesXML(apiId);
        }

        /// <summary>
        /// Each Role_Set* method from here down writes one general setting on the session's active
        /// role through WsRole.SetParameter, then saves. They raise an error when no role is
        /// active, so Role_Activate or Role_Add has to come first.
        /// </summary>
        [WebMethod]
        public bool Role_SetReportVirtualPath(string apiId, string reportPath)
        {
            return WsRole.SetReportVirtualPath(apiId, reportPath);
        }

        [WebMethod]
        public bool Role_SetDateFormat(string apiId, string dateFormat)
        {
            return WsRole.SetDateFormat(apiId, dateFormat);
        }

        [WebMethod]
        public bool Role_SetCurrencySymbol(string apiId, string currencySymbol)
        {
            return WsRole.SetCurrencySymbol(apiId, currencySymbol);
        }

        [WebMethod]
        public bool Role_SetSeparatorSymbol(string apiId, string separatorSymbol)
        {
            return WsRole.SetSeparatorSymbol(apiId, separatorSymbol);
        }

        [WebMethod]
        public bool Role_SetDecimalSymbol(string apiId, string decimalSymbol)
        {
            return WsRole.SetDecimalSymbol(apiId, decimalSymbol);
        }

        /// <summary>
        /// The offset is nullable so a client can send no value, and WsRole stores a null as null
        /// on the role.
        /// </summary>
        [WebMethod]
        public bool Role_SetServerTimeZoneOffset(string apiId, decimal? serverTimeZoneOffset)
        {
            return WsRole.SetServerTimeZoneOffset(apiId, serverTimeZoneOffset);
        }

        [WebMethod]
        public bool Role_SetReadFilterValues(string apiId, bool readFilterValues)
        {
            return WsRole.SetReadFilterValues(apiId, readFilterValues);
        }

        /// <summary>
        /// The timeout is forwarded as an int with no range check here or in WsRole.
        /// </summary>
        [WebMethod]
        public bool Role_SetDbTimeout(string apiId, int dbTimeout)
        {
            return WsRole.SetDbTimeout(apiId, dbTimeout);
        }

        [WebMethod]
        public bool Role_SetShowGrid(string apiId, bool showGrid)
        {
            return WsRole.SetShowGrid(apiId, showGrid);
        }

        [WebMethod]
        public bool Role_SetShowScheduleReports(string apiId, bool showScheduleReports)
        {
            return WsRole.SetShowScheduleReports(apiId, showScheduleReports);
        }

        [WebMethod]
        public bool Role_SetShowScheduleReportsEmail(string apiId, bool showScheduleReportsEmail)
        {
            return WsRole.SetShowScheduleReportsEmail(apiId, showScheduleReportsEmail);
        }

        [WebMethod]
        public bool Role_SetShowScheduleReportsManager(string apiId, bool showScheduleReportsManager)
        {
            return WsRole.SetShowScheduleReportsManager(apiId, showScheduleReportsManager);
        }

        /// <summary>
        /// The int is turned into the library's view-level enum through its text form. For example,
        /// 2 becomes "2" and parses to the member whose numeric value is 2.
        /// </summary>
        [WebMethod]
        public bool Role_SetScheduleManagerViewLevel(string apiId, int scheduleManagerViewLevel)
        {
            return WsRole.SetScheduleManagerViewLevel(apiId, scheduleManagerViewLevel);
        }

        [WebMethod]
        public bool Role_SetLanguageFile(string apiId, string languageFile)
        {
            return WsRole.SetLanguageFile(apiId, languageFile);
        }

        /// <summary>
        /// propagate is fixed to true. WsRole.AddFolder accepts false, but this web method does not
        /// expose it.
        /// </summary>
        [WebMethod]
        public bool Role_AddFolder(string apiId, string folderName, bool readOnly)
        {
            return WsRole.AddFolder(apiId, folderName, readOnly, true);
        }

        /// <summary>
        /// Adds a data object, by name, to the security list of the active role.
        /// </summary>
        [WebMethod]
        public bool Role_AddDataObject(string apiId, string objectName)
        {
            return WsRole.AddDataObject(apiId, objectName);
        }

        /// <summary>
        /// filterString is stored on a new row entry for the named object. Neither this layer nor
        /// WsRole checks its syntax.
        /// </summary>
        [WebMethod]
        public bool Role_AddDataObjectRow(string apiId, string objectName, string filterString)
        {
            return WsRole.AddDataObjectRow(apiId, objectName, filterString);
        }

        /// <summary>
        /// Forwards the data source name and new connection string unchanged. Any validation
        /// happens in WsDataSource.Modify.
        /// </summary>
        [WebMethod]
        public bool DataSource_Modify(string apiId, string dataSourceName, string dataConnStr)
        {
            return WsDataSource.Modify(apiId, dataSourceName, dataConnStr);
        }

        /// <summary>
        /// categoryNames is one string passed along unsplit, so any list format is interpreted by
        /// WsDataSource.
        /// </summary>
        [WebMethod]
        public bool DataSource_AddXmlType(string apiId, string xml, string categoryNames)
        {
            return WsDataSource.AddXmlType(apiId, xml, categoryNames);
        }

        /// <summary>
        /// The three DataObject_Add methods differ only in the extra objectId (Add2) and schemaName
        /// (Add3) arguments. parameterIds and tenants are single strings passed through unparsed.
        /// </summary>
        [WebMethod]
        public bool DataObject_Add(string apiId, string dataSourceName, int objectType, string objectName, string mnemonicName, string keyName, string categoryName, string sqlStmt, string parameterIds, string tenants)
        {
            return WsEntity.Add(apiId, dataSourceName, objectType, objectName, mnemonicName, keyName, categoryName, sqlStmt, parameterIds, tenants);
        }

        [WebMethod]
        public bool DataObject_Add2(string apiId, string dataSourceName, int objectType, string objectName, string objectId, string mnemonicName, string keyName, string categoryName, string sqlStmt, string parameterIds, string tenants)
        {
            return WsEntity.Add2(apiId, dataSourceName, objectType, objectName, objectId, mnemonicName, keyName, categoryName, sqlStmt, parameterIds, tenants);
        }

        [WebMethod]
        public bool DataObject_Add3(string apiId, string dataSourceName, int objectType, string objectName, string objectId, string schemaName, string mnemonicName, string keyName, string categoryName, string sqlStmt, string parameterIds, string tenants)
        {
            return WsEntity.Add3(apiId, dataSourceName, objectType, objectName, objectId, schemaName, mnemonicName, keyName, categoryName, sqlStmt, parameterIds, tenants);
        }

        /// <summary>
        /// Sets a display alias for one column of a named data object through WsEntity.
        /// </summary>
        [WebMethod]
        public bool DataObject_SetColumnAlias(string apiId, string objectName, string columnName, string alias)
        {
            return WsEntity.SetColumnAlias(apiId, objectName, columnName, alias);
        }

        /// <summary>
        /// joinType, relationType and weight arrive as plain ints. Their meanings and allowed
        /// ranges are defined by WsJoin.Add, not here.
        /// </summary>
        [WebMethod]
        public bool Join_Add(string apiId, string dataObjectFromName, string columnFromName, string dataObjectToName, string columnToName, int joinType, int relationType, int weight)
        {
            return WsJoin.Add(apiId, dataObjectFromName, columnFromName, dataObjectToName, columnToName, joinType, relationType, weight);
        }

        /// <summary>
        /// Changes one parameter's value, while Parameter_Add also supplies data type, visibility
        /// and prompt text.
        /// </summary>
        [WebMethod]
        public bool Parameter_Modify(string apiId, string parameterId, string parameterValue)
        {
            return WsParameter.Modify(apiId, parameterId, parameterValue);
        }

        [WebMethod]
        public bool Parameter_Add(string apiId, string parameterId, string parameterValue, int dataType, bool isHidden, string promptText)
        {
            return WsParameter.Add(apiId, parameterId, parameterValue, dataType, isHidden, promptText);
        }

        /// <summary>
        /// Two parallel arrays are forwarded as given to WsParameter.ModifyMultiple, which handles
        /// pairing and length mismatches.
        /// </summary>
        [WebMethod]
        public bool Parameter_ModifyMultiple(string apiId, string[] parameterIds, string[] parameterValues)
        {
            return WsParameter.ModifyMultiple(apiId, parameterIds, parameterValues);
        }

        /// <summary>
        /// Report_Activate and ReportObject_Activate both call WsReportObject.Activate with the
        /// same arguments, so either name has the same effect.
        /// </summary>
        [WebMethod]
        public bool Report_Activate(string apiId, string reportName)
        {
            return WsReportObject.Activate(apiId, reportName);
        }

        [WebMethod]
        public bool ReportObject_Delete(string apiId, string reportName)
        {
            return WsReportObject.Delete(apiId, reportName);
        }

        /// <summary>
        /// Source and destination names are forwarded unchanged. Any clash with an existing report
        /// is handled by WsReportObject.Duplicate.
        /// </summary>
        [WebMethod]
        public bool ReportObject_Duplicate(string apiId, string srcReportName, string destReportName)
        {
            return WsReportObject.Duplicate(apiId, srcReportName, destReportName);
        }

        [WebMethod]
        public bool ReportObject_Activate(string apiId, string reportName)
        {
            return WsReportObject.Activate(apiId, reportName);
        }

        /// <summary>
        /// reportIndex picks a report within the dashboard. filterValues is an array so one filter
        /// can carry several values.
        /// </summary>
        [WebMethod]
        public bool Dashboard_SetReportFilterValue(string apiId, int reportIndex, string filterName, int filterOperator, string[] filterValues)
        {
            return WsDashboard.SetReportFilterValue(apiId, reportIndex, filterName, filterOperator, filterValues);
        }

        [WebMethod]
        public bool Dashboard_SetReportParameterValue(string apiId, int reportIndex, string parameterName, string parameterValue)
        {
            return WsDashboard.SetReportParameterValue(apiId, reportIndex, parameterName, parameterValue);
        }

        /// <summary>
        /// sortDirection is a plain int whose meaning is defined by WsReport.
        /// </summary>
        [WebMethod]
        public bool Report_AddSort(string apiId, string sortName, int sortDirection)
        {
            return WsReport.AddSort(apiId, sortName, sortDirection);
        }

        [WebMethod]
        public bool Report_RemoveSort(string apiId, string sortName)
        {
            return WsReport.RemoveSort(apiId, sortName);
        }

        /// <summary>
        /// The two lists are forwarded as is. WsReport.SetSorts decides how a name is matched to a
        /// direction.
        /// </summary>
        [WebMethod]
        public bool Report_SetSorts(string apiId, List<string> sortNames, List<int> sortDirections)
        {
            return WsReport.SetSorts(apiId, sortNames, sortDirections);
        }

        /// <summary>
        /// andOrWithNext and groupWithNext describe how this filter combines with the next one
        /// added.
        /// </summary>
        [WebMethod]
        public bool Report_AddFilter(string apiId, string filterName, int filterOperator, string filterValue, int andOrWithNext, bool groupWithNext, bool promptForValue)
        {
            return WsReport.AddFilter(apiId, filterName, filterOperator, filterValue, andOrWithNext, groupWithNext, promptForValue);
        }

        /// <summary>
        /// index selects a filter and subIndex a value within it. Report_AddFilterValue below takes
        /// only index, adding a value rather than addressing one by position.
        /// </summary>
        [WebMethod]
        public bool Report_SetFilterValue(string apiId, int index, int subIndex, string value)
        {
            return WsReport.SetFilterValue(apiId, index, subIndex, value);
        }

        [WebMethod]
        public bool Report_AddFilterValue(string apiId, int index, string value)
        {
            return WsReport.AddFilterValue(apiId, index, value);
        }

        /// <summary>
        /// exportType is an int code interpreted by WsReport. The two flags are forwarded
        /// unchanged.
        /// </summary>
        [WebMethod]
        public bool Report_SetParams(string apiId, int exportType, bool openNewWindow, bool showStatus)
        {
            return WsReport.SetParams(apiId, exportType, openNewWindow, showStatus);
        }


        /// <summary>
        /// Report output comes in two forms: HTML text here and raw bytes from
        /// Report_GetExecuteData. Report_TestExecute returns only a success flag.
        /// </summary>
        [WebMethod]
        public string Report_GetExecuteHtml(string apiId)
        {
            return WsReport.GetExecuteHtml(apiId);
        }

        [WebMethod]
        public byte[] Report_GetExecuteData(string apiId)
        {
            return WsReport.GetExecuteData(apiId);
        }

        [WebMethod]
        public bool Report_TestExecute(string apiId)
        {
            return WsReport.TestExecute(apiId);
        }

        [WebMethod]
        public string Report_GetReportListXml(string apiId)
        {
            // Returns the session's report list as an XML string built by WsReport.
            return WsReport.GetReportListXml(apiId);
        }

        [WebMethod]
        public string Report_GetReportXml(string apiId)
        {
            // Returns XML for the report selected in the session, as produced by
            // WsReport.GetReportXml.
            return WsReport.GetReportXml(apiId);
        }

        [WebMethod]
        public bool Folder_Add(string apiId, string parentName, string name)
        {
            // parentName and name are forwarded unchanged. Folder_Exist below can be used to check
            // a name beforehand.
            return WsFolder.Add(apiId, parentName, name);
        }

        [WebMethod]
        public bool Folder_Rename(string apiId, string oldName, string newName)
        {
            return WsFolder.Rename(apiId, oldName, newName);
        }

        [WebMethod]
        public bool Folder_Delete(string apiId, string folderName)
        {
            return WsFolder.Delete(apiId, folderName);
        }

        [WebMethod]
        public bool Folder_Exist(string apiId, string folderName)
        {
            // Reports through a bool whether the named folder exists, without changing anything.
            return WsFolder.Exist(apiId, folderName);
        }

        [WebMethod]
        public bool Report_CreateImmediateSchedule(string apiId, string name,
            string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
            string subject, string body, string[] replyToAddrArray)
        {
            // Runs the named schedule immediately, with recipient arrays, subject, body and
            // reply-to forwarded unchanged.
            return WsReport.CreateImmediateSchedule(apiId, name, toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray);
        }

        [WebMethod]
        public bool Report_CreateImmediateScheduleForArchiving(string apiId, string name)
        {
            // This archiving variant passes null for every address array but empty strings for
            // subject and body. The other archiving variants pass null for those two.
            return WsReport.CreateImmediateSchedule(apiId, name, null, null, null, "", "", null);
        }

        [WebMethod]
        public bool Report_CreateOnceScheduleByDateTime(string apiId, string dateStr, string timeStr, string name,
            string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
            string subject, string body, string[] replyToAddrArray)
        {
            return WsReport.CreateOnceScheduleByDateTime(apiId, dateStr, timeStr, name, toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray);
        }

        [WebMethod]
        public bool Report_CreateOnceScheduleByDateTimeForArchiving(string apiId, string dateStr, string timeStr, string name)
        {
            // Each ForArchiving variant keeps only the timing arguments and name, and passes null
            // for all address arrays.
            return WsReport.CreateOnceScheduleByDateTime(apiId, dateStr, timeStr, name, null, null, null, null, null, null);
        }

        [WebMethod]
        public bool Report_CreateEveryWeekdaySchedule(string apiId, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name,
            string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
            string subject, string body, string[] replyToAddrArray)
        {
            // Weekday schedules use CreateDailySchedule with the weekday flag true and 0 as the
            // day interval. That helper takes name before the timing arguments, unlike the other
            // schedule helpers, so argument order needs care when editing.
            return WsReport.CreateDailySchedule(apiId, name, true, 0, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray);
        }

        [WebMethod]
        public bool Report_CreateEveryWeekdayScheduleForArchiving(string apiId, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name)
        {
            return WsReport.CreateDailySchedule(apiId, name, true, 0, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, null, null, null, null, null, null);
        }

        [WebMethod]
        public bool Report_CreateEveryNDaySchedule(string apiId, int everyNDays, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name,
            string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
            string subject, string body, string[] replyToAddrArray)
        {
            // Every-N-days schedules pass false for the weekday flag and everyNDays as the
            // interval, for example 3 for every third day.
            return WsReport.CreateDailySchedule(apiId, name, false, everyNDays, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray);
        }

        [WebMethod]
        public bool Report_CreateEveryNDayScheduleForArchiving(string apiId, int everyNDays, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name)
        {
            return WsReport.CreateDailySchedule(apiId, name, false, everyNDays, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, null, null, null, null, null, null);
        }

        [WebMethod]
        public bool Report_CreateWeeklySchedule(string apiId, int everyNWeeks, int[] dayNums, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name,
            string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
            string subject, string body, string[] replyToAddrArray)
        {
            // dayNums is an int array forwarded unchanged, so one weekly schedule can cover
            // several days.
            return WsReport.CreateWeeklySchedule(apiId, everyNWeeks, dayNums, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, name, toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray);
        }

        [WebMethod]
        public bool Report_CreateWeeklyScheduleForArchiving(string apiId, int everyNWeeks, int[] dayNums, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name)
        {
            return WsReport.CreateWeeklySchedule(apiId, everyNWeeks, dayNums, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, name, null, null, null, null, null, null);
        }

        [WebMethod]
        public bool Report_CreateMonthlyScheduleByNumericDay(string apiId, int everyNMonths, int numericDay, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name,
            string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
            string subject, string body, string[] replyToAddrArray)
        {
            // The by-numeric-day form passes numericDay and zeros for ordinalNum and dayOfWeekNum.
            // The by-week-and-day form below passes 0 for numericDay and supplies the other two.
            return WsReport.CreateMonthlySchedule(apiId, everyNMonths, numericDay, 0, 0, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, name, toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray);
        }

        [WebMethod]
        public bool Report_CreateMonthlyScheduleByNumericDayForArchiving(string apiId, int everyNMonths, int numericDay, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name)
        {
            return WsReport.CreateMonthlySchedule(apiId, everyNMonths, numericDay, 0, 0, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, name, null, null, null, null, null, null);
        }

        [WebMethod]
        public bool Report_CreateMonthlyScheduleByWeekAndDay(string apiId, int everyNMonths, int ordinalNum, int dayOfWeekNum, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name,
            string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
            string subject, string body, string[] replyToAddrArray)
        {
            // numericDay is fixed to 0 here, and ordinalNum and dayOfWeekNum are forwarded as
            // given to describe the day.
            return WsReport.CreateMonthlySchedule(apiId, everyNMonths, 0, ordinalNum, dayOfWeekNum, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, name, toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray);
        }

        [WebMethod]
        public bool Report_CreateMonthlyScheduleByWeekAndDayForArchiving(string apiId, int everyNMonths, int ordinalNum, int dayOfWeekNum, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name)
        {
            return WsReport.CreateMonthlySchedule(apiId, everyNMonths, 0, ordinalNum, dayOfWeekNum, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, name, null, null, null, null, null, null);
        }

        [WebMethod]
        public bool Report_CreateYearlyScheduleByNumericDay(string apiId, int numericMonth, int numericDay, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name,
            string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
            string subject, string body, string[] replyToAddrArray)
        {
            // Yearly schedules use the same split as the monthly ones, with numericMonth in place
            // of everyNMonths.
            return WsReport.CreateYearlySchedule(apiId, numericMonth, numericDay, 0, 0, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, name, toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray);
        }

        [WebMethod]
        public bool Report_CreateYearlyScheduleByNumericDayForArchiving(string apiId, int numericMonth, int numericDay, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name)
        {
            return WsReport.CreateYearlySchedule(apiId, numericMonth, numericDay, 0, 0, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, name, null, null, null, null, null, null);
        }

        [WebMethod]
        public bool Report_CreateYearlyScheduleByWeekAndDay(string apiId, int numericMonth, int ordinalNum, int dayOfWeekNum, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name,
            string[] toAddrArray, string[] ccAddrArray, string[] bccAddrArray,
            string subject, string body, string[] replyToAddrArray)
        {
            // numericDay is 0 in this form, and ordinalNum with dayOfWeekNum select the day inside
            // numericMonth.
            return WsReport.CreateYearlySchedule(apiId, numericMonth, 0, ordinalNum, dayOfWeekNum, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, name, toAddrArray, ccAddrArray, bccAddrArray, subject, body, replyToAddrArray);
        }

        [WebMethod]
        public bool Report_CreateYearlyScheduleByWeekAndDayForArchiving(string apiId, int numericMonth, int ordinalNum, int dayOfWeekNum, string startDateStr, string timeStr, bool noEndDate, int endOccurrences, string endDateStr, string name)
        {
            return WsReport.CreateYearlySchedule(apiId, numericMonth, 0, ordinalNum, dayOfWeekNum, startDateStr, timeStr, noEndDate, endOccurrences, endDateStr, name, null, null, null, null, null, null);
        }

        [WebMethod]
        public object[] BatchCall(object[][] functions)
        {
            // No apiId is taken here. The array of object arrays goes unchanged to
            // WsApi.BatchCall, which decides how each inner array is read.
            return WsApi.BatchCall(functions);
        }

        [WebMethod]
        public string BatchCallJson(string functionJsonStr)
        {
            // JSON-text form of BatchCall, with the string passed to WsApi.BatchCallJson and its
            // string result returned as is.
            return WsApi.BatchCallJson(functionJsonStr);
        }

    }
}
