/*
 * Hosts AdminDataObjectCtrl as its editor and exposes Ajax callbacks to load, save and delete data
 * objects. Alias and IsClone are forwarded straight to the inner control when set, while PageInfo
 * is stored and passed on in Page_Load. LoadCallback renders the pair and attaches the general
 * schema access type and, for an existing alias, the column metadata. Saving and deleting are
 * handed to AdminDataObjectSaveManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Common.Constants;
using WebReports.UI.Callbacks;

namespace WebReports.UI.Controls
{
    public partial class AdminDataObjectMasterCtrl : System.Web.UI.UserControl
    {
        private static Logger logger = Log.GetLogger("Lanvalin Logger");
        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The inner control reads pageInfo in its own Page_Load, so it is handed over here; in
            // ASP.NET a parent's Load runs before its children's Load.
            DataObjectCtrl.PageInfo = pageInfo;
            
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminDataObjectMasterCtrl", "AdminDataObjectCtrl" }, false);
        }

        #region Public Properties
        public PageInfo PageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

        public string Alias
        {
            // The value is forwarded rather than stored, so DataObjectCtrl must already exist when
            // this setter runs.
            set { DataObjectCtrl.Alias = value; }
        }

        public bool IsClone
        {
            set { DataObjectCtrl.IsClone = value; }
        }
        #endregion

        #region Callback Methods
        /// <summary>
        /// Callback method for loading the objects
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, true)]
        public static ResponseContent LoadCallback(string alias, bool isClone)
        {
            // Get page info
            PageInfo pageInfo = SessionVar.GetPageInfo();

            // Get the user control
            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminDataObjectMasterCtrl");
            AdminDataObjectMasterCtrl ctrl = (AdminDataObjectMasterCtrl)loader.UserControl;

            ctrl.PageInfo = pageInfo;
            ctrl.Alias = alias;
            ctrl.IsClone = isClone;

            var response = loader.Render("AdminObjectsNode", "TreeDataObject.png");
            // Column metadata is fetched only for an existing alias; a new object sends null.
            response.Data = new Data(pageInfo,
                                    alias == null ? null : ctrl.DataObjectCtrl.GetDataObjectData().ColumnMetadataList);

            return response;
        }

        private class Data
        {
            public string SchemaAccessType;
            public AdminColumnMetadataParcelList ColumnMetadataList;

            public Data(PageInfo pageInfo, AdminColumnMetadataParcelList columnMetadataList)
            {
                // Lowercased name of the general schema access setting, so a member named Metadata
                // becomes "metadata".
                SchemaAccessType = pageInfo.SetupData.General.SchemaAccessType.ToString().ToLower();
                ColumnMetadataList = columnMetadataList;
            }
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite, false, true)]
        public static string OkCallback(AdminObjectParcelList objects)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            // The language dictionary is loaded before the save manager is built from this page
            // info.
            pageInfo.LoadLanguageDict();
            AdminDataObjectSaveManager saveManager = new AdminDataObjectSaveManager(pageInfo);

            return saveManager.SaveData(objects);
        }

        /// <summary>
        /// Deletes a data object from the DD
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite, false, true)]
        public static List<string> DeleteCallback(string objectName, bool deleteClones)
        {
            AdminDataObjectSaveManager deleteManager = new AdminDataObjectSaveManager(SessionVar.GetPageInfo());
            // Passes the delete-clones flag through and returns the manager's string list
            // unchanged.
            return deleteManager.DeleteData(objectName, deleteClones);
        }

        #endregion
    }
}
