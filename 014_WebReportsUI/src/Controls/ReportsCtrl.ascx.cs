/*
 * Shows the report repository as a tree and serves the tree's Ajax actions. The host sets PageInfo
 * and the filter and button options, then calls LoadData. LoadData may redirect the path and
 * adjust the active role's folders for the ETL folder, fetches the report list as XML, and turns
 * its nested entity elements into nodes through AddBranch, dropping reports whose type is filtered
 * out. Page_Load copies the stored options onto the tree. The static Ajax methods each take
 * PageInfo from the session, and the folder and report changes check the active role's folder
 * permissions and ValidFileNameCheck before calling report management.
 */
using System;
using System.Linq;
using System.Xml;

namespace WebReports.UI.Controls
{
    using System.Linq;

    using Client;

    using WebReports.Api;
    using WebReports.Api.Common;
    using WebReports.Api.Programmability;
    using WebReports.Api.ReportMgmt;
    using WebReports.Api.Reports;
    using WebReports.Api.Roles;
    using WebReports.Api.Scheduler;
    using WebReports.Ajax;

    public class ReportsCtrl : System.Web.UI.UserControl
    {
        protected TreeCtrl ReportsTree;

        private PageInfo pageInfo;
        private bool includeAllFolders;
        /// <summary>
        /// The report-type filters default to showing every type; AddBranch skips a report whose
        /// type has its flag cleared.
        /// </summary>
        private bool includeDashboardReports = true;
        private bool includeChainedReports = true;
        private bool includeExpressViews = true;
        private bool includeAdvancedReports = true;
        private bool includeExpressReports = true;
        private bool includeVisualizationReports = true;
        /// <summary>
        /// When set, AddBranch keeps only visualization reports, whatever the other type flags say.
        /// </summary>
        private bool includeVisualizationReportsOnly;

        private bool includeCustomReports;
        private bool reportFoldersDisabled;
        private bool reportNamesDisabled;
        private bool includeHamburgerButton;
        private bool includeExportButton;
        private bool includeAddRootFolderButton;
        private bool resizable;
        /// <summary>
        /// These public fields are copied onto the tree in Page_Load, so they must be set before it
        /// runs.
        /// </summary>
        public TreeCtrl.SearchModes SearchMode;
        public string TreeHeaderLabelId;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Every setting here comes from this control's fields, so the property setters below
            // must have run before Page_Load to take effect.
            ReportsTree.SearchMode = this.SearchMode;
            ReportsTree.SearchBoxFilterModePlaceholderId = "ReportTreeSearchPlaceholderText";
            ReportsTree.SearchBoxCallbackModePlaceholderId = "ReportTreeSearchDescriptionsPlaceholderText";
            ReportsTree.IncludeAddRootFolderButton = this.includeAddRootFolderButton;
            ReportsTree.Resizable = this.resizable;
            ReportsTree.TreeHeaderLblId = this.TreeHeaderLabelId;
            ReportsTree.UseSelectedImages = true;
            ReportsTree.PageInfo = this.pageInfo;

            // A null TreeCssClass leaves the tree's own container class in place.
            if (this.TreeCssClass != null)
            {
                ReportsTree.ContainerCssClass = this.TreeCssClass;
            }

            // The class is appended with a leading space, so TreeCssClass "x" becomes "x
            // wrTreeWithHamburgerAndExportMenus".
            if (this.includeHamburgerButton && this.includeExportButton)
            {
                ReportsTree.ContainerCssClass += " wrTreeWithHamburgerAndExportMenus";
            }
        }

