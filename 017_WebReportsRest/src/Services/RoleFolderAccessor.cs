/*
 * Maps a role's folder permissions to and from a client collection: three nullable flags
 * (IncludeAll, ReadOnly, AllowManagement) and a list of folders, each with Name, ReadOnly and
 * Propagate. GetBaseApiResource looks up the role and also stores the Api in a field.
 * SaveApiResource later reads that field to create missing report folders when CreateFolders is
 * set, so it relies on GetBaseApiResource having been called first on the same instance. On a
 * complete save, omitted flags become true and a null folder list clears every folder.
 */
using System.Collections.Generic;
using WebReports.Rest.Services.Accessors;
using WebReports.Api;
using WebReports.Api.Roles;

namespace WebReports.Rest.Services
{
    public class RoleFolderResourceCollection : IClientResource
    {

        public string Id { get; set; }
        public bool? IncludeAll { get; set; }
        public bool? ReadOnly { get; set; }
        public bool? AllowManagement { get; set; }
        /// <summary>
        /// Non-nullable, so it is false unless the client sends true; it is used only on save and
        /// is never filled when reading.
        /// </summary>
        public bool CreateFolders { get; set; }
        public List<RoleFolderResource> Folders { get; set; }

    }

    public class RoleFolderResource : IClientResource
    {

        public string Id { get; set; }
        public string Name { get; set; }
        public bool ReadOnly { get; set; }
        /// <summary>
        /// Non-nullable like ReadOnly, so an omitted value saves as false.
        /// </summary>
        public bool Propagate { get; set; }

    }

    public class RoleFolderAccessor : SecondarySingleResourceAccessor<Role, RoleFolderResourceCollection>
    {
        /// <summary>
        /// Set by GetBaseApiResource and read in SaveApiResource; while it is null, no folders are
        /// created.
        /// </summary>
        private WebReports.Api.Api currentApi = null;
        
        protected override Role GetBaseApiResource(WebReports.Api.Api api, string bid)
        {
            currentApi = api;
            return api.SetupData.Roles.GetRole(bid, false);
        }

        protected override RoleFolderResourceCollection CreateClientResource(Role apiResource, bool isAuthorized)
        {
            RoleFolderResourceCollection clientResource = new RoleFolderResourceCollection();
            clientResource.Id = "Folders";
            clientResource.IncludeAll = apiResource.Security.Folders.IncludeAll;
            clientResource.ReadOnly = apiResource.Security.Folders.ReadOnly;
            clientResource.AllowManagement = apiResource.Security.Folders.AllowManagement;
            clientResource.Folders = new List<RoleFolderResource>();
            foreach (Folder apiItem in apiResource.Security.Folders)
            {
                // Only Name, ReadOnly and Propagate are copied; the item Id stays unset, and Name
                // is what the save reads back.
                clientResource.Folders.Add(new RoleFolderResource() { Name = apiItem.Name, ReadOnly = apiItem.ReadOnly, Propagate = apiItem.Propagate });
            }
            return clientResource;
        }

        protected override void SaveApiResource(RoleFolderResourceCollection clientResource, Role apiResource, bool isComplete, bool isAuthorized)
        {
            // Each flag is applied independently: a complete save defaults a missing flag to true,
            // and a partial save skips it.
            if (isComplete || clientResource.IncludeAll != null) apiResource.Security.Folders.IncludeAll = (clientResource.IncludeAll == null) ? true : clientResource.IncludeAll.GetValueOrDefault();
            if (isComplete || clientResource.ReadOnly != null) apiResource.Security.Folders.ReadOnly = (clientResource.ReadOnly == null) ? true : clientResource.ReadOnly.GetValueOrDefault();
            if (isComplete || clientResource.AllowManagement != null) apiResource.Security.Folders.AllowManagement = (clientResource.AllowManagement == null) ? true : clientResource.AllowManagement.GetValueOrDefault();
            if (isComplete || clientResource.Folders != null)
            {
                // The folder list is replaced wholesale, as with the other role collections.
                apiResource.Security.Folders.Clear();
                if (clientResource.Folders != null)
                {
                    foreach (RoleFolderResource clientItem in clientResource.Folders)
                    {
                        Folder apiItem = apiResource.Security.Folders.NewFolder();
                        apiItem.Name = clientItem.Name;
                        apiItem.ReadOnly = clientItem.ReadOnly;
                        apiItem.Propagate = clientItem.Propagate;

                        // A folder is created only when the client asks for it, an Api was
                        // captured, and ExistFolder reports that the name is missing; the call
                        // passes "." as its first argument.
                        if (clientResource.CreateFolders && currentApi != null && !currentApi.ReportManagement.ExistFolder(apiItem.Name))
                        {
                            currentApi.ReportManagement.AddFolder(".", apiItem.Name);
                        }
                    }
                }
            }
        }


    }


}
