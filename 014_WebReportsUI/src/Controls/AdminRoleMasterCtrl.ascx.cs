/*
 * Hosts the five role editing panels (main, general, folders, objects and rows) in one control and
 * carries out role saves and deletes. LoadCallback renders the host for one role and fills in the
 * title and the tree icon. The PageInfo and Name setters pass their values straight to all five
 * child panels, so each child loads the same role from the same page context. OkCallback hands the
 * wrapper of edited parcels to AdminRoleSaveManager, which applies each section that was sent to a
 * new or existing Role and then persists the setup data once. DeleteCallback uses the same manager
 * to remove a role by name and persist.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Roles;
using WebReports.UI.Callbacks.Data;

namespace WebReports.UI.Controls
{
    public class AdminRoleMasterCtrl : UserControl
    {
        /// <summary>
        /// Built in Page_Load from the five container fields so that all of them can be hidden in
        /// one loop.
        /// </summary>
        private HtmlGenericControl[] Containers;

        protected HtmlGenericControl MainCtrlContainer;
        protected AdminRoleMainCtrl MainCtrl;

        protected HtmlGenericControl GeneralCtrlContainer;
        protected AdminRoleGeneralCtrl GeneralCtrl;

        protected HtmlGenericControl FoldersCtrlContainer;
        protected AdminRoleFoldersCtrl FoldersCtrl;

        protected HtmlGenericControl ObjectsCtrlContainer;
        protected AdminRoleObjectsCtrl ObjectsCtrl;

        protected HtmlGenericControl RowsCtrlContainer;
        protected AdminRoleRowsCtrl RowsCtrl;

        protected ImageBtn ApplyBtn;
        protected ImageBtn OkBtn;

        private PageInfo pageInfo;
        private string enableString;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "AdminRoleMasterCtrl", false);
            Containers = new HtmlGenericControl[] { MainCtrlContainer, GeneralCtrlContainer, FoldersCtrlContainer, ObjectsCtrlContainer, RowsCtrlContainer };
            // With no EnableString every panel stays visible. With one, all five panels are hidden
            // and only the named panel is shown again. A value that matches none of the cases,
            // such as "users", leaves all five hidden.
            if (enableString != null)
            {
                foreach (HtmlGenericControl c in Containers)
                {
                    c.Style["display"] = "none";
                }
                switch (enableString)
                {
                    case "main":
                        MainCtrlContainer.Style["display"] = "";
                        break;
                    case "general":
                        GeneralCtrlContainer.Style["display"] = "";
                        break;
                    case "folders":
                        FoldersCtrlContainer.Style["display"] = "";
                        break;
                    case "objects":
                        ObjectsCtrlContainer.Style["display"] = "";
                        break;
                    case "rows":
                        RowsCtrlContainer.Style["display"] = "";
                        break;
                }
            }
        }

        protected void LoadData()
        {

        }

        /// <summary>
        /// Passes the value on to every child panel. The main and general panels read it when they
        /// load their data, so it must be set before rendering.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
                MainCtrl.PageInfo = value;
                GeneralCtrl.PageInfo = value;
                FoldersCtrl.PageInfo = value;
                ObjectsCtrl.PageInfo = value;
                RowsCtrl.PageInfo = value;
            }
        }

        /// <summary>
        /// The host keeps no copy of the name and only passes it to all five children. For the main
        /// and general panels, a null name hides the close button and leaves the fields empty.
        /// </summary>
        public string Name
        {
            set
            {
                MainCtrl.Name = value;
                GeneralCtrl.Name = value;
                FoldersCtrl.Name = value;
                ObjectsCtrl.Name = value;
                RowsCtrl.Name = value;
            }
        }

        public string EnableString
        {
            set { enableString = value; }
        }

        /// <summary>
        /// Renders the host for the named role, or for a new role when name is null. After
        /// rendering, LanguageData.Html is replaced with the title: either the role name converted
        /// to HTML or the translated new-role title. The tree icon is the active-role image only
        /// when the role exists and IsActive is true. tmpId is returned unchanged in Data.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.Read, false, true)]
        public static ResponseContent LoadCallback(string name, string enableString, string tmpId)
        {
            PageInfo pi = SessionVar.GetPageInfo();
            Role r = null;

            ControlLoader loader = new ControlLoader(pi);
            loader.LoadControl("AdminRoleMasterCtrl");
            AdminRoleMasterCtrl ctrl = (AdminRoleMasterCtrl)loader.UserControl;
            ctrl.PageInfo = pi;
            ctrl.EnableString = enableString;
            ctrl.Name = name;
            ResponseContent rc = loader.Render();

            if (name != null)
            {
                rc.LanguageData.Html = UIUtilities.ConvertTextToHtml(name);
                r = pi.SetupData.Roles.GetRole(name, false);
            }
            else
            {
                rc.LanguageData.Html = UIUtilities.ConvertTextToHtml(loader.GetLanguageInfo("AdminRoleNewRoleTitle").Html);
            }

            rc.ImageName = (r != null && r.IsActive) ? "TreeActiveRole.png" : "TreeRole.png";
            rc.Data = tmpId;

            return rc;
        }

		/// <summary>
		/// Unlike the load callback, this one requests ReadWrite session state. The save manager
		/// does all the work, and for a new role it adds the role as soon as it is constructed.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite, false, true)]
        public static void OkCallback(AdminRoleWrapperOkParcel parcelWrapper)
        {
            AdminRoleSaveManager arsm = new AdminRoleSaveManager(SessionVar.GetPageInfo(), parcelWrapper);
            arsm.SaveData();
		}

		/// <summary>
		/// Deletes a role by name. A name with no matching role surfaces as the manager's
		/// WrUserMessage error.
		/// </summary>
		[AjaxMethod(AjaxSessionStateRequirement.ReadWrite, false, true)]
        public static void DeleteCallback(string name)
        {
            AdminRoleSaveManager arsm = new AdminRoleSaveManager(SessionVar.GetPageInfo());
            arsm.DeleteData(name);
        }
    }

    /// <summary>
    /// Applies one save or one delete to the role collection in PageInfo.SetupData. Build it with a
    /// wrapper to use SaveData, or without one to use DeleteData. Without a wrapper, role and
    /// wrapper stay null, so SaveData works only on an instance built with a wrapper.
    /// </summary>
    public class AdminRoleSaveManager
    {
        private PageInfo pageInfo;
        private Role role;

        private AdminRoleWrapperOkParcel wrapper;

        /// <summary>
        /// A null OrigName marks a new role. A Role named by ClientName is created and added to the
        /// in-memory collection here, before any section is applied. Otherwise the existing role is
        /// looked up by its original name, which lets the main parcel give it a new Id.
        /// </summary>
        public AdminRoleSaveManager(PageInfo pageInfo, AdminRoleWrapperOkParcel wrapper = null)
        {
            this.pageInfo = pageInfo;
            if (wrapper != null)
            {
                if (wrapper.OrigName == null)
                {
                    role = new Role(wrapper.ClientName);
                    this.pageInfo.SetupData.Roles.Add(role);
                }
                else
                {
                    role = this.pageInfo.SetupData.Roles.GetRole(wrapper.OrigName, false);
                }

                this.wrapper = wrapper;
            }
        }

        /// <summary>
        /// Removes the role and writes the setup data at once. A name with no matching role throws
        /// a WrUserMessage error instead, and nothing is saved.
        /// </summary>
        public void DeleteData(string Id)
        {
            RoleCollection roles = pageInfo.SetupData.Roles;
            Role r = roles.GetRole(Id, false);
            if (r != null)
            {
                roles.Remove(r);
                pageInfo.SetupData.SaveAdminData();
            }
            else
            {
                throw new WrUserMessage("Delete error", WrUserMessageType.Error);
            }
        }

        /// <summary>
        /// Copies the main panel's fields. Setting Id from parcel.Name renames the role when the
        /// client changed the ID.
        /// </summary>
        protected void SaveMainData(AdminRoleMainParcel parcel)
        {
            role.Id = parcel.Name;
            role.Security.Folders.IncludeAll = parcel.AllFolders;
            role.Security.Folders.ReadOnly = parcel.FoldersReadOnly;
            role.Security.Folders.AllowManagement = parcel.AllowFolderMgmt;
            role.Security.DataObjects.IncludeAll = parcel.AllObjects;
        }

        /// <summary>
        /// Overwrites every general setting with the parcel's value, so a field sent empty replaces
        /// the stored value rather than keeping it.
        /// </summary>
        protected void SaveGeneralData(AdminRoleGeneralParcel parcel)
        {
            role.General.ReportPath = parcel.ReportPath;
            role.General.DateFormat = parcel.DateFormat;
            role.General.TimeFormat = parcel.TimeFormat;
            role.General.DateTimeFormat = parcel.DateTimeFormat;
            role.General.SeparatorSymbol = parcel.SeparatorSymbol;
            role.General.CurrencySymbol = parcel.CurrencySymbol;
            role.General.DecimalSymbol = parcel.DecimalSymbol;
            role.General.ServerTimeZoneOffsetStr = parcel.ServerTimeZoneOffsetStr;
            role.General.ClientTimeZoneName = parcel.ClientTimeZoneName;
            role.General.ShowGridStr = parcel.ShowGridStr;
            role.General.ShowCrosstabReportsStr = parcel.ShowCrosstabReportsStr;
            role.General.ShowCrosstabWizardStr = parcel.ShowCrosstabWizardStr;
            role.General.ShowDashboardReportsStr = parcel.ShowDashboardReportsStr;
            role.General.ShowChainedReportsStr = parcel.ShowChainedReportsStr;
            role.General.ShowExpressViewStr = parcel.ShowExpressViewsStr;
            role.General.AllowExpressViewLiveEditStr = parcel.AllowExpressViewLiveEditStr;
            role.General.AllowReportCustomSQLObjectsStr = parcel.AllowReportCustomSQLObjectsStr;
            role.General.ShowAdvancedReportsStr = parcel.ShowAdvancedReportsStr;
            role.General.DbTimeout = parcel.DbTimeout;
            role.General.ReadFilterValuesStr = parcel.ReadFilterValuesStr;
            role.General.ShowScheduleReportsStr = parcel.ShowScheduleReportsStr;
            role.General.ShowScheduleReportsEmailStr = parcel.ShowScheduleReportsEmailStr;
            role.General.ShowScheduleReportsManagerStr = parcel.ShowScheduleReportsManagerStr;
            role.General.ScheduleManagerViewLevelStr = parcel.ScheduleManagerViewLevel;
            role.General.CacheVisibilityLevelStr = parcel.CacheVisibilityLevel;
            role.General.ShowDashboardNewVisualizationButtonStr = parcel.DashboardShowNewVisualizationButton;
        }

        /// <summary>
        /// Replaces the folder list. Entries are separated by "|~|", and each holds a name and a
        /// read-only flag separated by "|^|"; every entry needs both parts, or arg[1] throws. For
        /// example, "Sales|^|true|~|HR|^|no" makes Sales read-only and HR not, because the flag is
        /// compared case-insensitively with TRUE. An empty string leaves the list empty, while
        /// SaveData skips this method for a null string and so keeps the old folders.
        /// </summary>
        protected void SaveFolderData(string folderStr)
        {
            role.Security.Folders.Clear();
            if (!string.IsNullOrEmpty(folderStr))
            {
                string[] folderStrArr = folderStr.Split(new string[] { "|~|" }, StringSplitOptions.None);
                foreach (string s in folderStrArr)
                {
                    string[] arg = s.Split(new string[] { "|^|" }, StringSplitOptions.None);
                    Folder folder = new Folder();
                    folder.Name = arg[0];
                    folder.ReadOnly = (arg[1].ToUpper() == "TRUE");
                    role.Security.Folders.Add(folder);
                }
            }
        }

        /// <summary>
        /// Replaces the data-object list with one object for each "|~|"-separated name;
        /// "Orders|~|Customers" gives two objects. The custom-SQL flag is stored even when the list
        /// is empty.
        /// </summary>
        protected void SaveObjectData(string objectStr, bool includeReportCustomSQLObjects)
        {
            role.Security.DataObjects.Clear();
            if (!string.IsNullOrEmpty(objectStr))
            {
                string[] objectManArr = objectStr.Split(new string[] { "|~|" }, StringSplitOptions.None);
                for (var i = 0; i < objectManArr.Length; i++)
                {
                    DataObject dObj = new DataObject();
                    dObj.Name = objectManArr[i];
                    role.Security.DataObjects.Add(dObj);
                }
            }

            role.Security.IncludeReportCustomSQLObjects = includeReportCustomSQLObjects;
        }

        /// <summary>
        /// Replaces the row filters. Each "|~|"-separated entry is an object name and a filter
        /// string split on "|^|", and every entry needs both parts. For example, "Orders|^|Region =
        /// 'East'" gives one filter on Orders.
        /// </summary>
        protected void SaveRowData(string rowStr)
        {
            role.Security.DataObjectRows.Clear();
            if (!string.IsNullOrEmpty(rowStr))
            {
                string[] rowInfoStrArr = rowStr.Split(new string[] { "|~|" }, StringSplitOptions.None);
                foreach (string s in rowInfoStrArr)
                {
                    string[] arg = s.Split(new string[] { "|^|" }, StringSplitOptions.None);
                    DataObjectRow dataRow = new DataObjectRow();
                    dataRow.ObjectName = arg[0];
                    dataRow.FilterString = arg[1];
                    role.Security.DataObjectRows.Add(dataRow);
                }
            }
        }

        /// <summary>
        /// Each section is applied only when the client sent it, so a null parcel or string leaves
        /// that part of the role as it was. Everything is then persisted in a single SaveAdminData
        /// call at the end.
        /// </summary>
        public void SaveData()
        {
            if (wrapper.MainParcel != null)
            {
                SaveMainData(wrapper.MainParcel);
            }
            if (wrapper.GeneralParcel != null)
            {
                SaveGeneralData(wrapper.GeneralParcel);
            }
            if (wrapper.FolderStr != null)
            {
                SaveFolderData(wrapper.FolderStr);
            }
            if (wrapper.ObjectStr != null)
            {
                SaveObjectData(wrapper.ObjectStr, wrapper.IncludeReportCustomSQLObjects);
            }
            if (wrapper.RowStr != null)
            {
                SaveRowData(wrapper.RowStr);
            }

            pageInfo.SetupData.SaveAdminData();
        }
    }
}
