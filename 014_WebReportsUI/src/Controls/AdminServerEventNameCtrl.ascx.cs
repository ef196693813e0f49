/*
 * Builds a tree of the callable names offered by one data source, used to pick the function a
 * server event runs. LoadCallback loads the control with the session's PageInfo and calls LoadData
 * before Render. LoadData adds a root node named after the source and tests the connection. For
 * assembly sources it then adds a Methods group listing each name, with the source name, id and
 * type as data attributes.
 */
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Programmability;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace WebReports.UI.Controls {
    public class AdminServerEventNameCtrl : System.Web.UI.UserControl {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");
        private PageInfo pageInfo;
        protected HtmlGenericControl MainDiv;
        protected TreeCtrl ServerEventNameTree;
        #region Load

        protected void Page_Load(object sender, EventArgs e) {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminServerEventNameCtrl" }, false);
        }

        #endregion

        public void LoadData(string dataSourceId) {
            logger.Debug("LoadData: Start");

            // Clearing first keeps each load to a single source tree.
            ServerEventNameTree.Nodes.Clear();

            // The id arrives as text and goes through int.Parse, so it must be a whole number.
            DataSource source = pageInfo.SetupData.DataSources.GetItem(int.Parse(dataSourceId));
            int sourceIdVal = source.Id;
            string sourceName = source.Name;
            string dbType = source.DbType;
            // Any type starting with cdata collapses to cdata for the checks below, so cdataxyz
            // becomes cdata; the connection test still uses source.DbType as stored.
            if (dbType.StartsWith("cdata")) {
                dbType = "cdata";
            }

            string dataConnStr = source.DataConnStr;

            TreeNode dataSourceNode = ServerEventNameTree.Nodes.Add(sourceName, TreeNode.NodeType.Any);
            dataSourceNode.Expanded = true;

            // An empty type or connection string is flagged.
            if (dbType == "" || dataConnStr == "") {
                // This only adds the error flag and the localized no-info child; the connection
                // test below still runs.
                dataSourceNode.Attributes["data-error"] = "1";
                dataSourceNode.Nodes.Add(pageInfo.LanguageDict.GetInfo("AdminObjectsNoInfo").Html);
            }

            // A failed connection test is logged and marked on the node rather than thrown, so the
            // tree still renders, without the methods.
            try {
                DataObjectBase objectBase = DataObjectBase.GetDataObject(pageInfo, source.DbType, dataConnStr);
                objectBase.TestDataSourceConnection(source.DbType, dataConnStr);
            } catch (Exception e) {
                string eMessage = "";
                if (e.InnerException != null) {
                    eMessage = e.InnerException.Message;
                }
                eMessage += " " + e.Message;
                // Only the outer exception message and the source type are logged, and the tree
                // stops at the flagged root and any no-info child.
                logger.ErrorFormat("LoadData: Connection Failed: {0}: {1}", source.DbType, e.Message);
                dataSourceNode.Attributes["data-error"] = "1";
                dataSourceNode.Html += ": Object load error (see log for details).";
                return;
            }
            logger.DebugFormat("LoadData: Connection Succeeded: {0}", source.DbType);

            // Of the listed types only assembly adds child nodes; the others, and any unlisted
            // type, leave the root without a name list.
            switch (dbType) {
                case "mssql":
                    break;
                case "oracle":
                    break;
                case "mysql":
                    break;
                case "odbc":
                    break;
                case "postgres":
                    break;
                case "db2":
                    break;
                case "informix":
                    break;
                case "msolap":
                    break;
                case "assembly":
                    // The object type passed is assembly with a null database type, and the
                    // numeric source id is turned into text for the node attributes.
                    LoadObjectNames(dataSourceNode, "Methods", "assembly", null, dataConnStr, sourceIdVal.ToString(), sourceName);
                    break;
                case "file": break;

            }

            logger.Debug("LoadData: End");
        }
        private void LoadObjectNames(TreeNode dataSourceNode, string objectTitle, string objectType, string dbType, string dataConnStr, string sourceIdStr, string sourceName) {
            DataObjectBase objBase = DataObjectBase.GetDataObject(pageInfo, objectType, dbType, dataConnStr);
            string[] objectNames = objBase.GetObjectNamesBase(objectType, dbType, dataConnStr, false);

            logger.DebugFormat("LoadObjectNames: {0}: {1}", objectTitle, objectNames.Length);
            // With no names, no Methods group node is added at all.
            if (objectNames.Length != 0) {
                // The group title comes from the key AdminObjects plus the title, so Methods gives
                // AdminObjectsMethods.
                TreeNode objectNode = dataSourceNode.Nodes.Add(pageInfo.LanguageDict.GetInfo(string.Format("{0}{1}", "AdminObjects", objectTitle)).Html);
                foreach (string name in objectNames) {
                    TreeNode child = objectNode.Nodes.Add(name);
                    // Each leaf carries its source's name and id and the object type, so a chosen
                    // node identifies where its function comes from.
                    child.Attributes["data-sourcename"] = sourceName;
                    child.Attributes["data-sourceid"] = sourceIdStr;
                    child.Attributes["data-type"] = objectType;
                }
            }
        }
        public PageInfo PageInfo {
            get { return pageInfo; }
            set { pageInfo = value; }
        }
        [AjaxMethod(AjaxSessionStateRequirement.RequiresReadOnly, GenerateOnError = true)]
        public static ResponseContent LoadCallback(string sourceId) {
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("AdminServerEventNameCtrl");
            AdminServerEventNameCtrl uc = (AdminServerEventNameCtrl)controlLoader.UserControl;
            uc.PageInfo = pageInfo;
            // Here the data is built before Render, from the given source id, rather than in
            // Page_Load.
            uc.LoadData(sourceId);
            return controlLoader.Render();
        }
        #region Render

        #endregion
    }
}
