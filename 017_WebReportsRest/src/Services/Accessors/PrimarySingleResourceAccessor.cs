/*
 * Accessor for a single resource whose API side is the Api itself, so no lookup by id takes place.
 * GetResource throws a 404 only when the Api is null. Every save overload calls SaveData(false)
 * straight after SaveResource. Unlike the collection accessors, it does not check
 * DeferRestSaveData, and the overload that takes an Api saves as well.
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
    public abstract class PrimarySingleResourceAccessor<TClientResource> : BaseResourceAccessor<Api.Api, TClientResource>
        where TClientResource : IClientResource
    {
        /// <summary>
        /// Authorization is enforced during loading, so the client resource is built with
        /// isAuthorized true.
        /// </summary>
        public TClientResource AuthGetResource(string sid)
        {
            var api = AuthCreateApi(sid);
            return GetResource(api, true);
        }

        /// <summary>
        /// Runs no authorization check on the supplied Api, yet passes true.
        /// </summary>
        public TClientResource AuthGetResource(Api.Api api)
        {
            return GetResource(api, true);
        }

        /// <summary>
        /// The subclass receives the session's reported flag and can shape its output by it.
        /// </summary>
        public TClientResource UnAuthGetResource(string sid)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            return GetResource(api, isAuthorized);
        }

        /// <summary>
        /// Persists immediately after converting the client resource into the Api, whatever the
        /// deferral setting.
        /// </summary>
        public void AuthSaveResource(string sid, TClientResource clientResource, bool isComplete)
        {
            var api = AuthCreateApi(sid);
            SaveResource(api, clientResource, isComplete, true);
            api.SaveData(false);
        }

        /// <summary>
        /// Saves the supplied Api too, so a caller batching several changes gets a save on each
        /// call.
        /// </summary>
        public void AuthSaveResource(Api.Api api, TClientResource clientResource, bool isComplete)
        {
            SaveResource(api, clientResource, isComplete, true);
            api.SaveData(false);
        }

        /// <summary>
        /// A missing client resource throws MissingResource before anything is saved.
        /// </summary>
        public void UnAuthSaveResource(string sid, TClientResource clientResource, bool isComplete)
        {
            var isAuthorized = false;
            var api = UnAuthCreateApi(sid, out isAuthorized);
            SaveResource(api, clientResource, isComplete, isAuthorized);
            api.SaveData(false);
        }
    }
}
