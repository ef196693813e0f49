/*
 * Collection accessor for resources nested under a base resource that GetBaseApiResource finds in
 * the Api by bid. Every public method resolves the base first and throws ResourceNotFound when it
 * is null, then runs the inherited collection operation against that base. Create, save and delete
 * persist the Api, not the base, through SaveData(false) unless DeferRestSaveData is set,
 * including the overloads that receive an Api. Reads never save.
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
    public abstract class SecondaryResourceCollectionAccessor<TBaseApiResource, TApiResource, TClientResourceList, TClientResource> : BaseResourceCollectionAccessor<TBaseApiResource, TApiResource, TClientResourceList, TClientResource>
        where TClientResource : IClientResource
    {
        /// <summary>
        /// Must return null for an unknown bid, since every caller turns null into
        /// ResourceNotFound.
        /// </summary>
        protected abstract TBaseApiResource GetBaseApiResource(Api.Api api, string bid);

        /// <summary>
        /// The loaded Api is used only for the base lookup and is not kept, because listing writes
        /// nothing.
        /// </summary>
        public TClientResourceList AuthListResources(string sid, string bid, Func<TApiResource, bool, bool> shouldInclude = null)
        {
            var baseApiResource = GetBaseApiResource(AuthCreateApi(sid), bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            return ListResources(baseApiResource, true, shouldInclude);
        }

        /// <summary>
        /// A null base gives ResourceNotFound before the authorization flag matters, so unknown
        /// bids fail the same way for every caller.
        /// </summary>
        public TClientResourceList UnAuthListResources(string sid, string bid, Func<TApiResource, bool, bool> shouldInclude = null)
        {
            bool isAuthorized;
            var baseApiResource = GetBaseApiResource(UnAuthCreateApi(sid, out isAuthorized), bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            return ListResources(baseApiResource, isAuthorized, shouldInclude);
        }

        /// <summary>
        /// Passes true as isAuthorized without checking the supplied Api.
        /// </summary>
        public TClientResourceList UnAuthListResources(Api.Api api, string bid, Func<TApiResource, bool, bool> shouldInclude = null)
        {
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            return ListResources(baseApiResource, true, shouldInclude);
        }

        /// <summary>
        /// Authorization is enforced while the Api loads. The Api overload then runs the lookup,
        /// the creation and the save.
        /// </summary>
        public TClientResource AuthCreateResource(string sid, string bid, TClientResource clientResource)
        {
            // The base resource comes from the same Api instance that is saved.
            return AuthCreateResource(AuthCreateApi(sid), bid, clientResource);
        }

        /// <summary>
        /// No authorization check is made on a supplied Api. The base must be found before
        /// CreateResource runs its id and conflict checks within that base.
        /// </summary>
        public TClientResource AuthCreateResource(Api.Api api, string bid, TClientResource clientResource)
        {
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            var result = CreateResource(baseApiResource, clientResource, true);
            // The Api is saved rather than the base resource, so a change inside the base is
            // persisted along with the whole Api.
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }

            return result;
        }

        public TClientResource UnAuthCreateResource(string sid, string bid, TClientResource clientResource)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            // The base lookup uses the same Api that is saved below.
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            // isAuthorized and the base resource both come from the same Api.
            var result = CreateResource(baseApiResource, clientResource, isAuthorized);
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }

            return result;
        }

        /// <summary>
        /// Lookup fails in two steps: an unknown bid throws ResourceNotFound here, and an unknown
        /// id inside a found base throws the base 404.
        /// </summary>
        public TClientResource AuthGetResource(string sid, string bid, string id)
        {
            var baseApiResource = GetBaseApiResource(AuthCreateApi(sid), bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            return GetResource(baseApiResource, id, true);
        }

        /// <summary>
        /// The reported flag is used only for building the client resource. Lookups run the same
        /// way for unauthorized callers.
        /// </summary>
        public TClientResource UnAuthGetResource(string sid, string bid, string id)
        {
            bool isAuthorized;
            var baseApiResource = GetBaseApiResource(UnAuthCreateApi(sid, out isAuthorized), bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            return GetResource(baseApiResource, id, isAuthorized);
        }

        /// <summary>
        /// Passes true as isAuthorized without checking the supplied Api.
        /// </summary>
        public TClientResource UnAuthGetResource(Api.Api api, string bid, string id)
        {
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            return GetResource(baseApiResource, id, true);
        }

        /// <summary>
        /// isComplete defaults to true. Saving follows the DeferRestSaveData rule.
        /// </summary>
        public void AuthSaveResource(string sid, string bid, string id, TClientResource clientResource, bool isComplete = true)
        {
            var api = AuthCreateApi(sid);
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }
            SaveResource(baseApiResource, id, clientResource, isComplete, true);
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }

        }

        /// <summary>
        /// Unlike the Primary collection overload that takes an Api, this one persists the Api
        /// unless it defers saving.
        /// </summary>
        public void AuthSaveResource(Api.Api api, string bid, string id, TClientResource clientResource, bool isComplete = true)
        {
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }
            SaveResource(baseApiResource, id, clientResource, isComplete, true);
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }

        }


        /// <summary>
        /// An unknown id inside the base throws ResourceNotFound from the inherited SaveResource.
        /// </summary>
        public void UnAuthSaveResource(string sid, string bid, string id, TClientResource clientResource, bool isComplete)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }
            SaveResource(baseApiResource, id, clientResource, isComplete, isAuthorized);
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }
        }



        /// <summary>
        /// No DeleteDoNotSaveApi setting exists on this class, so a successful delete is always
        /// followed by the deferral check and possibly a save.
        /// </summary>
        public void AuthDeleteResource(string sid, string bid, string id)
        {
            var api = AuthCreateApi(sid);
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            DeleteResource(baseApiResource, id, true);
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }
        }

        /// <summary>
        /// DeleteResource receives false as isAuthorized, whatever flag the session reported.
        /// </summary>
        public void UnAuthDeleteResource(string sid, string bid, string id)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            DeleteResource(baseApiResource, id, false);
            if (api == null || !api.DeferRestSaveData)
            {
                api.SaveData(false);
            }
        }

    }
}
