using System;
using System.Web;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// The application's home control (~/WebReportsCtrl.ascx, on LanvalinHome.aspx, ApiHome.aspx and
    /// LanvalinJSEmbed.aspx): joins the session the API opened ("sn") or opens one from the configuration file,
    /// then shows the report library beside the main tabs (Getting Started first).
    /// </summary>
    public class WebReportsCtrl : WebReportsAppInit
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        protected HtmlGenericControl wrWebReportsContainer;
        protected SplitterCtrl MainSplitter;
        protected TabCtrl MainTabCtrl;
        protected GettingStartedCtrl GettingStartedCtrl;
        protected FileUploadCtrl ReportUploadCtrl;
        protected ImageBtn NewReportBtn;
        protected ReportsCtrl ReportsCtrl;
        protected ExportSelectCtrl ExportSelectCtrl;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                Intialize();

                bool isIE9 = (HttpContext.Current.Request.UserAgent ?? "").ToLower().Contains("msie 9");
                if (!pageInfo.SetupData.General.UseSVGForAppIcons || isIE9)
                    wrWebReportsContainer.Attributes["class"] += " wrNoSVG";

                PopupMenuCtrl tabMenu = new PopupMenuCtrl();
                tabMenu.ID = "TabMenu";
                tabMenu.OnClick = "Utilities.TabCtrl.TabMenu_ItemClick";
                tabMenu.PageInfo = pageInfo;
                tabMenu.AddItem(new PopupMenuItem("CloseTabMenuItem", "close"), null);
                tabMenu.AddItem(new PopupMenuItem("CloseOtherTabsMenuItem", "closeallbut"), null);
                Controls.Add(tabMenu);
            }
            catch (WrUnauthorizedException)
            {
                UIUtilities.RegisterPageError(this, "UnauthorizedMsg", null, false);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                UIUtilities.RegisterPageError(this, "GeneralErrorMsg", ex);
            }
        }

        /// <summary>
        /// An Api session (url "api" and its "apikey", as Api.GetUrlParamString writes them), else the session
        /// named by "sn", else a new session on the configuration file.
        /// </summary>
        protected override bool CreateSession()
        {
            string apiId = UIUtilities.GetUrlParam("api");
            if (apiId != null)
            {
                Api.Api api = new Api.Api();
                api.LoadFromWebServiceApi(Utilities.GetApplicationDir(""), apiId);
                if (UIUtilities.GetUrlParam("apikey") != api.GetApiKey())
                    throw new WrUnauthorizedException();
                pageInfo = api.PageInfo;
                // the designers read the Api's action (read-only modes) and default report name (rename, report info)
                pageInfo.SetupData.ApiAction = api.Action;
                pageInfo.SetupData.DefaultReportName = api.DefaultReportName;
                pageInfo.LanguageDict = new LanguageDictionary(LanguageOf(pageInfo), HttpContext.Current);
                SessionVar.SetPageInfo(pageInfo, new SessionData());
                return true;
            }
            pageInfo = SessionVar.GetPageInfo(true);
            if (pageInfo == null)
            {
                pageInfo = new PageInfo(false, true, false);
                SessionData sessionData = pageInfo.LoadFromConfig(configFile, languageFile);
                pageInfo.LanguageDict = new LanguageDictionary(LanguageOf(pageInfo), HttpContext.Current);
                SessionVar.SetPageInfo(pageInfo, sessionData);
                logger.DebugFormat("Created SessionNum: {0}", pageInfo.SessionNum);
            }
            return true;
        }

        /// <summary>The session's language: the url's, else the setup's language file (the active role's where it sets one), else the request's.</summary>
        string LanguageOf(PageInfo pageInfo)
        {
            return string.IsNullOrEmpty(languageFile) ? pageInfo.SetupData.General.LanguageFile : languageFile;
        }

        protected override void LoadData()
        {
            MainTabCtrl.PageInfo = pageInfo;
            ReportUploadCtrl.PageInfo = pageInfo;
            ExportSelectCtrl.PageInfo = pageInfo;
            // the report library: the session's folders and reports with the nodes of the ReportsCtrlLoadData server events
            // (ReportsCtrl.SearchReports lists the folders and reports again, without those nodes)
            ReportsCtrl.PageInfo = pageInfo;
            ReportsCtrl.SearchMode = TreeCtrl.SearchModes.FilterTree | TreeCtrl.SearchModes.Callback;
            ReportsCtrl.IncludeHamburgerButton = true;
            ReportsCtrl.IncludeExportButton = true;
            // a root folder is the role's only when it sees every folder (as ReportsCtrl's empty-library hint and MoveFolder to the root)
            WebReports.Api.Roles.FolderCollection folders = pageInfo.SetupData.Roles.ActiveRole.Security.Folders;
            ReportsCtrl.IncludeAddRootFolderButton = folders.AllowManagement && folders.IncludeAll && !folders.ReadOnly;
            ReportsCtrl.IncludeCustomReports = true;
            ReportsCtrl.LoadData("");
            wrWebReportsContainer.Attributes["data-sessionnum"] = pageInfo.SessionNum;
            // the temp folder as Callbacks.Execute.GetStatus takes it, for the client to poll its runs
            wrWebReportsContainer.Attributes["data-temppath"] = SymmetricCryptography.EncryptData(pageInfo.SetupData.TempPath, false);
        }

        protected override void LoadJavascript()
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "WebReportsCtrl", "DynamicScrollBar", "RippleButtonCtrl" }, true);
        }
    }
}
