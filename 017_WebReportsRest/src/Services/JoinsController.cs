/*
 * Exposes REST endpoints that list, create, bulk-create, fetch, patch, replace and delete joins
 * between two entities, each in a form keyed by a session id string and a batch form that receives
 * an Api object directly. Every action hands its work to the one JoinAccessor field, whose
 * overrides convert between JoinResource or JoinListItemResource models and Join objects held by
 * the Api, and the action then sets the response status through RESTResponse. A join's id is built
 * as "FromName.ToName" from the two entity names, and GetApiResource splits an incoming id at the
 * dot into exactly two parts for lookup. PATCH actions save with isComplete false so only supplied
 * fields change, while PUT actions pass true so omitted fields fall back to defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Rest.Services.Accessors;
using WebReports.Api.Reports;
using System.Web.Mvc;

namespace WebReports.Rest.Services
{
    [RESTErrorHandler]
    public class JoinsController : Controller
    {
        /// <summary>
        /// Passed to IndicateCreated together with the new join's id when a join is created.
        /// </summary>
        public static string ServiceName = "Joins";
        /// <summary>
        /// One accessor instance serves every action on this controller instance, with
        /// CreateNoCheckId set to true.
        /// </summary>
        JoinAccessor jAccessor = new JoinAccessor() { CreateNoCheckId = true };

        [ActionName("JoinsHandler")]
        [HttpGet]
        public ActionResult ListJoins(String sid, String entity)
        {
            IList<JoinListItemResource> restJoins;
            // With no entity given, every join is listed; otherwise the filter keeps joins whose
            // from or to entity name equals it, so entity "Orders" keeps both "Orders.Customers"
            // and "Products.Orders". The isAuthorized flag passed to the filter is not used.
            if (string.IsNullOrWhiteSpace(entity))
                restJoins = jAccessor.AuthListResources(sid);
            else
                restJoins = jAccessor.AuthListResources(sid, (x, isAuthorized) => x.EntityFromName == entity || x.EntityToName == entity);

            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(restJoins);
        }

        [ActionName("JoinsHandler_Batch")]
        [HttpGet]
        public IList<JoinListItemResource> ListJoins(Api.Api api, string id)
        {
            IList<JoinListItemResource> restJoins;
            // In the batch form, id is not a join id but the entity name used as the same
            // from-or-to filter as entity in the session form.
            if (string.IsNullOrWhiteSpace(id))
                restJoins = jAccessor.AuthListResources(api);
            else
                restJoins = jAccessor.AuthListResources(api, (x, isAuthorized) => x.EntityFromName == id || x.EntityToName == id);

            RESTResponse.IndicateOk();
            return restJoins;
        }

        [ActionName("JoinsHandler")]
        [HttpPost]
        public ActionResult CreateJoin(String sid, JoinResource restJoin)
        {
            // The accessor returns the created join as a resource, and its Id (in "From.To" form)
            // is what IndicateCreated and the response body carry.
            restJoin = jAccessor.AuthCreateResource(sid, restJoin);
            RESTResponse.IndicateCreated(ServiceName, restJoin.Id);
            return ControllerHelper.GetReturnData(restJoin);
        }

        [ActionName("JoinsHandler_Batch")]
        [HttpPost]
        public JoinResource CreateJoin(Api.Api api, JoinResource restJoin)
        {
            restJoin = jAccessor.AuthCreateResource(api, restJoin, true);
            RESTResponse.IndicateCreated(ServiceName, restJoin.Id);
            return restJoin;
        }

        [ActionName("BulkHandler")]
        [HttpPost]
        public ActionResult BulkCreateJoin(String sid, JoinResource[] restJoins)
        {
            // Each join is created on its own through the session-based CreateJoin; any exception
            // for one element is caught and counted as a failure, so the remaining elements are
            // still attempted.
            BulkCounter totalCounter = new BulkCounter();
            totalCounter.TotalObjects = restJoins.Length;
            foreach(JoinResource join in restJoins)
            {
                try
                {
                    CreateJoin(sid, join);
                    totalCounter.Success();
                }
                catch
                {
                    totalCounter.Fail();
                }
            }
            // A single failure makes the whole response a bad status, though earlier and later
            // successes are kept; an empty array records no failures and reports OK.
            if (totalCounter.FailIndexes.Length != 0)
                RESTResponse.IndicateBadStatus();
            else
                RESTResponse.IndicateOk();

            return ControllerHelper.GetReturnData(totalCounter);
        }

        [ActionName("JoinsHandlerID")]
        [HttpGet]
        public ActionResult GetJoin(String sid, String id)
        {
            // id is expected in "FromName.ToName" form, as produced by listing or creation.
            var restJoin = jAccessor.AuthGetResource(sid, id);
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(restJoin);
        }

        [ActionName("JoinsHandlerID_Batch")]
        [HttpGet]
        public JoinResource GetJoin(Api.Api api, String id)
        {
            var restJoin = jAccessor.AuthGetResource(api, id);
            RESTResponse.IndicateOk();
            return restJoin;
        }

        [ActionName("JoinsHandlerID")]
        [AcceptVerbs("PATCH")]
        public ActionResult PatchJoin(String sid, String id, JoinResource restJoin)
        {
            // isComplete false: only fields present in restJoin are applied, so a body with just
            // Weight changes only the weight.
            jAccessor.AuthSaveResource(sid, id, restJoin, false);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("JoinsHandlerID_Batch")]
        [AcceptVerbs("PATCH")]
        public ActionResult PatchJoin(Api.Api api, String id, JoinResource restJoin)
        {
            jAccessor.AuthSaveResource(api, id, restJoin, false);
            RESTResponse.IndicateNoContent();
            return null;
        }

        [ActionName("JoinsHandlerID")]
        [HttpPut]
        public ActionResult UpdateJoin(String sid, String id, JoinResource restJoin)
        {
            // isComplete true: omitted fields are reset, JoinType to Inner, RelationshipType to 0
            // and Weight to 0.
            jAccessor.AuthSaveResource(sid, id, restJoin, true);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("JoinsHandlerID_Batch")]
        [HttpPut]
        public JoinResource UpdateJoin(Api.Api api, String id, JoinResource restJoin)
        {
            jAccessor.AuthSaveResource(api, id, restJoin, true);
            return null;
        }

        [ActionName("JoinsHandlerID")]
        [HttpDelete]
        public ActionResult DeleteJoin(String sid, String id)
        {
            jAccessor.AuthDeleteResource(sid, id);
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("JoinsHandlerID_Batch")]
        [HttpDelete]
        public ActionResult DeleteJoin(Api.Api api, String id)
        {
            jAccessor.AuthDeleteResource(api, id);
            RESTResponse.IndicateNoContent();
            return null;
        }
    }

    // Primary resource models

    // List response format: this is the resource that is returned for a GET request on all of the primary resources
    public class JoinListItemResource : IClientResource
    {
        // this is a required property
        public string Id { get; set; }
    }

    // Join Resource
    public class JoinResource : IClientResource
    {
        public string Id { get; set; }

        public string EntityFrom { get; set; }

        public string EntityTo { get; set; }

        /// <summary>
        /// Accepted values are the exact strings Inner, LeftOuter, RightOuter and FullOuter; any
        /// other non-blank value is rejected when saving.
        /// </summary>
        public string JoinType { get; set; }

        /// <summary>
        /// Accepted values are the exact strings OneToOne and OneToMany.
        /// </summary>
        public string RelationshipType { get; set; }

        /// <summary>
        /// Nullable so a partial save can tell an omitted weight from an explicit zero.
        /// </summary>
        public int? Weight { get; set; }

        /// <summary>
        /// Each element pairs a column of the from entity with a column of the to entity; on output
        /// they hold each column's KeyName.
        /// </summary>
        public JoinColumnResource[] JoinColumns { get; set; }
    }

    public class JoinColumnResource
    {
        public string ColumnFrom { get; set; }

        public string ColumnTo { get; set; }
    }

    // Join Accessor
    public class JoinAccessor : PrimaryResourceCollectionAccessor<Join, IList<JoinListItemResource>, JoinResource>
    {
        // create primary api resource from rest resource and add it to the Api object
        protected override Join CreateApiResource(Api.Api apiBase, JoinResource clientResource, bool isAuthorized)
        {
            // EntityFrom may hold an entity id or another identifier: it is first tried as an id,
            // and only if no entity has that id is it resolved through GetEntity and replaced by
            // the found entity's Id. If neither matches, the null-conditional yields null and the
            // request fails with InvalidRequest quoting the original value.
            var from = clientResource.EntityFrom;
            if (apiBase.Entities.GetById(from) == null)
                from = apiBase.Entities.GetEntity(from, false, true)?.Id;
            if (from == null)
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Unable to locate entity via identifier '" + clientResource.EntityFrom + "'");

            var to = clientResource.EntityTo;
            if (apiBase.Entities.GetById(to) == null)
                to = apiBase.Entities.GetEntity(to, false, true)?.Id;
            if (to == null)
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidRequest, "Unable to locate entity via identifier '" + clientResource.EntityTo + "'");

            // At most one join per from/to pair: an existing join between the resolved ids fails
            // the request with ResourceConflict before anything is created.
            if (apiBase.SetupData.Joins.FindJoin(from, to, false) != null)
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceConflict, "A Join from '" + clientResource.EntityFrom + "' to '" + clientResource.EntityTo + "' already exists.");

            // The join is built from the resolved ids, not the raw identifiers the client sent.
            Join apiResource = apiBase.Joins.NewJoinById(from, to);

            foreach (var column in clientResource.JoinColumns)
            {
                // Each column pair is added with both entity ids so each column is resolved
                // against its own side of the join.
                apiResource.JoinColumns.Add(from, column.ColumnFrom, to, column.ColumnTo);
            }

            // Saved with isComplete false, so only JoinType, RelationshipType or Weight values the
            // client supplied override what NewJoinById set.
            Save(clientResource, apiResource, false, isAuthorized);

            return apiResource;
        }

        // get primary api resource from the Api object
        protected override Join GetApiResource(Api.Api apiBase, String id, bool isAuthorized)
        {
            // "Orders.Customers" splits into two parts and is looked up; "Orders", "Orders." or
            // "a.b.c" give a wrong count or a blank part and are rejected with InvalidResourceId.
            var names = id.Split('.');
            if(names.Length != 2 || string.IsNullOrWhiteSpace(names[0]) || string.IsNullOrWhiteSpace(names[1]))
                throw new LanvalinRestException(LanvalinRestExceptionId.InvalidResourceId);

            var apiResource = apiBase.SetupData.Joins.GetItem(names[0], names[1], false);

            // Whatever GetItem returns is passed back unchanged; DeleteApiResource treats a null
            // result as not found.
            return apiResource;
        }

        // delete primary api resource from the Api object
        protected override bool DeleteApiResource(Api.Api apiBase, String id, bool isAuthorized)
        {
            Join apiResource = GetApiResource(apiBase, id, isAuthorized);

            // A missing join makes delete report false instead of throwing here.
            if (apiResource == null) return false;

            apiBase.Joins.Remove(apiResource);
            return true;
        }

        // save all resource information
        protected override void SaveApiResource(JoinResource clientResource, Join apiResource, bool isComplete, bool isAuthorized)
        {
            Save(clientResource, apiResource, isComplete, isAuthorized);
        }

        private void Save(JoinResource clientResource, Join apiResource, bool isComplete, bool isAuthorized)
        {
            // The type is written on a full save or when a non-blank value is given;
            // whitespace-only counts as omitted, so on a patch it leaves the type unchanged and on
            // a full save it becomes Inner.
            if(isComplete || !string.IsNullOrWhiteSpace(clientResource.JoinType))
            {
                if (isComplete && string.IsNullOrWhiteSpace(clientResource.JoinType))
                    apiResource.Type = JoinType.Inner;
                else
                {
                    // Matching is case-sensitive, so "inner" reaches the default branch and fails
                    // with InvalidState.
                    switch (clientResource.JoinType)
                    {
                        case "Inner":
                            apiResource.Type = JoinType.Inner;
                            break;
                        case "LeftOuter":
                            apiResource.Type = JoinType.LeftOuter;
                            break;
                        case "RightOuter":
                            apiResource.Type = JoinType.RightOuter;
                            break;
                        case "FullOuter":
                            apiResource.Type = JoinType.FullOuter;
                            break;
                        default:
                            throw new LanvalinRestException(LanvalinRestExceptionId.InvalidState, "Request must contain a resource with a valid JoinType");
                    }
                }
            }

            if (isComplete || !string.IsNullOrWhiteSpace(clientResource.RelationshipType))
            {
                // Same rule as the type: a blank value on a full save stores 0, a blank value on a
                // patch leaves the stored relationship unchanged.
                if (isComplete && string.IsNullOrWhiteSpace(clientResource.RelationshipType))
                    apiResource.RelationType = 0;
                else
                {
                    switch(clientResource.RelationshipType)
                    {
                        case "OneToOne":
                            apiResource.RelationType = (int)Join.RelationshipType.OneToOne;
                            break;
                        case "OneToMany":
                            apiResource.RelationType = (int)Join.RelationshipType.OneToMany;
                            break;
                        default:
                            throw new LanvalinRestException(LanvalinRestExceptionId.InvalidState, "Request must contain a resource with a valid RelationshipType");
                    }
                }
            }

            // A full save with no weight stores 0; a patch with no weight keeps the current one.
            if (isComplete || clientResource.Weight.HasValue)
            {
                if (!clientResource.Weight.HasValue)
                    apiResource.Weight = 0;
                else
                    apiResource.Weight = clientResource.Weight.Value;
            }
        }
        
        // create list of primary resources
        protected override IList<JoinListItemResource> CreateClientListResources(Api.Api apiBase, bool isAuthorized, Func<Join, bool, bool> shouldInclude)
        {
            IList<JoinListItemResource> clientList = new List<JoinListItemResource>();

            foreach (var apiResource in apiBase.Joins)
            {
                // A null filter includes every join; ids use the same "From.To" form that
                // GetApiResource expects back.
                if (shouldInclude == null || shouldInclude(apiResource, isAuthorized))
                    clientList.Add(new JoinListItemResource
                    {
                        Id = apiResource.EntityFromName + "." + apiResource.EntityToName
                    });
            }
            return clientList;
        }

        // create primary client resource from the Api object
        protected override JoinResource CreateClientResource(Join apiResource, bool isAuthorized)
        {
            JoinResource clientResource = new JoinResource();
            clientResource.Id = apiResource.EntityFromName + "." + apiResource.EntityToName;
            clientResource.EntityFrom = apiResource.EntityFromName;
            clientResource.EntityTo = apiResource.EntityToName;

            // The array is sized to the column count and filled in enumeration order, so output
            // order matches the join's stored column order.
            var joinColumns = new JoinColumnResource[apiResource.JoinColumns.Count];
            int i = 0;
            foreach (var col in apiResource.JoinColumns)
            {
                var join = new JoinColumnResource()
                {
                    ColumnFrom = col.FromColumn.KeyName,
                    ColumnTo = col.ToColumn.KeyName,
                };
                joinColumns[i] = join;
                i++;
            }
            clientResource.JoinColumns = joinColumns;

            // A type outside the four listed leaves JoinType null in the output.
            switch(apiResource.Type)
            {
                case JoinType.Inner:
                    clientResource.JoinType = "Inner";
                    break;
                case JoinType.LeftOuter:
                    clientResource.JoinType = "LeftOuter";
                    break;
                case JoinType.RightOuter:
                    clientResource.JoinType = "RightOuter";
                    break;
                case JoinType.FullOuter:
                    clientResource.JoinType = "FullOuter";
                    break;
            }

            // A stored relationship value that matches neither enum member leaves RelationshipType
            // null.
            switch(apiResource.RelationType)
            {
                case (int)Join.RelationshipType.OneToOne:
                    clientResource.RelationshipType = "OneToOne";
                    break;
                case (int)Join.RelationshipType.OneToMany:
                    clientResource.RelationshipType = "OneToMany";
                    break;
            }

            clientResource.Weight = apiResource.Weight;

            return clientResource;
        }
    }
}
