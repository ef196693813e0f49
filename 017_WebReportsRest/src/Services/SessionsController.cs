/*
 * Exposes a REST resource for a reporting session, where the session is an Api object and its Id
 * is the session id. On POST the controller reads the site's XML configuration to build a new Api.
 * Get, patch, put and delete go to a SessionAccessor, each in a form taking a string id and a
 * _Batch form taking an Api. The accessor's Save copies session fields onto the Api, loads the
 * named report, checks the requested export type and merges sorts and filters into it, and
 * CreateClientResource reads the Api back into a SessionResource. The remaining classes are the
 * wire shapes, and several of their setters convert library objects into plain fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    using Filter = WebReports.Api.Reports.Filter;

    /// <summary>
    /// The actions taking a string id return an ActionResult built by ControllerHelper. Most _Batch
    /// actions take an Api that has already been resolved and return the resource object itself.
    /// </summary>
    [RESTErrorHandler]
    public class SessionsController : Controller
    {
        /// <summary>
        /// The accessor holds all session logic, and the controller passes it either the id from
        /// the route or an Api. Neither flag set here is read anywhere in this controller.
        /// </summary>
        private SessionAccessor sAccessor = new SessionAccessor { CreateNoCheckId = true, DeleteDoNotSaveApi = true };
        /// <summary>
        /// This is the resource name that RESTResponse.IndicateCreated receives when a session is
        /// created.
        /// </summary>
        public static string ServiceName = "Sessions";

        [ActionName("SessionHandler"), HttpPost]
        public ActionResult CreateSession(string config, SessionResource sessionInfo)
        {
            // Settings come from Config/WebReportsApi.xml under the application root, read into a
            // DataSet, and only the first row of its webreportsapi table is used.
            string configPath = Server.MapPath("~/Config") + "/WebReportsApi.xml";
            DataSet ds = new DataSet();
            ds.ReadXml(configPath);
            DataRow configData = ds.Tables["webreportsapi"].Rows[0];

            // apppath is the one required setting. An empty value ends the request before any Api
            // exists, and a missing column throws from the row indexer.
            string appPath = configData["apppath"].ToString();
            if (string.IsNullOrEmpty(appPath))
            {
                throw new Exception("AppPath has not been set.  Please check value in " + configPath);
            }

            // ConfigStorageConnStr
            string configStorageConnStr = configData.Table.Columns.Contains("configstorageconnstr") ? configData["configstorageconnstr"].ToString() : null;
            // The optional storage connection string is normalized so that a missing column and an
            // empty value both reach the Api constructor as null.
            configStorageConnStr = System.String.IsNullOrEmpty(configStorageConnStr) ? null : configStorageConnStr;

            // Config name must be a plain file name
            if (!string.IsNullOrWhiteSpace(config) && config.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                // A name containing any character from Path.GetInvalidFileNameChars is rejected,
                // so the value handed to the Api cannot carry a directory part. A blank config
                // skips this check.
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "The requested config name is not valid.");
            }

            // Create Api
            var api = new Api.Api(appPath, string.IsNullOrWhiteSpace(config) ? null : config + ".xml", configStorageConnStr, true);

            // The Api above receives config plus ".xml", so "sales" becomes "sales.xml", or null
            // when config is blank. The base URL is copied only when the config file defines that
            // column.
            if (configData.Table.Columns.Contains("webreportsbaseurl")) 
            {
                api.WebReportsBaseUrl = configData["webreportsbaseurl"].ToString();
            }

            // The new session id is stored in the request's Items under SID before the accessor
            // runs, so it is there for anything later in this request that reads
            // HttpContext.Items.
            HttpContext.Items["SID"] = api.Id;
            return ControllerHelper.GetReturnData(CreateSessionExt(sessionInfo, api));
        }

        [ActionName("SessionHandler_Batch"), HttpPost]
        public SessionResource CreateSessionExt(SessionResource sessionInfo, Api.Api api)
        {
            // CreateApiResource below runs Save with isComplete false, so creating a session only
            // writes the fields present in the request onto the new Api.
            SessionResource sessionResource = sAccessor.AuthCreateResource(api, sessionInfo, false);

            // Additional props
            sessionResource.ReportSettings.IsError = sessionInfo.ReportSettings.IsError;
            // CreateClientResource never sets IsError or ErrorList. Save records report validation
            // errors on the SessionResource it is given, so they are copied from sessionInfo onto
            // the response here.
            sessionResource.ReportSettings.ErrorList = sessionInfo.ReportSettings.ErrorList;
            // ReplaceFlag is not rebuilt either. CreateClientResource makes a fresh
            // ReportSortsResource, with the flag false, and only when a report is active, so the
            // request's flag is echoed only when that object exists.
            var replaceFlag = (sessionInfo.ReportSettings.SortsResource != null) ? sessionInfo.ReportSettings.SortsResource.ReplaceFlag : false;
            if (sessionResource.ReportSettings.SortsResource != null)
                sessionResource.ReportSettings.SortsResource.ReplaceFlag = replaceFlag;
            // Marks the response as created, pairing the Sessions name with the new session id.
            RESTResponse.IndicateCreated(ServiceName, api.Id);
            return sessionResource;
        }


        [ActionName("SessionHandlerID"), HttpGet]
        public ActionResult GetSession(string sid)
        {
            // The id is logged before the lookup, so a request for any id leaves a log entry
            // whatever the lookup does.
            Log.GetLogger("Lanvalin Logger").Debug("GetSession(" + sid + ")");
            SessionResource sessionResource = sAccessor.AuthGetResource(sid);
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(sessionResource);
        }

        /// <summary>
        /// In the batch form the Api is already resolved, and GetApiResource ignores ids and
        /// returns that Api, so only the client view is rebuilt.
        /// </summary>
        [ActionName("SessionHandlerID_Batch"), HttpGet]
        public SessionResource GetSession(Api.Api api)
        {
            Log.GetLogger("Lanvalin Logger").Debug("GetSession(" + api + ")");
            SessionResource sessionResource = sAccessor.AuthGetResource(api);
            RESTResponse.IndicateOk();
            return sessionResource;
        }

        [ActionName("SessionHandlerID"), AcceptVerbs("PATCH")]
        public ActionResult PatchSession(string sid, SessionResource sessionInfo)
        {
            // This differs from UpdateSession only in leaving out the trailing true passed to
            // AuthSaveGetResource.
            SessionResource sessionResource = sAccessor.AuthSaveGetResource(sid, null, sessionInfo);
            // As in CreateSessionExt, validation flags gathered on sessionInfo are copied to the
            // response, which would otherwise lack them.
            sessionResource.ReportSettings.IsError = sessionInfo.ReportSettings.IsError;
            sessionResource.ReportSettings.ErrorList = sessionInfo.ReportSettings.ErrorList;
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(sessionResource);
        }

        [ActionName("SessionHandlerID_Batch"), AcceptVerbs("PATCH")]
        public SessionResource PatchSession(Api.Api api, SessionResource sessionInfo)
        {
            SessionResource sessionResource = sAccessor.AuthSaveGetResource(api, null, sessionInfo);
            sessionResource.ReportSettings.IsError = sessionInfo.ReportSettings.IsError;
            sessionResource.ReportSettings.ErrorList = sessionInfo.ReportSettings.ErrorList;
            RESTResponse.IndicateOk();
            return sessionResource;
        }

        [ActionName("SessionHandlerID"), HttpPut]
        public ActionResult UpdateSession(string sid, SessionResource sessionInfo)
        {
            // The extra true is the only difference from PatchSession. If it reaches Save as
            // isComplete, every field is written: absent ones are reset and the report is reloaded
            // from ReportSettings.ReportPath even when that path is empty.
            SessionResource sessionResource = sAccessor.AuthSaveGetResource(sid, null, sessionInfo, true);
            sessionResource.ReportSettings.IsError = sessionInfo.ReportSettings.IsError;
            sessionResource.ReportSettings.ErrorList = sessionInfo.ReportSettings.ErrorList;
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(sessionResource);
        }

        [ActionName("SessionHandlerID_Batch"), HttpPut]
        public SessionResource UpdateSession(Api.Api api, SessionResource sessionInfo)
        {
            SessionResource sessionResource = sAccessor.AuthSaveGetResource(api, null, sessionInfo, true);
            sessionResource.ReportSettings.IsError = sessionInfo.ReportSettings.IsError;
            sessionResource.ReportSettings.ErrorList = sessionInfo.ReportSettings.ErrorList;
            RESTResponse.IndicateOk();
            return sessionResource;
        }

        [ActionName("SessionHandlerID"), HttpDelete]
        public ActionResult DeleteSession(string sid)
        {
            // The accessor's DeleteApiResource removes the Api's stored file, and the response
            // carries no body.
            sAccessor.AuthDeleteResource(sid);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("SessionHandlerID_Batch"), HttpDelete]
        public ActionResult DeleteSession(Api.Api api)
        {
            sAccessor.AuthDeleteResource(api);
            RESTResponse.IndicateNoContent();
            // The status is set through RESTResponse, and the caller of the batch form receives
            // null rather than an ActionResult.
            return null;
        }
    }

    /// <summary>
    /// This is the shape of a session entry in a list, but
    /// SessionAccessor.CreateClientListResources refuses every listing.
    /// </summary>
    public class SessionListItemResource : IClientResource
    {
        public string Id { get; set; }
    }

    /// <summary>
    /// Wire form of one session. Several properties convert rather than store: ApiAction holds a
    /// parsed enum, ReportSettings copies into its own instance, and ReportObject is write-only and
    /// fills ReportSettings.
    /// </summary>
    public class SessionResource : IClientResource
    {
        /// <summary>
        /// Holds the parsed action. Null means no action has been assigned, and ApiAction then
        /// reads back as null.
        /// </summary>
        private wrApiAction? apiAction;

        public string Id { get; set; }

        public string Page { get; set; }

        public string ApiAction
        {
            get
            {
                return apiAction.HasValue ? apiAction.ToString() : null;
            }
            set
            {
                // A null assignment is ignored and keeps the earlier value. The getter returns the
                // enum's own ToString, so Save's Enum.Parse of ApiAction only ever sees text this
                // setter produced.
                if (value != null) 
                {
                    wrApiAction result;
                    //default value if parsing fails...
                    if (Enum.TryParse(value, out result)) {
                        apiAction = result;
                    }
                    else {
                        // A name TryParse cannot match, such as "NoSuchAction", does not throw and
                        // becomes the enum's default value instead. TryParse is case-sensitive
                        // here.
                        apiAction = default(wrApiAction);
                    }
                }
            }
        }

        public string AppUrl;

        public string ApiKey;
        public string ExportType { get; set; }

        public bool? ShowTabs { get; set; }

        public bool? ShowErrorDetail { get; set; }

        private RestReportSettings reportSettings;
        /// <summary>
        /// The getter creates the instance on first use, so the controller, Save and
        /// CreateClientResource read ReportSettings without null checks.
        /// </summary>
        public RestReportSettings ReportSettings
        {
            get
            {
                if (reportSettings == null) {
                    reportSettings = new RestReportSettings();
                }
                return reportSettings;
            }
            // Only ReportPath and SortsResource are copied into the held instance. The assigned
            // value's Id, FilterItems, IsError and ErrorList are dropped, and the held ones are
            // kept.
            set
            {
                if (reportSettings == null) {
                    reportSettings = new RestReportSettings();
                }
                reportSettings.ReportPath = value.ReportPath;
                reportSettings.SortsResource = value.SortsResource;
            }
        }

        /// <summary>
        /// Write-only bridge from a loaded report. Id is taken as is, and ReportPath is FolderName
        /// and BaseName joined with no separator added, so "Finance/" and "Budget" give
        /// "Finance/Budget".
        /// </summary>
        public ReportObject ReportObject
        {
            set
            {
                ReportSettings.Id = value.Id;
                ReportSettings.ReportPath = value.FolderName + value.BaseName;
            }
        }

    }

    /// <summary>
    /// Report part of a session. IsError and ErrorList are filled from report validation.
    /// FilterItems and SortsResource are input to SetReportData and output from
    /// CreateClientResource.
    /// </summary>
    public class RestReportSettings
    {
        public string Id { get; set; }
        public string ReportPath { get; set; }
        public ReportSortsResource SortsResource { get; set; }
        public ReportFilterResource[] FilterItems { get; set; }
        public bool IsError { get; set; }
        public string[] ErrorList { get; set; }
    }

    /// <summary>
    /// Maps between a session Api and its SessionResource for the base collection accessor. The Api
    /// is itself the resource, so creation and lookup return the Api they are given, and the real
    /// work sits in Save and CreateClientResource.
    /// </summary>
    public class SessionAccessor : PrimaryResourceCollectionAccessor<Api.Api, IList<SessionListItemResource>, SessionResource>
    {
        /// <summary>
        /// These are the client-facing export names, parsed from ExportType without regard to case.
        /// CreateClientResource writes the same names back, so a value that was read can be sent
        /// again unchanged.
        /// </summary>
        private enum SessionReportExportType
        {
            Html,
            Excel,
            Pdf,
            Rtf,
            Csv,
            Word,
            Default,
            Json
        }

        protected override IList<SessionListItemResource> CreateClientListResources(Api.Api apiBase, bool isAuthorized, Func<Api.Api, bool, bool> shouldInclude)
        {
            // A session sees only itself; no route lists sessions.
            throw new LanvalinRestException(LanvalinRestExceptionId.MethodNotAllowed, "Sessions cannot be listed.");
        }

        /// <summary>
        /// Creation reuses the Api built by the controller and applies a partial save, so fields
        /// absent from the request keep the Api's defaults.
        /// </summary>
        protected override Api.Api CreateApiResource(Api.Api apiBase, SessionResource clientResource, bool isAuthorized)
        {
            Save(clientResource, apiBase, false, isAuthorized);
            return apiBase;
        }

        /// <summary>
        /// The id is not used, because the Api given is already the session it names.
        /// </summary>
        protected override Api.Api GetApiResource(Api.Api apiBase, string id, bool isAuthorized)
        {
            return apiBase;
        }

        protected override bool DeleteApiResource(Api.Api apiBase, string id, bool isAuthorized)
        {
            // Deleting a session means deleting the Api's stored file, and success is reported
            // without any further check.
            apiBase.SetupData.DeleteApiFile();
            return true;
        }

        protected override void SaveApiResource(SessionResource clientResource, Api.Api apiResource, bool isComplete, bool isAuthorized)
        {
            Save(clientResource, apiResource, isComplete, isAuthorized);
        }

        /// <summary>
        /// Applies a SessionResource to the Api. With isComplete false, Page, ApiAction, ShowTabs
        /// and ShowErrorDetail are each written only when the request carries them. With isComplete
        /// true all four are written, and absent ones become null, the enum default, true and false
        /// respectively.
        /// </summary>
        private void Save(SessionResource clientResource, Api.Api api, bool isComplete, bool isAuthorized)
        {
            // Page
            if (isComplete || !string.IsNullOrWhiteSpace(clientResource.Page))
                api.SetupData.Page = clientResource.Page;

            // Action
            if (isComplete || !string.IsNullOrEmpty(clientResource.ApiAction))
                api.Action = string.IsNullOrEmpty(clientResource.ApiAction) ? default(wrApiAction)
                    : (wrApiAction)Enum.Parse(typeof(wrApiAction), clientResource.ApiAction);

            // ShowTabs
            if (isComplete || clientResource.ShowTabs.HasValue)
                api.ShowTabs = clientResource.ShowTabs.HasValue ? clientResource.ShowTabs.Value : true;

            // ShowErrorDetail
            if (isComplete || clientResource.ShowErrorDetail.HasValue)
                api.SetupData.ShowErrorDetail = clientResource.ShowErrorDetail.HasValue ? clientResource.ShowErrorDetail.Value : false;

            // A report is loaded only when a ReportPath is given or the save is complete.
            // Otherwise the else branch just reports whichever report is already active. The
            // ReportSettings null test never fails, because its getter creates an instance.
            if (isComplete || (clientResource.ReportSettings != null && !string.IsNullOrEmpty(clientResource.ReportSettings.ReportPath)))
            {
                // The loaded report is edited in memory by SetReportData and only then written
                // back with SaveToApi. A failed export check or a bad filter therefore throws
                // before the report is stored, though the simple fields above are already set on
                // the Api.
                var reportObject = api.ReportObjectFactory.LoadFromRepository(clientResource.ReportSettings.ReportPath, true, null, true);
                // A null from the repository becomes an InvalidRequest error, which covers both a
                // missing path and an unsupported report type.
                if (reportObject == null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "The requested report is either missing, or is not supported for this service.");
                }

                // Validation errors do not stop the save. Each one is reduced to the name of its
                // ReportErrorType, so two errors of the same type put that name into ErrorList
                // twice.
                if (reportObject.ValidationErrors.Count > 0)
                {
                    // Has validation errors on report load.
                    clientResource.ReportSettings.IsError = true;

                    var errorMessages = new List<string>() { };

                    foreach (var validationError in reportObject.ValidationErrors)
                    {
                        errorMessages.Add(validationError.ReportErrorType.ToString());
                    }

                    clientResource.ReportSettings.ErrorList = errorMessages.ToArray();
                }
                SetReportData(api, clientResource, reportObject);
                api.ReportObjectFactory.SaveToApi(reportObject);
                // Reading the factory's Active report back fills ReportSettings.Id and ReportPath
                // on the resource through its write-only ReportObject property.
                clientResource.ReportObject = api.ReportObjectFactory.Active;
            }
            else
            {
                if (api.ReportObjectFactory.Active != null)
                    clientResource.ReportObject = api.ReportObjectFactory.Active;
            }
        }
        private void SetReportData(Api.Api currentApi, SessionResource clientResource, ReportObject reportObject)
        {
            // A null ExportType means Default. Otherwise Enum.Parse ignores case, so "pdf" and
            // "PDF" both select Pdf, and a name outside SessionReportExportType throws from
            // Enum.Parse.
            SessionReportExportType exportType = clientResource.ExportType == null ? SessionReportExportType.Default : (SessionReportExportType)Enum.Parse(typeof(SessionReportExportType), clientResource.ExportType, true);

            // Verify that the specified export type is viable.
            string objectReportErrorMessage = "Report '" + reportObject.Name + "' does not support export to '" + exportType + "'.";
            // Both messages are built before the switch from the parsed value, so a request for
            // "pdf" is reported as Pdf.
            string apiReportErrorMessage = "The specified export type '" + exportType + "' has been disallowed globally.";
            // Html, Pdf, Rtf, Excel and Csv pass only if the report allows that output and the
            // Api's General settings allow it too. The report is checked first, so its refusal is
            // the one reported. Default, Word and Json are set with neither check.
            switch (exportType)
            {
                case SessionReportExportType.Default:
                    reportObject.ExportType = wrExportType.Default;
                    break;
                case SessionReportExportType.Html:
                    if (!reportObject.AllowOutputHtml) throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, objectReportErrorMessage);
                    if (!currentApi.General.AllowHtmlOutput) throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, apiReportErrorMessage);
                    reportObject.ExportType = wrExportType.Html;
                    break;

                case SessionReportExportType.Pdf:
                    if (!reportObject.AllowOutputPdf) throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, objectReportErrorMessage);
                    if (!currentApi.General.AllowPdfOutput) throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, apiReportErrorMessage);
                    reportObject.ExportType = wrExportType.PDF;
                    break;

                case SessionReportExportType.Rtf:
                    if (!reportObject.AllowOutputRtf) throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, objectReportErrorMessage);
                    if (!currentApi.General.AllowRtfOutput) throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, apiReportErrorMessage);
                    reportObject.ExportType = wrExportType.RTF;
                    break;

                case SessionReportExportType.Excel:
                    if (!reportObject.AllowOutputExcel) throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, objectReportErrorMessage);
                    if (!currentApi.General.AllowExcelOutput) throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, apiReportErrorMessage);
                    reportObject.ExportType = wrExportType.Excel;
                    break;

                case SessionReportExportType.Csv:
                    if (!reportObject.AllowOutputCsv) throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, objectReportErrorMessage);
                    if (!currentApi.General.AllowCsvOutput) throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, apiReportErrorMessage);
                    reportObject.ExportType = wrExportType.CSV;
                    break;

                case SessionReportExportType.Word:
                    reportObject.ExportType = wrExportType.Word;
                    break;

                case SessionReportExportType.Json:
                    reportObject.ExportType = wrExportType.JSON;
                    break;
            }

            // Only a Report takes sorts and filters, and an ExpressView takes filters only. Any
            // other report object gets just the export type set above.
            var report = reportObject as Report;
            var sortsResource = clientResource.ReportSettings.SortsResource;
            var filterItems = clientResource.ReportSettings.FilterItems;
            // Sorts and filters exist only in reports, not express view.
            if (report != null)
            {
                //Sorts
                if (sortsResource != null)
                {
                    if (sortsResource.SortItems != null) {
                        // With ReplaceFlag set, the existing sorts are cleared first, so the
                        // request's list becomes the whole sort order. Without it, matched sorts
                        // change direction and unmatched ones are appended. For sorts A and B and
                        // a request of B descending, the result is A then B descending, or with
                        // ReplaceFlag just B descending.
                        if (sortsResource.ReplaceFlag)
                            report.Sorts.Clear();
                        foreach (var sortItem in sortsResource.SortItems)
                        {
                            var sort = report.Sorts.GetSort(sortItem.Id);
                            // A sort that GetSort does not find is created with the item Id as its
                            // SortText. That is the value CreateClientResource returns as the Id.
                            if (sort == null) {
                                // New one
                                sort = report.Sorts.NewSort();
                                report.Sorts.Add(sort);
                                sort.SortText = sortItem.Id;
                            }
                            sort.AscendingFlag = sortItem.Asc;
                        }
                    }
                }
                //Filters
                if (filterItems != null)
                {
                    foreach (ReportFilterResource currentItem in filterItems)
                    {
                        // Name is resolved first. With neither Name nor FormulaText, EntityName
                        // and ColumnName are joined, so Orders and Total give "Orders.Total". With
                        // only FormulaText, the formula itself is the name. The resolved name is
                        // written back into the request item.
                        if (string.IsNullOrEmpty(currentItem.Name) && string.IsNullOrEmpty(currentItem.FormulaText))
                        {
                            if (string.IsNullOrEmpty(currentItem.EntityName) || string.IsNullOrEmpty(currentItem.ColumnName))
                            {
                                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Either Name or both EntityName and ColumnName need to be specified.");
                            }
                            currentItem.Name = string.Format("{0}.{1}", currentItem.EntityName, currentItem.ColumnName);
                        }
                        else if (string.IsNullOrEmpty(currentItem.Name))
                        {
                            currentItem.Name = currentItem.FormulaText;
                        }

                        // Existing filters are matched by exact, case-sensitive FilterText. The
                        // first match is updated in place and the search stops. Otherwise a new
                        // filter is appended, so a name repeated within one request updates the
                        // filter its first occurrence added.
                        bool itemExists = false;
                        foreach (Filter itemFilter in report.Filters)
                        {
                            if (itemFilter.FilterText == currentItem.Name)
                            {
                                itemExists = true;
                                UpdateFilter(itemFilter, currentItem);
                                break;
                            }
                        }

                        if (!itemExists)
                        {
                            Filter newFilter = CreateFilter(currentApi, currentItem);
                            report.Filters.Add(newFilter);
                        }
                    }
                }
            } else if (reportObject is Api.ExpressView.ExpressView && filterItems != null) {
                var expressView = reportObject as Api.ExpressView.ExpressView;
                foreach (var currentItem in filterItems)
                {
                    // ExpressView refuses formula filters outright, before any name is resolved.
                    if (!string.IsNullOrEmpty(currentItem.FormulaText))
                    {
                        throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Formula Filters currently not supported by ExpressView.");
                    }
                    if (string.IsNullOrEmpty(currentItem.Name))
                    {
                        if (string.IsNullOrEmpty(currentItem.EntityName) || string.IsNullOrEmpty(currentItem.ColumnName))
                        {
                            throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Either Name or both EntityName and ColumnName need to be specified.");
                        }
                        currentItem.Name = string.Format("{0}.{1}", currentItem.EntityName, currentItem.ColumnName);
                    }
                    // Get save name
                    Filter f = new Filter(currentApi.PageInfo);
                    // A throwaway Filter converts the entity.column text into its SaveName. That
                    // saved form is the name used to match and store ExpressView filters.
                    f.FilterText = currentItem.Name;
                    currentItem.Name = f.SaveName;

                    bool found = false;
                    // both stays true until a match turns up among the "all" filters, so the "any"
                    // list is searched only when that first search fails. A name present in both
                    // lists is updated only in the "all" one.
                    bool both = true;
                    // Check if filter exists in current "all" default filters ("and"ed together)
                    foreach (var currentFilter in expressView.AllFilters)
                    {
                        if (currentFilter.FilterText == currentItem.Name)
                        {
                            // A match changes only its values and operator. The request's AndFlag
                            // does not move an existing filter between the lists.
                            currentFilter.Values = currentItem.Values;
                            currentFilter.Operator = Filter.FilterUIOperatorText((wrFilterOperator)currentItem.Operator);
                            found = true;
                            both = false;
                            break;
                        }
                    }
                    if (both)
                    {
                        // If not in "all" filters, check "any" filters ("or"ed together)
                        foreach (var currentFilter in expressView.AnyFilters)
                        {
                            if (currentFilter.FilterText == currentItem.Name)
                            {
                                currentFilter.Values = currentItem.Values;
                                currentFilter.Operator = Filter.FilterUIOperatorText((wrFilterOperator)currentItem.Operator);
                                found = true;
                                break;
                            }
                        }
                    }
                    // If it's not in ExpressView already, convert to format that can be inserted
                    if (!found)
                    {
                        // The integer Operator is cast to wrFilterOperator and turned into the UI
                        // operator text that ExpressView filters store.
                        string opname = Filter.FilterUIOperatorText((wrFilterOperator)currentItem.Operator);

                        // An unmatched filter goes to the "any" list only when AndFlag is
                        // explicitly false. Null or true puts it in the "all" list.
                        if (currentItem.AndFlag != null && !(bool)currentItem.AndFlag)
                            expressView.AnyFilters.Add(new Api.ExpressView.ExpressViewFilter() { Values = currentItem.Values, FilterText = currentItem.Name, Operator = opname });
                        else
                            expressView.AllFilters.Add(new Api.ExpressView.ExpressViewFilter() { Values = currentItem.Values, FilterText = currentItem.Name, Operator = opname });
                    }
                }
            }
        }

        /// <summary>
        /// Builds the client view of a session from the Api. Report details are added only when
        /// SetupData has an active report id. Otherwise ReportSettings stays an empty instance
        /// whose SortsResource and FilterItems are null.
        /// </summary>
        protected override SessionResource CreateClientResource(Api.Api apiBase, bool isAuthorized)
        {
            var clientResource = new SessionResource();

            // Set session properties
            clientResource.Id = apiBase.Id;
            clientResource.Page = apiBase.SetupData.Page;
            // ApiAction goes through its setter, so the action's name is parsed back into the
            // enum.
            clientResource.ApiAction = apiBase.Action.ToString();
            clientResource.ShowTabs = apiBase.ShowTabs;
            clientResource.ShowErrorDetail = apiBase.SetupData.ShowErrorDetail;
            clientResource.AppUrl = apiBase.AppUrl;
            clientResource.ApiKey = apiBase.ApiKey;

            // Report Settings
            if (!string.IsNullOrEmpty(apiBase.SetupData.ActiveReportId))
            {
                // Using LoadFromAPI or Repository does not always produce the same results.
                var reportObject = apiBase.ReportObjectFactory.LoadFromApi(false, false);
                // ReportPath here is the active report's Name, not the FolderName plus BaseName
                // that the ReportObject setter uses after a save.
                clientResource.ReportSettings.ReportPath = apiBase.ReportObjectFactory.Active.Name;
                clientResource.ReportSettings.Id = apiBase.ReportObjectFactory.Active.Id; 
                // A fresh sorts resource is created so that ReportSorts can fill SortItems below.
                // Its ReplaceFlag stays false unless the controller copies over the request's
                // flag.
                clientResource.ReportSettings.SortsResource = new ReportSortsResource();

                //Export Type
                switch (reportObject.ExportType)
                {
                    // Each export type maps to the matching SessionReportExportType name, so
                    // SetReportData can parse it back. A value outside these cases leaves
                    // ExportType null, which reads back as Default.
                    case wrExportType.Html:
                        clientResource.ExportType = "Html";
                        break;
                    case wrExportType.Default:
                        clientResource.ExportType = "Default";
                        break;
                    case wrExportType.PDF:
                        clientResource.ExportType = "Pdf";
                        break;
                    case wrExportType.Excel:
                        clientResource.ExportType = "Excel";
                        break;
                    case wrExportType.RTF:
                        clientResource.ExportType = "Rtf";
                        break;
                    case wrExportType.CSV:
                        clientResource.ExportType = "Csv";
                        break;
                    case wrExportType.Word:
                        clientResource.ExportType = "Word";
                        break;
                    case wrExportType.JSON:
                        clientResource.ExportType = "Json";
                        break;

                }
                List<ReportFilterResource> filterResourceList = new List<ReportFilterResource>();

                // Sorts are gathered into a ReportSortCollection, which the ReportSorts setter
                // later flattens into SortItems.
                ReportSortCollection sortCollection = new ReportSortCollection(apiBase.PageInfo);

                // Handle Filters and Sorts for ExpressView and regular Reports
                if (reportObject is Report)
                {
                    var report = (Report)reportObject;
                    foreach (var currentFilter in report.Filters)
                    {
                        ReportFilterResource fitem = new ReportFilterResource();
                        // FormulaText is filled only for formula filters, while Name carries the
                        // filter text for every filter. A returned formula filter sent back
                        // therefore matches itself by name.
                        if (currentFilter.IsFormula)
                            fitem.FormulaText = currentFilter.FilterText;
                        fitem.Name = currentFilter.FilterText;
                        // Only the first of the filter's entity names is returned as EntityName.
                        fitem.EntityName = currentFilter.EntityNames[0];
                        fitem.ColumnName = currentFilter.ColumnName;
                        fitem.AndFlag = currentFilter.AndFlag;
                        fitem.Prompt = currentFilter.Prompt;
                        // by name, as a PATCH/PUT of FilterItems takes it (GetDataTypeFromName)
                        fitem.DataType = GetNameFromDataType(currentFilter.DataType);
                        fitem.GroupWithNext = currentFilter.GroupWithNext;
                        fitem.Operator = (int)currentFilter.Operator;
                        // DataValues are flattened to their Value strings, the same form that
                        // UpdateFilter takes back through AddValue.
                        List<string> lst = new List<string>();
                        foreach (DataValue item in currentFilter.DataValues)
                        {
                            lst.Add(item.Value);
                        }
                        fitem.Values = lst.ToArray();
                        filterResourceList.Add(fitem);
                    }
                    foreach (var currentSort in report.Sorts)
                    {
                        // Each sort is copied into a new Sort with the same text and direction,
                        // not shared with the report.
                        sortCollection.Add(new Sort(apiBase.PageInfo, currentSort.SortText, currentSort.AscendingFlag));
                    }
                } else if (reportObject is Api.ExpressView.ExpressView)
                {
                    var report = (Api.ExpressView.ExpressView)reportObject;
                    foreach (var currentFilter in report.AllFilters)
                    {
                        ReportFilterResource fitem = new ReportFilterResource();
                        // AndFlag records which list a filter came from, true for "all" and false
                        // for "any". This matches how SetReportData files new filters.
                        fitem.AndFlag = true;
                        fitem.Name = currentFilter.FilterText;
                        // The stored UI operator text is turned back into its enum and then into
                        // its integer, the inverse of the conversion in SetReportData.
                        fitem.Operator = (int)Filter.FilterOperatorEnum(currentFilter.Operator);
                        fitem.Values = currentFilter.Values;
                        filterResourceList.Add(fitem);
                    }
                    foreach (var currentFilter in report.AnyFilters)
                    {
                        ReportFilterResource fitem = new ReportFilterResource();
                        fitem.AndFlag = false;
                        fitem.Name = currentFilter.FilterText;
                        fitem.Operator = (int)Filter.FilterOperatorEnum(currentFilter.Operator);
                        fitem.Values = currentFilter.Values;
                        filterResourceList.Add(fitem);
                    }
                }

                clientResource.ReportSettings.FilterItems = filterResourceList.ToArray();
                clientResource.ReportSettings.SortsResource.ReportSorts = sortCollection;
            }

            return clientResource;
        }
        /// <summary>
        /// Builds a filter on the Api's PageInfo and fills it exactly as an update would.
        /// </summary>
        private Filter CreateFilter(Api.Api currentApi, ReportFilterResource filterItem)
        {
            Filter result = new Filter(currentApi.PageInfo);
            UpdateFilter(result, filterItem);
            return result;
        }

        /// <summary>
        /// Copies a request item onto a filter. FilterText and Operator are written every time, and
        /// an item that never set Operator carries 0. DataType, Values and the three flags change
        /// only when the item supplies them. Values replace the old list only if there is at least
        /// one, so an empty array keeps the existing values.
        /// </summary>
        private void UpdateFilter(Filter reportFilter, ReportFilterResource filterItem)
        {
            if (!string.IsNullOrEmpty(filterItem.DataType))
            {
                reportFilter.DataType = GetDataTypeFromName(filterItem.DataType);
            }
            reportFilter.FilterText = filterItem.Name;

            reportFilter.Operator = (wrFilterOperator)filterItem.Operator;

            if (filterItem.Values != null && filterItem.Values.Length > 0)
            {
                reportFilter.DataValues.Clear();
                foreach (var value in filterItem.Values)
                {
                    reportFilter.AddValue(value);
                }
            }

            if (filterItem.AndFlag != null)
            {
                reportFilter.AndFlag = (bool)filterItem.AndFlag;
            }

            if (filterItem.Prompt != null)
            {
                reportFilter.Prompt = (bool)filterItem.Prompt;
            }

            if (filterItem.GroupWithNext != null)
            {
                reportFilter.GroupWithNext = (bool)filterItem.GroupWithNext;
            }

        }
        /// <summary>
        /// Name matching ignores case, and an empty or unknown name gives String. So "Date" and
        /// "DATE" both give Date, "money" gives String, and "guid" maps to Uuid.
        /// </summary>
        private int GetDataTypeFromName(string name)
        {

            if (string.IsNullOrEmpty(name)) return (int)DataType.String;
            switch (name.ToLower())
            {
                case "string":
                    return (int)DataType.String;
                case "date":
                    return (int)DataType.Date;
                case "integer":
                    return (int)DataType.Integer;
                case "boolean":
                    return (int)DataType.Boolean;
                case "numeric":
                    return (int)DataType.Numeric;
                case "float":
                    return (int)DataType.Float;
                case "decimal":
                    return (int)DataType.Decimal;
                case "guid":
                    return (int)DataType.Uuid;
                case "datetime":
                    return (int)DataType.DateTime;
                default:
                    return (int)DataType.String;
            }
        }

        /// <summary>
        /// Inverse of GetDataTypeFromName for the listed types. Any other value is reported as
        /// "string", so reading a filter and writing it back turns that type into String.
        /// </summary>
        private string GetNameFromDataType(int dataType)
        {
            switch (dataType)
            {
                case (int)DataType.String:
                    return "string";
                case (int)DataType.Date:
                    return "date";
                case (int)DataType.Integer:
                    return "integer";
                case (int)DataType.Boolean:
                    return "boolean";
                case (int)DataType.Numeric:
                    return "numeric";
                case (int)DataType.Float:
                    return "float";
                case (int)DataType.Decimal:
                    return "decimal";
                case (int)DataType.Uuid:
                    return "guid";
                case (int)DataType.DateTime:
                    return "datetime";
                default:
                    return "string";
            }
        }
    }

    /// <summary>
    /// One filter as sent or returned. Name may be filled in from EntityName and ColumnName or from
    /// FormulaText. Operator is the integer of a wrFilterOperator. The nullable flags leave a
    /// filter unchanged when null.
    /// </summary>
    public class ReportFilterResource
    {
        public string Name { get; set; }

        public string EntityName { get; set; }

        public string DataType { get; set; }

        public string ColumnName { get; set; }

        public string[] Values { get; set; }

        public int Operator { get; set; }

        public bool? AndFlag { get; set; }

        public bool? Prompt { get; set; }

        public bool? GroupWithNext { get; set; }

        public string FormulaText { get; set; }
    }

    public class ReportSortsResource : IClientResource
    {
        public string Id { get; set; }

        /// <summary>
        /// When true, SetReportData clears a Report's sorts before applying SortItems.
        /// </summary>
        public bool ReplaceFlag { get; set; }

        public ReportSortResourceItem[] SortItems { get; set; }

        /// <summary>
        /// Write-only: the array is sized from Count and filled in enumeration order, so SortItems
        /// keeps the collection's order.
        /// </summary>
        public ReportSortCollection ReportSorts
        {
            set
            {
                SortItems = new ReportSortResourceItem[value.Count];

                int index = 0;

                foreach (var sort in value)
                {
                    SortItems[index++] = new ReportSortResourceItem(sort);
                }
            }
        }
    }

    public class ReportSortResourceItem
    {
        public string Id { get; set; }

        public bool Asc { get; set; }
        /// <summary>
        /// Lets an item be built empty and filled through its Id and Asc properties.
        /// </summary>
        public ReportSortResourceItem() { }
        public ReportSortResourceItem(Sort sort)
        {
            Sort = sort;
        }

        /// <summary>
        /// Write-only: copies the sort's text into Id and its direction into Asc. The Sort object
        /// itself is not kept.
        /// </summary>
        public Sort Sort 
        {            
            set 
            {
                Id = value.SortText;
                Asc = value.AscendingFlag;
            }
        }

    }

}