        /// <summary>
        /// The value is only stored here; Page_Load hands it to the tree, and LoadData and
        /// AddBranch read it, so it must be set before either runs.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                this.pageInfo = value;
            }
        }

        /// <summary>
        /// Setting true also clears the tree's DisabledCssClass at once, and a later false does not
        /// restore it; AddBranch copies the flag to every folder node.
        /// </summary>
        public bool ReportFoldersDisabled
        {
            set
            {
                this.reportFoldersDisabled = value;
                if (this.reportFoldersDisabled) 
                {
                    ReportsTree.DisabledCssClass = null;
                }
            }
        }

        /// <summary>
        /// AddBranch copies this flag onto each report node's Disabled.
        /// </summary>
        public bool ReportNamesDisabled
        {
            set
            {
                this.reportNamesDisabled = value;
            }
        }
        
        /// <summary>
        /// Passed to GetReportList in LoadData.
        /// </summary>
        public bool IncludeAllFolders
        {
            set
            {
                this.includeAllFolders = value;
            }
        }

        public bool IncludeDashboardReports
        {
            set
            {
                this.includeDashboardReports = value;
            }
        }

        public bool IncludeChainedReports
        {
            set
            {
                this.includeChainedReports = value;
            }
        }

        public bool IncludeExpressViews
        {
            set
            {
                this.includeExpressViews = value;
            }
        }

        public bool IncludeAdvancedReports
        {
            set
            {
                this.includeAdvancedReports = value;
            }
        }

        public bool IncludeExpressReports
        {
            set
            {
                this.includeExpressReports = value;
            }
        }

        public bool IncludeVisualizationReports
        {
            set
            {
                this.includeVisualizationReports = value;
            }
        }

        public bool IncludeVisualizationReportsOnly
        {
            set
            {
                this.includeVisualizationReportsOnly = value;
            }
        }


        public bool IncludeCustomReports
        {
            set
            {
                this.includeCustomReports = value;
            }
        }

        public bool IncludeHamburgerButton
        {
            set
            {
                this.includeHamburgerButton = value;
            }
        }

        public bool IncludeExportButton
        {
            set
            {
                this.includeExportButton = value;
            }
        }

        public bool IncludeAddRootFolderButton
        {
            set
            {
                this.includeAddRootFolderButton = value;
            }
        }

        public bool Resizable
        {
            set
            {
                this.resizable = value;
            }
        }

        public string TreeCssClass { get; set; }

        public ReportMgmtBase.wrReportListResult LoadData(string searchText, string reportPath = null)
        {
            // In report designer mode the caller's path is replaced by the ETL report path before
            // anything else uses it.
            reportPath = GetInternalReportPath(reportPath);
            // This runs before the list is fetched and before the active role is read below, so
            // any folder changes it makes to the role apply to both.
            ApplyEtlFolder();
            ReportMgmtBase reportMgmt = ReportMgmtBase.GetObject(this.pageInfo, reportPath);
            XmlDocument xmlData = reportMgmt.GetReportList(searchText, this.includeAllFolders, reportPath, true);

            // When search text is given, the results are shown as a flat list instead of a tree.
            ReportsTree.TreatAsListBox = !string.IsNullOrEmpty(searchText);

            // The empty-tree text is set only for a role that may manage folders, sees all folders
            // and is not read-only.
            if (pageInfo.SetupData.Roles.ActiveRole.Security.Folders.AllowManagement
             && pageInfo.SetupData.Roles.ActiveRole.Security.Folders.IncludeAll
             && !pageInfo.SetupData.Roles.ActiveRole.Security.Folders.ReadOnly)
            {
                ReportsTree.EmptyText = pageInfo.LanguageDict.GetInfo("ReportTreeEmptyText").Html;
            }

            // Top-level entity elements become root nodes, and AddBranch recurses into the nested
            // entity elements.
            AddBranch(xmlData.DocumentElement.SelectNodes("entity"), ReportsTree.Nodes);
            if (this.includeCustomReports)
            {
                // Custom reports come from the ReportsCtrlLoadData server event, which receives
                // the root node collection after the built-in nodes are added.
                this.pageInfo.SetupData.ServerEvents.Execute(ServerEventType.ReportsCtrlLoadData, null, new object[] { ReportsTree.Nodes });
            }

            // Returns the report manager's list result, which is filled by the GetReportList call
            // above.
            return reportMgmt.ReportListResult;
        }

        /// <summary>
        /// Check if the designer mode was enabled, in case it was, use the path call etl
        /// </summary>
        /// <param name="reportPath">path from the request </param>
        /// <returns>defined etl path in case designer mode is active</returns> 
        private string GetInternalReportPath(string reportPath)
        {
            // In designer mode the incoming path is discarded even when it is null.
            if (this.pageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.ReportDesigner)
            {
                reportPath = this.pageInfo.SetupData.General.EtlReportPath;
            }

            return reportPath;
        }

        /// <summary>
        /// Give access to the report stored in the ETL folder in case it is defined
        /// </summary>
        private void ApplyEtlFolder()
        {
            // With no ETL folder configured the role's folders are left as they are; in the admin console too, whose setup is
            // saved to the config (a role made here would be stored active and then apply to every session).
            if (string.IsNullOrWhiteSpace(this.pageInfo.SetupData.General.EtlReportFolder) || this.pageInfo.SetupData.IsAdmin)
            {
                return;
            }

            bool reportDesigner = this.pageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.ReportDesigner;

            // only apply in case there is a role defined.
            Role role = this.pageInfo.SetupData.Roles.IsActiveRole ? this.pageInfo.SetupData.Roles.ActiveRole : null;
            // A role counts only when one is active; otherwise a new role is built in the else
            // branch.
            if (role != null)
            {
                // Apply for default roles or temporary roles that include all the folders
                if (!reportDesigner && role.Security.Folders.IncludeAll)
                {
                    // The ETL folder takes the role's own read-only setting. An active role in
                    // normal mode that does not include all folders gets no ETL folder at all.
                    role.Security.Folders.Add(new Folder
                    {
                        Name = this.pageInfo.SetupData.General.EtlReportFolder,
                        ReadOnly = role.Security.Folders.ReadOnly
                    });
                }
                else if (reportDesigner)
                {
                    // Only allow editing on the report desinger folder
                    role.Security.Folders.Clear();
                    // After clearing, IncludeAll and ReadOnly are reset so the ETL folder is the
                    // only listed folder and it is writable.
                    role.Security.Folders.IncludeAll = false;
                    role.Security.Folders.ReadOnly = false;
                    role.Security.Folders.Add(new Folder { Name = this.pageInfo.SetupData.General.EtlReportFolder });
                }
            }
            else
            {
                // Create the role in case it is not defined, to give understanding to the temporary classes
                // that a role it is in place.
                role = this.pageInfo.SetupData.Roles.NewRole(null);
                // In designer mode the new role is limited to the ETL folder; in normal mode it
                // still includes every folder and lists the ETL folder as well.
                if (reportDesigner)
                {
                    role.Security.Folders.IncludeAll = false;
                }
                else
                {
                    role.Security.Folders.IncludeAll = true;
                }

                role.Security.Folders.Add(new Folder { Name = this.pageInfo.SetupData.General.EtlReportFolder });
                // Activating the new role makes it the active role that LoadData and the folder
                // permission checks read afterwards.
                role.Activate(false);
            }
        }

        /// <summary>
        /// Creates one node per entity element and recurses into that element's child entities, so
        /// the tree follows the XML nesting. Reports are filtered by type, while folders are always
        /// kept.
        /// </summary>
        private void AddBranch(XmlNodeList reportNodes, TreeNodeCollection treeNodes)
        {
            foreach (XmlNode reportNode in reportNodes)
            {
                TreeNode node = new TreeNode(TreeNode.NodeType.Any);
                node.Text = reportNode.SelectSingleNode("name").InnerText;
                // Both flags are parsed by Convert.ToBoolean, which accepts "true" or "false" in
                // any letter case and throws FormatException on any other text.
                bool isLeaf = Convert.ToBoolean(reportNode.SelectSingleNode("leaf_flag").InnerText);
                bool isReadOnly = Convert.ToBoolean(reportNode.SelectSingleNode("readonly_flag").InnerText);
                if (isReadOnly)
                {
                    // data-ro marks read-only folders and reports alike.
                    node.Attributes.Add("data-ro", "1");
                }
                node.IncludeHamburgerButton = includeHamburgerButton;

                if (isLeaf)
                {
                    string reportType = reportNode.SelectSingleNode("type").InnerText;
                    node.NodeTooltip = reportNode.SelectSingleNode("name").InnerText;

                    // Each clause pairs a type with its flag, since && binds tighter than ||.
                    // Dashboards are also dropped when setup disallows HTML output, "advanced" and
                    // "standard" share one flag, and visualization-only mode drops every other
                    // type. For example, type "express" with IncludeExpressReports false is
                    // skipped.
                    if ((reportType == "dashboard" && (!this.includeDashboardReports || !this.pageInfo.SetupData.General.AllowHtmlOutput))
                    || reportType == "chained" && !this.includeChainedReports
                    || reportType == "expressview" && !this.includeExpressViews
                    || (reportType == "advanced" || reportType == "standard") && !this.includeAdvancedReports
                    || reportType == "express" && !this.includeExpressReports
                    || reportType == "visualization" && !this.includeVisualizationReports
                    || (reportType != "visualization" && this.includeVisualizationReportsOnly))
                    {
                        // Skipping happens before the node is added, so a filtered report and any
                        // entities under it never reach the tree.
                        continue;
                    }
                    node.Attributes.Add("data-leaf", "1");
                    node.Attributes.Add("data-reporttype", reportType);
                    if (isReadOnly)
                    {
                        node.RightImageName = "TreeReportLock.png";
                        node.RightImageTooltipId = "ReportNameReadOnlyTxt";
                    }
                    node.ImageId = "";
                    // Any type not matched below, including "advanced" and "standard", falls
                    // through to the advanced report icon.
                    if ("dashboard" == reportType)
                    {
                        node.ImageName = "TreeDashboardReport.png";
                    }
                    else if ("express" == reportType)
                    {
                        node.ImageName = "TreeExpressReport.png";
                    } 
                    else if ("chained" == reportType)
                    {
                        node.ImageName = "TreeChainedReport.png";
                    }
                    else if ("visualization" == reportType)
                    {
                        node.ImageName = "TreeVisualizationReport.png";
                    }
                    else if ("expressview" == reportType)
                    {
                        node.ImageName = "TreeExpressView.png";
                    }
                    else
                    {
                        node.ImageName = "TreeAdvancedReport.png";
                    }
                    node.Disabled = this.reportNamesDisabled;
                    node.IncludeExportButton = this.includeExportButton;
                }
                else
                {
                    // Read-only folders get the same lock icon as reports, with the folder tooltip
                    // text instead.
                    if (isReadOnly)
                    {
                        node.RightImageName = "TreeReportLock.png";
                        node.RightImageTooltipId = "ReportFolderReadOnlyTxt";
                    }

                    node.ImageName = "TreeFolder.png";
                    node.Disabled = this.reportFoldersDisabled;
                    node.CssClass += "wrTrNd wrTrFolder";
                    // Each folder gets a disabled placeholder child with the empty-folder text. It
                    // is added before the recursion below adds the real children, so a folder
                    // always has at least one child node.
                    TreeNode tempNode = new TreeNode(TreeNode.NodeType.Any);
                    tempNode.Text = this.pageInfo.LanguageDict.GetInfo("ReportTreeEmptyFolder").Html;
                    tempNode.Attributes.Add("data-leaf", "1");
                    tempNode.Disabled = true;
                    tempNode.IncludeExportButton = false;
                    tempNode.IncludeHamburgerButton = false;
                    tempNode.CssClass = "wrTrNd wrTrEmptyFolderChildNode";
                    node.Nodes.Add(tempNode);
                }


                // The optional udf element is copied to data-udf only when it holds non-blank
                // text.
                var udfData = reportNode.SelectSingleNode("udf");
                if (udfData != null && !string.IsNullOrWhiteSpace(udfData.InnerText))
                {
                    node.Attributes.Add("data-udf", udfData.InnerText);
                }

                treeNodes.Add(node);
                // Recursion runs after the node is added, for reports as well as folders, so any
                // entities nested under a report become its children.
                AddBranch(reportNode.SelectNodes("entity"), node.Nodes);
            }
        }

        /// <summary>
        /// The client handler setters write straight to the tree, so they take effect without
        /// waiting for Page_Load.
        /// </summary>
        public string OnClientLoad
        {
            set
            {
                ReportsTree.OnClientLoad = value;
            }
        }

        public string OnClientAfterSelectionChange
        {
            set
            {
                ReportsTree.OnClientAfterSelectionChange = value;
            }
        }

        public string OnClientAfterNodeChecked
        {
            set
            {
                ReportsTree.OnClientAfterNodeChecked = value;
            }
        }

        public string OnClientDblClick
        {
            set
            {
                ReportsTree.OnClientDblClick = value;
            }
        }

        public void SetSelectedReportName(string reportName, TreeCtrl.ExandNodesType expandNodesType = TreeCtrl.ExandNodesType.All)
        {
            // A null name is treated as empty, which splits into a single empty segment.
            if (reportName == null)
            {
                reportName = "";
            }

            // The name is split on backslashes into path segments, so "Sales\Monthly" becomes
            // "Sales" and "Monthly".
            ReportsTree.SetSelectedNode(reportName.Split('\\'), expandNodesType);
        }

        public bool IsEmpty
        {
            get
            {
                // Folders are never filtered out, so this is true only when no root folder came
                // back, every root-level report was skipped, and the custom event added nothing.
                return (ReportsTree.Nodes.Count == 0);
            }
        }
        /// <summary>
        /// Shared by the static Ajax methods for user messages and job logging.
        /// </summary>
        private static Logger logger = Log.GetLogger("Lanvalin Logger");

        [AjaxMethod]
        public static ResponseContent SearchReports(string searchText)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ControlLoader ctrlLoader = new ControlLoader(pageInfo);
            // Each search builds a fresh control instance, turns on the hamburger and export
            // buttons, and loads it with the search text so the tree renders as a flat list.
            ReportsCtrl ctrl = (ReportsCtrl)ctrlLoader.LoadControl("ReportsCtrl");
            ctrl.PageInfo = pageInfo;
            ctrl.IncludeHamburgerButton = true;
            ctrl.IncludeExportButton = true;
            ctrl.LoadData(searchText, null);
            ResponseContent responseContent = ctrlLoader.Render();
            // Data tells the client whether the search matched nothing, alongside the rendered
            // markup.
            responseContent.Data = ctrl.IsEmpty;

            return responseContent;
        }

        [AjaxMethod]
        public static void LogMsg(string msg)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            // Text sent by the client is logged at info level with a "UserLogMsg:" prefix.
            logger.Info("UserLogMsg:" + msg);
        }

        [AjaxMethod]
        public static ClientReportInfo GetReportInfo(string reportName, string udfData)
        {
            // The PerfLog scope covers loading the report from the repository and building its
            // client info.
            using(new PerfLog("ReportsCtrl.GetReportInfo", null))
            { 
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ReportObject report = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, udfData);
            return ClientReportInfo.Load(pageInfo, report);
        }
        }

        [AjaxMethod]
        public static RunScheduledJobStatus RunScheduledJobImmediate(string jobId, int hostIdx)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ReportScheduler scheduler = new ReportScheduler(pageInfo, false);
            // requestSent is stamped before the job is started on the host. The returned hostIdx
            // and jobId are the values the client passes to GetJobStatus.
            RunScheduledJobStatus jobStatus = new RunScheduledJobStatus()
            {
                hostIdx = hostIdx,
                jobId = jobId,
                requestSent = System.DateTime.Now
            };
            // jobId must be a GUID string, because the Guid constructor throws FormatException
            // otherwise.
            scheduler.ExecuteScheduledJobImmediate(hostIdx, new Guid(jobId));

            logger.InfoFormat("Starting Job Execution on " + jobId);

            return jobStatus;
        }
        
        [AjaxMethod]
        public static WebReports.Api.Execute.ExecuteStatusData GetJobStatus(int hostIdx, string jobId)
        {
            ReportScheduler scheduler = new ReportScheduler(SessionVar.GetPageInfo(), false);
            WebReports.Api.Execute.ExecuteStatusData executeStatus = scheduler.GetJobStatus(hostIdx, new Guid(jobId));

            WebReports.Api.Execute.ExecutionPhase executionPhase = executeStatus.phase;
            // The execution phase is logged by its enum name, together with the job id and whether
            // it is still executing.
            logger.DebugFormat("JobStatus for {0} Phase:{1} IsExecuting:{2}", jobId, Enum.GetName(executionPhase.GetType(), executionPhase), executeStatus.isExecuting);

            return executeStatus;
        }


        [AjaxMethod]
        public static void DeleteReport(string reportName, string udfData)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            // The folder checked is everything before the last backslash, so "Sales\Monthly"
            // checks "Sales". The name must contain a backslash, because Substring(0, -1) throws
            // ArgumentOutOfRangeException.
            if (pageInfo.SetupData.Roles.ActiveRole.Security.Folders.GetFolderAttributes(reportName.Substring(0, reportName.LastIndexOf('\\'))).ReadOnly)
            {
                throw new WrUserMessage("ReportReadOnlyMsg");
            }

            pageInfo.ReportObjectFactory.Delete(reportName, udfData);
        }

        [AjaxMethod]
        public static void AddFolder(string parentName, string name)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            // A null parent means the root, where only AllowManagement is checked; below the root,
            // the parent must also not be read-only.
            if ((parentName != null && pageInfo.SetupData.Roles.ActiveRole.Security.Folders.GetFolderAttributes(parentName).ReadOnly)
                || !pageInfo.SetupData.Roles.ActiveRole.Security.Folders.AllowManagement)
            {
                throw new WrUserMessage("ReportFolderReadOnlyMsg");
            }

            // The name is trimmed before validation, so a name made only of spaces fails as blank.
            name = name.Trim();
            ValidFileNameCheck(name);

            ReportMgmtBase repMgmt = ReportMgmtBase.GetObject(pageInfo, null);
            // The root is passed to report management as an empty parent string.
            repMgmt.AddFolder((parentName == null) ? "" : parentName, name);
        }

        [AjaxMethod]
        public static void RenameFolder(string oldFullName, string newName)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            // newName is a bare folder name, not a path, and it is validated before the permission
            // check.
            ValidFileNameCheck(newName);

            ReportMgmtBase repMgmt = ReportMgmtBase.GetObject(pageInfo, null);

            if (pageInfo.SetupData.Roles.ActiveRole.Security.Folders.GetFolderAttributes(oldFullName).ReadOnly
                || !pageInfo.SetupData.Roles.ActiveRole.Security.Folders.AllowManagement)
            {
                throw new WrUserMessage("ReportFolderReadOnlyMsg");
            }

            // The new name keeps the old parent path, so "Sales\Q1" renamed to "Q2" becomes
            // "Sales\Q2"; a root folder keeps the bare name.
            int pos = oldFullName.LastIndexOf('\\');
            if (pos >= 0)
            {
                newName = String.Format("{0}{1}{2}", oldFullName.Substring(0, pos), '\\', newName);
            }

            // Renaming a folder to its current name makes no call.
            if (oldFullName != newName)
            {
                repMgmt.RenameFolder(oldFullName, newName);
            }
        }

        [AjaxMethod]
        public static void MoveFolder(string oldFullName, string newFullName)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ReportMgmtBase repMgmt = ReportMgmtBase.GetObject(pageInfo, null);
            // The source folder's attributes are fetched first but checked last, after the
            // destination.
            FolderAttributes folderAttribs = pageInfo.SetupData.Roles.ActiveRole.Security.Folders.GetFolderAttributes(oldFullName);

            // When the destination has a parent, that parent must not be read-only; for example,
            // "A\B" checks "A".
            if (newFullName.IndexOf('\\') >= 0)
            {
                if (pageInfo.SetupData.Roles.ActiveRole.Security.Folders.GetFolderAttributes(newFullName.Substring(0, newFullName.LastIndexOf('\\'))).ReadOnly)
                {
                    throw new WrUserMessage("ReportFolderReadOnlyMsg");
                }
            }
            else
            {
                // Moving a folder to the root needs a role that includes all folders, is not
                // read-only and may manage folders.
                if (!pageInfo.SetupData.Roles.ActiveRole.Security.Folders.IncludeAll
                ||  pageInfo.SetupData.Roles.ActiveRole.Security.Folders.ReadOnly
                ||  !pageInfo.SetupData.Roles.ActiveRole.Security.Folders.AllowManagement)
                {
                    throw new WrUserMessage("ReportFolderReadOnlyMsg");
                }
            }

            // The folder being moved must itself be writable, and the role must allow folder
            // management.
            if (folderAttribs.ReadOnly || !pageInfo.SetupData.Roles.ActiveRole.Security.Folders.AllowManagement)
            {
                throw new WrUserMessage("ReportFolderReadOnlyMsg");
            }

            repMgmt.MoveFolder(oldFullName, newFullName);
        }

        [AjaxMethod]
        public static void RenameReport(string oldFullName, string newFullName, string udfData)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            // The report's current folder must be writable, and so must the target folder below,
            // unless the target is at the root.
            if (pageInfo.SetupData.Roles.ActiveRole.Security.Folders.GetFolderAttributes(oldFullName.Substring(0, oldFullName.LastIndexOf('\\'))).ReadOnly)
            {
                throw new WrUserMessage("ReportReadOnlyMsg");
            }

            // The folder the report ends up in must be writable as well.
            if (newFullName.IndexOf('\\') >= 0
                && pageInfo.SetupData.Roles.ActiveRole.Security.Folders.GetFolderAttributes(newFullName.Substring(0, newFullName.LastIndexOf('\\'))).ReadOnly)
            {
                throw new WrUserMessage("ReportFolderReadOnlyMsg");
            }

            // Only the last segment is validated, so "Sales\Q1" checks "Q1"; a name with no
            // backslash is checked whole, since LastIndexOf returns -1.
            ValidFileNameCheck(newFullName.Substring(newFullName.LastIndexOf('\\') + 1));
            if (!string.IsNullOrWhiteSpace(newFullName))
            {
                pageInfo.ReportObjectFactory.Rename(oldFullName, newFullName, udfData);
            }
        }

        [AjaxMethod]
        public static void DeleteFolder(string folderName)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            // Deleting needs a writable folder and folder management rights, and a refusal raises
            // the report read-only message.
            if (pageInfo.SetupData.Roles.ActiveRole.Security.Folders.GetFolderAttributes(folderName).ReadOnly
            ||  !pageInfo.SetupData.Roles.ActiveRole.Security.Folders.AllowManagement)
            {
                throw new WrUserMessage("ReportReadOnlyMsg");
            }

            ReportMgmtBase repMgmt = ReportMgmtBase.GetObject(pageInfo, null);
            repMgmt.DeleteFolder(folderName);
        }

        /// <summary>
        /// Shared name check used by AddFolder, RenameFolder and RenameReport. It tests in order
        /// for a blank name, an invalid path character, and a reserved file name, and the first
        /// failure throws a WrUserMessage; the last two pass the offending character or name to the
        /// message.
        /// </summary>
        public static void ValidFileNameCheck(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new WrUserMessage("ReportFoldersBlankFolderMsg");
            }

            string invalidChar = WebReports.Api.ReportMgmt.ReportMgmtFileSystem.GetInvalidPathChar(name);
            if (invalidChar != null)
            {
                throw new WrUserMessage("ReportFolderInvalidCharacterMsg", invalidChar);
            }

            if (WebReports.Api.ReportMgmt.ReportMgmtFileSystem.IsFilenameReserved(name))
            {
                throw new WrUserMessage("ReportFolderReservedNameMsg", name);
            }
        }

    }    
}
