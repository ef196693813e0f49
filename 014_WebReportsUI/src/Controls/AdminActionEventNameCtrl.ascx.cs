/*
 * Builds a tree of the callable object names in one data source, for picking an assembly method.
 * LoadData resolves the source by id, adds a root node named after it and tests the connection. If
 * the test fails, it stops with an error marker. Only sources of type "assembly" then get a
 * "Methods" branch filled by LoadObjectNames. LoadCallback runs this for Ajax requests, setting
 * PageInfo before LoadData because LoadData reads it.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;
using WebReports.UI.Core;
using WebReports.Api.Data;
using WebReports.Api.Common;
using WebReports.Api.Programmability;

namespace WebReports.UI.Controls
{
    public class AdminActionEventNameCtrl : System.Web.UI.UserControl
    {
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        #region VARIABLES
        private PageInfo pageInfo;
        protected HtmlGenericControl MainDiv;
        protected TreeCtrl ActionEventNameTree;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminActionEventNameCtrl" }, false);
        }

        public void LoadData(string dataSourceId)
        {
            logger.Debug("LoadData: Start");
            // Clearing the tree first means each call shows exactly one data source.
            ActionEventNameTree.Nodes.Clear();

            // int.Parse throws FormatException on a non-numeric id.
            var ds = pageInfo.SetupData.DataSources.GetItem(int.Parse(dataSourceId));
            int dataSourceIdVal = ds.Id;
            string dataSourceName = ds.Name;
            string dbType = ds.DbType;

            // Every type beginning with "cdata" collapses onto one case label below. The
            // connection test still receives the full ds.DbType.
            if (dbType.StartsWith("cdata"))
                dbType = "cdata";

            string dataConnStr = ds.DataConnStr;
            TreeNode node = this.ActionEventNameTree.Nodes.Add(dataSourceName, TreeNode.NodeType.Any);
            node.Expanded = true;

            // An empty type or connection string marks the root with data-error="1" and adds a
            // no-info child. The connection test still runs afterwards.
            if (dbType == "" || dataConnStr == "")
            {
                node.Attributes["data-error"] = "1";
                node.Nodes.Add(pageInfo.LanguageDict.GetInfo("AdminObjectsNoInfo").Html);
            }

            try
            {
                // Any exception from creating the data object or testing the connection lands in
                // the catch. The catch flags the root, appends a short notice to its text and
                // returns without loading object names.
                DataObjectBase doBase = DataObjectBase.GetDataObject(this.pageInfo, ds.DbType, dataConnStr);
                doBase.TestDataSourceConnection(ds.DbType, dataConnStr, null);
            }
            catch (Exception ex)
            {
                string message = "";
                if (ex.InnerException != null)
                    message = ex.InnerException.Message;
                message = message + " " + ex.Message;
                logger.ErrorFormat("LoadData: Connection Failed: {0}: {1}", ds.DbType, ex.Message);

                node.Attributes["data-error"] = "1";
                node.Html = node.Html + ": Object load error (see log for details).";
                return;
            }
            logger.DebugFormat("LoadData: Connection Succeeded: {0}", ds.DbType);

            // Find the datasource type.  Based on that test the connection and load the appropriate schema objects.
            switch (dbType)
            {
                case "mssql":
                    break;
                case "oracle":
                    break;
                case "mysql":
                    break;
                case "postgres":
                    break;
                case "db2":
                    break;
                case "informix":
                    break;
                case "cdata":
                    break;
                case "msolap":
                    break;
                // Only this case loads anything: methods go under a "Methods" branch, with
                // "assembly" as the object type and a null database type. The other listed types,
                // "file" and any unlisted type leave the root without children.
                case "assembly": // Have to send the type because its not a database otherwise, its both
                    LoadObjectNames(node, "Methods", "assembly", null, dataConnStr, dataSourceIdVal.ToString(), dataSourceName);
                    break;
                case "file":
                    // File not supported.
                    break;
            }

            logger.Debug("LoadData: End");
        }

        /// <summary>
        /// Load a single set of object names to the specified tree node
        /// </summary>
        private void LoadObjectNames(TreeNode dataSourceNode, string objectTitle, string objectType, string dbType, string dataConnStr, string sourceIdStr, string sourceName)
        {
            // The object type is passed both to choose the data object and to query its names.
            string[] objectNames = DataObjectBase.GetDataObject(this.pageInfo, objectType, dbType, dataConnStr).GetObjectNamesBase(objectType, dbType, dataConnStr, false);
            logger.DebugFormat("LoadObjectNames: {0}: {1}", objectTitle, objectNames.Length);
            // The parent branch appears only when names were found. Its label comes from the key
            // "AdminObjects" plus the title, for example "AdminObjectsMethods".
            if (objectNames.Length > 0)
            {
                TreeNode objectParentNode = dataSourceNode.Nodes.Add(this.pageInfo.LanguageDict.GetInfo(string.Format("{0}{1}", "AdminObjects", objectTitle)).Html, TreeNode.NodeType.Any);
                foreach (var objectName in objectNames)
                {
                    var node = objectParentNode.Nodes.Add(objectName, TreeNode.NodeType.Any);
                    // Each leaf carries its source name, source id and object type as data-
                    // attributes, so the leaf alone identifies where it came from.
                    node.Attributes["data-sourcename"] = sourceName;
                    node.Attributes["data-sourceid"] = sourceIdStr;
                    node.Attributes["data-type"] = objectType;
                }
            }

        }

        public PageInfo PageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

        #region Ajax
        /// <summary>
        /// Ajax entry. sourceId arrives as a string and is parsed inside LoadData.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, fudgeRequest: true)]
        public static ResponseContent LoadCallback(string sourceId)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminActionEventNameCtrl");
            AdminActionEventNameCtrl ctrl = (AdminActionEventNameCtrl)loader.UserControl;
            ctrl.PageInfo = pageInfo;
            ctrl.LoadData(sourceId);
            return loader.Render();
        }
        #endregion
    }
}
