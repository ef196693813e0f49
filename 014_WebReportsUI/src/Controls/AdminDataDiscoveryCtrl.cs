/*
 * Builds the admin data-discovery tree for one data source. It has a master node for the source
 * and, under it, a group node per object kind with a checkable child for each table, view,
 * function, procedure or method. Page_Load reads the source named by Name from the session setup
 * data and tests the connection; only if the details are present and the test passes does it call
 * LoadObjectNames for the kinds that fit the db type. Each object node gets data-* attributes (db
 * name, schema, source id and name, object type) plus key data from SetObjectKeyAttributes, which
 * reads the key collections that LoadObjectNames stores in fields just before. Page_Load also adds
 * a right-click menu and registers the client scripts, and LoadCallback renders the whole control
 * for an Ajax request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.UI.Client;

using DataObjectBaseList = System.Collections.Generic.List<WebReports.Api.Data.DataObjectBase>;

namespace WebReports.UI.Controls
{
    public class AdminDataDiscoveryCtrl : UserControl
    {
        WebReports.Api.Common.PageInfo pageInfo;
        private string name;
        /// <summary>
        /// Key info for the data object most recently loaded by LoadObjectNames.
        /// SetObjectKeyAttributes reads these fields, so they match the nodes only while that
        /// call's loop runs.
        /// </summary>
        private PrimaryKeyInfoCollection pkiColl;
        private ForeignKeyInfoCollection fkiColl;
        protected HtmlGenericControl AdminMasterInner;
        protected ImageBtn DiscoverySelectAllGood;
        protected ImageBtn DiscoverySelectAll;
        protected ImageBtn DiscoveryUnselectAll;
        protected ImageBtn DiscoveryGoObjects;
        protected ImageBtn DiscoveryGoObjectsAndJoins;
        protected HtmlInputCheckBox DiscoveryPreviewOnlyCB;
        protected HtmlGenericControl DiscoveryPreviewOnlyLabel;
        protected TreeCtrl DataObjectNameTree;
        protected HtmlGenericControl AdminDiscoveryNewInstructionsContainer;
        protected HtmlGenericControl AdminDiscoveryNewInstructionsLbl;
        protected ImageBtn CloseBtn;

        /// <summary>
        /// Joins the primary key's column names with commas and no spaces, e.g. Id and Region give
        /// "Id,Region". An empty column list gives an empty string.
        /// </summary>
        private string BuildColumnNameString(PrimaryKeyInfo pki)
        {
            StringBuilder columnNames = new StringBuilder();
            for (int i = 0; i < pki.ColumnNames.Count; i++)
            {
                if (i > 0)
                    columnNames.Append(",");
                columnNames.Append(pki.ColumnNames[i]);
            }
            return columnNames.ToString();
        }


        /// <summary>
        /// Picks the node icon from the key info. No key data at all, or no primary key for this
        /// object, gives the info-needed icon. A primary key with foreign keys gives the join icon
        /// plus a JSON data-fki attribute, and a primary key alone gives the key icon. data-pk is
        /// set whenever a primary key is found.
        /// </summary>
        private void SetObjectKeyAttributes(string objectName, TreeNode node, bool useFullTableName)
        {
            if (pkiColl == null || pkiColl.Count == 0)
            {
                node.ImageName = "DiscoveryObjectInfoNeeded.png";
                return;
            }

            PrimaryKeyInfo pki = pkiColl.GetPrimaryKeyInfo(objectName, useFullTableName);
            List<ForeignKeyInfo> fkis = fkiColl.GetForeignKeyInfos(objectName, useFullTableName, false);

            if (pki != null)
            {
                if (fkis.Count > 0)
                {
                    node.ImageName = "TreeJoin.png";
                    node.Attributes["data-fki"] = Json.Serialize(fkis);
                }
                else
                {
                    node.ImageName = "PrimaryKey.png";
                }

                node.Attributes["data-pk"] = BuildColumnNameString(pki);
            }
            else
            {
                node.ImageName = "DiscoveryObjectInfoNeeded.png";
            }
        }

        /// <summary>
        /// Asks the data object for every name of one object type. Nothing is added when the list
        /// is empty, so kinds with no objects get no group node. The group label's language key is
        /// "AdminObjects" plus objectTitle, e.g. "AdminObjectsViews".
        /// </summary>
        private void LoadObjectNames(TreeNode dataSourceNode, string objectTitle, string objectType, string dbType, string dataConnStr, string sourceIdStr, string sourceName)
        {
            DataObjectBase dataObject = DataObjectBase.GetDataObject(pageInfo, objectType, dbType, dataConnStr);
            pkiColl = dataObject.GetPrimaryKeyColumnInfo();
            fkiColl = dataObject.GetForeignKeyColumnInfo();
            string[] objectNames = dataObject.GetObjectNames(true, true);

            if (objectNames.Length > 0)
            {
                TreeNode methodNode = dataSourceNode.Nodes.Add(pageInfo.LanguageDict.GetInfo("AdminObjects" + objectTitle).Html, TreeNode.NodeType.Any);
                methodNode.Expanded = true;
                methodNode.Attributes["data-submaster"] = "1";

                foreach (string name in objectNames)
                {
                    bool useFullTableName = true;
                    TreeNode entityNode = methodNode.Nodes.Add(name, TreeNode.NodeType.Any);
                    // A dotted name is read as schema then name: "dbo.Orders" gives schema "dbo"
                    // and db name "Orders". A name without a dot gets an empty schema, and its key
                    // lookups use the bare name.
                    string[] splitName = Utilities.SplitString(name, ".");
                    if (splitName.Length > 1)
                    {
                        entityNode.Attributes["data-dbname"] = splitName[1];
                        entityNode.Attributes["data-schemaname"] = splitName[0];
                    }
                    else
                    {
                        entityNode.Attributes["data-dbname"] = splitName[0];
                        entityNode.Attributes["data-schemaname"] = "";
                        useFullTableName = false;
                    }
                    entityNode.Attributes["data-sourcename"] = sourceName;
                    entityNode.Attributes["data-sourceid"] = sourceIdStr;                    
                    entityNode.Attributes["data-type"] = objectType;
                    
                    entityNode.Checkbox = true;
                    SetObjectKeyAttributes(name, entityNode, useFullTableName);
                }
            }
        }

        /// <summary>
        /// PageInfo and Name must be set first, as LoadCallback does, and Name must match a
        /// configured data source. The tree is cleared before rebuilding, so each load shows only
        /// this source.
        /// </summary>
        protected void Page_Load( object sender, EventArgs e )
        {
            DataSource source = pageInfo.SetupData.DataSources.GetDataSource(this.name);
            bool dbNotFound = false;
            DataObjectNameTree.Nodes.Clear();
            DataObjectNameTree.OnClientDblClick = "wrWebAdminCtrl.OnDiscoveryEntityImageClick";

            int sourceId = source.Id;
            string sourceName = source.Name;
            string dbType = source.DbType;
            // Every db type starting with "cdata" is folded into a single "cdata" case for the
            // switch below. The unchanged source.DbType is still what gets passed to the data
            // objects.
            if (dbType.StartsWith("cdata"))
            {
                dbType = "cdata";
            }
            string dataConnStr = source.DataConnStr;
            TreeNode masterNode = DataObjectNameTree.Nodes.Add(sourceName, TreeNode.NodeType.Any);
            masterNode.Expanded = true;
            masterNode.Attributes["data-master"] = "1";
            masterNode.Attributes["data-sourceid"] = sourceId.ToString();
            masterNode.Attributes["data-sourcename"] = sourceName;

            // Missing connection details add a no-info child, and loading below is skipped.
            if (dbType == "" || dataConnStr == "")
            {
                dbNotFound = true;
                masterNode.Attributes["data-error"] = "1";
                masterNode.Nodes.Add(pageInfo.LanguageDict.GetInfo("AdminObjectsNoInfo").Html, TreeNode.NodeType.Any);
            }

            // The connection test runs even when details were missing. A failure marks the master
            // node as an error and appends a fixed message to its label, and dbNotFound then
            // blocks all object loading below.
            try
            {
                DataObjectBase dataObject = DataObjectBase.GetDataObject(pageInfo, source.DbType, dataConnStr);
                dataObject.TestConnection();
            }
            catch (Exception)
            {
                dbNotFound = true;
                masterNode.Attributes["data-error"] = "1";
                masterNode.Html += ": Object load error (see log for details).";
            }

            // Relational types load tables, views, functions and procedures. websvc and assembly
            // load methods, and file loads xml tables, each with a null db type. Any other type
            // leaves the master node without object groups.
            switch (dbType)
            {
                case "mssql":
                case "oracle":
                case "mysql":
                case "odbc":
                case "postgres":
                case "db2":
                case "informix":
                case "cdata":
                    if (!dbNotFound)
                    {
                        LoadObjectNames(masterNode, "Tables", "table", source.DbType, dataConnStr, sourceId.ToString(), sourceName);
                        LoadObjectNames(masterNode, "Views", "view", source.DbType, dataConnStr, sourceId.ToString(), sourceName);
                        LoadObjectNames(masterNode, "Functions", "function", source.DbType, dataConnStr, sourceId.ToString(), sourceName);
                        LoadObjectNames(masterNode, "Procedures", "procedure", source.DbType, dataConnStr, sourceId.ToString(), sourceName);
                    }
                    break;
                case "websvc":
                    if (!dbNotFound)
                    {
                        LoadObjectNames(masterNode, "Methods", "websvc", null, dataConnStr, sourceId.ToString(), sourceName);
                    }
                    break;
                case "assembly":
                    if (!dbNotFound)
                    {
                        LoadObjectNames(masterNode, "Methods", "assembly", null, dataConnStr, sourceId.ToString(), sourceName);
                    }
                    break;
                case "file":
                    if (!dbNotFound)
                    {
                        LoadObjectNames(masterNode, "Tables", "xmltable", null, dataConnStr, sourceId.ToString(), sourceName);
                    }
                    break;
            }

            // Adds a context menu with one key-editing item, whose clicks go to the client handler
            // named in OnClick.
            PopupMenuCtrl rightClickMenu = new PopupMenuCtrl();
            rightClickMenu.ID = "AdminDiscoveryRightClickMenu";
            rightClickMenu.OnClick = "wrWebAdminCtrl.AdminDiscoveryRightClickMenu_ItemClick";
            rightClickMenu.PageInfo = pageInfo;
            rightClickMenu.AddItem(new PopupMenuItem("AdminDiscoveryRightClickKey", "admindiscoverykeyedit"));

            this.Controls.Add(rightClickMenu);

            // Links the label to the checkbox through its client id, so clicking the label toggles
            // the box.
            DiscoveryPreviewOnlyLabel.Attributes["for"] = DiscoveryPreviewOnlyCB.ClientID;
            
            UIUtilities.RegisterJavascriptResource( this, new string[] { "AdminDataDiscoveryCtrl", "DataObjectKeyCtrl" } );
        }

        public WebReports.Api.Common.PageInfo PageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

        public string Name
        {
            set { name = value; }
        }

        [AjaxMethod( AjaxSessionStateRequirement.Read )]
        public static ResponseContent LoadCallback( string name )
        {
            PageInfo pageInfo = SessionVar.GetPageInfo( true );
            ControlLoader cl = new ControlLoader( pageInfo );
            cl.LoadControl( "AdminDataDiscoveryCtrl" );
            AdminDataDiscoveryCtrl ctrl = (AdminDataDiscoveryCtrl)cl.UserControl;
            ctrl.PageInfo = pageInfo;
            ctrl.Name = name;
            return cl.Render(name, "AdminDiscoverySmall.png");
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        static public string AddCallback( ClientMetadataRequestParcel objectInfo)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            
            return null;            
        }
    }   
} 
