using System;
using System.IO;
using System.Web;
using System.Xml.Serialization;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Programmability;
using WebReports.Api.ReportMgmt;
using WebReports.Api.Reports;
using WebReports.Api.Roles;

namespace WebReports.Api
{
    /// <summary>
    /// An Api session: a copy of a setup config that a program (SOAP, REST, the scheduler, monitoring) changes
    /// for one user, saved by its id under the engine folder's Temp/Api/ and loaded again by that id.
    /// </summary>
    public partial class Api
    {
        /// <summary>What a saved session holds.</summary>
        [XmlRoot("ApiSession")]
        public partial class SessionData
        {
            public string ConfigFn;
            public wrApiAction Action;
            public string DefaultFolderName;
            public string DefaultReportName;
            public bool ShowTabs;
            public string WebReportsBaseUrl;
            /// <summary>The session's web page and error detail (REST Sessions' Page and ShowErrorDetail).</summary>
            public string Page;
            public bool ShowErrorDetail;
            public SetupData SetupData;
            /// <summary>The active report's XML.</summary>
            public string ActiveReport;
        }

        static readonly XmlSerializer sessionSerializer = new XmlSerializer(typeof(SessionData));

        /// <summary>An empty session, to be filled by LoadFromWebServiceApi or LoadFromRestApi.</summary>
        public Api() { }

        /// <summary>A session over the setup that a page info already holds.</summary>
        public Api(PageInfo pageInfo)
        {
            PageInfo = pageInfo;
            AppPath = pageInfo.SetupData.AppPath;
            Id = NewId();
            SetupData.ApiId = Id;
        }

        /// <summary>A new session over the config configFn (default WebReports.xml) under appPath/Config.</summary>
        public Api(string appPath, string configFn, string configStorageConnStr, bool isWebServiceApi)
            : this(appPath, true, configFn, configStorageConnStr, isWebServiceApi) { }

        public Api(string appPath, bool isApi, string configFn, string configStorageConnStr, bool isWebServiceApi)
        {
            AppPath = appPath;
            ConfigStorageConnStr = configStorageConnStr;
            PageInfo = new PageInfo(isApi, isWebServiceApi, false);
            PageInfo.LoadSetup(appPath, configFn);
            Id = NewId();
            SetupData.ApiId = Id;
        }

        static string NewId() { return Guid.NewGuid().ToString("N"); }

        public string Id { get; private set; }
        /// <summary>The id as the web UI takes it in its url (api=...).</summary>
        public string UrlData { get { return Id; } }
        public string AppPath { get; private set; }
        public string ConfigStorageConnStr { get; private set; }
        public PageInfo PageInfo { get; private set; }
        /// <summary>Set when loading a session failed; the caller throws it.</summary>
        public Exception Exception { get; private set; }
        /// <summary>When set, REST accessors leave SaveData to the caller (a batch saves once at its end).</summary>
        public bool DeferRestSaveData { get; set; }

        public wrApiAction Action { get; set; }
        public string DefaultFolderName { get; set; }
        public string DefaultReportName { get; set; }
        public bool ShowTabs { get; set; }
        public string WebReportsBaseUrl { get; set; }

        public SetupData SetupData { get { return PageInfo.SetupData; } }
        public ReportObjectFactory ReportObjectFactory { get { return PageInfo.ReportObjectFactory; } }
        Scheduler.ReportScheduler reportScheduler;
        /// <summary>The scheduler of the session's setup (its schedule remoting hosts).</summary>
        public Scheduler.ReportScheduler ReportScheduler { get { return reportScheduler ?? (reportScheduler = new Scheduler.ReportScheduler(PageInfo)); } }
        /// <summary>The url that opens the web UI on this session: its page (REST Sessions' Page), else DefaultWebPage.</summary>
        public string AppUrl
        {
            get
            {
                string page = string.IsNullOrEmpty(SetupData.Page) ? DefaultWebPage : SetupData.Page;
                return (WebReportsBaseUrl ?? "").TrimEnd('/') + "/" + GetUrlParamString(page, SetupData.ShowErrorDetail);
            }
        }
        public const string DefaultWebPage = "ApiHome.aspx";
        public General General { get { return SetupData.General; } }
        public EntityCollection Entities { get { return SetupData.Entities; } }
        public JoinCollection Joins { get { return SetupData.Joins; } }
        public DataSourceCollection DataSources { get { return SetupData.DataSources; } }
        public ParameterCollection Parameters { get { return SetupData.Parameters; } }
        public RoleCollection Roles { get { return SetupData.Roles; } }
        public ServerEventCollection ServerEvents { get { return SetupData.ServerEvents; } }
        public UdfFunctionCollection CustomFunctions { get { return SetupData.Functions; } }

