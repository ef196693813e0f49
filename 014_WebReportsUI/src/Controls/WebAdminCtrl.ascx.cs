/*
 * Admin page control: it builds an admin session, checks the temp directory, adds the tab and
 * right-click popup menus, and shows the admin content only after a login check. CreateSession
 * picks the config file, either from the URL or the default, and stores a new PageInfo in the
 * session. LoadData uses that same file name for the tree and the config dropdown. Warnings
 * gathered in pageInfo.AdminMsgs during loading are rendered in Page_LoadComplete and then
 * cleared. Exceptions thrown during Page_Load become registered page errors instead of escaping.
 */
using System;
using System.Data.Linq;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;

using WebReports.Api.Common;
using WebReports.Api.Data;

namespace WebReports.UI.Controls
{
    public class WebAdminCtrl : WebReportsAppInit
    {
        /// <summary>
        /// Static, so every instance of the control shares this one logger.
        /// </summary>
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        protected HtmlGenericControl wrWebReportsContainer;
        protected HtmlGenericControl wrWebAdminContentContainer;
        protected SplitterCtrl MainSplitter;
        protected HtmlSelect ConfigFnDD;
        protected HtmlButton AdminAddItemBtn;
        protected HtmlButton AdminEditItemBtn;
        protected HtmlButton AdminDeleteItemBtn;
        protected HtmlButton AdminDiscoveryBtn;
        protected AdminMainTreeCtrl AdminMainTree;
        protected TabCtrl MainTabCtrl;
        protected AdminGettingStartedCtrl AdminGettingStartedCtrl;
        protected HtmlGenericControl AdminMsgs;
        /// <summary>
        /// The two hidden inputs carry the user id and password posted back from the client, and
        /// LoginOk reads them.
        /// </summary>
        protected HtmlInputHidden ufInput;
        protected HtmlInputHidden pfInput;

