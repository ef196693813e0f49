/*
 * Accessor for a single resource nested under a base resource, where the base found by bid is
 * itself the API resource that is converted. Each method loads or receives an Api, resolves the
 * base through the subclass, and throws ResourceNotFound when it is null. Get methods then convert
 * the base. Save methods apply the client resource to it and call SaveData(false) on the Api
 * without checking DeferRestSaveData.
 */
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
    public abstract class SecondarySingleResourceAccessor<TBaseApiResource, TClientResource> : BaseResourceAccessor<TBaseApiResource, TClientResource>
        where TClientResource : IClientResource
    {
        /// <summary>
        /// Must return null for an unknown bid. The result is used directly as the resource, with
        /// no further id lookup.
        /// </summary>
        protected abstract TBaseApiResource GetBaseApiResource(Api.Api api, string bid);

        /// <summary>
        /// Because the null check here throws first, the 404 in the inherited GetResource is never
        /// reached from this path.
        /// </summary>
        public TClientResource AuthGetResource(string sid, string bid)
        {
            var api = AuthCreateApi(sid);
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            return GetResource(baseApiResource, true);
        }

        /// <summary>
        /// The client resource is built with the session's reported flag, so unauthorized callers
        /// still get a result shaped by isAuthorized false.
        /// </summary>
        public TClientResource UnAuthGetResource(string sid, string bid)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            var graphApiResource = GetBaseApiResource(api, bid);
            if (graphApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            return GetResource(graphApiResource, isAuthorized);
        }

        /// <summary>
        /// Passes true as isAuthorized without checking the supplied Api.
        /// </summary>
        public TClientResource UnAuthGetResource(Api.Api api, string bid)
        {
            var graphApiResource = GetBaseApiResource(api, bid);
            if (graphApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            return GetResource(graphApiResource, true);
        }

        /// <summary>
        /// The changes are made in the base object, and saving the whole Api persists them.
        /// </summary>
        public void AuthSaveResource(string sid, string bid, TClientResource clientResource, bool isComplete)
        {
            var api = AuthCreateApi(sid);
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }
            SaveResource(baseApiResource, clientResource, isComplete, true);
            api.SaveData(false);
        }

        /// <summary>
        /// Saves the supplied Api as well, unlike most of the Primary collection overloads that
        /// take an Api.
        /// </summary>
        public void AuthSaveResource(Api.Api api, string bid, TClientResource clientResource, bool isComplete)
        {
            var baseApiResource = GetBaseApiResource(api, bid);
            if (baseApiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }
            SaveResource(baseApiResource, clientResource, isComplete, true);
            api.SaveData(false);
        }

        /// <summary>
        /// A null client resource throws MissingResource from the inherited SaveResource before
        /// SaveData runs.
        /// </summary>
        public void UnAuthSaveResource(string sid, string bid, TClientResource clientResource, bool isComplete)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            var apiResource = GetBaseApiResource(api, bid);
            if (apiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }
            SaveResource(apiResource, clientResource, isComplete, isAuthorized);
            api.SaveData(false);
        }
    }
}
