/*
 * Maps a role's data-object row filters to and from a client collection of Id/Filter pairs.
 * GetBaseApiResource looks up the role by id, CreateClientResource copies each row into the
 * collection, and SaveApiResource rebuilds the role's rows from the collection. On a complete save
 * (isComplete true), a null list clears every row. On a partial save, a null list leaves the rows
 * untouched, while an empty list clears them.
 */
using System.Collections.Generic;
using WebReports.Rest.Services.Accessors;
using WebReports.Api;
using WebReports.Api.Roles;

namespace WebReports.Rest.Services
{
    public class RoleDataObjectRowResourceCollection : IClientResource
    {

        public string Id { get; set; }
        public List<RoleDataObjectRowResource> DataObjectRows { get; set; }

    }

    public class RoleDataObjectRowResource : IClientResource
    {

        public string Id { get; set; }
        public string Filter { get; set; }

    }

    public class RoleDataObjectRowAccessor : SecondarySingleResourceAccessor<Role, RoleDataObjectRowResourceCollection>
    {
        protected override Role GetBaseApiResource(WebReports.Api.Api api, string bid)
        {
            return api.SetupData.Roles.GetRole(bid, false);
        }

        protected override RoleDataObjectRowResourceCollection CreateClientResource(Role apiResource, bool isAuthorized)
        {
            RoleDataObjectRowResourceCollection clientResource = new RoleDataObjectRowResourceCollection();
            // The collection Id is a fixed name, not the role's id.
            clientResource.Id = "DataObjectRows";
            clientResource.DataObjectRows = new List<RoleDataObjectRowResource>();
            foreach (DataObjectRow apiItem in apiResource.Security.DataObjectRows)
            {
                // Each row's ObjectName becomes the item Id and its FilterString becomes Filter.
                clientResource.DataObjectRows.Add(new RoleDataObjectRowResource() { Id = apiItem.ObjectName, Filter = apiItem.FilterString });
            }
            return clientResource;
        }

        protected override void SaveApiResource(RoleDataObjectRowResourceCollection clientResource, Role apiResource, bool isComplete, bool isAuthorized)
        {
            // Rows are replaced wholesale, not merged, so a client that sends one row ends with
            // exactly that one row.
            if (isComplete || clientResource.DataObjectRows != null)
            {
                apiResource.Security.DataObjectRows.Clear();
                if (clientResource.DataObjectRows != null)
                {
                    foreach (RoleDataObjectRowResource clientItem in clientResource.DataObjectRows)
                    {
                        // The row returned by NewDataObjectRow is filled in place; there is no
                        // separate add call.
                        DataObjectRow apiItem = apiResource.Security.DataObjectRows.NewDataObjectRow();
                        apiItem.ObjectName = clientItem.Id;
                        apiItem.FilterString = clientItem.Filter;
                    }
                }
            }
        }


    }


}
