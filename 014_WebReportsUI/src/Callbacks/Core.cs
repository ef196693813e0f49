/*
 * Provides the Ajax callbacks for the report client: language text, session renewal, version
 * details, user preferences, cookies, and running named action events against a report. Each
 * callback gets the session's PageInfo from SessionVar and reads its setup data. Preference calls
 * go to cookies or to a server event, depending on the configured storage. ExecuteAction is the
 * main path. It deserializes ActionArgs and restores or loads a report into the page info. It then
 * runs the named action event and returns both results in one ActionReturnData. The save-data
 * classes give the JSON shape the client sends for each report type.
 */
using System;
using WebReports.Ajax;

namespace WebReports.UI.Callbacks
{
    /// <summary>
    /// Pairs a data source with a statement; the constructor sets both public fields.
    /// </summary>
    public class SQLData
    {
        public string dataSource;
        public string statement;

        public SQLData(string dataSource, string statement)
        {
            this.dataSource = dataSource;
            this.statement = statement;
        }
    }

    /// <summary>
    /// GetVersionInfo fills this and returns it to the client as five public string fields.
    /// </summary>
    public class VersionInfo
    {
        public string version;
        public string release;
        public string build;
        public string configFn;
        public string commitHash;

        public VersionInfo(string version, string release, string build, string configFn, string commitHash)
        {
            this.version = version;
            this.release = release;
            this.build = build;
            this.configFn = configFn;
            this.commitHash = commitHash;
        }
    }

    // Classes that are used to deserialize the JSON report data passed in from client
    #region Report SaveData
    public class AdvancedReportSaveData
    {
        /// <summary>
        /// ExecuteAction passes this through LZString.decompressFromUTF16 before saving, so it must
        /// arrive compressed in that form.
        /// </summary>
        public string ReportHtml;
        /// <summary>
        /// Items are left untyped here and passed straight through to Design.SaveReportProcess.
        /// </summary>
        public object[] WidgetParcels; // not actual type due to server compile forward reference
    }

    public class SimpleExpressReportSaveData
    {
        public Client.ClientExpressReport ClientReportData;
        /// <summary>
        /// This flag, and the same flag in the classes below, is passed unchanged to the matching
        /// save process in ExecuteAction.
        /// </summary>
        public bool SaveAsAdvanced;
    }

    public class SimpleCrossTabReportSaveData
    {
        public Client.ClientCrossTabReport ClientReportData;
        public bool SaveAsAdvanced;
    }

    public class SimpleAdvancedReportSaveData
    {
        public Client.ClientAdvancedReport ClientReportData;
        public bool SaveAsAdvanced;
    }

    public class DashboardReportSaveData
    {
        public Client.ClientDashboardReport ClientReportData;
    }

    public class ChainedReportSaveData
    {
        public Client.ClientChainedReport ClientReportData;
    }

    public class ExpressViewSaveData
    {
        public Client.ClientExpressView ClientReportData;
        public bool SaveAsAdvanced;
    }

    public class DashboardVizSaveData
    {
        public Client.ClientExpressView ClientReportData;
        public bool SaveAsAdvanced;
        /// <summary>
        /// ExecuteAction builds the visualization's name from this value plus " (Visualization)",
        /// replacing the name sent in ClientReportData.
        /// </summary>
        public string DashboardFullName;
    }

    public class HtmlViewerSaveData
    {
        /// <summary>
        /// ExecuteAction passes these adjustments to Execute.SaveReportProcess together with
        /// ReportData and ExecutionId.
        /// </summary>
        public Client.ClientReportAdjustments Adjustments;
    }
    #endregion

    /// <summary>
    /// Deserialized from actionArgsJson in ExecuteAction. ReportSaveDataJson, ReportData,
    /// ExecutionId and ReportName are tested in that order, and only the first non-null one decides
    /// how the report is restored. EventName then picks the action event to run.
    /// </summary>
    public class ActionArgs
    {
        public string EventName;
        public string ExecutionId;
        public string ReportData;
        public string ReportName;
        public string ReportType;
        /// <summary>
        /// A second JSON document whose shape depends on ReportType; for example, "advanced" maps
        /// to AdvancedReportSaveData and "chained" to ChainedReportSaveData.
        /// </summary>
        public string ReportSaveDataJson;
        public string UdfData;
    }

    /// <summary>
    /// UserResponse carries the action event's result. SaveCallbackData is set only when
    /// ExecuteAction takes the save-data branch with a known report type.
    /// </summary>
    public class ActionReturnData
    {
        public object UserResponse;
        public object SaveCallbackData;
    }

    public class Core
    {
        /// <summary>
        /// One static logger shared by every callback in this class.
        /// </summary>
        static readonly Api.Common.Logger logger = Api.Common.Log.GetLogger("Lanvalin Logger");

