/*
 * Collection accessor whose parent is the Api itself, offering list, create, get, save and delete
 * in Auth and UnAuth forms. Overloads that take a session id load the Api first. Auth ones enforce
 * authorization, and UnAuth ones obtain the reported flag. Write overloads that take a sid then
 * persist with SaveData(false) unless DeferRestSaveData is set, and deletes also stop when
 * DeleteDoNotSaveApi is true. Overloads that take an Api skip loading, and all of them except
 * AuthCreateResource also skip saving, leaving it to the holder of that Api.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using WebReports.Api;

namespace WebReports.Rest.Services.Accessors
{
    [RESTErrorHandler]
    public abstract class PrimaryResourceCollectionAccessor<TApiResource, TClientResourceList, TClientResource> : BaseResourceCollectionAccessor<Api.Api, TApiResource, TClientResourceList, TClientResource>
        where TClientResource : IClientResource
    {
        /// <summary>
        /// When true, both sid delete overloads return right after deleting, without calling
        /// SaveData.
        /// </summary>
        public bool DeleteDoNotSaveApi { get; set; }

        /// <summary>
        /// shouldInclude defaults to null and reaches the subclass unchanged.
        /// </summary>
        public TClientResourceList AuthListResources(string sid, Func<TApiResource, bool, bool> shouldInclude = null)
        {
            var api = AuthCreateApi(sid);
            return ListResources(api, true, shouldInclude);
        }

        public TClientResourceList AuthListResources(Api.Api api, Func<TApiResource, bool, bool> shouldInclude = null)
        {
            return ListResources(api, true, shouldInclude);
        }

        /// <summary>
        /// Passes the session's own authorization result to the subclass instead of true.
        /// </summary>
        public TClientResourceList UnAuthListResources(string sid, Func<TApiResource, bool, bool> shouldInclude = null)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            return ListResources(api, isAuthorized, shouldInclude);
        }

        /// <summary>
        /// Passes true as isAuthorized, and this overload runs no authorization check of its own.
        /// </summary>
        public TClientResourceList UnAuthListResources(Api.Api api, Func<TApiResource, bool, bool> shouldInclude = null)
        {
            return ListResources(api, true, shouldInclude);
        }

        /// <summary>
        /// isBatch is passed to EnforceAuthorization, so the caller chooses how a missing session
        /// is treated.
        /// </summary>
        public TClientResource AuthCreateResource(Api.Api api, TClientResource clientResource, bool isBatch = true )
        {
            // Authorization is checked on the supplied Api before anything is created.
            Authorization.EnforceAuthorization(api, isBatch);
            var result = CreateResource(api, clientResource, true);
            // With DeferRestSaveData set, the new resource stays in memory and SaveData is left to
            // whoever owns the Api.
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }

            return result;
        }

        /// <summary>
        /// Authorization is enforced while the Api is loaded, so CreateResource runs with
        /// isAuthorized true.
        /// </summary>
        public TClientResource AuthCreateResource(string sid, TClientResource clientResource)
        {
            var api = AuthCreateApi(sid);
            var result = CreateResource(api, clientResource, true);
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }

            return result;
        }

        /// <summary>
        /// The resource is created with the session's reported flag, and the save then follows the
        /// same DeferRestSaveData rule.
        /// </summary>
        public TClientResource UnAuthCreateResource(string sid, TClientResource clientResource)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            var result = CreateResource(api, clientResource, isAuthorized);
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }

            return result;
        }

        /// <summary>
        /// id defaults to null and goes unchanged to GetApiResource, so the subclass decides what a
        /// null id selects.
        /// </summary>
        public TClientResource AuthGetResource(string sid, string id = null)
        {
            var api = AuthCreateApi(sid);
            return GetResource(api, id, true);

        }

        public TClientResource AuthGetResource(Api.Api api, string id = null)
        {
            return GetResource(api, id, true);
        }

        public TClientResource UnAuthGetResource(string sid, string id)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            return GetResource(api, id, isAuthorized);
        }

        /// <summary>
        /// Passes true as isAuthorized without checking the supplied Api.
        /// </summary>
        public TClientResource UnAuthGetResource(Api.Api api, string id)
        {
            return GetResource(api, id, true);
        }

        /// <summary>
        /// isComplete defaults to true here, unlike AuthSaveGetResource.
        /// </summary>
        public void AuthSaveResource(string sid, string id, TClientResource clientResource, bool isComplete = true)
        {
            var api = AuthCreateApi(sid);
            SaveResource(api, id, clientResource, isComplete, true);
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }

        }

        /// <summary>
        /// Neither checks authorization nor saves the Api; both are left to the caller.
        /// </summary>
        public void AuthSaveResource(Api.Api api, string id, TClientResource clientResource, bool isComplete = true)
        {
            SaveResource(api, id, clientResource, isComplete, true);
        }

        /// <summary>
        /// Saves, persists unless deferred, then reads the resource back by the same id. The
        /// response therefore reflects what SaveApiResource stored, not the request body.
        /// </summary>
        public TClientResource AuthSaveGetResource(string sid, string id, TClientResource clientResource, bool isComplete = false)
        {
            var api = AuthCreateApi(sid);
            SaveResource(api, id, clientResource, isComplete, true);
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }
            return GetResource(api, id, true);
        }

        /// <summary>
        /// Reads back from the in-memory Api without persisting it first.
        /// </summary>
        public TClientResource AuthSaveGetResource(Api.Api api, string id, TClientResource clientResource, bool isComplete = false)
        {
            SaveResource(api, id, clientResource, isComplete, true);
            return GetResource(api, id, true);
        }

        /// <summary>
        /// isComplete has no default on the UnAuth overloads, so callers must choose it.
        /// </summary>
        public void UnAuthSaveResource(string sid, string id, TClientResource clientResource, bool isComplete)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            SaveResource(api, id, clientResource, isComplete, isAuthorized);
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }
        }

        public void UnAuthSaveResource(Api.Api api, string id, TClientResource clientResource, bool isComplete)
        {
            SaveResource(api, id, clientResource, isComplete, true);
        }



        /// <summary>
        /// The DeleteDoNotSaveApi check comes first. Saving then happens only when the Api is
        /// non-null and not deferring.
        /// </summary>
        public void AuthDeleteResource(string sid, string id = null)
        {
            var api = AuthCreateApi(sid);
            DeleteResource(api, id, true);
            if (DeleteDoNotSaveApi)
                return;
            if (api != null && !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }
        }

        public void AuthDeleteResource(Api.Api api, string id = null)
        {
            DeleteResource(api, id, true);
        }

        /// <summary>
        /// DeleteResource receives false as isAuthorized, whatever flag the session reported.
        /// </summary>
        public void UnAuthDeleteResource(string sid, string id)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            DeleteResource(api, id, false);
            if( DeleteDoNotSaveApi )
                return;
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }
        }

        /// <summary>
        /// Deletes in memory only. Saving is left to the caller.
        /// </summary>
        public void UnAuthDeleteResource(Api.Api api, string id)
        {
            DeleteResource(api, id, false);
        }

    }
}
