/*
 * Builds the administration tree shown by the AdminTree control from the current setup data and
 * language dictionary. On each page load, LoadData clears the tree and appends five top-level
 * folders in a fixed order: configuration options, data (sources, ETL jobs, objects, joins,
 * parameters), general settings, roles, and extensions (three function folders, server events,
 * action events, custom options). Every node carries data-* attributes such as key, selecttype,
 * selectable, editable and master, which are emitted with the tree. Items flagged as static or
 * inherited from a parent are placed in a nested parent folder, and that folder is attached only
 * when it has at least one child. The pageInfo field must be set through the PageInfo setter
 * before the tree is built, because every builder reads it; LoadCallback does this for an AJAX
 * reload before rendering the control.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using System.Web.UI; 
using System.Web.UI.HtmlControls; 
using WebReports.Api; 
using WebReports.Api.Common; 
using WebReports.Api.Data; 
using WebReports.Api.Programmability; 
using WebReports.Api.Reports; 
using WebReports.Api.Roles; 

namespace WebReports.UI.Controls
{
    /// <summary>
    /// User control whose builder methods each return or attach one branch of AdminTree, reading
    /// labels from pageInfo.LanguageDict and items from pageInfo.SetupData; the public static
    /// helpers compute icons and attribute sets from an entity, join or data source without
    /// touching instance state.
    /// </summary>
    public class AdminMainTreeCtrl : UserControl
    {
        /// <summary>
        /// Written only through the write-only IsReload property.
        /// </summary>
        protected bool isReload = false;

        /// <summary>
        /// Supplies both the localized labels and the setup collections for every node; it is null
        /// until the PageInfo setter runs, and every builder dereferences it.
        /// </summary>
        private PageInfo pageInfo;

        /// <summary>
        /// Written only through the write-only ConfigFn property, which LoadCallback sets.
        /// </summary>
        private string configFn;

        /// <summary>
        /// Protected so that the server control with the same ID in the markup is bound to this
        /// field.
        /// </summary>
        protected HtmlGenericControl AdminTreeContainer;

        /// <summary>
        /// Tree control that receives all nodes; the builders add to its Nodes collection directly
        /// or through the folder nodes they return.
        /// </summary>
        protected TreeCtrl AdminTree;

        /// <summary>
        /// Runs on every request with no postback check, so the tree is rebuilt from the current
        /// setup data each time; the nodes are built first and the tree's display options are set
        /// afterwards.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            LoadData();

            AdminTree.SearchMode = TreeCtrl.SearchModes.FilterTree;

            AdminTree.SearchBoxFilterModePlaceholderId = "TreeSearchPlaceholderText";

            AdminTree.PageInfo = this.pageInfo;

            AdminTree.UseSelectedImages = true;
        }

        /// <summary>
        /// Clears the tree first so that a repeated call rebuilds it instead of appending a second
        /// copy; the order of the five calls below fixes the top-level order shown to the user.
        /// </summary>
        public void LoadData()
        {
            AdminTree.Nodes.Clear();

            AddOptionNode();
            AddDataNode();
            AddGeneralNode();
            AddRolesNode();
            AddExtensionsNode();
        }

        private void AddOptionNode()
        {
            // Passing "CtrlWrapper" as controlsRoot makes CreateGeneralSubNode look for the
            // settings sections inside the loaded control's child with that ID rather than among
            // its top-level controls.
            AdminTree.Nodes.Add(CreateGeneralSubNode("AdminConfigOptionsNode", "AdminConfigOptionCtrl", "main", "configoption", "TreeConfigOptions.png", "CtrlWrapper"));
        }

        private void AddDataNode()
        {
            // The data folder only groups its children: it gets a data-key but no data-selectable
            // or data-master attribute, unlike the folders it contains.
            TreeNode folderNode = new TreeNode();

            folderNode.Text = pageInfo.LanguageDict.GetInfo("AdminDataNode").Html;

            folderNode.Attributes.Add("data-key", "data");

            folderNode.ImageName = "TreeData.png";

            this.AdminTree.Nodes.Add(folderNode);

            folderNode.Expanded = true;

            // The five child folders are added in this order, which is the order they appear under
            // the data folder.
            folderNode.Nodes.Add(CreateSourcesNode());

            folderNode.Nodes.Add(CreateEtlNode());

            folderNode.Nodes.Add(CreateObjectsNode());

            folderNode.Nodes.Add(CreateJoinsNode());

            folderNode.Nodes.Add(CreateParametersNode());

            folderNode.CssClass = "wrTrNd wrTrFolder";
        }

        /// <summary>
        /// Maps a data source type to an icon file name; the file type is consulted only when
        /// dbType is "file". Matching is exact and case-sensitive, and anything unmatched falls
        /// back to TreeMSSQL.png. For example ("mysql", null) gives TreeMySQL.png, ("file",
        /// "excel") gives TreeExcel.png, and ("file", "csv") or a null dbType breaks out of the
        /// switch and returns TreeMSSQL.png.
        /// </summary>
        public static string GetDataSourceImageName(string dbType, string sourceFileType = null)
        {
            switch (dbType)
            {
                case "mssql": return "TreeMSSQL.png";

                case "msolap": return "TreeMSSQL.png";

                case "mysql": return "TreeMySQL.png";

                case "odbc": return "TreeODBC.png";

                case "oracle": return "TreeOracle.png";

                case "postgres": return "TreePostgres.png";

                case "db2": return "TreeDB2.png";

                case "informix": return "TreeInformix.png";

                case "assembly": return "TreeAssembly.png";

                case "websvc": return "TreeWebService.png";

                case "cdata": return "TreeCData.png";

                // A file source whose type is not excel, xml or excelxml, including a null
                // sourceFileType, leaves this inner switch and reaches the break, so it gets the
                // default icon below.
                case "file":
                    {
                        switch (sourceFileType)
                        {
                            case "excel": return "TreeExcel.png";
                            case "xml":
                            case "excelxml":
                                return "TreeXML.png";
                        }
                    }
                    break;
            }

            // Shared fallback for unknown database types and unmatched file types.
            return "TreeMSSQL.png";
        }

        /// <summary>
        /// Builds the sources folder with one node per data source in name order; static sources go
        /// into a nested, non-selectable parent folder, and the other sources sit directly under
        /// the top folder.
        /// </summary>
        private TreeNode CreateSourcesNode()
        {
            TreeNode sourceFolderNode = new TreeNode();

            sourceFolderNode.Text = pageInfo.LanguageDict.GetInfo("AdminSourcesNode").Html;

            sourceFolderNode.Attributes.Add("data-key", "sources");

            sourceFolderNode.Attributes.Add("data-selecttype", "source");

            sourceFolderNode.Attributes.Add("data-master", "1");

            sourceFolderNode.Attributes.Add("data-selectable", "1");

            sourceFolderNode.ImageName = "TreeDataSource.png";

            // Parent folder for static sources; it shares the top folder's key and select type but
            // has data-selectable "0" and starts collapsed.
            TreeNode subDataSourceNode = new TreeNode();

            subDataSourceNode.Text = pageInfo.LanguageDict.GetInfo("AdminSourcesParentNode").Html;

            subDataSourceNode.CssClass = "wrAdminParentObject";

            subDataSourceNode.Attributes.Add("data-key", "sources");

            subDataSourceNode.Attributes.Add("data-selecttype", "source");

            subDataSourceNode.Attributes.Add("data-master", "1");

            subDataSourceNode.Attributes.Add("data-selectable", "0");

            subDataSourceNode.ImageName = "TreeDataSource.png";

            subDataSourceNode.Expanded = false;

            foreach (DataSource source in pageInfo.SetupData.DataSources.GetListSortedByName())
            {
                string dbType = source.DbType;

                // Any DbType beginning with "cdata" is collapsed to "cdata" for the icon lookup
                // only; the data-type attribute below still receives the full DbType.
                if (source.DbType.StartsWith("cdata")) dbType = "cdata";

                TreeNode sourceNode = new TreeNode();

                // Static sources are styled as parent objects, matching the folder they are placed
                // in.
                if (source.IsStatic)
                {
                    sourceNode.CssClass = "wrAdminParentObject";
                }

                sourceNode.Html = source.Name;
                sourceNode.Attributes.Add("data-key", source.Name);

                sourceNode.Attributes.Add("data-selecttype", "source");

                // Each source node carries its type, id, schema, connection string and ODBC
                // delimiter as attributes, so the selected node holds these values without another
                // lookup.
                sourceNode.Attributes.Add("data-type", source.DbType);

                sourceNode.Attributes.Add("data-id", source.Id.ToString());

                sourceNode.Attributes.Add("data-schemaname", source.Schema);

                sourceNode.Attributes.Add("data-conn", source.DataConnStr);

                sourceNode.Attributes.Add("data-odbcdelim", source.OdbcDelim);

                sourceNode.Attributes.Add("data-selectable", "1");

                sourceNode.Attributes.Add("data-editable", "1");

                // FileType is lowercased here for every source, not only file sources, so it must
                // be non-null on each DataSource in the collection.
                sourceNode.ImageName = GetDataSourceImageName(dbType, source.FileType.ToLower());

                // These two attributes are derived from IsStatic: "0" for static sources and "1"
                // for the others.
                sourceNode.Attributes.Add("data-selectable", source.IsStatic ? "0" : "1");
                sourceNode.Attributes.Add("data-editable", source.IsStatic ? "0" : "1");

                // Re-applies the same dbType mapping as GetDataSourceImageName; when no case
                // matches, the image chosen just above is kept.
                switch (dbType)
                {
                    case "mssql": sourceNode.ImageName = "TreeMSSQL.png"; break;

                    case "msolap": sourceNode.ImageName = "TreeMSSQL.png"; break;

                    case "mysql": sourceNode.ImageName = "TreeMySQL.png"; break;

                    case "odbc": sourceNode.ImageName = "TreeODBC.png"; break;

                    case "oracle": sourceNode.ImageName = "TreeOracle.png"; break;

                    case "postgres": sourceNode.ImageName = "TreePostgres.png"; break;

                    case "db2": sourceNode.ImageName = "TreeDB2.png"; break;

                    case "informix": sourceNode.ImageName = "TreeInformix.png"; break;

                    case "assembly": sourceNode.ImageName = "TreeAssembly.png"; break;

                    case "websvc": sourceNode.ImageName = "TreeWebService.png"; break;

                    case "cdata": sourceNode.ImageName = "TreeCData.png"; break;

                    case "file":
                        {
                            switch (source.FileType.ToLower())
                            {
                                case "excel": sourceNode.ImageName = "TreeExcel.png"; break;

                                case "xml":
                                case "excelxml": sourceNode.ImageName = "TreeXML.png"; break;
                            }
                        }
                        break;
                }

                (source.IsStatic ? subDataSourceNode : sourceFolderNode).Nodes.Add(sourceNode);
            }

            // Static sources were routed into subDataSourceNode during the loop; the parent folder
            // is attached only when it received at least one source, so an empty one is never
            // shown.
            if (subDataSourceNode.Nodes.Count > 0)
            {
                sourceFolderNode.Nodes.Add(subDataSourceNode);
            }
            return sourceFolderNode;
        }

        /// <summary>
        /// Builds the ETL folder with one node per ETL job whose data source can be found, ordered
        /// by ObjectName.
        /// </summary>
        private TreeNode CreateEtlNode()
        {
            TreeNode etlFolderNode = new TreeNode();

            etlFolderNode.Text = pageInfo.LanguageDict.GetInfo("AdminEtlNode").Html;

            etlFolderNode.Attributes.Add("data-key", "etls");

            etlFolderNode.Attributes.Add("data-selectable", "1");

            etlFolderNode.Attributes.Add("data-master", "1");

            etlFolderNode.Attributes.Add("data-selecttype", "etl");

            etlFolderNode.ImageName = "TreeEtl.png";

            // The cast returns the same list object as SetupData.EtlObjects, so the Sort below
            // reorders the setup collection itself; it also throws InvalidCastException if
            // EtlObjects is not actually a List<EtlJobObject>.
            List<EtlJobObject> etljobsSorted = (List<EtlJobObject>)pageInfo.SetupData.EtlObjects;                           //cannot use IEnumerable nor IList as source to sort, need to convert to Array/List
            // Sorts by ObjectName with the culture-sensitive string CompareTo, while the node text
            // is the job's Name, so the displayed labels are not necessarily in alphabetical
            // order.
            etljobsSorted.Sort(delegate (EtlJobObject x, EtlJobObject y) { return x.ObjectName.CompareTo(y.ObjectName); });  //sort the etlList by ObjectName Property

            foreach (EtlJobObject etlList in etljobsSorted)
            {
                TreeNode dsNode = new TreeNode();
                // A job whose DataSourceId does not resolve gets no node at all and is silently
                // left out of the tree.
                DataSource dataSource = pageInfo.SetupData.DataSources.GetItem(etlList.DataSourceId);
                if ((dataSource != null))
                {
                    // The tooltip is HTML that names the data source and the job's object, e.g.
                    // "<b>Sales - Orders</b>" for a job on source Sales with ObjectName Orders.
                    dsNode.NodeTooltip = string.Format("<b>{0} - {1}</b>", dataSource.Name, etlList.ObjectName);
                    dsNode.ShowStandardToolTip(false);
                    dsNode.Text = etlList.Name;

                    dsNode.Attributes.Add("data-selecttype", "etl");
                    dsNode.Attributes.Add("data-selectable", "1");
                    dsNode.Attributes.Add("data-editable", "1");
                    dsNode.Attributes.Add("data-key", etlList.Name);
                    dsNode.ImageName = "TreeEtl.png";
                    etlFolderNode.Nodes.Add(dsNode);
                }
            }
            return etlFolderNode;
        }

        /// <summary>
        /// Chooses an object tooltip in three steps: no column metadata gives the localized
        /// AdminNoMetadata text; metadata whose effective schema access type is not METADATA gives
        /// AdminMetadataNotActive; otherwise the entity name in bold. An entity named Orders with
        /// metadata and METADATA access yields "&lt;b&gt;Orders&lt;/b&gt;".
        /// </summary>
        internal static string GetObjectToolTip(PageInfo pageInfo, Entity entity)
        {
            if (entity.ColumnMetadatas == null || entity.ColumnMetadatas.Count == 0)
            {
                return pageInfo.LanguageDict.GetInfo("AdminNoMetadata",true).Html;
            }
            else
            {
                if (entity.GetEffectiveSchemaAccessType(false) != wrSchemaAccessType.METADATA)
                {
                    return pageInfo.LanguageDict.GetInfo("AdminMetadataNotActive", true).Html;
                }
                else
                {
                    return "<b>" + entity.Name + "</b>";
                }
            }
        }

        /// <summary>
        /// Chooses an object icon. Without column metadata it is TreeError.png when the global
        /// SchemaAccessType is anything but NONE, else TreeWarning.png. With metadata, an effective
        /// access type other than METADATA gives TreeError.png, a cloned entity gives
        /// TreeClone.png, and otherwise ObjectType selects the icon. An xmltable uses the data
        /// source file type, matched exactly as given, and an unmatched type or object type ends at
        /// TreeTable.png.
        /// </summary>
        internal static string GetObjectImageName(PageInfo pageInfo, Entity entity, string dataSourceFileType = null)
        {
            if (entity.ColumnMetadatas == null || entity.ColumnMetadatas.Count == 0)
            {
                if (pageInfo.SetupData.General.SchemaAccessType != wrSchemaAccessType.NONE)
                {
                    return "TreeError.png";
                }
                else
                {
                    return "TreeWarning.png";
                }
            }
            else
            {
                // This check runs before the clone check, so a cloned entity whose metadata access
                // is not active still shows the error icon.
                if(entity.GetEffectiveSchemaAccessType(false) != wrSchemaAccessType.METADATA)
                {
                    return "TreeError.png";
                }
                if (entity.IsClonedEntity)
                {
                    return "TreeClone.png";
                }
                else
                {
                    switch (entity.ObjectType)
                    {
                        case "table": return "TreeTable.png";

                        case "view": return "TreeView.png";

                        case "sql": return "TreeSQL.png";

                        case "mdx": return "TreeSQL.png";

                        case "function": return "TreeFunction.png";

                        case "procedure": return "TreeStoredProc.png";

                        case "assembly": return "TreeAssembly.png";

                        case "websvc": return "TreeWebService.png";

                        // For xmltable, e.g. a file type of "excel" returns TreeExcel.png, while
                        // "csv" or null breaks out and returns TreeTable.png at the end.
                        case "xmltable":
                            if (dataSourceFileType != null)
                            {
                                switch (dataSourceFileType)
                                {
                                    case "excel": return "TreeExcel.png";

                                    case "xml":
                                    case "excelxml":
                                        return "TreeXML.png";
                                }
                            }
                            break;
                    }
                }
            }
            return "TreeTable.png";
        }
        /// <summary>
        /// Builds the objects folder. Entities are grouped under one node per data source, keyed by
        /// both updatability and source name: updatable entities go under "Child-" nodes in the top
        /// folder and the others under "Parent-" nodes in a nested parent folder. A source "Sales"
        /// holding updatable entity A and non-updatable entity B therefore appears twice: under the
        /// top folder with A and under the parent folder with B.
        /// </summary>
        private TreeNode CreateObjectsNode()
        {
            TreeNode objectFolderNode = new TreeNode();

            objectFolderNode.Text = pageInfo.LanguageDict.GetInfo("AdminObjectsNode").Html;

            objectFolderNode.Attributes.Add("data-key", "objects");

            objectFolderNode.Attributes.Add("data-selecttype", "object");

            objectFolderNode.Attributes.Add("data-master", "1");

            objectFolderNode.Attributes.Add("data-selectable", "1");

            objectFolderNode.ImageName = "TreeDataObject.png";

            TreeNode subObjectNode = new TreeNode();
            subObjectNode.CssClass = "wrAdminParentObject";

            subObjectNode.Text = pageInfo.LanguageDict.GetInfo("AdminObjectsParentNode").Html;

            subObjectNode.Attributes.Add("data-key", "objects");

            subObjectNode.Attributes.Add("data-selecttype", "object");

            subObjectNode.Attributes.Add("data-master", "1");

            subObjectNode.Attributes.Add("data-parent", "1");

            subObjectNode.Attributes.Add("data-selectable", "0");

            subObjectNode.ImageName = "TreeDataObject.png";

            subObjectNode.Expanded = false;

            // Maps a group key such as "Child-Sales" to its source node, so each data source gets
            // at most one node per updatability state.
            Dictionary<string, TreeNode> sourceNodes = new Dictionary<string, TreeNode>();

            TreeNode sourceNode = null;

            // ToList copies the entities into a new list, so this sort does not reorder
            // SetupData.Entities; within each source node, entities keep this DbDisplayName order.
            List<Entity> entitiesSortedByDbDisplayName = pageInfo.SetupData.Entities.ToList();
            entitiesSortedByDbDisplayName.Sort(delegate (Entity x, Entity y) { return x.DbDisplayName.CompareTo(y.DbDisplayName); });  //sort the list by DbDisplayName Property

            foreach (Entity entity in entitiesSortedByDbDisplayName)
            {
                // Every entity's DataSourceId must resolve here, because the result is
                // dereferenced on the next line without a null check.
                DataSource dataSource = pageInfo.SetupData.DataSources.GetItem(entity.DataSourceId);

                string key = (entity.IsUpdatable ? "Child-" : "Parent-") + dataSource.Name;

                // The key already includes updatability, so every entity under one source node
                // shares the data-selectable value taken from the first entity that creates it.
                if (!sourceNodes.ContainsKey(key))
                {
                    sourceNode = new TreeNode();
                    sourceNode.Text = dataSource.Name;
                    sourceNode.Attributes.Add("data-key", dataSource.Name);

                    sourceNode.Attributes.Add("data-selecttype", "object-source");

                    sourceNode.Attributes.Add("data-selectable", entity.IsUpdatable ? "1" : "0");

                    sourceNode.Attributes.Add("data-sourceid", dataSource.Id.ToString());

                    // No file type is passed and the cdata prefix is not collapsed, so a "file"
                    // source or a DbType such as "cdataX" gets TreeMSSQL.png on this node.
                    sourceNode.ImageName = GetDataSourceImageName(dataSource.DbType, null);

                    sourceNodes.Add(key, sourceNode);
                }
                else
                {
                    sourceNode = sourceNodes[key];
                }

                TreeNode childNode = new TreeNode();

                if (!entity.IsUpdatable)
                {
                    // Non-updatable entities are styled as parent objects, like the folder their
                    // source node goes into.
                    childNode.CssClass = "wrAdminParentObject";
                }

                childNode.NodeTooltip = GetObjectToolTip(pageInfo, entity);

                childNode.ShowStandardToolTip(false);

                // The same attribute set feeds the node's attributes, its text and its image, so
                // the three cannot drift apart.
                Dictionary<string, string> attributes = GetEntityAttributes(entity, GetObjectImageName(pageInfo, entity, dataSource.FileType));
                foreach (KeyValuePair<string, string> attribute in attributes)
                {
                    childNode.Attributes.Add(attribute.Key, attribute.Value);
                }
                
                childNode.Text = attributes["data-dbdisplayname"];
                childNode.ImageName = attributes["data-imageName"];
                sourceNode.Nodes.Add(childNode);
            }

            // The keys are sorted with the default string comparer, so source nodes appear in name
            // order within each folder because the "Child-" and "Parent-" prefixes send them to
            // separate folders.
            List<string> keysSorted = sourceNodes.Keys.ToList(); //to sort child entities (.Sort() requires List)
            keysSorted.Sort();

            foreach (string key in keysSorted)
            {
                (key.StartsWith("Child-") ? objectFolderNode : subObjectNode).Nodes.Add(sourceNodes[key]);
            }

            // The parent folder is attached only when at least one non-updatable entity produced a
            // source node.
            if (subObjectNode.Nodes.Count > 0)
            {
                objectFolderNode.Nodes.Add(subObjectNode);
            }

            return objectFolderNode;
        }
        /// <summary>
        /// Builds the attribute set for an entity node as a fresh dictionary; the keys are all
        /// distinct, so Add never meets a duplicate. Updatable entities get "1" for selectable and
        /// editable, others "0". A cloned entity gets data-type "clone" plus data-clonedfrom, while
        /// any other entity gets its ObjectType. The chosen imageName is stored under
        /// data-imageName, which CreateObjectsNode reads back.
        /// </summary>
        public static Dictionary<string, string> GetEntityAttributes( Entity entity, string imageName)
        {
            Dictionary<string,string> attributes = new Dictionary<string, string>();

            attributes.Add("data-editable", entity.IsUpdatable ? "1" : "0");

            attributes.Add("data-key", entity.Name);

            attributes.Add("data-objectid", entity.Id);
            
            attributes.Add("data-selectable", entity.IsUpdatable ? "1" : "0");

            attributes.Add( "data-selecttype", "object");

            attributes.Add( "data-sourceid", entity.DataSourceId.ToString());

            attributes.Add("data-dbname", entity.DbName);

            attributes.Add("data-dbdisplayname", entity.DbDisplayName);

            attributes.Add("data-schemaname", entity.Schema);

            if (entity.IsClonedEntity)
            {
                attributes.Add("data-clonedfrom", entity.ClonedFrom);
                attributes.Add("data-type", "clone");
            }
            else
            {
                attributes.Add("data-type", entity.ObjectType);
            }

            attributes.Add("data-imageName", imageName);

            return attributes;
        }

        /// <summary>
        /// Builds the parameters folder from the parameters in id order, leaving out internal ones;
        /// parameters inherited from a parent go into a nested parent folder, and static ones are
        /// marked neither selectable nor editable.
        /// </summary>
        private TreeNode CreateParametersNode()
        {
            TreeNode parameterFolderNode = new TreeNode();

            parameterFolderNode.Text = pageInfo.LanguageDict.GetInfo("AdminParametersNode").Html;

            parameterFolderNode.Attributes.Add("data-key", "parameters");

            parameterFolderNode.Attributes.Add("data-selectable", "1");

            parameterFolderNode.Attributes.Add("data-master", "1");

            parameterFolderNode.Attributes.Add( "data-selecttype", "parameter");

            parameterFolderNode.ImageName = "TreeParameter.png";

            TreeNode subParameterNode = new TreeNode();

            subParameterNode.CssClass = "wrAdminParentObject";

            subParameterNode.Text = pageInfo.LanguageDict.GetInfo("AdminParametersParentNode").Html;

            subParameterNode.Attributes.Add("data-key", "parameters");

            subParameterNode.Attributes.Add("data-selecttype", "parameters");

            subParameterNode.Attributes.Add("data-master", "1");

            subParameterNode.Attributes.Add("data-parent", "1");

            subParameterNode.Attributes.Add("data-selectable", "parameter");

            subParameterNode.ImageName = "TreeParameter.png";

            subParameterNode.Expanded = false;

            List<Parameter> paramsSorted = pageInfo.SetupData.Parameters.GetListSortedById();

            foreach (Parameter parameter in paramsSorted)  
            {
                // Internal parameters get no node in either folder.
                if (!parameter.IsInternal)  
                {
                    TreeNode paramNode = new TreeNode();

                    // The parameter's Id serves as both the displayed text and the data-key.
                    paramNode.Text = parameter.Id;

                    paramNode.Attributes.Add("data-key", parameter.Id);

                    paramNode.Attributes.Add( "data-selecttype", "parameter");

                    paramNode.Attributes.Add("data-selectable", parameter.IsStatic ? "0" : "1");
                    paramNode.Attributes.Add("data-editable", parameter.IsStatic ? "0" : "1");

                    paramNode.ImageName = "TreeParameter.png";

                    (parameter.IsFromParent ? subParameterNode : parameterFolderNode).Nodes.Add(paramNode);
                }
            }

            // The inherited-parameter folder is attached only when it received at least one
            // parameter.
            if (subParameterNode.Nodes.Count > 0)
            {
                parameterFolderNode.Nodes.Add(subParameterNode);
            }

            return parameterFolderNode;
        }

        /// <summary>
        /// Builds the joins folder from the joins sorted by their from-name; static joins go into a
        /// nested parent folder styled as parent objects, and the other joins sit directly under
        /// the top folder.
        /// </summary>
        private TreeNode CreateJoinsNode()
        {
            TreeNode joinFolderNode = new TreeNode();

            joinFolderNode.Text = pageInfo.LanguageDict.GetInfo("AdminJoinsNode").Html;

            joinFolderNode.Attributes.Add("data-key", "joins");

            joinFolderNode.Attributes.Add("data-selectable","1");

            joinFolderNode.Attributes.Add("data-master","1"); 
            
            joinFolderNode.Attributes.Add( "data-selecttype", "join");

            joinFolderNode.ImageName = "TreeJoin.png";

            TreeNode subJoinNode = new TreeNode();

            subJoinNode.CssClass = "wrAdminParentObject";

            subJoinNode.Text = pageInfo.LanguageDict.GetInfo("AdminJoinsParentNode").Html;

            subJoinNode.Attributes.Add("data-key", "joins");

            subJoinNode.Attributes.Add("data-selectable", "0");

            subJoinNode.Attributes.Add("data-master", "1");

            subJoinNode.Attributes.Add("data-parent", "1");

            subJoinNode.Attributes.Add("data-selecttype", "join");

            subJoinNode.ImageName = "TreeJoin.png";

            subJoinNode.Expanded = false;

            List<Join> joinsSorted = pageInfo.SetupData.Joins.GetListSortedByFromName();

            foreach (Join join in joinsSorted)
            {
                TreeNode joinNode = new TreeNode();

                if(join.IsStatic) { joinNode.CssClass = "wrAdminParentObject"; }

                // The node's text is the data-key from this attribute set, e.g.
                // "Orders=>Customers".
                Dictionary<string, string> attributes = GetJoinAttributes(join);
                foreach (KeyValuePair<string, string> attribute in attributes)
                {
                    joinNode.Attributes.Add(attribute.Key, attribute.Value);
                }
                
                joinNode.Text = attributes["data-key"];
                
                joinNode.ImageName = "TreeJoin.png";

                (join.IsStatic ? subJoinNode : joinFolderNode).Nodes.Add(joinNode);
            }

            // The static-join folder is attached only when it received at least one join.
            if (subJoinNode.Nodes.Count > 0)
            {
                joinFolderNode.Nodes.Add(subJoinNode);
            }

            return joinFolderNode;
        }

        /// <summary>
        /// Builds a join node's attributes from the join's entity names, ids and display names; the
        /// collection initializer calls Add, and all ten keys are distinct. data-key combines the
        /// display names, so DisplayFromName "Orders" and DisplayToName "Customers" give
        /// "Orders=&gt;Customers", and two joins with the same display names share one key. Static
        /// joins get "0" for selectable and editable, others "1".
        /// </summary>
        public static  Dictionary<string, string> GetJoinAttributes( Join join)
        {
                return new Dictionary<string, string>{
                    { "data-key",             join.DisplayFromName + "=>" + join.DisplayToName},
                    { "data-entityfromname",  join.EntityFromName},
                    { "data-entitytoname",    join.EntityToName},
                    { "data-entityfromid",    join.EntityFromId},
                    { "data-entitytoid",      join.EntityToId},
                    { "data-displayfromname", join.DisplayFromName},
                    { "data-displaytoname",   join.DisplayToName},
                    { "data-selecttype", "join"},
                    { "data-selectable", join.IsStatic ? "0" : "1"},
                    { "data-editable", join.IsStatic ? "0" : "1"},
                };
        }

        /// <summary>
        /// Builds the expanded general-settings folder with ten fixed children; each child loads
        /// its own settings control to discover its sections.
        /// </summary>
        private void AddGeneralNode()
        {
            TreeNode generalFolderNode = new TreeNode();

            generalFolderNode.Text = pageInfo.LanguageDict.GetInfo("AdminGeneralNode").Html;

            generalFolderNode.Expanded = true;

            generalFolderNode.Attributes.Add("data-key", "general");

            generalFolderNode.Attributes.Add("data-selectable", "1");

            generalFolderNode.Attributes.Add("data-master", "1");

            generalFolderNode.Attributes.Add("data-selecttype", "general");

            generalFolderNode.ImageName = "TreeGeneral.png";

            // Each call pairs a language key for the label, the settings control to inspect, and
            // the data-key the node carries.
            generalFolderNode.Nodes.Add(CreateGeneralSubNode("AdminGeneralMainSettings", "AdminGeneralMainCtrl", "main"));

            generalFolderNode.Nodes.Add(CreateGeneralSubNode("AdminGeneralCultureSettings", "AdminGeneralCultureCtrl", "culture"));

            generalFolderNode.Nodes.Add(CreateGeneralSubNode("AdminGeneralFeatureSettings", "AdminGeneralFeatureCtrl", "feature"));

            generalFolderNode.Nodes.Add(CreateGeneralSubNode("AdminGeneralProgrammableObjectSettings", "AdminGeneralProgrammableObjectCtrl", "programmable"));

            generalFolderNode.Nodes.Add(CreateGeneralSubNode("AdminGeneralFilterSettings", "AdminGeneralFilterCtrl", "filter"));

            generalFolderNode.Nodes.Add(CreateGeneralSubNode("AdminGeneralDatabaseSettings", "AdminGeneralDatabaseCtrl", "database"));

            generalFolderNode.Nodes.Add(CreateGeneralSubNode("AdminGeneralEtlSettings", "AdminGeneralEtlCtrl", "etl"));

            generalFolderNode.Nodes.Add(CreateGeneralSubNode("AdminGeneralRemoteExecutionSettings", "AdminGeneralRemoteExecutionCtrl", "remote"));

            generalFolderNode.Nodes.Add(CreateGeneralSubNode("AdminGeneralUserSettings", "AdminGeneralUserCtrl", "user"));

            generalFolderNode.Nodes.Add(CreateGeneralSubNode("AdminGeneralOtherSettings", "AdminGeneralOtherCtrl", "other"));

            generalFolderNode.CssClass = "wrTrNd wrTrFolder";

            AdminTree.Nodes.Add(generalFolderNode);
        }
       
        /// <summary>
        /// Creates a settings leaf labelled from nodeId, then loads controlName to find its
        /// settings sections. Each direct child that is an HtmlGenericControl with a
        /// data-issettingskey attribute becomes a sub-node, labelled by the language entry named
        /// after that child's ID. Sub-nodes repeat the leaf's key, select type and image and add
        /// data-isgeneralsubnode "1". Only one level of children is scanned, and each call loads a
        /// separate control instance.
        /// </summary>
        private TreeNode CreateGeneralSubNode(string nodeId, string controlName, string key, string selectType = "general", string imageName = "TreeGeneralNode.png", string controlsRoot = null)
        {
            TreeNode leafNode = new TreeNode();

            leafNode.Text = pageInfo.LanguageDict.GetInfo(nodeId).Html;

            leafNode.Attributes.Add("data-key", key);

            leafNode.Attributes.Add("data-selectable", "1");

            leafNode.Attributes.Add("data-editable", "1");

            leafNode.Attributes.Add("data-selecttype", selectType);

            leafNode.ImageName = imageName;

            leafNode.OnlyShowChildrenInSearch = true;

            // Loading the control here only serves to read its declared children; the control is
            // not added to this page.
            ControlLoader ctrlLoader = new ControlLoader(pageInfo);

            ctrlLoader.LoadControl(controlName);

            ControlCollection ctrls = ctrlLoader.UserControl.Controls;
            // The first top-level child whose ID equals controlsRoot becomes the scan root; if no
            // child matches, the scan falls back to the control's top-level children.
            if (controlsRoot != null)
            {
                foreach (Control ctrl in ctrls)
                {
                    if (ctrl.ID == controlsRoot)
                    {
                        ctrls = ctrl.Controls;
                        break;
                    }
                }
            }

            foreach(Control child in ctrls)
            {
                // Only the attribute's presence matters: the collection returns null for a missing
                // attribute, so any value, even an empty one, marks a section.
                if(child is HtmlGenericControl && ((HtmlGenericControl)child).Attributes["data-issettingskey"] != null)
                {
                    TreeNode subNode = new TreeNode();

                    subNode.Text = pageInfo.LanguageDict.GetInfo(((HtmlGenericControl)child).ID).Html;

                    subNode.Attributes.Add("data-key", key);

                    subNode.Attributes.Add("data-selectable", "1");

                    subNode.Attributes.Add("data-editable", "1");

                    subNode.Attributes.Add("data-selecttype", selectType);

                    subNode.Attributes.Add("data-isgeneralsubnode", "1");

                    subNode.ImageName = imageName;

                    leafNode.Nodes.Add(subNode);
                }
            }
            return leafNode;
        }

        /// <summary>
        /// Builds the roles folder from the roles in Id order. Each role node gets five fixed child
        /// nodes (main, general, folders, objects, rows) whose data-key names the section and whose
        /// data-subkey holds the role Id. Static roles go into a nested parent folder, and the
        /// others sit directly under the top folder.
        /// </summary>
        private void AddRolesNode()
        {
            TreeNode rolesFolderNode = new TreeNode();

            rolesFolderNode.Text = pageInfo.LanguageDict.GetInfo("AdminRolesNode").Html;

            rolesFolderNode.Attributes.Add("data-key", "roles");

            rolesFolderNode.Attributes.Add("data-selectable", "1");

            rolesFolderNode.Attributes.Add("data-master", "1");

            rolesFolderNode.Attributes.Add("data-selecttype", "role");

            // The folder is attached to the tree before it is filled, yet its image can still
            // change in the loop below because the same node object is modified.
            this.AdminTree.Nodes.Add(rolesFolderNode);

            rolesFolderNode.CssClass = "wrTrNd wrTrFolder";

            rolesFolderNode.ImageName = "TreeRoleHeader.png";

            TreeNode subRolesNode = new TreeNode();

            subRolesNode.Text = pageInfo.LanguageDict.GetInfo("AdminRolesParentNode").Html;

            subRolesNode.CssClass = "wrAdminParentObject";

            subRolesNode.Attributes.Add("data-key", "roles");

            subRolesNode.Attributes.Add("data-selectable", "1");

            subRolesNode.Attributes.Add("data-master", "1");

            subRolesNode.Attributes.Add("data-selecttype", "role");

            subRolesNode.CssClass = "wrTrNd wrTrFolder";

            subRolesNode.ImageName = "TreeRoleHeader.png";

            // ToList copies the roles, so sorting by Id does not reorder SetupData.Roles.
            List<Role> rolesSorted = pageInfo.SetupData.Roles.ToList();

            rolesSorted.Sort(delegate (Role x, Role y) { return x.Id.CompareTo(y.Id); });  //sort the roleList by Id Property

            foreach (Role role in rolesSorted)
            {
                string imageName = "TreeRole.png";

                TreeNode roleNode = new TreeNode();

                // Static roles are styled as parent objects and, through the attributes below, are
                // not selectable and their sections are not editable.
                if(role.IsStatic)
                {
                    roleNode.CssClass = "wrAdminParentObject";
                }
                
                roleNode.Text = role.Id;
                roleNode.Attributes.Add("data-key", role.Id);

                roleNode.Attributes.Add("data-selecttype", "role");

                roleNode.Attributes.Add("data-selectable", role.IsStatic ? "0" : "1");

                roleNode.Attributes.Add("data-submaster", "1");

                // An active role uses the active icon for itself and all five section nodes, and
                // any active role switches the folder header to TreeActiveRoleHeader.png; it is
                // never switched back within this loop.
                if (role.IsActive == true)
                {
                    imageName = "TreeActiveRole.png";

                    roleNode.Attributes.Add("data-active", "1");

                    rolesFolderNode.ImageName = "TreeActiveRoleHeader.png";
                }

                roleNode.ImageName = imageName;

                // The same variable is reused for each of the five section nodes; each is added to
                // roleNode before being replaced, so every section stays in the tree.
                TreeNode level1Node = new TreeNode();

                level1Node.Text = pageInfo.LanguageDict.GetInfo("AdminRoleMain").Html;
                level1Node.Attributes.Add("data-key", "main");
                level1Node.Attributes.Add("data-subkey", role.Id);

                level1Node.Attributes.Add("data-selecttype", "role");

                level1Node.Attributes.Add("data-selectable", role.IsStatic ? "0" : "1");

                level1Node.Attributes.Add("data-editable", role.IsStatic ? "0" : "1");

                level1Node.ImageName = imageName;

                roleNode.Nodes.Add(level1Node);
                
                level1Node = new TreeNode();

                level1Node.Text = pageInfo.LanguageDict.GetInfo("AdminRoleGeneral").Html;
                level1Node.Attributes.Add("data-key", "general");
                level1Node.Attributes.Add("data-subkey", role.Id);

                level1Node.Attributes.Add("data-selecttype", "role");

                level1Node.Attributes.Add("data-selectable", role.IsStatic ? "0" : "1");

                level1Node.Attributes.Add("data-editable", role.IsStatic ? "0" : "1");

                level1Node.ImageName = imageName;

                roleNode.Nodes.Add(level1Node);

                level1Node = new TreeNode();

                level1Node.Text = pageInfo.LanguageDict.GetInfo("AdminRoleFolders").Html;
                level1Node.Attributes.Add("data-key", "folders");
                level1Node.Attributes.Add("data-subkey", role.Id);

                level1Node.Attributes.Add("data-selecttype", "role");

                level1Node.Attributes.Add("data-selectable", role.IsStatic ? "0" : "1");

                level1Node.Attributes.Add("data-editable", role.IsStatic ? "0" : "1");

                level1Node.ImageName = imageName;

                roleNode.Nodes.Add(level1Node);

                level1Node = new TreeNode();

                level1Node.Text = pageInfo.LanguageDict.GetInfo("AdminRoleObjects").Html;
                level1Node.Attributes.Add("data-key", "objects");
                level1Node.Attributes.Add("data-subkey", role.Id);

                level1Node.Attributes.Add("data-selecttype", "role");

                level1Node.Attributes.Add("data-selectable", role.IsStatic ? "0" : "1");

                level1Node.Attributes.Add("data-editable", role.IsStatic ? "0" : "1");

                level1Node.ImageName = imageName;

                roleNode.Nodes.Add(level1Node);

                level1Node = new TreeNode();

                level1Node.Text = pageInfo.LanguageDict.GetInfo("AdminRoleRows").Html;
                level1Node.Attributes.Add("data-key", "rows");
                level1Node.Attributes.Add("data-subkey", role.Id);

                level1Node.Attributes.Add("data-selecttype", "role");

                level1Node.Attributes.Add("data-selectable", role.IsStatic ? "0" : "1");

                level1Node.Attributes.Add("data-editable", role.IsStatic ? "0" : "1");

                level1Node.ImageName = imageName;

                roleNode.Nodes.Add(level1Node);

                (role.IsStatic ? subRolesNode : rolesFolderNode).Nodes.Add(roleNode);
            }

            // The static-role folder is attached only when it received at least one role.
            if (subRolesNode.Nodes.Count > 0)
            {
                rolesFolderNode.Nodes.Add(subRolesNode);
            }
        }
        
        /// <summary>
        /// Builds the expanded extensions folder; like the data folder it carries only a data-key,
        /// and its six children appear in the order they are added here.
        /// </summary>
        private void AddExtensionsNode()
        {
            TreeNode folderNode = new TreeNode();

            folderNode.Text = pageInfo.LanguageDict.GetInfo("AdminExtensionsNode").Html;

            folderNode.Attributes.Add("data-key", "extensions");

            folderNode.ImageName = "TreeData.png";

            this.AdminTree.Nodes.Add(folderNode);

            folderNode.Expanded = true;

            folderNode.Nodes.Add(CreateCustomFunctionsNode(UdfFunctionAvailableType.ReportServer));

            folderNode.Nodes.Add(CreateCustomFunctionsNode(UdfFunctionAvailableType.Aggregate));

            folderNode.Nodes.Add(CreateCustomFunctionsNode(UdfFunctionAvailableType.Filter));

            folderNode.Nodes.Add(CreateServerEventsNode());

            folderNode.Nodes.Add(CreateActionEventsNode());

            folderNode.Nodes.Add(CreateCustomOptionsNode());

            folderNode.CssClass = "wrTrNd wrTrFolder";
        }

        /// <summary>
        /// Builds one function folder for the given availability type and fills it with the
        /// functions whose AvailableIn equals that type, in name order. Each call scans the whole
        /// function list, so the three calls split it by type. For a type other than the three
        /// handled, the folder gets no text, key or select type.
        /// </summary>
        private TreeNode CreateCustomFunctionsNode(UdfFunctionAvailableType functionType)
        {
            TreeNode folderNode = new TreeNode();

            switch (functionType)
            {
                case UdfFunctionAvailableType.ReportServer:

                    folderNode.Text = pageInfo.LanguageDict.GetInfo("AdminFunctionsNode").Html;

                    folderNode.ImageName = "TreeFunction.png";

                    folderNode.Attributes.Add("data-selecttype", "function");

                    folderNode.Attributes.Add("data-key", "function");

                    break;

                case UdfFunctionAvailableType.Filter:

                    folderNode.Text = pageInfo.LanguageDict.GetInfo("AdminFilterFunctionsNode").Html;

                    folderNode.ImageName = "TreeFilterFunction.png";

                    folderNode.Attributes.Add("data-selecttype", "filterfunction");

                    folderNode.Attributes.Add("data-key", "filterfunction");

                    break;

                case UdfFunctionAvailableType.Aggregate:

                    folderNode.Text = pageInfo.LanguageDict.GetInfo("AdminAggregateFunctionsNode").Html;

                    folderNode.ImageName = "TreeFunction.png";

                    folderNode.Attributes.Add("data-selecttype", "aggfunction");

                    folderNode.Attributes.Add("data-key", "aggfunction");

                    break;
                default:
                    break;
            }

            folderNode.Attributes.Add("data-selectable", "1");

            folderNode.Attributes.Add("data-master", "1");

            folderNode.Expanded = false;

            List<UdfFunction> functions = pageInfo.SetupData.Functions.GetListSortedByName();

            foreach (UdfFunction function in functions)
            {
                // Functions available in another context are skipped, so each function appears
                // only in the folder matching its AvailableIn value.
                if (functionType == function.AvailableIn)
                {
                    TreeNode leafNode = new TreeNode();

                    leafNode.Text = function.Name;

                    leafNode.Attributes.Add("data-key", function.Name);

                    leafNode.Attributes.Add("data-selectable", "1");

                    leafNode.Attributes.Add("data-editable", "1");

                    // The default icon stays for any FilterReturnType other than the four listed,
                    // e.g. "Boolean" keeps TreeFunction.png while "Integer" gives TreeNumeric.png.
                    string imageName = "TreeFunction.png";

                    switch (functionType)
                    {
                        case UdfFunctionAvailableType.ReportServer:

                            leafNode.Attributes.Add("data-selecttype", "function");

                            break;
                        case UdfFunctionAvailableType.Aggregate:

                            leafNode.Attributes.Add("data-selecttype", "aggfunction");

                            break;

                        case UdfFunctionAvailableType.Filter:

                            leafNode.Attributes.Add("data-selecttype", "filterfunction");

                            break;
                        default:
                            break;
                    }

                    // The return type is matched exactly and case-sensitively; Integer and Decimal
                    // share the numeric icon.
                    switch (function.FilterReturnType)
                    {
                        case "Date": imageName = "TreeDate.png"; break;

                        case "Integer": imageName = "TreeNumeric.png"; break;

                        case "Decimal": imageName = "TreeNumeric.png"; break;

                        case "String": imageName = "TreeText.png"; break;
                    }

                    leafNode.ImageName = imageName;

                    folderNode.Nodes.Add(leafNode);
                }
            }
            return folderNode;
        }

        /// <summary>
        /// Builds the server events folder in name order. A node's key is the event Id, not its
        /// name, and selectable and editable follow IsUpdatable. The icon comes from the custom
        /// code language when program code is present, otherwise from the linked data source type,
        /// with global variants when the event has a global event. The folder shows the globe icon
        /// if any event has one.
        /// </summary>
        private TreeNode CreateServerEventsNode()
        {
            TreeNode folderNode = new TreeNode();

            folderNode.Text = pageInfo.LanguageDict.GetInfo("AdminServerEventsNode").Html;

            folderNode.Attributes.Add("data-key", "serverevent");

            folderNode.Attributes.Add("data-selectable", "1");

            folderNode.Attributes.Add("data-master", "1");

            folderNode.Attributes.Add("data-selecttype", "serverevent");

            folderNode.Expanded = false;

            bool hasGlobalEventServerEvents = false;
            List<ServerEvent> listServerEvents = pageInfo.SetupData.ServerEvents.GetListSortedByName();
            foreach (ServerEvent serverEvent in listServerEvents)
            {
                TreeNode leafNode = new TreeNode();

                leafNode.Text = serverEvent.Name;

                leafNode.Attributes.Add("data-key", serverEvent.Id.ToString());

                leafNode.Attributes.Add("data-selecttype", "serverevent");

                leafNode.Attributes.Add("data-selectable", serverEvent.IsUpdatable ? "1" : "0");

                leafNode.Attributes.Add("data-editable", serverEvent.IsUpdatable ? "1" : "0");

                if (serverEvent.HasGlobalEvent)
                {
                    hasGlobalEventServerEvents = true;
                    leafNode.Attributes.Add("data-hasglobal", "1");
                }

                // Default icon, kept when the language is none of the three handled or the data
                // source type is neither assembly nor websvc; e.g. an mssql data source leaves
                // TreeCSharpCustomFunction.png.
                string imageName = "TreeCSharpCustomFunction.png";

                // Non-empty program code takes precedence: the data source lookup in the else
                // branch only runs for events without custom code.
                if (!string.IsNullOrEmpty(serverEvent.ServerCode.CustomCode.ProgramCode))
                {

                    leafNode.Attributes.Add("data-type", "custom");
                    switch (serverEvent.ServerCode.CustomCode.Language)
                    {
                        case CodeLanguage.CSharp: imageName = serverEvent.HasGlobalEvent ? "TreeCSharpGlobe.png" : "TreeCSharpCustomFunction.png"; break;

                        case CodeLanguage.VisualBasic: imageName = serverEvent.HasGlobalEvent ? "TreeVBGlobe.png" : "TreeVBCustomFunction.png"; break;

                        case CodeLanguage.JavaScript: imageName = serverEvent.HasGlobalEvent ? "TreeJSGlobe.png" : "TreeJsCustomFunction.png"; break;
                    }
                }
                else
                {
                    var dsid = serverEvent.ServerCode.DataSourceId;
                    DataSource dataSource = this.pageInfo.SetupData.DataSources.GetItem(dsid);

                    // An unresolvable data source does not stop the build: the event still gets a
                    // node, with the error icon and a data-title, and one message per such event
                    // is appended to pageInfo.AdminMsgs.
                    if (null == dataSource)
                    {
                        this.pageInfo.AdminMsgs.Add($"Server Event '{serverEvent.Name}' has invalid datasource id {dsid}");
                        imageName = "TreeError.png";
                        leafNode.Attributes.Add("data-title", "Invalid DataSource Provided");
                    }
                    else
                    {
                        switch (dataSource.DbType)
                        {
                            case "assembly":
                                imageName = serverEvent.HasGlobalEvent ? "TreeAssemblyGlobe.png" : "TreeAssembly.png";
                                break;

                            // A web service source uses the same icon whether or not the event has
                            // a global event.
                            case "websvc": imageName = "TreeWebService.png"; break;
                        }
                    }
                }

                leafNode.ImageName = imageName;
                folderNode.Nodes.Add(leafNode);
            }
            folderNode.ImageName = hasGlobalEventServerEvents ? "TreeServerEventGlobe.png" : "TreeServerEvent.png";
            return folderNode;
        }

        /// <summary>
        /// Builds the action events folder with the same icon rules as server events, except that
        /// HasActions selects the globe variants and the folder icon. Every action event is
        /// selectable and editable, and a missing data source sets only the error icon, with no
        /// admin message or title.
        /// </summary>
        private TreeNode CreateActionEventsNode()
        {
            TreeNode folderNode = new TreeNode();

            folderNode.Text = pageInfo.LanguageDict.GetInfo("AdminActionEventsNode").Html;

            folderNode.Attributes.Add("data-key", "actionevent");

            folderNode.Attributes.Add("data-selectable", "1");

            folderNode.Attributes.Add("data-master", "1");

            folderNode.Attributes.Add("data-selecttype", "actionevent");

            folderNode.Expanded = false;

            List<ActionEvent> listActionEvents = pageInfo.SetupData.ActionEvents.GetListSortedByName();

            bool hasGlobalEventActionEvents = false;
            foreach (ActionEvent actionEvent in listActionEvents)
            {
                TreeNode leafNode = new TreeNode();

                leafNode.Text = actionEvent.Name;

                leafNode.Attributes.Add("data-key", actionEvent.Id.ToString());

                leafNode.Attributes.Add("data-selecttype", "actionevent");

                leafNode.Attributes.Add("data-selectable", "1");

                leafNode.Attributes.Add("data-editable", "1");

                // Any action event with actions switches the folder to the globe icon after the
                // loop.
                if (actionEvent.HasActions)
                {
                    hasGlobalEventActionEvents = true;
                    leafNode.Attributes.Add("data-hasactions", "1");
                }

                string imageName = "TreeCSharpCustomFunction.png";

                if (!string.IsNullOrEmpty(actionEvent.ServerCode.CustomCode.ProgramCode))
                {
                    leafNode.Attributes.Add("data-type", "custom");
                    switch (actionEvent.ServerCode.CustomCode.Language)
                    {
                        case CodeLanguage.CSharp: imageName = actionEvent.HasActions ? "TreeCSharpGlobe.png" : "TreeCSharpCustomFunction.png"; break;

                        case CodeLanguage.VisualBasic: imageName = actionEvent.HasActions ? "TreeVBGlobe.png" : "TreeVBCustomFunction.png"; break;

                        case CodeLanguage.JavaScript: imageName = actionEvent.HasActions ? "TreeJSGlobe.png" : "TreeJsCustomFunction.png"; break;
                    }
                }
                else
                {
                    DataSource dataSource = pageInfo.SetupData.DataSources.GetItem(actionEvent.ServerCode.DataSourceId);

                    // Unlike server events, nothing is reported for an unresolvable data source
                    // beyond the error icon.
                    if (dataSource == null)
                    {
                        imageName = "TreeError.png";
                    }
                    else
                    {
                        switch (dataSource.DbType)
                        {
                            case "assembly":
                                imageName = actionEvent.HasActions ? "TreeAssemblyGlobe.png" : "TreeAssembly.png";
                                break;

                            case "websvc": imageName = "TreeWebService.png"; break;
                        }
                    }
                }

                leafNode.ImageName = imageName;

                folderNode.Nodes.Add(leafNode);
            }
            folderNode.ImageName = hasGlobalEventActionEvents ? "TreeServerEventGlobe.png" : "TreeServerEvent.png";
            return folderNode;
        }

        /// <summary>
        /// Builds the custom options folder in the collection's own order, since no sort is
        /// applied. Options inherited from a parent go into a nested parent folder, static options
        /// are marked neither selectable nor editable, and the icon follows the option type.
        /// </summary>
        private TreeNode CreateCustomOptionsNode()
        {
            TreeNode folderNode = new TreeNode();

            folderNode.Text = pageInfo.LanguageDict.GetInfo("AdminCustomOptionsNode").Html;

            folderNode.Attributes.Add("data-key", "customoption");

            folderNode.Attributes.Add("data-selectable", "1");

            folderNode.Attributes.Add("data-master", "1");

            folderNode.Attributes.Add("data-selecttype", "customoption");

            folderNode.ImageName = "TreeCustomOptions.png";

            folderNode.Expanded = false;



            TreeNode subCustomOptionNode = new TreeNode();

            subCustomOptionNode.Text = pageInfo.LanguageDict.GetInfo("AdminCustomOptionsParentNode").Html;

            subCustomOptionNode.Attributes.Add("data-key", "customoption");

            subCustomOptionNode.Attributes.Add("data-selectable", "1");

            subCustomOptionNode.Attributes.Add("data-master", "1");

            subCustomOptionNode.Attributes.Add("data-parent", "1");

            subCustomOptionNode.Attributes.Add("data-selecttype", "customoption");

            subCustomOptionNode.ImageName = "TreeCustomOptions.png";

            subCustomOptionNode.Expanded = false;

            foreach (CustomOption customOption in pageInfo.SetupData.CustomOptions)
            {
                TreeNode leafNode = new TreeNode();

                leafNode.Text = customOption.Id;

                leafNode.Attributes.Add("data-key", customOption.Id);

                leafNode.Attributes.Add("data-selecttype", "customoption");

                leafNode.Attributes.Add("data-selectable", customOption.IsStatic ? "0" : "1");

                leafNode.Attributes.Add("data-editable", customOption.IsStatic ? "0" : "1");

                // Integer and Decimal share the numeric icon, and any type not listed, including
                // text, falls to TreeCustomOptionText.png.
                switch (customOption.Type)
                {
                    case wrCustomOptionType.Boolean: leafNode.ImageName = "TreeCustomOptionBool.png"; break;

                    case wrCustomOptionType.Integer:
                    case wrCustomOptionType.Decimal:
                        leafNode.ImageName = "TreeCustomOptionNumeric.png"; break;

                    case wrCustomOptionType.List: leafNode.ImageName = "TreeCustomOptionList.png"; break;

                    default: leafNode.ImageName = "TreeCustomOptionText.png"; break;
                }

                (customOption.IsFromParent ? subCustomOptionNode : folderNode).Nodes.Add(leafNode);
            }

            // The inherited-options folder is attached only when it received at least one option.
            if (subCustomOptionNode.Nodes.Count > 0)
            {
                folderNode.Nodes.Add(subCustomOptionNode);
            }


            return folderNode;
        }

        /// <summary>
        /// Write-only; the value lands in the protected isReload field.
        /// </summary>
        public bool IsReload
        {
            set { isReload = value; }
        }

        /// <summary>
        /// Must be assigned before the tree is built, as every builder reads the field it sets.
        /// </summary>
        public PageInfo PageInfo
        {
            set { pageInfo = value; }
        }

        public string ConfigFn
        {
            set { configFn = value; }
        }

        /// <summary>
        /// Carries rendered tree HTML in its single public field, set by the constructor.
        /// </summary>
        public class ReloadCallbackData
        {
            public string treeHtml;

            public ReloadCallbackData(string treeHtml)
            {
                this.treeHtml = treeHtml;
            }
        }

        /// <summary>
        /// AJAX entry point that rebuilds the tree for a reload: it takes the PageInfo from the
        /// session, loads a fresh instance of this control through ControlLoader, assigns PageInfo
        /// and ConfigFn, and returns the rendered output.
        /// </summary>
        [WebReports.Ajax.AjaxMethodAttribute(Ajax.AjaxSessionStateRequirement.ReadWrite, false, true)]
        public static ResponseContent LoadCallback(string configFn)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader ctrlLoader = new ControlLoader(pageInfo);

            ctrlLoader.LoadControl("AdminMainTreeCtrl");

            AdminMainTreeCtrl ctrl = (AdminMainTreeCtrl)ctrlLoader.UserControl;

            // Assigned before Render because every tree builder reads pageInfo; without it the
            // builders would dereference a null field.
            ctrl.PageInfo = pageInfo;

            ctrl.ConfigFn = configFn;

            return ctrlLoader.Render();
        }
    }
}