        #region GetLanguageInfo()
        [AjaxMethod(AjaxSessionStateRequirement.None)]
        public static Api.Common.LanguageInfo GetLanguageInfo(string id, bool textFallback)
        {
            logger.DebugFormat("GetLanguageInfo request for id: {0}", id);

            return Api.Common.LanguageDictionary.GetLanguageInfo(id, textFallback); // XSS Approved
        }
        #endregion

        #region RenewSession()
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static void RenewSession()
        {
            // Simply calling this function has the effect of renewing the session timeout period.
        }
        #endregion

        #region GetVersionInfo()
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static VersionInfo GetVersionInfo()
        {
            var version = Api.Common.Utilities.GetVersion();

            // Make sure session is ready
            Api.Common.PageInfo pageInfo = Api.Common.SessionVar.GetPageInfo();

            // The last argument is a fixed literal, not read at run time.
            return new VersionInfo(
                version.Major.ToString() + "." + version.Minor.ToString()
                , version.Build.ToString()
                , version.Revision.ToString()
                , pageInfo.SetupData.RawData.configFn
                , "f02afbf9e81da70d591f9643651a534d964c8e28"
                );
        }
        #endregion

        #region GetUserPreference()
        /// <summary>
        /// Gets a user preference from the user preference storage. (e.g., getting a user's default designer UI mode)
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static string GetUserPreference(string id)
        {
            Api.Common.PageInfo pageInfo = Api.Common.SessionVar.GetPageInfo();

            // The configured storage picks the route. Cookie reads through ExternalInterface,
            // ServerEvent asks the OnGetUserPreference handler, and any other value throws.
            switch (pageInfo.SetupData.General.UserPreferenceStorage)
            {
                case Api.wrUserPreferenceStorage.Cookie:
                    return Api.Common.ExternalInterface.GetUserPreference(pageInfo, id);
                case Api.wrUserPreferenceStorage.ServerEvent:
                    // At least one OnGetUserPreference handler must be registered. The result is
                    // cast with "as", so a handler that returns a non-string gives null.
                    if (pageInfo.SetupData.ServerEvents.GetItems(Api.Programmability.ServerEventType.OnGetUserPreference).Count == 0)
                    {
                        throw new Exception("Tried to load user preference from server event, but the server event is not setup properly");
                    }
                    return pageInfo.SetupData.ServerEvents.Execute(Api.Programmability.ServerEventType.OnGetUserPreference, null, id) as string;
                default:
                    throw new Exception(string.Format("Invalid user preference storage id: {0}", id));
            }
        }
        #endregion

        #region SetUserPreference()
        /// <summary>
        /// Sets a user preference in the user preference storage.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static void SetUserPreference(string id, string value)
        {
            Api.Common.PageInfo pageInfo = Api.Common.SessionVar.GetPageInfo();

            // Routes the same way as GetUserPreference, but the ServerEvent branch runs the
            // OnSetUserPreference event without first counting its handlers.
            switch (pageInfo.SetupData.General.UserPreferenceStorage)
            {
                case Api.wrUserPreferenceStorage.Cookie:
                    Api.Common.ExternalInterface.SetUserPreference(pageInfo, id, value);
                    break;
                case Api.wrUserPreferenceStorage.ServerEvent:
                    pageInfo.SetupData.ServerEvents.Execute(Api.Programmability.ServerEventType.OnSetUserPreference, null, id, value);
                    break;
                default:
                    throw new Exception(string.Format("Invalid user preference storage id: {0}", id));
            }
        }
        #endregion

        #region GetCookie()
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static string GetCookie(string name)
        {
            var cookies = System.Web.HttpContext.Current.Request;
            // Reads the incoming request's cookies and returns null when the browser sent no
            // cookie of that name.
            return cookies.Cookies[name] != null ? cookies.Cookies[name].Value : null;
        }
        #endregion

        #region DeleteCookie()
        /// <summary>
        /// Removes any cookie of this name set during this response and sends an expired one in
        /// its place, so a cookie already stored in the browser is deleted as well.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static void DeleteCookie(string name)
        {
            var cookies = System.Web.HttpContext.Current.Response;
            if (cookies.Cookies[name] != null) 
            {
                cookies.Cookies.Remove(name);
            }
            var expiredCookie = new System.Web.HttpCookie(name);
            // An expiry one day in the past makes the browser drop any copy it has stored.
            expiredCookie.Expires = DateTime.Now.AddDays(-1);
            cookies.Cookies.Add(expiredCookie);
        }
        #endregion