        /// <summary>The report and folder store of the session's report path (General.ReportPath: the active role's where it sets one).</summary>
        public ReportMgmtBase ReportManagement { get { return ReportMgmtBase.GetObject(PageInfo); } }

        /// <summary>Saves the session by its id and returns the id.</summary>
        public string SaveData(bool isTemp = false)
        {
            var data = new SessionData
            {
                ConfigFn = SetupData.RawData.configFn, Action = Action, DefaultFolderName = DefaultFolderName,
                DefaultReportName = DefaultReportName, ShowTabs = ShowTabs, WebReportsBaseUrl = WebReportsBaseUrl, SetupData = SetupData,
                Page = SetupData.Page, ShowErrorDetail = SetupData.ShowErrorDetail,
                ActiveReport = ReportObjectFactory.Active == null ? null : ReportObjectFactory.Active.GetOuterXml()
            };
            string fn = SetupData.ApiFile(Id);
            Directory.CreateDirectory(Path.GetDirectoryName(fn));
            using (var stream = File.Create(fn))
                General.AsStored(() => sessionSerializer.Serialize(stream, data));
            return Id;
        }

        /// <summary>Loads the session saved under apiId.</summary>
        public void LoadFromWebServiceApi(string appPath, string apiId)
        {
            Load(appPath, apiId, true);
            if (Exception != null)
                throw Exception;
        }

        /// <summary>Loads the REST session sid; on failure Exception is set.</summary>
        public void LoadFromRestApi(string appPath, string sid, string configStorageConnStr, string configFn)
        {
            ConfigStorageConnStr = configStorageConnStr;
            Load(appPath, sid, false);
        }

        void Load(string appPath, string apiId, bool isWebServiceApi)
        {
            AppPath = appPath = SetupData.ResolveAppPath(appPath);
            Exception = null;
            var probe = new SetupData { RawData = new SetupRawData { appPath = appPath } };
            if (string.IsNullOrWhiteSpace(apiId) || apiId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(probe.ApiFile(apiId)))
            {
                Exception = new ApiSessionNotFoundException(apiId);
                return;
            }
            SessionData data;
            using (var stream = File.OpenRead(probe.ApiFile(apiId)))
                data = (SessionData)sessionSerializer.Deserialize(stream);
            Id = apiId;
            Action = data.Action;
            DefaultFolderName = data.DefaultFolderName;
            DefaultReportName = data.DefaultReportName;
            ShowTabs = data.ShowTabs;
            WebReportsBaseUrl = data.WebReportsBaseUrl;
            data.SetupData.RawData = new SetupRawData { appPath = appPath, configFn = data.ConfigFn };
            data.SetupData.ApiId = apiId;
            data.SetupData.Page = data.Page;
            data.SetupData.ShowErrorDetail = data.ShowErrorDetail;
            PageInfo = new PageInfo(true, isWebServiceApi, false) { SetupData = data.SetupData };
            if (data.ActiveReport != null)
                ReportObjectFactory.Active = ReportObject.FromXml(PageInfo, data.ActiveReport);
        }

        /// <summary>The key a caller gives to open the web UI on this session: a hash of the id and the config's REST key.</summary>
        public string ApiKey { get { return GetApiKey(); } }

        public string GetApiKey()
        {
            using (var sha = System.Security.Cryptography.SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Id + ":" + General.RESTKey));
                return BitConverter.ToString(hash, 0, 16).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>The url query that opens the web UI's page on this session (stored by its id, where the page loads it).</summary>
        public string GetUrlParamString(string webPageName = null, bool showErrorDetail = false)
        {
            SaveData();
            // a page named without its extension (the ETL screens' "LanvalinHome") is the site's .aspx page
            if (!string.IsNullOrEmpty(webPageName) && !Path.HasExtension(webPageName))
                webPageName += ".aspx";
            string s = "api=" + HttpUtility.UrlEncode(UrlData) + "&apikey=" + GetApiKey();
            if (showErrorDetail)
                s += "&showerrordetail=true";
            return string.IsNullOrEmpty(webPageName) ? s : webPageName + "?" + s;
        }
    }

    /// <summary>No saved Api session has the given id.</summary>
    public partial class ApiSessionNotFoundException : Exception
    {
        public ApiSessionNotFoundException(string apiId) : base("Api session '" + apiId + "' does not exist.") { ApiId = apiId; }
        public string ApiId { get; private set; }
    }
}
