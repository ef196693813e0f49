/*
 * Exposes REST endpoints for server events, pairing each action in a session-id form with a batch
 * form that receives an Api object, and routes all work through one ServerEventAccessor field.
 * Listing and single fetches call the accessor's UnAuth methods, while create, patch, put and
 * delete call its Auth methods. Resource ids are integers carried as strings: GetApiResource
 * parses them back, and listing and single fetches emit them with ToString. The accessor's Save
 * copies name, code, language, namespaces and references onto a ServerEvent, writing every field
 * on a full save and only non-null fields on a partial one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Rest.Services.Accessors;
using WebReports.Api.Programmability;

namespace WebReports.Rest.Services
{
    [RESTErrorHandler]
    public class ServerEventsController : Controller
    {
        /// <summary>
        /// Passed to IndicateCreated together with the new server event's id.
        /// </summary>
        public static string ServiceName = "ServerEvents";
        /// <summary>
        /// One accessor instance serves every action on this controller instance.
        /// </summary>
        ServerEventAccessor seAccessor = new ServerEventAccessor() { CreateNoCheckId = true };

        [ActionName("ServerEventsHandler")]
        [HttpGet]
        public ActionResult ListServerEvents(String sid)
        {
            // Listing goes through the accessor's UnAuth method, while creation and changes go
            // through the Auth methods.
            var restServerEvents = seAccessor.UnAuthListResources(sid);
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(restServerEvents);
        }

        [ActionName("ServerEventsHandler_Batch")]
        [HttpGet]
        public IList<ServerEventListItemResource> ListServerEvents(Api.Api api)
        {
            IList<ServerEventListItemResource> restServerEvents = seAccessor.UnAuthListResources(api);
            RESTResponse.IndicateOk();
            return restServerEvents;
        }

        [ActionName("ServerEventsHandler")]
        [HttpPost]
        public ActionResult CreateServerEvent(String sid, ServerEventResource restServerEvent)
        {
            // The returned resource carries the integer id, as a string, used for IndicateCreated.
            restServerEvent = seAccessor.AuthCreateResource(sid, restServerEvent);
            RESTResponse.IndicateCreated(ServiceName, restServerEvent.Id);
            return ControllerHelper.GetReturnData(restServerEvent);
        }

        [ActionName("ServerEventsHandler_Batch")]
        [HttpPost]
        public ServerEventResource CreateServerEvent(Api.Api api, ServerEventResource restServerEvent)
        {
            restServerEvent = seAccessor.AuthCreateResource(api, restServerEvent, true);
            RESTResponse.IndicateCreated(ServiceName, restServerEvent.Id);
            return restServerEvent;
        }

        [ActionName("ServerEventsHandlerID")]
        [HttpGet]
        public ActionResult GetServerEvent(String sid, String id)
        {
            // id must be an integer string; parsing happens in GetApiResource.
            var restServerEvent = seAccessor.UnAuthGetResource(sid, id);
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(restServerEvent);
        }

        [ActionName("ServerEventsHandlerID_Batch")]
        [HttpGet]
        public ServerEventResource GetServerEvent(Api.Api api, String id)
        {
            ServerEventResource restServerEvent = seAccessor.UnAuthGetResource(api, id);
            RESTResponse.IndicateOk();
            return restServerEvent;
        }

        [ActionName("ServerEventsHandlerID")]
        [AcceptVerbs("PATCH")]
        public ActionResult PatchServerEvent(String sid, String id, ServerEventResource restServerEvent)
        {
            // isComplete false: null fields in the body leave the stored values unchanged.
            seAccessor.AuthSaveResource(sid, id, restServerEvent, false);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("ServerEventsHandlerID_Batch")]
        [AcceptVerbs("PATCH")]
        public ActionResult PatchServerEvent(Api.Api api, String id, ServerEventResource restServerEvent)
        {
            seAccessor.AuthSaveResource(api, id, restServerEvent, false);
            RESTResponse.IndicateNoContent();
            return null;
        }

        [ActionName("ServerEventsHandlerID")]
        [HttpPut]
        public ActionResult UpdateServerEvent(String sid, String id, ServerEventResource restServerEvent)
        {
            // isComplete true: null strings are stored as null and null lists become empty lists.
            seAccessor.AuthSaveResource(sid, id, restServerEvent, true);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("ServerEventsHandlerID_Batch")]
        [HttpPut]
        public ServerEventResource UpdateServerEvent(Api.Api api, String id, ServerEventResource restServerEvent)
        {
            seAccessor.AuthSaveResource(api, id, restServerEvent, true);
            return null;
        }

        [ActionName("ServerEventsHandlerID")]
        [HttpDelete]
        public ActionResult DeleteServerEvent(String sid, String id)
        {
            seAccessor.AuthDeleteResource(sid, id);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("ServerEventsHandlerID_Batch")]
        [HttpDelete]
        public ActionResult DeleteServerEvent(Api.Api api, String id)
        {
            seAccessor.AuthDeleteResource(api, id);
            RESTResponse.IndicateNoContent();
            return null;
        }
    }

    // Primary resource models

    // List response format: this is the resource that is returned for a GET request on all of the primary resources
    public class ServerEventListItemResource : IClientResource
    {
        // this is a required property
        public string Id { get; set; }

        /// <summary>
        /// Listed alongside the id so clients can pick an event without fetching each one.
        /// </summary>
        public string Name { get; set; }
    }

    // Server Event Resource
    public class ServerEventResource : IClientResource
    {
        public String Id { get; set; }
        public String Name { get; set; }
        public String Code { get; set; }
        public String Language { get; set; }
        /// <summary>
        /// Null in a partial save means "leave unchanged"; in a full save it becomes an empty list.
        /// </summary>
        public List<String> Namespaces { get; set; }
        public List<String> References { get; set; }
    }

    // Server Event Accessor
    public class ServerEventAccessor : PrimaryResourceCollectionAccessor<ServerEvent, IList<ServerEventListItemResource>, ServerEventResource>
    {
        // create primary api resource from rest resource and add it to the Api object
        protected override ServerEvent CreateApiResource(Api.Api apiBase, ServerEventResource clientResource, bool isAuthorized)
        {
            // The event is filled through Save before being added to SetupData.ServerEvents, so it
            // is already populated when it joins the collection.
            var apiResource = new ServerEvent(apiBase.PageInfo);

            Save(clientResource, apiResource, false, isAuthorized);

            apiBase.SetupData.ServerEvents.Add(apiResource);

            return apiResource;
        }

        // get primary api resource from the Api object
        protected override ServerEvent GetApiResource(Api.Api apiBase, String id, bool isAuthorized)
        {
            int intId;
            // Int32.TryParse with default styles accepts "12" and " 12 " but rejects "abc", "" and
            // values beyond the Int32 range such as "99999999999", all of which end in
            // InvalidResourceId.
            if (!Int32.TryParse(id, out intId))
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidResourceId);

            // Whatever GetItem returns is passed back unchanged; DeleteApiResource treats null as
            // not found and returns false.
            var apiResource = apiBase.ServerEvents.GetItem(intId);

            return apiResource;
        }

        // delete primary api resource from the Api object
        protected override bool DeleteApiResource(Api.Api apiBase, String id, bool isAuthorized)
        {
            ServerEvent apiResource = GetApiResource(apiBase, id, isAuthorized);

            if (apiResource == null) return false;

            apiBase.ServerEvents.Remove(apiResource);
            return true;
        }

        // save all resource information
        protected override void SaveApiResource(ServerEventResource clientResource, ServerEvent apiResource, bool isComplete, bool isAuthorized)
        {
            Save(clientResource, apiResource, isComplete, isAuthorized);
        }

        private void Save(ServerEventResource clientResource, ServerEvent apiResource, bool isComplete, bool isAuthorized)
        {
            // On a partial save a null field is skipped; on a full save every field is written,
            // e.g. a PUT with only Name sets Code and Language to null and both lists to empty.
            if (isComplete || clientResource.Name != null) apiResource.Name = clientResource.Name;
            if (isComplete || clientResource.Code != null) apiResource.Code = clientResource.Code;
            if (isComplete || clientResource.Language != null) apiResource.Language = clientResource.Language;
            // The ?? only matters on a full save, where it stores an empty list instead of null.
            if (isComplete || clientResource.Namespaces != null) apiResource.Namespaces = clientResource.Namespaces ?? new List<string>();
            if (isComplete || clientResource.References != null) apiResource.References = clientResource.References ?? new List<string>();
        }

        // create list of primary resources
        protected override IList<ServerEventListItemResource> CreateClientListResources(Api.Api apiBase, bool isAuthorized, Func<ServerEvent, bool, bool> shouldInclude)
        {
            IList<ServerEventListItemResource> clientList = new List<ServerEventListItemResource>();

            // Every event in the collection is listed, each with its integer id as a string and
            // its name.
            foreach (var apiResource in apiBase.ServerEvents)
                clientList.Add(new ServerEventListItemResource
                {
                    Id = apiResource.Id.ToString(),
                    Name = apiResource.Name,
                });

            return clientList;
        }

        // create primary client resource from the Api object
        protected override ServerEventResource CreateClientResource(ServerEvent apiResource, bool isAuthorized)
        {
            ServerEventResource clientResource = new ServerEventResource();
            // The id is emitted in the same decimal string form that GetApiResource parses back.
            clientResource.Id = apiResource.Id.ToString();
            clientResource.Name = apiResource.Name;
            return clientResource;
        }
    }
}
