/*
 * Processes a discovery request for chosen data objects and shows the outcome as a tree with five
 * sections: added objects, objects still lacking a key, skipped objects, added joins and skipped
 * joins. LoadCallback sets PageInfo and the request parcel on a freshly loaded control and renders
 * it. Page_Load then calls BuildResponseParcel, which sorts the objects, creates entities for
 * those with key columns and checks the requested joins. Page_Load fills the tree, creates the
 * complete joins and saves the setup data unless the request is a preview. The finished
 * DiscoveryObjectResponseParcel goes back to the client as data, with HTML for the data-object
 * editor attached when incomplete objects remain.
 */
using System;
using System.Web;
using System.Web.UI;

using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Result sent to the client. Every collection is created empty in the constructor, so code can
    /// add to them without null checks. CtrlHtml is set only by LoadCallback, and only when
    /// incomplete objects exist.
    /// </summary>
    public class DiscoveryObjectResponseParcel
    {
        public DiscoveryObjectResponseInfoCollection CompleteObjects;
        public DiscoveryObjectResponseInfoCollection IncompleteObjects;
        public DiscoveryObjectResponseInfoCollection SkippedObjects;

        public DiscoveryObjectJoinResponseInfoCollection CompleteJoins;
        public DiscoveryObjectJoinResponseInfoCollection SkippedJoins;
        public string Message;

        public string CtrlHtml;

        public DiscoveryObjectResponseParcel()
        {
            CompleteObjects = new DiscoveryObjectResponseInfoCollection();
            IncompleteObjects = new DiscoveryObjectResponseInfoCollection();
            SkippedObjects = new DiscoveryObjectResponseInfoCollection();
            CompleteJoins = new DiscoveryObjectJoinResponseInfoCollection();
            SkippedJoins = new DiscoveryObjectJoinResponseInfoCollection();

            Message = null;
        }
    }

    public class AdminDataDiscoveryResponseCtrl : UserControl
    {
        static Logger logger = Log.GetLogger("Lanvalin Logger");

        /// <summary>
        /// Copied from the incomplete list in Page_Load. LoadCallback reads it after rendering to
        /// decide whether to attach the data-object editor.
        /// </summary>
        private int incompleteObjectsCount = 0;

        protected TreeCtrl DataObjectDiscoveryResponseTree;

        /// <summary>
        /// These three are set by LoadCallback before rendering. ResponseParcel is replaced each
        /// time BuildResponseParcel runs.
        /// </summary>
        private WebReports.Api.Common.PageInfo PageInfo { get; set; }
        private ClientMetadataRequestParcel RequestParcel { get; set; }
        private DiscoveryObjectResponseParcel ResponseParcel { get; set; }

        /// <summary>
        /// Uses the request's source id, so RequestParcel must already be set.
        /// </summary>
        protected string GetComposedEntityId(string simpleName, string schemaName="")
        {
            return GetComposedEntityId(simpleName, RequestParcel.SourceId.ToString(), schemaName);
        }

        /// <summary>
        /// Composes schema_name_source: schema "dbo", name "Orders" and source 3 give
        /// "dbo_Orders_3". With no schema the id starts with an underscore: "_Orders_3".
        /// </summary>
        protected string GetComposedEntityId(string simpleName, string prepend,  string schemaName = "")
        {
            return schemaName + "_" + simpleName + "_" + prepend;
        }

        /// <summary>
        /// Works in three passes over the request. The first sorts each object by whether an entity
        /// with its composed id exists and whether it has a key string, creating entities for
        /// complete objects at once. The second gives incomplete objects a proposed alias and id
        /// without adding them. The third, run only when joins are requested, checks each foreign
        /// key against the entities that exist after the first pass.
        /// </summary>
        protected void BuildResponseParcel()
        {
            ResponseParcel = new DiscoveryObjectResponseParcel();

            for (int index = 0; index < RequestParcel.DiscoveryObjects.Length; index++)
            {
                ClientRequestMetadataEntity objInfo = RequestParcel.DiscoveryObjects[index];
                DiscoveryObjectResponseInfo doResponseInfo = new DiscoveryObjectResponseInfo
                {
                    FullName = objInfo.FullName,
                    ObjectType = objInfo.ObjectType
                };

                string id = GetComposedEntityId(doResponseInfo.SimpleName, doResponseInfo.SchemaName);
                // Existing entities are matched by composed id, which includes schema and source,
                // not by alias.
                Entity sameEntity = PageInfo.SetupData.Entities.GetEntity(id, true, false);
                if (sameEntity == null) //if an entity doesn't already exist
                {
                    doResponseInfo.Id = id;
                    if (!string.IsNullOrEmpty(objInfo.PKString))
                    { //complete object
                        // PKString is a comma-separated list, e.g. "Id,Region" becomes two key
                        // columns.
                        string[] pkcolList = Utilities.SplitString(objInfo.PKString, ",");
                        doResponseInfo.PrimaryKeyColumns = pkcolList;
                        ResponseParcel.CompleteObjects.Add(doResponseInfo);

                        // The entity is created now, before joins are checked, so the join pass
                        // below can find it.
                        sameEntity = AddEntity(doResponseInfo);
                        doResponseInfo.ImageName = AdminMainTreeCtrl.GetObjectImageName(PageInfo, sameEntity);
                        doResponseInfo.ToolTip = AdminMainTreeCtrl.GetObjectToolTip(PageInfo, sameEntity);
                    }
                    else
                    {
                        //these entities will be process later, once all complete objects have been found
                        ResponseParcel.IncompleteObjects.Add(doResponseInfo);
                    }
                }
                else
                { //entity already exists
                    doResponseInfo.Alias = sameEntity.Name;
                    // Skipped objects report the existing entity's name and key columns rather
                    // than what the request sent.
                    string[] pkcolList = Utilities.SplitString(sameEntity.KeyColumns.DelimitedString, ",");
                    doResponseInfo.PrimaryKeyColumns = pkcolList;
                    ResponseParcel.SkippedObjects.Add(doResponseInfo);
                }
            }

            //process incomplete entities
            foreach (DiscoveryObjectResponseInfo doResponseInfo in ResponseParcel.IncompleteObjects)
            {
                //let's see if we can automatically generate the alias
                string alias = doResponseInfo.SimpleName[0].ToString().ToUpper() + doResponseInfo.SimpleName.Substring(1);
                string id = GetComposedEntityId(doResponseInfo.SimpleName, doResponseInfo.SchemaName);
                // The proposed alias upper-cases the first letter, so "orders" becomes "Orders".
                // If that name is taken, the composed id is used instead. No entity is created for
                // incomplete objects here.
                if (PageInfo.SetupData.Entities.ExistsName(alias))
                {
                    alias = id;
                }
                doResponseInfo.Alias = alias;
                doResponseInfo.Id = id;
            }

            // Runs after every complete object has become an entity, so joins between objects in
            // the same request can be found.
            if (RequestParcel.Flags.IsAddJoins)
            {
                for (int index = 0; index < RequestParcel.DiscoveryObjects.Length; index++)
                {
                    ClientRequestMetadataEntity objInfo = RequestParcel.DiscoveryObjects[index];
                    if (objInfo.JoinInfos != null)
                    {
                        foreach (MetadataJoinInfo joinInfo in objInfo.JoinInfos)
                        {
                            // The checks run in order: same entity, missing referenced entity,
                            // missing source entity, existing join. The first one that fails sets
                            // the skip reason, and a null reason means the join is accepted.
                            string skipReason = null;

                            //see if we can connect the primary entity to itself
                            string referencedTableId = GetComposedEntityId(joinInfo.ReferencedTableName, joinInfo.ReferencedSchemaName);
                            string fromTableId = GetComposedEntityId(objInfo.SimpleName, objInfo.SchemaName);

                            Entity referencedEntity = PageInfo.SetupData.Entities.GetEntity(referencedTableId, true, false);
                            Entity fromEntity = PageInfo.SetupData.Entities.GetEntity(fromTableId, true, false);
                            if (referencedEntity == fromEntity)
                            {
                                skipReason = string.Format(PageInfo.LanguageDict.GetInfo("AdminSkippedJoinSameEntities").Html, objInfo.FullName);
                            }
                            else
                            {
                                //see if the table which acts as the primary key exists. we don't want to crate joins from "bad" entities.
                                if (referencedEntity == null)
                                {
                                    skipReason = string.Format(PageInfo.LanguageDict.GetInfo("AdminSkippedJoinEntityNotExistMessage").Html, joinInfo.FullReferencedName);
                                }
                                else
                                {
                                    //see if the table which contains the foreign key exists
                                    if (fromEntity == null)
                                    {
                                        skipReason = string.Format(PageInfo.LanguageDict.GetInfo("AdminSkippedJoinEntityNotExistMessage").Html, objInfo.FullName);
                                    }
                                    else
                                    {
                                        //validate the entity join doesn't already exist
                                        if (PageInfo.SetupData.Joins.GetItem(referencedEntity.Name, fromEntity.Name) != null)
                                        {
                                            skipReason = PageInfo.LanguageDict.GetInfo("AdminSkippedJoinAlreadyExistsMessage").Html;
                                        }
                                    }
                                }
                            }

                            // A skipped join is recorded once per pair of names. Later column
                            // pairs for the same pair are not added to it.
                            if (skipReason != null)
                            {
                                // Check if join has already been skipped
                                    MetadataEntityJoinResponseInfo joinResponseInfo = ResponseParcel.SkippedJoins.GetJoinResponseInfo(joinInfo.FullReferencedName, objInfo.FullName, true);
                                    if (joinResponseInfo == null)
                                    {
                                        joinResponseInfo = new MetadataEntityJoinResponseInfo();
                                        ResponseParcel.SkippedJoins.Add(joinResponseInfo);
                                        joinResponseInfo.PrimaryEntity.FullName = objInfo.FullName;
                                        // The foreign name includes the schema only when the
                                        // requesting object has one.
                                        joinResponseInfo.ForeignEntity.FullName = !String.IsNullOrEmpty(objInfo.SchemaName) ? joinInfo.FullReferencedName : joinInfo.ReferencedTableName;
                                        ClientMetadataJoinColumnPair joinPair = new ClientMetadataJoinColumnPair(joinInfo.ColumnName, joinInfo.ReferencedColumnName);
                                        joinResponseInfo.Message = skipReason;
                                        joinResponseInfo.JoinColumns.Add(joinPair);
                                    }                                
                            }
                            else
                            {
                                // Complete joins are keyed by the pair of full names, so every
                                // column of a multi-column foreign key is added to the same join
                                // entry.
                                MetadataEntityJoinResponseInfo joinResponseInfo = ResponseParcel.CompleteJoins.GetJoinResponseInfo(objInfo.FullName, joinInfo.FullReferencedName, true);
                                if (joinResponseInfo == null)
                                {
                                    joinResponseInfo = new MetadataEntityJoinResponseInfo();

                                    string primaryId = GetComposedEntityId(objInfo.SimpleName, objInfo.SchemaName);
                                    string foreignId = GetComposedEntityId(joinInfo.ReferencedTableName, joinInfo.ReferencedSchemaName);

                                    // Both entities were found to exist in the checks above, so
                                    // their names can be read here.
                                    Entity primaryEntity = PageInfo.SetupData.Entities.GetEntity(primaryId, true, true);
                                    Entity foreignEntity = PageInfo.SetupData.Entities.GetEntity(foreignId, true, true);

                                    joinResponseInfo.PrimaryEntity.FullName = objInfo.FullName;
                                    joinResponseInfo.PrimaryEntity.Alias = primaryEntity.Name;
                                    joinResponseInfo.PrimaryEntity.Id = primaryId;
                                    joinResponseInfo.ForeignEntity.FullName = !string.IsNullOrEmpty(objInfo.SchemaName) ? joinInfo.FullReferencedName : joinInfo.ReferencedTableName;
                                    joinResponseInfo.ForeignEntity.Alias = foreignEntity.Name;
                                    joinResponseInfo.ForeignEntity.Id = foreignId;
                                    ResponseParcel.CompleteJoins.Add(joinResponseInfo);
                                    logger.Info("New Join " + joinResponseInfo.PrimaryEntity.Id + " => " + joinResponseInfo.ForeignEntity.Id);
                                }
                                ClientMetadataJoinColumnPair joinPair = new ClientMetadataJoinColumnPair(joinInfo.ColumnName, joinInfo.ReferencedColumnName);
                                joinResponseInfo.JoinColumns.Add(joinPair);
                                
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RequestParcel and PageInfo must be set first. The preview flag only chooses the section
        /// titles' language keys and whether the setup data is saved at the end.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            BuildResponseParcel();

            string completeObjString = RequestParcel.Flags.IsPreview ? "AdminPreviewAddedCompleteObjects" : "AdminAddedCompleteObjects";
            string incompleteObjString = RequestParcel.Flags.IsPreview ? "AdminPreviewIncompleteObjectsFound" : "AdminIncompleteObjectsFound";
            string skippedObjString = RequestParcel.Flags.IsPreview ? "AdminPreviewSkippedObjects" : "AdminSkippedObjects";
            string completeJoinString = RequestParcel.Flags.IsPreview ? "AdminPreviewAddedJoins" : "AdminAddedJoins";
            string skippedJoinString = RequestParcel.Flags.IsPreview ? "AdminPreviewSkippedJoins" : "AdminSkippedJoins";

            #region complete objects
            // Each section title is a language string formatted with that section's count.
            TreeNode addCompleteObjectsNode = DataObjectDiscoveryResponseTree.Nodes.Add(string.Format(PageInfo.LanguageDict.GetInfo(completeObjString).Html, ResponseParcel.CompleteObjects.Count), TreeNode.NodeType.Any);
            addCompleteObjectsNode.Attributes["data-master"] = "1";
            addCompleteObjectsNode.CssClass = "wrAdminDiscoverySectionTitleLabel";
            
            foreach (DiscoveryObjectResponseInfo doriInfo in ResponseParcel.CompleteObjects)
            {
                TreeNode objInfoNode = addCompleteObjectsNode.Nodes.Add(doriInfo.FullName, TreeNode.NodeType.Any);
                // Builds the hover text, e.g. "Alias: Orders" then "Key: Id, Region". Alias and
                // column names are HTML-encoded before they go into the markup.
                string infoHtml = "<b>Alias: </b>" + HttpUtility.HtmlEncode(doriInfo.Alias) + "<br />";
                string keys = "";
                infoHtml += "<b>Key: </b>";
                for (int i = 0; i < doriInfo.PrimaryKeyColumns.Length; i++)
                {
                    if (i > 0)
                    {
                        keys += ", ";
                    }
                    keys += HttpUtility.HtmlEncode(doriInfo.PrimaryKeyColumns[i]);
                }
                infoHtml += keys;
                objInfoNode.Attributes["data-title"] = infoHtml;
            }
            #endregion

            #region incomplete objects
            // Incomplete objects show only their proposed alias, since they have no key yet.
            TreeNode incompleteObjectsNode = DataObjectDiscoveryResponseTree.Nodes.Add(string.Format(PageInfo.LanguageDict.GetInfo(incompleteObjString).Html, ResponseParcel.IncompleteObjects.Count), TreeNode.NodeType.Any);
            incompleteObjectsNode.Attributes["data-master"] = "1";
            incompleteObjectsNode.CssClass = "wrAdminDiscoverySectionTitleLabel";
            incompleteObjectsCount = ResponseParcel.IncompleteObjects.Count;
            

            // The data-object editor scripts are needed only when LoadCallback will attach that
            // editor for incomplete objects.
            if (incompleteObjectsCount > 0)
            {
                UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminDataObjectMasterCtrl", "AdminDataObjectCtrl" });
            }
            foreach (DiscoveryObjectResponseInfo doriInfo in ResponseParcel.IncompleteObjects)
            {
                TreeNode objInfoNode = incompleteObjectsNode.Nodes.Add(doriInfo.FullName, TreeNode.NodeType.Any);
                string objInfoHtml = "<b>Alias: </b>" + HttpUtility.HtmlEncode(doriInfo.Alias) + "<br />";

                objInfoNode.Attributes["data-title"] = objInfoHtml;
            }
            #endregion

            #region skipped objects
            TreeNode skippedObjectsNode = DataObjectDiscoveryResponseTree.Nodes.Add(string.Format(PageInfo.LanguageDict.GetInfo(skippedObjString).Html, ResponseParcel.SkippedObjects.Count), TreeNode.NodeType.Any);
            skippedObjectsNode.Attributes["data-master"] = "1";
            skippedObjectsNode.CssClass = "wrAdminDiscoverySectionTitleLabel";
            // Skipped objects show only their full name.
            foreach (DiscoveryObjectResponseInfo doriInfo in ResponseParcel.SkippedObjects)
            {
                skippedObjectsNode.Nodes.Add(doriInfo.FullName, TreeNode.NodeType.Any);
            }
            #endregion

            #region complete joins
            TreeNode createJoinsNode = DataObjectDiscoveryResponseTree.Nodes.Add(string.Format(PageInfo.LanguageDict.GetInfo(completeJoinString).Html, ResponseParcel.CompleteJoins.Count), TreeNode.NodeType.Any);
            createJoinsNode.Attributes["data-master"] = "1";
            createJoinsNode.CssClass = "wrAdminDiscoverySectionTitleLabel";
            foreach (MetadataEntityJoinResponseInfo joinInfo in ResponseParcel.CompleteJoins)
            {
                // The label reads foreign => primary, while each column line reads column =>
                // referenced column.
                TreeNode joinInfoNode = createJoinsNode.Nodes.Add(joinInfo.ForeignEntity.FullName + "=>" + joinInfo.PrimaryEntity.FullName, TreeNode.NodeType.Any);
                string joinInfoHtml = "<b>Columns: </b>";
                foreach(ClientMetadataJoinColumnPair pair in joinInfo.JoinColumns)
                {
                    joinInfoHtml += "<br />" + HttpUtility.HtmlEncode(pair.Name) + "=>" + HttpUtility.HtmlEncode(pair.ReferencedName);
                }

                joinInfoNode.Attributes["data-title"] = joinInfoHtml;
                // The join is created here in preview mode too. Only the save below depends on the
                // flag.
                AddJoin(joinInfo);
            }
            #endregion

            #region skipped joins
            TreeNode skippedJoinsNode = DataObjectDiscoveryResponseTree.Nodes.Add(string.Format(PageInfo.LanguageDict.GetInfo(skippedJoinString).Html, ResponseParcel.SkippedJoins.Count), TreeNode.NodeType.Any);
            skippedJoinsNode.Attributes["data-master"] = "1";
            skippedJoinsNode.CssClass = "wrAdminDiscoverySectionTitleLabel";
            foreach (MetadataEntityJoinResponseInfo joinInfo in ResponseParcel.SkippedJoins)
            {
                TreeNode joinInfoNode = skippedJoinsNode.Nodes.Add(joinInfo.ForeignEntity.FullName + "=>" + joinInfo.PrimaryEntity.FullName + ": " + joinInfo.Message, TreeNode.NodeType.Any);

                string joinInfoHtml = "<b>Columns: </b>";
                foreach (ClientMetadataJoinColumnPair pair in joinInfo.JoinColumns)
                {
                    // Skipped joins list their columns the other way round: referenced column =>
                    // column.
                    joinInfoHtml += "<br />" + HttpUtility.HtmlEncode(pair.ReferencedName) + "=>" + HttpUtility.HtmlEncode(pair.Name);
                }

                joinInfoNode.Attributes["data-title"] = joinInfoHtml;

            }
            #endregion

            // Entities and joins created above are already in the session setup data. Preview only
            // skips writing them out.
            if (!RequestParcel.Flags.IsPreview)
            {
                PageInfo.SetupData.SaveAdminData();
            }
        }

        /// <summary>
        /// Creates the entity under the proposed alias (first letter upper-cased, or the composed
        /// id if that name is in use). It sets the composed id, db name, source id, schema (empty
        /// when absent), object type and key columns. It then writes the alias, attributes and
        /// tooltip back onto the response info.
        /// </summary>
        private Entity AddEntity(DiscoveryObjectResponseInfo dori)
        {
            string id = GetComposedEntityId(dori.SimpleName, dori.SchemaName);
            string alias = dori.SimpleName[0].ToString().ToUpper() + dori.SimpleName.Substring(1);
            if (PageInfo.SetupData.Entities.ExistsName(alias))
            {
                alias = id;
            }
            Entity entity = PageInfo.SetupData.Entities.NewEntity(alias);
            entity.Id = id;
            entity.DbName = dori.SimpleName;
            dori.Alias = alias;

            entity.DataSourceId = RequestParcel.SourceId;
            entity.Schema = !string.IsNullOrEmpty(dori.SchemaName) ? dori.SchemaName : "";
            entity.ObjectType = dori.ObjectType;

            if (dori.PrimaryKeyColumns != null)
            {
                for (int index = 0; index < dori.PrimaryKeyColumns.Length; ++index)
                {
                    String columnName = dori.PrimaryKeyColumns[index];
                    entity.KeyColumns.Add(new KeyColumn(entity.Name, columnName));
                }
            }

            dori.attributes = AdminMainTreeCtrl.GetEntityAttributes(entity, null);
            dori.ToolTip = AdminMainTreeCtrl.GetObjectToolTip(PageInfo, entity);
            return entity;
        }

        /// <summary>
        /// Creates a join from the foreign entity to the primary entity by id, with one column pair
        /// per requested pair. The generated attributes go back onto the response info for the
        /// client.
        /// </summary>
        private void AddJoin(MetadataEntityJoinResponseInfo info)
        {
            Join newJoin;
            newJoin = PageInfo.SetupData.Joins.NewJoinById(info.ForeignEntity.Id, info.PrimaryEntity.Id);
            foreach (ClientMetadataJoinColumnPair pair in info.JoinColumns)
            {
                // Each pair is stored as the foreign entity with the referenced column, then the
                // primary entity with the column that holds the foreign key.
                newJoin.JoinColumns.Add(info.ForeignEntity.SimpleName, pair.ReferencedName, info.PrimaryEntity.SimpleName, pair.Name);
            }

            info.attributes = AdminMainTreeCtrl.GetJoinAttributes(newJoin);
        }

        public int IncompleteObjectsCount
        {
            get { return incompleteObjectsCount; }
        }

        [AjaxMethod( AjaxSessionStateRequirement.ReadWrite, false, false )]
        public static ResponseContent LoadCallback( ClientMetadataRequestParcel parcel)
        {
            var pageInfo = SessionVar.GetPageInfo(true);
            pageInfo.LoadLanguageDict();

            ControlLoader cl = new ControlLoader(pageInfo);
            cl.LoadControl("AdminDataDiscoveryResponseCtrl");
            AdminDataDiscoveryResponseCtrl ctrl = (AdminDataDiscoveryResponseCtrl)cl.UserControl;
            ctrl.PageInfo = pageInfo;
            ctrl.RequestParcel = parcel;
            // Render runs Page_Load, so ResponseParcel and IncompleteObjectsCount are only filled
            // after this call.
            ResponseContent content = cl.Render(null);

            DiscoveryObjectResponseParcel responseParcel = ctrl.ResponseParcel;

            if (ctrl.IncompleteObjectsCount > 0)
            {
                // When incomplete objects remain, the data-object master control is rendered with
                // no alias, and its HTML travels back in CtrlHtml.
                var aoCtrl = new ControlLoader(pageInfo);
                aoCtrl.LoadControl("AdminDataObjectMasterCtrl");
                AdminDataObjectMasterCtrl adoCtrl = (AdminDataObjectMasterCtrl)aoCtrl.UserControl;
                adoCtrl.PageInfo = pageInfo;
                adoCtrl.Alias = null;

                responseParcel.CtrlHtml = aoCtrl.Render("AdminObjectsNode", "TreeDataObject.png").Html;
            }

            content.Data = responseParcel;

            return content;
        }


    }   
} 
