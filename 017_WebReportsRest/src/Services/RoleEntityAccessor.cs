/*
 * Maps a role's data-object access list and its IncludeAll flag to and from a client collection.
 * GetBaseApiResource fetches the role by id, CreateClientResource copies the flag and each
 * object's Name, and SaveApiResource writes them back. On a complete save, omitted values take
 * defaults: IncludeAll becomes true and a null entity list clears every object. On a partial save,
 * only the values that are present are applied.
 */
using System.Collections.Generic;
using WebReports.Rest.Services.Accessors;
using WebReports.Api;
using WebReports.Api.Roles;

namespace WebReports.Rest.Services
{
    public class RoleEntityResourceCollection : IClientResource
    {

        public string Id { get; set; }
        public bool? IncludeAll { get; set; }
        public List<RoleEntityResource> Entities { get; set; }

    }

    public class RoleEntityResource : IClientResource
    {

        public string Id { get; set; }

    }

    public class RoleEntityAccessor : SecondarySingleResourceAccessor<Role, RoleEntityResourceCollection>
    {
        protected override Role GetBaseApiResource(WebReports.Api.Api api, string bid)
        {
            return api.SetupData.Roles.GetRole(bid, false);
        }

        protected override RoleEntityResourceCollection CreateClientResource(Role apiResource, bool isAuthorized)
        {
            RoleEntityResourceCollection clientResource = new RoleEntityResourceCollection();
            clientResource.Id = "Entities";
            // IncludeAll is read from the same DataObjects collection that is enumerated below.
            clientResource.IncludeAll = apiResource.Security.DataObjects.IncludeAll;
            clientResource.Entities = new List<RoleEntityResource>();
            foreach (DataObject apiItem in apiResource.Security.DataObjects)
            {
                clientResource.Entities.Add(new RoleEntityResource() { Id = apiItem.Name });
            }
            return clientResource;
        }

        protected override void SaveApiResource(RoleEntityResourceCollection clientResource, Role apiResource, bool isComplete, bool isAuthorized)
        {
            // A complete save with IncludeAll omitted sets it to true; a partial save with
            // IncludeAll omitted leaves it as it is.
            if (isComplete || clientResource.IncludeAll != null) apiResource.Security.DataObjects.IncludeAll = (clientResource.IncludeAll == null) ? true : clientResource.IncludeAll.GetValueOrDefault();
            if (isComplete || clientResource.Entities != null)
            {
                // Objects are cleared and recreated from the list, so the client's list replaces
                // the stored one; an empty list leaves none.
                apiResource.Security.DataObjects.Clear();
                if (clientResource.Entities != null)
                {
                    foreach (RoleEntityResource clientItem in clientResource.Entities)
                    {
                        // Each new object comes from NewDataObject and is only given a name here.
                        DataObject apiItem = apiResource.Security.DataObjects.NewDataObject();
                        apiItem.Name = clientItem.Id;
                    }
                }
            }
        }


    }


}
