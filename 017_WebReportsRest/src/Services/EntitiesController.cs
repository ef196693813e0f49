/*
 * Exposes entities and their fields over REST. Each operation comes in two forms. One form takes a
 * session id string and returns an ActionResult built by ControllerHelper.GetReturnData. The
 * "_Batch" form takes an Api object and returns the raw resource or status. Every action hands the
 * work to one of the controller's two accessor instances, reads through UnAuth-prefixed calls and
 * writes through Auth-prefixed ones, and then records the HTTP status through RESTResponse. The
 * classes at the bottom are the client shapes that these actions read and return.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using WebReports.Api;
using WebReports.Api.Reports;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    using Api = WebReports.Api.Api;

    #region ---- EntitiesController ------------------------------------------------------------------

    [RESTErrorHandler]
    public class EntitiesController : Controller
    {

        /// <summary>
        /// Sent to RESTResponse.IndicateCreated together with the new resource's Id after a create.
        /// </summary>
        public static string ServiceName = "Entities";
        public static string ServiceFieldsName = "Fields";

        /// <summary>
        /// Both accessors live as long as the controller instance, so flags set on them, such as
        /// CreateNoCheckId in the field-create actions, stay set for later calls on the same
        /// instance.
        /// </summary>
        private EntityAccessor eAccessor = new EntityAccessor();
        private EntityFieldAccessor efAccessor = new EntityFieldAccessor();

        #region ---- Entity Operations -------------

        /// <summary>
        /// The sid variant and the "_Batch" variant of an operation share a verb and differ only by
        /// ActionName, which decides which overload a route reaches.
        /// </summary>
        [ActionName("EntitiesHandler")]
        [HttpGet]
        public ActionResult ListEntities(string sid)
        {
            var clientResource = eAccessor.UnAuthListResources(sid);
            RESTResponse.IndicateOk();

            return ControllerHelper.GetReturnData(clientResource);
        }

        [ActionName("EntitiesHandler_Batch")]
        [HttpGet]
        public IList<EntityListItemResource> ListEntities(Api api)
        {
            // Returns the list itself rather than wrapping it with ControllerHelper.GetReturnData,
            // so the batch caller gets the typed objects.
            var clientResource = eAccessor.UnAuthListResources(api);
            RESTResponse.IndicateOk();

            return clientResource;
        }

        [ActionName("EntitiesHandler")]
        [HttpPost]
        public ActionResult CreateEntity(string sid, EntityResource restEntity)
        {
            // The accessor returns the stored resource, and that resource's Id, not the one the
            // request sent, goes into the Created indication.
            restEntity = eAccessor.AuthCreateResource(sid, restEntity);
            RESTResponse.IndicateCreated(ServiceName, new string[] { restEntity.Id });

            return ControllerHelper.GetReturnData(restEntity);
        }

        [ActionName("EntitiesHandler_Batch")]
        [HttpPost]
        public EntityResource CreateEntity(Api api, EntityResource restEntity)
        {
            // Same as the sid create, but passes an extra true argument to AuthCreateResource.
            restEntity = eAccessor.AuthCreateResource(api, restEntity, true);
            RESTResponse.IndicateCreated(ServiceName, new string[] { restEntity.Id });

            return restEntity;
        }

        [ActionName("BulkHandler")]
        [HttpPost]
        public ActionResult BulkCreateEntity(string sid, EntityResource[] restEntities)
        {
            // TotalObjects is set before the loop, so it counts every submitted entity whether or
            // not it succeeds.
            var bulk = new BulkCounter();
            bulk.TotalObjects = restEntities.Length;
            foreach (var rEntity in restEntities)
            {
                // Each item goes through the single-item CreateEntity, which sets its own status;
                // the final status below overwrites it. Any exception is caught and counted as one
                // failure, and the loop continues. For example, three entities where the second
                // has a duplicate Name give Success, Fail, Success.
                try
                {
                    CreateEntity(sid, rEntity);
                    bulk.Success();
                }
                catch
                {
                    bulk.Fail();
                }
            }

            // A single failure makes the whole response a bad status, even though the successful
            // entities were already created and are not rolled back.
            if (bulk.FailIndexes.Length > 0)
            { RESTResponse.IndicateBadStatus(); }
            else
            { RESTResponse.IndicateOk(); }

            return ControllerHelper.GetReturnData(bulk);
        }

        [ActionName("EntitiesHandlerID")]
        [HttpGet]
        public ActionResult GetEntity(string sid, string id)
        {
            EntityResource clientResource = eAccessor.UnAuthGetResource(sid, id);
            RESTResponse.IndicateOk();

            return ControllerHelper.GetReturnData(clientResource);
        }

        [ActionName("EntitiesHandlerID_Batch")]
        [HttpGet]
        public EntityResource GetEntity(Api api, string id)
        {
            EntityResource clientResource = eAccessor.UnAuthGetResource(api, id);
            RESTResponse.IndicateOk();

            return clientResource;
        }

        /// <summary>
        /// Differs from the PUT action only by passing false to AuthSaveResource. In
        /// EntityAccessor.Save, an isComplete of false means only non-blank fields are copied.
        /// </summary>
        [ActionName("EntitiesHandlerID")]
        [AcceptVerbs("PATCH")]
        public ActionResult PatchEntity(string sid, string id, EntityResource restEntity)
        {
            eAccessor.AuthSaveResource(sid, id, restEntity, false);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("EntitiesHandlerID_Batch")]
        [AcceptVerbs("PATCH")]
        public ActionResult PatchEntity(Api api, string id, EntityResource restEntity)
        {
            // The batch form sets No Content and returns null instead of an ActionResult.
            eAccessor.AuthSaveResource(api, id, restEntity, false);
            RESTResponse.IndicateNoContent();

            return null;
        }

        [ActionName("EntitiesHandlerID")]
        [HttpPut]
        public ActionResult UpdateEntity(string sid, string id, EntityResource restEntity)
        {
            eAccessor.AuthSaveResource(sid, id, restEntity);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("EntitiesHandlerID_Batch")]
        [HttpPut]
        public System.Net.HttpStatusCode UpdateEntity(Api api, string id, EntityResource restEntity)
        {
            // Returns the status as a HttpStatusCode value instead of going through RESTResponse.
            eAccessor.AuthSaveResource(api, id, restEntity);
            return System.Net.HttpStatusCode.NoContent;
        }

        [ActionName("EntitiesHandlerID")]
        [HttpDelete]
        public ActionResult DeleteEntity(string sid, string id)
        {
            eAccessor.AuthDeleteResource(sid, id);
            return RESTResponse.IndicateNoContent();
        }
        
        [ActionName("EntitiesHandlerID_Batch")]
        [HttpDelete]
        public ActionResult DeleteEntity(Api api, string id)
        {
            eAccessor.AuthDeleteResource(api, id);
            RESTResponse.IndicateNoContent();

            return null;
        }

        #endregion

        #region ---- Entity Field Operations ------------

        /// <summary>
        /// The "cid" parameter is the entity id under which the fields are listed.
        /// </summary>
        [ActionName("EntitiesHandlerIDFields")]
        [HttpGet]
        public ActionResult ListEntityFields(string sid, string cid)
        {
            // The predicate drops a field only when the caller is not authorized and its
            // ColumnMetaData.IsVisible is ConditionalBoolean.True. Authorized fields, fields
            // without ColumnMetaData, and fields whose IsVisible has any other value are all kept.
            IList<EntityFieldListItemResource> efs;
            //At this point, if a field is denied we want to return the resource as hidden so user can't select it
            efs = efAccessor.UnAuthListResources(sid, cid, (x, isAuthorized) => { return isAuthorized || x.ColumnMetaData == null || x.ColumnMetaData.IsVisible != ConditionalBoolean.True; });
            RESTResponse.IndicateOk();

            return ControllerHelper.GetReturnData(efs);
        }

        [ActionName("EntitiesHandlerIDFields_Batch")]
        [HttpGet]
        public IList<EntityFieldListItemResource> ListEntityFields(Api api, string cid)
        {
            // Uses the same inclusion predicate as the sid variant: only unauthorized fields whose
            // ColumnMetaData.IsVisible is ConditionalBoolean.True are dropped.
            IList<EntityFieldListItemResource> efs;
            //At this point, if a field is denied we want to return the resource as hidden so user can't select it
            efs = efAccessor.UnAuthListResources(api, cid, (x, isAuthorized) => { return isAuthorized || x.ColumnMetaData == null || x.ColumnMetaData.IsVisible != ConditionalBoolean.True; });
            RESTResponse.IndicateOk();

            return efs;
        }

        [ActionName("EntitiesHandlerIDFields")]
        [HttpPost]
        public ActionResult CreateEntityFields(string sid, string cid, EntityFieldResource entityFieldResource)
        {
            // The sid form first resolves an Api from the session id and then follows the same
            // path as the batch form.
            Api api = efAccessor.GetApiResource(sid);
            efAccessor.CreateNoCheckId = true;//Always create in this function
            efAccessor.AuthCreateResource(api, cid, entityFieldResource);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("EntitiesHandlerIDFields_Batch")]
        [HttpPost]
        public ActionResult CreateEntityFields(Api api, string cid, EntityFieldResource entityFieldResource)
        {
            efAccessor.CreateNoCheckId = true;//Always create in this function
            efAccessor.AuthCreateResource(api, cid, entityFieldResource);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("EntitiesHandlerIDFieldsFID")]
        [HttpGet]
        public ActionResult GetEntityField(string sid, string cid, string fid)
        {
            EntityFieldResource efs = efAccessor.UnAuthGetResource(sid, cid, fid);
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(efs);
        }

        [ActionName("EntitiesHandlerIDFieldsFID_Batch")]
        [HttpGet]
        public EntityFieldResource GetEntityField(Api api, string cid, string fid)
        {
            EntityFieldResource efs = efAccessor.UnAuthGetResource(api, cid, fid);
            RESTResponse.IndicateOk();

            return efs;
        }

        [ActionName("EntitiesHandlerIDFieldsFID")]
        [AcceptVerbs("PATCH")]
        public ActionResult PatchEntityField(string sid, string cid,  string fid, EntityFieldResource restEntityField)
        {
            // Passing false asks the field accessor for a partial save, mirroring PatchEntity.
            efAccessor.AuthSaveResource(sid, cid, fid, restEntityField, false);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("EntitiesHandlerIDFieldsFID_Batch")]
        [AcceptVerbs("PATCH")]
        public ActionResult PatchEntityField(Api api, string cid, string fid, EntityFieldResource restEntityField)
        {
            efAccessor.AuthSaveResource(api, cid, fid, restEntityField, false);
            RESTResponse.IndicateNoContent();

            return null;
        }

        [ActionName("EntitiesHandlerIDFieldsFID")]
        [HttpPut]
        public ActionResult UpdateEntityField(string sid, string cid, string fid, EntityFieldResource restEntityField)
        {
            efAccessor.AuthSaveResource(sid, cid, fid, restEntityField);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("EntitiesHandlerIDFieldsFID_Batch")]
        [HttpPut]
        public System.Net.HttpStatusCode UpdateEntityField(Api api, string cid, string fid, EntityFieldResource restEntityField)
        {
            // The batch form returns the status code directly without calling RESTResponse.
            efAccessor.AuthSaveResource(api, cid, fid, restEntityField);

            return System.Net.HttpStatusCode.NoContent;
        }
        #endregion

    }

    #endregion

    #region -- Client Objects ----

    /// <summary>
    /// The list form carries only Id and Name for each entity.
    /// </summary>
    public class EntityListItemResource : IClientResource
    {
        public String Id { get; set; }
        public String Name { get; set; }
    }

    /// <summary>
    /// DataType uses client names such as "Table" or "SqlStmt", which EntityAccessor maps to and
    /// from lowercase object types. DataSourceId is a string parsed to an int on save, and
    /// SchemaAccessType is parsed without case sensitivity into wrSchemaAccessType.
    /// </summary>
    public class EntityResource : IClientResource
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String Schema { get; set; }
        public String SchemaAccessType { get; set; }
        public String CategoryName { get; set; }
        public String DataName { get; set; }
        public String DataSourceId { get; set; }
        public String DataType { get; set; }
        public String SqlStatement { get; set; }
        public String[] Parameters { get; set; }
        public String[] KeyColumns { get; set; }
        public Tenant[] TenantColumns { get; set; }
        /// <summary>
        /// Filled only on reads by authorized callers when the entity has filter data;
        /// EntityAccessor.Save never reads it.
        /// </summary>
        public FilterDropdownObject FilterDropdownObject { get; set; }
    }

    public class FilterDropdownObject
    {
        public string FilterDbName { get; set; }
        public int FilterDataSourceId { get; set; }
        public string FilterObjectType { get; set; }
        public string FilterSchema { get; set; }
        public string FilterSqlStmt { get; set; }
    }

    public class EntityFieldListItemResource : IClientResource
    {
        public String Id { get; set; }
        public String Name { get; set; }
    }

    /// <summary>
    /// IsVisible is nullable, so a client can leave visibility unset.
    /// </summary>
    public class EntityFieldResource : IClientResource
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String Type { get; set; }
        public String Filterable { get; set; }
        public Boolean? IsVisible { get; set; }
        public String Value { get; set; }
        public String Description { get; set; }
        public String ColumnSource { get; set; }
        public String SortAndGroupBy { get; set; }
    }

    /// <summary>
    /// On save, each pair is added to the entity's tenants under the entity's Name. On read, Column
    /// is filled from ColumnName and Parameter from ParameterId.
    /// </summary>
    public class Tenant
    {
        public String Column{ get; set; }
        public String Parameter { get; set; }
    }


    #endregion

}
