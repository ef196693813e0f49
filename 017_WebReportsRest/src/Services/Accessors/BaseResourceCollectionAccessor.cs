/*
 * Extends the base accessor to a collection held by a parent object of type TApiBase. Subclasses
 * implement listing, lookup by id, creation and deletion against that parent. The wrappers here
 * add the REST rules: id and conflict checks before creation, not-found errors on lookup and
 * delete, and a conversion back to client form after creating.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Routing;
using WebReports.Api;
using System.Web;

namespace WebReports.Rest.Services.Accessors
{
    [RESTErrorHandler]
    public abstract class BaseResourceCollectionAccessor<TApiBase, TApiResource, TClientResourceList, TClientResource> : BaseResourceAccessor<TApiResource, TClientResource>
        where TClientResource : IClientResource
    {
        /// <summary>
        /// shouldInclude is passed through untouched and may be null. Whether and how it filters
        /// items is left to the subclass.
        /// </summary>
        protected abstract TClientResourceList CreateClientListResources(TApiBase apiBase, bool isAuthorized, Func<TApiResource, bool, bool> shouldInclude);

        protected abstract TApiResource CreateApiResource(TApiBase apiBase, TClientResource clientResource, bool isAuthorized);

        /// <summary>
        /// Must return null, not throw, for an unknown id, because CreateResource relies on null to
        /// mean the id is free.
        /// </summary>
        protected abstract TApiResource GetApiResource(TApiBase apiBase, string id, bool isAuthorized);

        /// <summary>
        /// Returns false when nothing was deleted. DeleteResource turns that into ResourceNotFound.
        /// </summary>
        protected abstract bool DeleteApiResource(TApiBase apiBase, string id, bool isAuthorized);

        /// <summary>
        /// When true, CreateResource skips both the blank-id check and the duplicate lookup, so the
        /// subclass must handle ids itself.
        /// </summary>
        public bool CreateNoCheckId { get; set; }
        protected TClientResourceList ListResources(TApiBase apiBase, bool isAuthorized, Func<TApiResource, bool, bool> shouldInclude)
        {
            var clientResources = CreateClientListResources(apiBase, isAuthorized, shouldInclude);

            return clientResources;
        }

        /// <summary>
        /// Order matters here. A null body gives MissingResource. Unless CreateNoCheckId is set, a
        /// blank or whitespace Id gives MissingResourceId, and an Id that GetApiResource already
        /// finds (for example "abc" when "abc" exists) gives ResourceConflict. The result is built
        /// from the newly created API resource, not from the incoming object.
        /// </summary>
        protected TClientResource CreateResource(TApiBase apiBase, TClientResource clientResource, bool isAuthorized)
        {
            if (clientResource == null)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.MissingResource);
            }
            if (!CreateNoCheckId)
            {
                if (String.IsNullOrWhiteSpace(clientResource.Id))
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.MissingResourceId);
                }

                var existingApiResource = GetApiResource(apiBase, clientResource.Id, isAuthorized);

                if (existingApiResource != null)
                {
                    throw new LanvalinRestException(LanvalinRestExceptionId.ResourceConflict);
                }
            }
            var apiResource = CreateApiResource(apiBase, clientResource, isAuthorized);

            return CreateClientResource(apiResource, isAuthorized);
        }

        /// <summary>
        /// A failed lookup reaches the base GetResource as null and surfaces as a 404.
        /// </summary>
        protected TClientResource GetResource(TApiBase apiBase, string id, bool isAuthorized)
        {
            var apiResource = GetApiResource(apiBase, id, isAuthorized);

            var returnResource = GetResource(apiResource, isAuthorized);

            return returnResource;
        }

        /// <summary>
        /// Looks up the stored resource by id. An unknown id reaches the base SaveResource as null
        /// and throws ResourceNotFound.
        /// </summary>
        protected void SaveResource(TApiBase apiBase, string id, TClientResource clientResource, bool isComplete, bool isAuthorized)
        {
            var apiResource = GetApiResource(apiBase, id, isAuthorized);
            SaveResource(apiResource, clientResource, isComplete, isAuthorized);
        }

        protected void DeleteResource(TApiBase apiBase, string id, bool isAuthorized)
        {
            var deleted = DeleteApiResource(apiBase, id, isAuthorized);

            if (!deleted)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound);
            }

        }

    }
}
