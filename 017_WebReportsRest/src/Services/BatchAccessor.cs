/*
 * Adapts the generic resource-collection accessor so that a batch is addressed as the Api session
 * object itself. Create and get hand back the Api they are given, and the client resource carries
 * only its Id. Delete removes the session's Api file.
 */
using System;
using System.Collections.Generic;
using WebReports.Api;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    public class BatchAccessor : PrimaryResourceCollectionAccessor<Api.Api, IList<BatchListItemResource>, BatchResource>
    {
        protected override Api.Api CreateApiResource(Api.Api apiBase, BatchResource clientResource, bool isAuthorized)
        {
            return apiBase;
        }

        /// <summary>
        /// Public so that BatchController can get the session Api for a sid directly.
        /// </summary>
        public Api.Api GetApiResource(string sid)
        {
            // does just the two thinsg we want; createsm the api with the sid
            // and authenticates it.
            return AuthCreateApi(sid);

        }

        protected override Api.Api GetApiResource(Api.Api apiBase, string id, bool isAuthorized)
        {
            return apiBase;
        }
        protected override bool DeleteApiResource(Api.Api apiBase, string id, bool isAuthorized)
        {
            // Always reports success; the id is not checked against anything.
            apiBase.SetupData.DeleteApiFile();
            return true;
        }

        /// <summary>
        /// Saving and listing are not supported for batches.
        /// </summary>
        protected override void SaveApiResource(BatchResource clientResource, Api.Api apiResource, bool isComplete,
            bool isAuthorized)
        {
            throw new NotSupportedException();
        }

        protected override IList<BatchListItemResource> CreateClientListResources(Api.Api apiBase, bool isAuthorized, Func<Api.Api, bool, bool> shouldInclude)
        {
            throw new NotSupportedException();
        }

        protected override BatchResource CreateClientResource(Api.Api apiBase, bool isAuthorized)
        {
            var result = new BatchResource();
            result.Id = apiBase.Id;
            return result;
        }
    }
}