        /// <summary>
        /// Runs after Page_Load and the other load handlers, so warnings added earlier in the
        /// request, such as the temp path warning, are included here. Each message is HTML-encoded,
        /// but the language heading is inserted as HTML unchanged.
        /// </summary>
        protected void Page_LoadComplete(object sender, EventArgs e)
        {
            if (pageInfo.AdminMsgs.Count > 0) {
                string adminLoadingIssues = null;

                try {
                    adminLoadingIssues = pageInfo.LanguageDict.GetInfo("AdminLoadingIssues", true).Html;
                }
                catch (Exception ex) {
                    logger.Error("Unable to lookup language info", ex);
                    // If the language lookup fails, a fixed English heading is used so the
                    // messages still appear.
                    adminLoadingIssues = "Admin Loading Issues";
                }

                AdminMsgs.InnerHtml = "<span style=\"color:red\">" + adminLoadingIssues + "</span><br>" +
                        String.Join("<br>", pageInfo.AdminMsgs.Select(HttpUtility.HtmlEncode));

                // The list lives on pageInfo, which is kept in the session, so clearing it stops
                // the same messages from showing again on the next request.
                pageInfo.AdminMsgs.Clear();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Subscribing here connects Page_LoadComplete to this page's lifecycle for the current
            // request.
            Page.LoadComplete += Page_LoadComplete;

            try {
                Intialize();
                CheckTempPath();

                // Lowercasing makes the "msie 9" match insensitive to case.
                bool isIE9 = HttpContext.Current.Request.UserAgent.ToLower().Contains("msie 9");

                //Disable SVG icons when they are turned off in setup or the browser is IE 9
                if (!pageInfo.SetupData.General.UseSVGForAppIcons || isIE9) {
                    // Appending with a leading space keeps any classes already set on the
                    // container.
                    wrWebReportsContainer.Attributes["class"] += " wrNoSVG";
                }

                PopupMenuCtrl tabMenu = new PopupMenuCtrl();
                tabMenu.ID = "TabMenu";
                // OnClick names a client-side function as a string, and that function handles the
                // item clicks.
                tabMenu.OnClick = "Utilities.TabCtrl.TabMenu_ItemClick";
                tabMenu.PageInfo = pageInfo;

                tabMenu.AddItem(new PopupMenuItem("CloseTabMenuItem", "close"), null);
                tabMenu.AddItem(new PopupMenuItem("CloseOtherTabsMenuItem", "closeallbut"), null);

                Controls.Add(tabMenu);

                PopupMenuCtrl adminRightClickMenu = new PopupMenuCtrl();
                adminRightClickMenu.ID = "AdminRightClickMenu";
                adminRightClickMenu.OnClick = "wrWebAdminCtrl.AdminRightClickMenu_ItemClick";
                adminRightClickMenu.PageInfo = pageInfo;

                adminRightClickMenu.AddItem(new PopupMenuItem("AdminDiscoverMetadata", "admindiscovermetadata", "Images/AdminDiscoverySmall.png"), null);
                adminRightClickMenu.AddItem(new PopupMenuItem("AdminRightClickAdd", "adminadd", "Images/AddNew.png"), null);
                adminRightClickMenu.AddItem(new PopupMenuItem("AdminRightClickEdit", "adminedit", "Images/Edit.png"), null);
                adminRightClickMenu.AddItem(new PopupMenuItem("AdminRightClickClone", "adminclone", "Images/MenuClone.png"), null);
                adminRightClickMenu.AddItem(new PopupMenuItem("AdminRightClickDelete", "admindelete", "Images/DeleteReportSmall.png"), null);
                adminRightClickMenu.AddItem(new PopupMenuItem("AdminGeneralFunctionRestoreFormulaFunctions", "adminrestoreformulafunctions", "Images/RefreshSmall.png"), null);
                adminRightClickMenu.AddItem(new PopupMenuItem("AdminGeneralFilterRestoreDateFilterFunctions", "adminrestorefilterfunctions", "Images/RefreshSmall.png"), null);
                adminRightClickMenu.AddItem(new PopupMenuItem("AdminBulkMetadata", "adminbulkmetadata", "Images/RefreshSmall.png"), null);

                Controls.Add(adminRightClickMenu);
                MainTabCtrl.PageInfo = pageInfo;
            }
            catch (WrUnauthorizedException) {
                UIUtilities.RegisterPageError(this, "UnauthorizedMsg", null, false);
            }
            catch (Exception ex) {
                // Logging is wrapped on its own so that if the logger fails, the fatal page error
                // is still registered.
                try {
                    logger.Error(ex);
                }
                catch (Exception) { }

                UIUtilities.RegisterPageError(this, "AdminFatalErrorMsg", ex, true);
            }
        }

        /// <summary>
        /// Proves the temp path is writable by creating and deleting a file with a GUID name, which
        /// cannot clash with other requests. A failure does not stop the page; it only adds a
        /// warning for Page_LoadComplete to show.
        /// </summary>
        protected void CheckTempPath()
        {
            try {
                var testFile = Path.Combine(pageInfo.SetupData.TempPath, String.Format("{0}.tmp", Guid.NewGuid()));

                File.WriteAllText(testFile, "This is a test file");

                File.Delete(testFile);
            }
            catch (Exception ex) {
                logger.Error("Exception trying to write to temp directory:" + pageInfo.SetupData.TempPath, ex);
                pageInfo.AdminMsgs.Add("WARNING: unable to write to the current temp directory:" + pageInfo.SetupData.TempPath);
            }
        }

        protected override bool CreateSession()
        {
            Settings.SetValue("ShowErrorDetail", true);
            Settings.SetValue("IsAdmin", true);

            string srcConfigFn = UIUtilities.GetUrlParam("configFn");
            // The configFn URL value replaces the default only when it is a bare file name. For
            // example, "reports.xml" is accepted, while "../x.xml" (contains '/') and ".." (only
            // dots) leave configFile unchanged.
            configFile = IsConfigFileName(srcConfigFn) ? srcConfigFn : configFile;

            pageInfo = new PageInfo(false, true, false);

            SessionData sessionData = pageInfo.LoadFromAdmin(configFile, languageFile);

            SessionVar.SetPageInfo(pageInfo, sessionData);

            logger.DebugFormat("Created SessionNum: {0}", pageInfo.SessionNum);

            return true;
        }

        private static bool IsConfigFileName(string name)
        {
            // Rejects null or empty names, names with any invalid file name character (which
            // includes the path separators), and names made only of dots and spaces.
            return !String.IsNullOrEmpty(name) &&
                name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 &&
                name.Trim('.', ' ').Length > 0;
        }

        protected override void LoadData()
        {
            // the client names the session in its AJAX calls
            wrWebReportsContainer.Attributes["data-sessionnum"] = pageInfo.SessionNum;
            // The tree gets the same config file name that CreateSession chose.
            AdminMainTree.ConfigFn = configFile;
            AdminMainTree.PageInfo = pageInfo;

            if (LoginOk()) {
                LoadConfigFNDD();
                wrWebAdminContentContainer.Visible = true;
            }
            else {
                wrWebAdminContentContainer.Visible = false;
            }
        }

        /// <summary>
        /// Fills the dropdown from the storage keys when SystemConfiguration.ConfigPath is set, and
        /// otherwise from the *.xml files in the local config folder. An entry is selected when its
        /// file name matches the current derived config file, ignoring case. For example, with
        /// a.xml and b.xml listed and a current file of B.XML, index 1 is selected. If nothing
        /// matches, the selection is left as it was; if several entries match, the last one wins.
        /// </summary>
        protected void LoadConfigFNDD()
        {
            string currentConfigFn = Path.GetFileName(pageInfo.SetupData.DerivedConfigFn);

            string[] configFns;
            if (!string.IsNullOrWhiteSpace(SystemConfiguration.ConfigPath))
            {
                CloudStorageObject configService = CloudStorageObject.GetObject(pageInfo, SystemConfiguration.ConfigPath, "Config", false);
                configFns = configService.GetAllKeys().ToArray();
            }
            else
            {
                configFns = Directory.GetFiles(pageInfo.SetupData.RawData.configPath, "*.xml");
            }


            int selIndex = 0;

            foreach (var configFN in configFns) {
                // Path.GetFileName strips any folder part, so both storage keys and local paths
                // show as bare names.
                var name = Path.GetFileName(configFN);

                ConfigFnDD.Items.Add(name);

                if (name.ToLower() == currentConfigFn.ToLower()) {
                    ConfigFnDD.SelectedIndex = selIndex;
                }

                selIndex++;
            }
        }

        protected override void LoadJavascript()
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "WebAdminCtrl", "DynamicScrollBar", "RippleButtonCtrl", "AdminMasterContainerManager", "AdminItemContainerManager" }, true);

        }

        /// <summary>
        /// If no user id is set and the password is empty or matches an empty string, access is
        /// granted at once. On a postback, the posted credentials must match, otherwise
        /// WrUnauthorizedException is thrown. A first request with credentials configured returns
        /// false, and LoadData then hides the content.
        /// </summary>
        protected bool LoginOk()
        {
            if (string.IsNullOrEmpty(pageInfo.SetupData.General.UserId) &&
                (string.IsNullOrEmpty(pageInfo.SetupData.General.Password) ||
                        pageInfo.SetupData.General.CheckPassword(string.Empty, pageInfo.SetupData.General.Password))) {
                return true;
            }

            if (IsPostBack) {
                if (ufInput.Value == pageInfo.SetupData.General.UserId && pageInfo.SetupData.General.CheckPassword(pfInput.Value, pageInfo.SetupData.General.Password)) {
                    return true;
                }

                throw new WrUnauthorizedException();
            }

            return false;
        }
    }
}
