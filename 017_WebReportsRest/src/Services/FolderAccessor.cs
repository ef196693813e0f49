/*
 * Creates, checks, deletes and renames report folders through the Api's ReportManagement, and
 * reports each outcome as a FolderResource with a status. Most of these methods also set the REST
 * response status as a side effect. The accessor keeps one Api for its whole lifetime, either
 * built from a session id or handed in by a batch caller. Each folder method calls ExistFolder
 * before acting. The client-resource creation and saving inherited from the base accessor are
 * refused, so only the folder methods here do any work.
 */
using System;
using WebReports.Api;
using WebReports.Rest.Services.Accessors;

namespace WebReports.Rest.Services
{
    
    public class FolderAccessor : PrimarySingleResourceAccessor<FolderResource>
    {
        /// <summary>
        /// Api used by every folder call; a constructor sets it once and it is not replaced
        /// afterwards.
        /// </summary>
        private WebReports.Api.Api currentApi;

        public FolderAccessor(string sid)
        {
            // Builds an authorized Api from the session id through the inherited AuthCreateApi
            // before any folder call can run.
            currentApi = AuthCreateApi(sid);
        }

        public FolderAccessor(WebReports.Api.Api api)
        {
            currentApi = api;
        }
        
        /// <summary>
        /// Folders are handled only through the explicit methods below, so this base-class hook and
        /// the save hook after it always throw.
        /// </summary>
        protected override FolderResource CreateClientResource(WebReports.Api.Api apiResource, bool isAuthorized)
        {
            throw new NotSupportedException("Folders do not support creating a client resource.");
        }

        protected override void SaveApiResource(FolderResource clientResource, WebReports.Api.Api apiResource, bool isComplete,
            bool isAuthorized)
        {
            throw new NotSupportedException("Folders do not support saving an API resource.");
        }

        /// <summary>
        /// Takes a slash-separated path and creates each missing level. It returns Created when at
        /// least one folder was made, and Exists with a conflict status when every level was
        /// already present.
        /// </summary>
        public FolderResource AddFolder(string path)
        {
            var folderResource = new FolderResource();
            folderResource.Name = path;
            var pathParts = path.Split('/');

            if (pathParts.Length == 0)
            {
                throw new LanvalinRestException(@"Valid path not specified. Please specify a path as: dir1/dir2/dir3...", 400);
            }
            else if (pathParts.Length == 1)
            {
                // A single-segment path is a top-level folder. An existing one yields a conflict;
                // a new one is added with an empty parent and reported as created under this
                // service's name and the path.
                if (currentApi.ReportManagement.ExistFolder(path))
                {
                    folderResource.setStatus(FolderResource.FolderStatus.Exists);
                    RESTResponse.IndicateConflict();
                }
                else
                {
                    currentApi.ReportManagement.AddFolder("", path);
                    folderResource.setStatus(FolderResource.FolderStatus.Created);
                    RESTResponse.IndicateCreated(FoldersController.ServiceName, path);
                }
            }
            else
            {
                // For nested paths the first segment is created under the root if it is missing.
                string rootOfPath = pathParts[0];
                // Status starts as Exists and switches to Created the first time any level is
                // added, so later levels that already exist never turn it back.
                var status = FolderResource.FolderStatus.Exists;
                if (!currentApi.ReportManagement.ExistFolder(rootOfPath))
                {
                    currentApi.ReportManagement.AddFolder("", rootOfPath);
                    status = FolderResource.FolderStatus.Created;
                    RESTResponse.IndicateOk();
                }
                
                // Walks the remaining segments, building a backslash-joined path so each level is
                // checked and, if missing, added under its parent. For "a/b/c" with only "a"
                // present, it checks a\b and then a\b\c, adding "b" under "a" and "c" under a\b.
                for (int folderCount = 1; folderCount < pathParts.Length; folderCount++)
                {
                    string totalPath = rootOfPath + @"\" + pathParts[folderCount];
                    if (!currentApi.ReportManagement.ExistFolder(totalPath))
                    {
                        currentApi.ReportManagement.AddFolder(rootOfPath, pathParts[folderCount]);
                        status = FolderResource.FolderStatus.Created;
                        RESTResponse.IndicateOk();
                    }

                    // The current level becomes the parent for the next segment, whether it was
                    // just created or already existed.
                    rootOfPath = totalPath;
                }

                folderResource.setStatus(status);
                // Only a fully pre-existing path ends as a conflict; otherwise the OK status set
                // during creation stands.
                if (status == FolderResource.FolderStatus.Exists)
                {
                    RESTResponse.IndicateConflict();
                }
            }

            return folderResource;
        }

        /// <summary>
        /// Reports existence without changing anything: OK with Exists, or NotFound with
        /// DoesNotExist. The path is passed through without being split.
        /// </summary>
        public FolderResource ExistFolder(string path)
        {
            var folderResource = new FolderResource();
            folderResource.Name = path;
            
            if (currentApi.ReportManagement.ExistFolder(path))
            {
                RESTResponse.IndicateOk();
                folderResource.setStatus(FolderResource.FolderStatus.Exists);
            }
            else
            {
                RESTResponse.IndicateNotFound();
                folderResource.setStatus(FolderResource.FolderStatus.DoesNotExist);
            }

            return folderResource;
        }

        public FolderResource DeleteFolder(string path)
        {
            var folderResource = new FolderResource { Name = path };
            
            // A missing folder raises a not-found REST exception instead of returning a status, so
            // DeleteFolder is never called for it.
            if (!currentApi.ReportManagement.ExistFolder(path))
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound, $"Report folder '{path}' does not exist.");
            }
            
            currentApi.ReportManagement.DeleteFolder(path);
            folderResource.setStatus(FolderResource.FolderStatus.Deleted);
            return folderResource;

        }

        public FolderResource RenameFolder (FolderRenameResource folderRenameResource)
        {
            // The returned resource carries the new name, not the old one.
            var folderResource = new FolderResource { Name = folderRenameResource.NewName };
            
            // The check uses OldName, so a missing source folder fails before any rename is
            // attempted.
            if (!currentApi.ReportManagement.ExistFolder(folderRenameResource.OldName))
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.ResourceNotFound, $"Report folder '{folderRenameResource.OldName}' does not exist.");
            }
            
            currentApi.ReportManagement.RenameFolder(folderRenameResource.OldName, folderRenameResource.NewName);
            folderResource.setStatus(FolderResource.FolderStatus.Renamed);
            return folderResource;
        }

    }
}
