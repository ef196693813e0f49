/*
 * Applies admin edits to data objects (entities), deletes them, saves the setup data and reports
 * what changed. SaveData passes each parcel to AdminDataObjectCtrlManager.ApplyParcel and records
 * the entity's updated display details. When the entity's id changed, it repoints joins and clone
 * links away from the old id. After every parcel is applied it saves once and returns the
 * collected updates as JSON. DeleteData removes an entity, its clones and the local joins that
 * touch any of them, then saves and returns strings describing each removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.UI.Callbacks.Data;

namespace WebReports.UI.Controls
{
    //Object to handle the information returned by Object Property Tree
    public class AdminDataObjectSaveManager
    {
        /// <summary>
        /// Set by the constructor; SaveData and DeleteData both read the setup data through it.
        /// </summary>
        private PageInfo pageInfo;//Current PageInfo Object
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");//Log
        /// <summary>
        /// FromKey and ToKey hold the join's endpoint ids with the renamed side still at its old
        /// id, paired with the join's attributes after the change.
        /// </summary>
        public class ModifiedJoinInfo
        {
            public string FromKey;//New Join.fromKey
            public string ToKey;//New Join.toKey
            public Dictionary<string, string> Attributes;//Join.Attributes
        }
        //Keeps track of Joins' and Entities' new information.
        private class EntityUpdate
        {
            /// <summary>
            /// origId is the parcel's id from before the edit, while the other fields describe the
            /// entity as ApplyParcel left it.
            /// </summary>
            public string entityName;
            public string origId;
            public string imageName;
            public string toolTip;
            public string sourceId;
            public Dictionary<string, string> Attributes;
        }
        //Keeps track of status of Data Source Name tree save operation.
        private class SaveDataResponse
        {
            /// <summary>
            /// Both lists are filled during SaveData and serialized together as its return value.
            /// </summary>
            public List<ModifiedJoinInfo> joinList = new List<ModifiedJoinInfo>();
            public List<EntityUpdate> entityUpdateList = new List<EntityUpdate>();
            public void AddJoinToResponse(string origFromKey, string origToKey, Join join)
            {
                // Reads the attributes after the caller has already updated the join's endpoint.
                joinList.Add(new ModifiedJoinInfo { FromKey = origFromKey, ToKey = origToKey, Attributes = AdminMainTreeCtrl.GetJoinAttributes(join) });
            }
        }

        //Constructor
        public AdminDataObjectSaveManager(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }
        //Handles the main entry point from the Property Tree Save request
        public string SaveData(AdminObjectParcelList objects)
        {
            EntityCollection entities = pageInfo.SetupData.Entities;
            AdminDataObjectCtrlManager objMan = new AdminDataObjectCtrlManager(pageInfo);
            SaveDataResponse saveDataResponse = new SaveDataResponse();
            foreach (AdminObjectParcel parcel in objects.parcels)
            {
                // ApplyParcel returns the entity in its edited state, and that state feeds the
                // update record below.
                Entity entity = objMan.ApplyParcel(parcel);
                saveDataResponse.entityUpdateList.Add(new EntityUpdate
                {
                    origId = parcel.OrigId,
                    entityName = entity.Name,
                    imageName = AdminMainTreeCtrl.GetObjectImageName(pageInfo, entity),
                    toolTip = AdminMainTreeCtrl.GetObjectToolTip(pageInfo, entity),
                    sourceId = entity.DataSourceId.ToString(),
                    Attributes = AdminMainTreeCtrl.GetEntityAttributes(entity, AdminMainTreeCtrl.GetObjectImageName(pageInfo, entity))
                });

                // Ids fall back to aliases when empty. For example, OrigId "" with OrigAlias
                // "Orders", and IdString "" with Alias "Orders2", gives oldId "Orders" and newId
                // "Orders2", so the rename steps run.
                string oldId = string.IsNullOrEmpty(parcel.OrigId) ? parcel.OrigAlias : parcel.OrigId;
                string newId = string.IsNullOrEmpty(parcel.IdString) ? parcel.Alias : parcel.IdString;
                if (newId != oldId)
                {
                    logger.Info("Change Entity ID from " + oldId + "=>" + newId);
                    //Do the same for all Joins that involve the changed entity
                    foreach (Join join in pageInfo.SetupData.Joins.ToList())
                    {
                        if (join.EntityFromId == oldId)
                        {
                            join.EntityFromId = entity.Id;
                            saveDataResponse.AddJoinToResponse(oldId, join.EntityToId, join);
                        }
                        else if (join.EntityToId == oldId)
                        {
                            join.EntityToId = entity.Id;
                            saveDataResponse.AddJoinToResponse(join.EntityFromId, oldId, join);
                        }
                    }

                    //Update any entity-clones names linked to the changed entity
                    foreach (Entity iEntity in pageInfo.SetupData.Entities)
                    {
                        // Clones whose ClonedFrom held the old id are relinked to newId.
                        if (iEntity.IsClonedEntity && iEntity.ClonedFrom == oldId)
                        {
                            if (logger.IsDebugEnabled)
                            {
                                logger.Debug("Update Entity Clone Name=" + iEntity.Name);
                            }
                            iEntity.ClonedFrom = newId;
                        }
                    }
                }
            }
            // The single save comes after all parcels are applied, so an exception from any parcel
            // means SaveAdminData is never called.
            pageInfo.SetupData.SaveAdminData();
            return Json.Serialize(saveDataResponse);
        }
        //Handles the request to delete an Entity/Object
        public List<string> DeleteData(string objectName, bool deleteClones)
        {
            EntityCollection entities = pageInfo.SetupData.Entities;
            JoinCollection joins = pageInfo.SetupData.Joins;
            List<string> deleteList = new List<string>();
            List<Join> joinList = new List<Join>();//By using join information as opposed to just name, preserves qualifiers, so that the operation can be rolled back if necessary
            //Get the Entity that's being deleted
            Entity entity = entities.GetEntity(objectName, false, true);
            if (entity != null)
            {
                logger.Info("Request to Delete Entity " + objectName);
                List<Entity> deleteEntityList = new List<Entity>();
                deleteEntityList.Add(entity);
                //See if the Entity being deleted is a Base Entity with Clones associated
                foreach (Entity iEntity in entities)
                {
                    // If any clone exists and deleteClones is false, a question message is thrown
                    // before anything is removed; the caller can repeat the request with
                    // deleteClones true.
                    if (iEntity.IsClonedEntity && iEntity.ClonedFrom == entity.Id)
                    {
                        if (!deleteClones)
                        {
                            //Throw a warning that the Entity has Clones
                            throw new WrUserMessage("AdminClonesConfirmDelete")
                            {
                                IsQuestion = true
                            };
                        }
                        deleteEntityList.Add(iEntity);
                    }
                }
                // Joins are matched by entity name and collected first, so the join collection is
                // not changed while IterateLocal walks it.
                foreach (Entity iEntity in deleteEntityList)
                {
                    string entityName = iEntity.Name;
                    foreach (Join iJoin in joins.IterateLocal())
                    {
                        if (iJoin.EntityFromName == entityName || iJoin.EntityToName == entityName)
                        {
                            joinList.Add(iJoin);
                        }
                    }
                }
                // Joins are removed before entities, and each removal adds a "join,From,To" entry.
                foreach (Join iJoin in joinList)
                {
                    joins.Remove(iJoin);
                    logger.Info("Delete Join " + iJoin.EntityFromName + "=>" + iJoin.EntityToName);
                    deleteList.Add("join," + iJoin.EntityFromName + "," + iJoin.EntityToName);
                }
                foreach (Entity iEntity in deleteEntityList)
                {
                    entities.Remove(iEntity);
                    logger.Info("Delete Cloned Entity " + iEntity.Name);
                    // For example, deleting "Orders" with one join from Orders to Customers and no
                    // clones returns "join,Orders,Customers" then "object,Orders".
                    deleteList.Add("object," + iEntity.Name);
                }
                pageInfo.SetupData.SaveAdminData();
            }
            else
            {
                logger.Error("Could not find entity to delete:" + objectName);
                // Reached only when no entity matched, with nothing removed or saved.
                throw new WrUserMessage("Delete error", WrUserMessageType.Error, null);
            }
            return deleteList;
        }

    }
    /// <summary>
    /// The argument to SaveData, which loops over parcels directly, so the list must be non-null.
    /// </summary>
    public class AdminObjectParcelList
    {
        public List<AdminObjectParcel> parcels;
    }
}
