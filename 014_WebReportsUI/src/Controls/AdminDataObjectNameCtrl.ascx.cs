/*
 * Builds a tree of the object names one configured data source exposes and returns it as rendered
 * markup for an AJAX call. LoadCallback reads PageInfo from session, loads this control through
 * ControlLoader, sets PageInfo and only then calls LoadData, which reads the data source and
 * language strings from it. LoadData clears the tree, adds one root node for the source and tests
 * its connection. If the test passes, it calls LoadObjectNames once for each object category that
 * the source type supports, and each call adds a category node holding one leaf per name.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.Api.Data;

namespace WebReports.UI.Controls
{
	//Control to encapsulate tree structure that names Objects
	public partial class AdminDataObjectNameCtrl : UserControl
	{
		/// <summary>
		/// Set through the PageInfo property before LoadData runs; LoadData and LoadObjectNames
		/// both dereference it.
		/// </summary>
		private PageInfo pageInfo;//current pageinfo object
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");//log
		protected void Page_Load(object sender, EventArgs e)
		{
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminDataObjectNameCtrl" }, false);
		}
        //Loads Information of the Data Object Name Tree
        public void LoadData(String dataSourceId, bool isFilter)
        {
            logger.Debug("LoadData: Start");
            // Clearing first makes a repeated call rebuild the tree instead of adding a second
            // root node.
            this.DataObjectNameTree.Nodes.Clear();
            // Add a node for each Data Source
            DataSource dataSource = pageInfo.SetupData.DataSources.GetItem(Int32.Parse(dataSourceId));
            int sourceId = dataSource.Id;
            string sourceName = dataSource.Name;
            String sourceType = dataSource.DbType;
            //Because a cdata drivertype string is cdata[drivername], if the string contains cdata we can just use that
            //as the type passed in, rather than the entire string
            if (dataSource.DbType.StartsWith("cdata"))
            {
                sourceType = "cdata";
            }
            string dataConnStr = dataSource.DataConnStr;
            string delimiter = dataSource.OdbcDelim;
            TreeNode dataSourceNode = this.DataObjectNameTree.Nodes.Add(sourceName, TreeNode.NodeType.Any);
            dataSourceNode.Expanded = true;
            // An empty type or connection string marks the root with data-error and adds a
            // localized no-info child, but execution still continues to the connection test.
            if (sourceType == "" || dataConnStr == "")
            {
                dataSourceNode.Attributes["data-error"] = "1";
                dataSourceNode.Nodes.Add(pageInfo.LanguageDict.GetInfo("AdminObjectsNoInfo").Html, TreeNode.NodeType.Any);
            }
            // The connection is tested before anything is listed. On failure the root is flagged
            // and its text extended, and the method returns with no category nodes added.
            try
            {
                DataObjectBase objectDetermineSql = DataObjectBase.GetDataObject(pageInfo, dataSource.DbType, dataConnStr);//so we can gain access to DataObjectBase object overrides.
                objectDetermineSql.TestDataSourceConnection(dataSource.DbType, dataConnStr);
            }
            catch (Exception x)
            {
                String error = "";
                if (x.InnerException != null) { error = x.InnerException.Message; }
                error = error + " " + x.Message;
                // Only the outer exception message is logged.
                logger.ErrorFormat("LoadData: Connection Failed: {0} {1}: {2}", dataSource.DbType, sourceName, x.Message);
                dataSourceNode.Attributes["data-error"] = "1";
                dataSourceNode.Html += ": Object load error (see log for details).";
                return;
            }
            logger.DebugFormat("LoadData: Connection Succeeded: {0} {1}", dataSource.DbType, sourceName);
            // Relational and cdata sources list tables and views, plus functions and procedures
            // when isFilter is false. websvc and assembly list methods only when isFilter is
            // false, and file lists tables as "xmltable". msolap throws, and any other type leaves
            // the root without categories.
            switch (sourceType)
            {
                case "mssql":
                case "oracle":
                case "mysql":
                case "odbc":
                case "postgres":
                case "db2":
                case "informix":
                case "cdata":
                    LoadObjectNames(dataSourceNode, "Tables", "table", dataSource.DbType, dataConnStr, sourceId.ToString(), sourceName);
                    LoadObjectNames(dataSourceNode, "Views", "view", dataSource.DbType, dataConnStr, sourceId.ToString(), sourceName);
                    if (!isFilter) // Functions and Procedures are not to be returned as part of the filters list
                    {
                        LoadObjectNames(dataSourceNode, "Functions", "function", dataSource.DbType, dataConnStr, sourceId.ToString(), sourceName);
                        LoadObjectNames(dataSourceNode, "Procedures", "procedure", dataSource.DbType, dataConnStr, sourceId.ToString(), sourceName);
                    }
                    break;
                case "websvc":
                    if (!isFilter) // No Discover objects exist for webservice filters
                    {
                        // Passes null for dbType, so the data object is looked up from the object
                        // type and connection string without a database type.
                        LoadObjectNames(dataSourceNode, "Methods", "websvc", null, dataConnStr, sourceId.ToString(), sourceName);
                    }
                    break;
                case "assembly":
                    if (!isFilter) // No Discover objects exist for assembly filters
                    {
                        LoadObjectNames(dataSourceNode, "Methods", "assembly", null, dataConnStr, sourceId.ToString(), sourceName);
                    }
                    break;
                case "file":
                    LoadObjectNames(dataSourceNode, "Tables", "xmltable", null, dataConnStr, sourceId.ToString(), sourceName);
                    break;
                case "msolap":
                    // Thrown after the root node has been added and the connection has passed its
                    // test.
                    throw new Exception("There is no direct data object discover for Olap data sources");
            }
            logger.Debug("LoadData: End");
        }
        /// <summary>
        /// Asks the data object for the names of one object type. An empty result adds no category
        /// node, so categories with nothing in them never appear. The category label comes from the
        /// language key "AdminObjects" plus objectTitle, for example "AdminObjectsViews".
        /// </summary>
        private void LoadObjectNames(TreeNode dataSourceNode, string objectTitle, string objectType, string dbType, string dataConnStr, string sourceIdStr, string sourceName)
        {
            //the weird looking way of defining the DataObjectBase, so that it can be called directly for CData types.
            string[] objectNames = DataObjectBase.GetDataObject(pageInfo, objectType, dbType, dataConnStr).GetObjectNamesBase(objectType, dbType, dataConnStr, true);
            logger.DebugFormat("LoadObjectNames: {0}: {1}", objectTitle, objectNames.Length);
            if (objectNames.Length > 0)
            {
                TreeNode nodeObject = dataSourceNode.Nodes.Add(pageInfo.LanguageDict.GetInfo("AdminObjects" + objectTitle).Html, TreeNode.NodeType.Any);
                foreach (string objectName in objectNames)
                {
                    TreeNode nodeObjectName = nodeObject.Nodes.Add(objectName, TreeNode.NodeType.Any);
                    // Every leaf carries its source name, source id and object type as data-
                    // attributes in the rendered tree.
                    nodeObjectName.Attributes["data-sourcename"] = sourceName;
                    nodeObjectName.Attributes["data-sourceid"] = sourceIdStr;
                    nodeObjectName.Attributes["data-type"] = objectType;
                }
            }
        }

        public PageInfo PageInfo
        {
            get
            {
                return this.pageInfo;
            }
            set
            {
                this.pageInfo = value;
            }
        }
        //Callback to refresh JavaScript for this object
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback(String sourceId, bool isFilter)
        {
            // The session is only read here, and a fresh control instance is built for each
            // request.
            PageInfo pageInfo = SessionVar.GetPageInfo();//Session is needed, no writeback
            
            ControlLoader controlLoader = new ControlLoader(pageInfo);
            controlLoader.LoadControl("AdminDataObjectNameCtrl");//this is the name of this file
            AdminDataObjectNameCtrl childControl = (AdminDataObjectNameCtrl)controlLoader.UserControl;
            childControl.PageInfo = pageInfo;
            // PageInfo must be assigned before LoadData, because LoadData dereferences it right
            // away.
            childControl.LoadData(sourceId, isFilter);

            return controlLoader.Render();
        }
    }
}
