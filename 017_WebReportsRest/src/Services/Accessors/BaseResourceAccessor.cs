/*
 * Generic base for REST accessors that convert an API-side resource to a client resource and back,
 * with RESTErrorHandler applied. Subclasses supply both conversions. GetResource and SaveResource
 * reject missing input with LanvalinRestException before delegating to them, and the Api helpers
 * load an Api from a session id with either enforced or reported authorization.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Web.Routing;
using WebReports.Api;

namespace WebReports.Rest.Services.Accessors
{
    [RESTErrorHandler]
    public abstract class BaseResourceAccessor<TApiResource, TClientResource> where TClientResource : IClientResource
    {
        /// <summary>
        /// isAuthorized lets the subclass shape its output by the caller's authorization. The flag
        /// comes from the public entry points.
        /// </summary>
        protected abstract TClientResource CreateClientResource(TApiResource apiResource, bool isAuthorized);

        /// <summary>
        /// isComplete is passed through unchanged from the caller, so the subclass decides what a
        /// partial save means.
        /// </summary>
        protected abstract void SaveApiResource(TClientResource clientResource, TApiResource apiResource, bool isComplete, bool isAuthorized);

        /// <summary>
        /// Loads the Api for the session, then has EnforceAuthorization check it before the Api is
        /// returned.
        /// </summary>
        protected Api.Api AuthCreateApi(string sid)
        {
            var api = RESTHelper.LoadApi(sid);
            Authorization.EnforceAuthorization(api, true);
            return api;
        }

        /// <summary>
        /// Calls IsAuthorized but discards its result. Use the out overload when the flag must
        /// reach a subclass.
        /// </summary>
        protected Api.Api UnAuthCreateApi(string sid)
        {
            var api = RESTHelper.LoadApi(sid);
            Authorization.IsAuthorized(api, true);
            return api;
        }

        protected Api.Api UnAuthCreateApi(string sid, out bool isAuthorized)
        {
            var api = RESTHelper.LoadApi(sid);
            isAuthorized = Authorization.IsAuthorized(api, true);
            return api;
        }

        /// <summary>
        /// A null resource becomes a 404 error, so callers can pass lookup results straight in
        /// without checking them first.
        /// </summary>
        protected TClientResource GetResource(TApiResource apiResource, bool isAuthorized)
        {
            if (apiResource == null)
            {
                throw new LanvalinRestException("Requested Resource Not Found", 404);
            }

            var clientResource = CreateClientResource(apiResource, isAuthorized);

            return clientResource;
        }

        /// <summary>
        /// Checks the stored resource before the incoming one. When both are null, the caller gets
        /// ResourceNotFound rather than MissingResource.
        /// </summary>
        protected void SaveResource(TApiResource apiResource, TClientResource clientResource, bool isComplete, bool isAuthorized)
        {
            if (apiResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

            if (clientResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.MissingResource);
            }

            SaveApiResource(clientResource, apiResource, isComplete, isAuthorized);
        }

    }
}