        #region SetCookie()
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static void SetCookie(string name, string value)
        {
            var cookies = System.Web.HttpContext.Current.Response;
            var newCookie = new System.Web.HttpCookie(name, value);
            // The cookie lasts one day from the server's local time.
            newCookie.Expires = DateTime.Now.AddDays(1);

            // Adds the cookie when the response has none of this name yet; otherwise Set replaces
            // it, so the response carries one cookie per name.
            if (cookies.Cookies[name] == null)
                cookies.Cookies.Add(newCookie);
            else
                cookies.Cookies.Set(newCookie);
        }
        #endregion

        #region ExecuteAction()
        /// <summary>
        /// Returns null without running any action event when the requested report can't be loaded;
        /// otherwise returns an ActionReturnData.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static object ExecuteAction(string actionArgsJson, object[] userArgs)
        {
            // Initialize the page info
            Api.Common.PageInfo pageInfo = Api.Common.SessionVar.GetPageInfo();
            // The Javascript function mode and the language dictionary are set up before any
            // report is restored or any event runs.
            pageInfo.FunctionMode = Api.Common.FunctionMode.Javascript;

            // Setup defaults
            pageInfo.LoadLanguageDict();

            // Setup return data
            var returnData = new ActionReturnData();

            // Optionally restore report state from the client's json
            ActionArgs actionArgs = Api.Common.Json.Deserialize(actionArgsJson, typeof(ActionArgs)) as ActionArgs;

            // Save data takes precedence: when it is present, the later branches are skipped even
            // if ReportData, ExecutionId or ReportName is also set.
            if (actionArgs.ReportSaveDataJson != null)
            {
                // Each case deserializes ReportSaveDataJson into its own save-data class, passes
                // it to that designer's save process, and stores the result as SaveCallbackData.
                switch (actionArgs.ReportType)
                {
                    case "advanced":
                        AdvancedReportSaveData advancedReportSaveData = Api.Common.Json.Deserialize(actionArgs.ReportSaveDataJson, typeof(AdvancedReportSaveData)) as AdvancedReportSaveData;
                        string decompressedReportHtml = Api.Common.LZString.decompressFromUTF16(advancedReportSaveData.ReportHtml);
                        returnData.SaveCallbackData = Design.SaveReportProcess(pageInfo, decompressedReportHtml, actionArgs.ReportData, false, true, advancedReportSaveData.WidgetParcels, true, false);
                        // Validates the report that the save left active in ReportObjectFactory.
                        pageInfo.ReportObjectFactory.Active.Validate(false);
                        break;

                    case "simpleexpress":
                        SimpleExpressReportSaveData simpleExpressReportSaveData = Api.Common.Json.Deserialize(actionArgs.ReportSaveDataJson, typeof(SimpleExpressReportSaveData)) as SimpleExpressReportSaveData;
                        returnData.SaveCallbackData = SimpleDesign.SaveExpressCallbackProcess(pageInfo, simpleExpressReportSaveData.ClientReportData, simpleExpressReportSaveData.SaveAsAdvanced, true, actionArgs.UdfData);
                        break;

                    case "simpleadvanced":
                    // Simple standard and simple advanced reports share one save-data shape and
                    // one save process.
                    case "simplestandard":
                        SimpleAdvancedReportSaveData simpleAdvanceReportSaveData = Api.Common.Json.Deserialize(actionArgs.ReportSaveDataJson, typeof(SimpleAdvancedReportSaveData)) as SimpleAdvancedReportSaveData;
                        returnData.SaveCallbackData = SimpleDesign.SaveAdvancedCallbackProcess(pageInfo, simpleAdvanceReportSaveData.ClientReportData, simpleAdvanceReportSaveData.SaveAsAdvanced, true, false);
                        break;

                    case "simplecrosstab":
                        SimpleCrossTabReportSaveData simpleCrossTabReportSaveData = Api.Common.Json.Deserialize(actionArgs.ReportSaveDataJson, typeof(SimpleCrossTabReportSaveData)) as SimpleCrossTabReportSaveData;
                        returnData.SaveCallbackData = SimpleDesign.SaveCrossTabCallbackProcess(pageInfo, simpleCrossTabReportSaveData.ClientReportData, simpleCrossTabReportSaveData.SaveAsAdvanced, true);
                        break;

                    case "htmlviewer":
                        HtmlViewerSaveData htmlViewerSaveData = Api.Common.Json.Deserialize(actionArgs.ReportSaveDataJson, typeof(HtmlViewerSaveData)) as HtmlViewerSaveData;
                        Api.Reports.Report report = Execute.SaveReportProcess(pageInfo, actionArgs.ReportData, htmlViewerSaveData.Adjustments, actionArgs.ExecutionId, null);
                        // When the viewer save returns no report, SaveCallbackData stays null.
                        returnData.SaveCallbackData = (report != null) ? UI.Client.ClientReportInfo.Load(pageInfo, report) : null;
                        break;

                    case "dashboard":
                        DashboardReportSaveData dashboardReportSaveData = Api.Common.Json.Deserialize(actionArgs.ReportSaveDataJson, typeof(DashboardReportSaveData)) as DashboardReportSaveData;
                        returnData.SaveCallbackData = DashboardDesign.SaveCallbackProcess(pageInfo, dashboardReportSaveData.ClientReportData, false);
                        break;

                    case "chained":
                        ChainedReportSaveData chainedReportSaveData = Api.Common.Json.Deserialize(actionArgs.ReportSaveDataJson, typeof(ChainedReportSaveData)) as ChainedReportSaveData;
                        returnData.SaveCallbackData = ChainedDesign.SaveCallbackProcess(pageInfo, chainedReportSaveData.ClientReportData, true);
                        break;

                    case "expressview":
                        ExpressViewSaveData expressViewReportSaveData = Api.Common.Json.Deserialize(actionArgs.ReportSaveDataJson, typeof(ExpressViewSaveData)) as ExpressViewSaveData;
                        returnData.SaveCallbackData = ExpressViewDesign.SaveCallbackProcess(pageInfo, expressViewReportSaveData.ClientReportData, expressViewReportSaveData.SaveAsAdvanced, actionArgs.UdfData, true);
                        break;

                    case "dashboardviz":
                        DashboardVizSaveData dashabordVizReportSaveData = Api.Common.Json.Deserialize(actionArgs.ReportSaveDataJson, typeof(DashboardVizSaveData)) as DashboardVizSaveData;
                        // For example, DashboardFullName "Sales" gives the name "Sales
                        // (Visualization)"; after that the data is saved as an expressview.
                        dashabordVizReportSaveData.ClientReportData.Name = dashabordVizReportSaveData.DashboardFullName + " (Visualization)";
                        returnData.SaveCallbackData = ExpressViewDesign.SaveCallbackProcess(pageInfo, dashabordVizReportSaveData.ClientReportData, dashabordVizReportSaveData.SaveAsAdvanced, actionArgs.UdfData, true);
                        break;

                    default:
                        // An unknown type is only logged. The action event below still runs, with
                        // nothing restored from the save data.
                        logger.Error("Misc.ExecuteAction - Unknown Report Format: " + actionArgs.ReportType);
                        break;
                }
            }
            else if (actionArgs.ReportData != null)
            {
                // Load report data after any report type save states are complete
                if (pageInfo.ReportObjectFactory.LoadFromData(actionArgs.ReportData) == null)
                {
                    return null;
                }
            }
            else if (actionArgs.ExecutionId != null)
            {
                // Load cached execution report if present
                Api.Execute.IExecution execution = Api.Execute.ExecutionManager.GetExecution(pageInfo, new Guid(actionArgs.ExecutionId));

                // A missing execution ends the call. Otherwise the report is reloaded from the
                // repository by the execution's name and must come back as a Report, or the call
                // returns null.
                if (execution == null)
                    return null;

                // Load the report
                if (!(pageInfo.ReportObjectFactory.LoadFromRepository(execution.Name, false, null, true) is Api.Reports.Report))
                    return null;
            }
            else if (actionArgs.ReportName != null)
            {
                // Load report from repository
                if (pageInfo.ReportObjectFactory.LoadFromRepository(actionArgs.ReportName, actionArgs.UdfData, true) == null)
                {
                    return null;
                }
            }

            // Runs with the caller's userArgs whether or not any branch above loaded a report.
            object received = pageInfo.SetupData.ActionEvents.ExecuteByName(actionArgs.EventName, userArgs);
            // A JavascriptAction result is unwrapped to its GetReturnData value; any other result,
            // null included, is returned as is.
            returnData.UserResponse = (received is Api.Programmability.JavascriptAction)
                ? ((Api.Programmability.JavascriptAction)received).GetReturnData()
                : received;

            return returnData;
        }
        #endregion

        #region LoadActionUserCtrl()
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static Controls.ResponseContent LoadActionUserCtrl(string ctrlName, object[] userArgs)
        {
            // Load control and return output
            Controls.ControlLoader controlLoader = new Controls.ControlLoader(Api.Common.SessionVar.GetPageInfo());
            // Whatever control ctrlName names, rendering targets the element with the ID
            // ReportDescriptionTitleLbl.
            controlLoader.LoadControl(ctrlName);

            // For the report description, the ID is the same as the class name, so use the Class
            // name to get the element to render/morph
            return controlLoader.Render("ReportDescriptionTitleLbl");
        }
        #endregion

        #region Ctor()
        public Core()
        {
        }
        #endregion
   }
}
