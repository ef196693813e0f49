/*
 * Exposes folder create, check, rename and delete over HTTP; each action builds a FolderAccessor
 * and delegates to it. Every operation comes in two forms. The plain action takes a session id and
 * wraps the result through ControllerHelper.GetReturnData. The _Batch action takes an
 * already-built Api and returns the resource, or null, directly. Status codes for create and check
 * are set inside the accessor, while rename and delete set theirs here after the accessor returns.
 */
using System.Web.Mvc;
using NodaTime;

namespace WebReports.Rest.Services
{
    [RESTErrorHandler]
    public class FoldersController : Controller
    {
        /// <summary>
        /// Name that FolderAccessor.AddFolder passes when it reports a newly created top-level
        /// folder.
        /// </summary>
        public static string ServiceName = "Folders";


        [ActionName("FolderRenameHandler")]
        [HttpPost]
        public ActionResult RenameFolder(string sid, FolderRenameResource folderRenameResource)
        {
            var accessor = new FolderAccessor(sid);
            // Runs before the OK status is set, so a missing source folder surfaces as the
            // accessor's not-found exception instead.
            var folder = accessor.RenameFolder(folderRenameResource);
            RESTResponse.IndicateOk();
            return ControllerHelper.GetReturnData(folder);
        }

        [ActionName("FolderRenameHandler_Batch")]
        [HttpPost]
        public FolderResource RenameFolder(WebReports.Api.Api api, FolderRenameResource folderRenameResource)
        {
            var accessor = new FolderAccessor(api);
            var folder = accessor.RenameFolder(folderRenameResource);
            RESTResponse.IndicateOk();
            return folder;
        }

        // RESTful support methods (start)

        [ActionName("FolderHandler")]
        [HttpPost]
        public ActionResult CreateFolder(string sid, string pathFromRoot)
        {
			var foldersV2Accessor = new FolderAccessor(sid);
            // The path is forwarded unchanged; AddFolder splits it on slashes and sets the
            // created, OK or conflict status itself.
            return ControllerHelper.GetReturnData(foldersV2Accessor.AddFolder(pathFromRoot));
        }

        [ActionName("FolderHandler_Batch")]
        [HttpPost]
        public FolderResource CreateFolder(WebReports.Api.Api api, string pathFromRoot)
        {
			var foldersV2Accessor = new FolderAccessor(api);
            return foldersV2Accessor.AddFolder(pathFromRoot);
        }

        [ActionName("FolderHandler")]
        [HttpGet]
        public ActionResult GetFolder(string sid, string pathFromRoot)
        {
            var foldersV2Accessor = new FolderAccessor(sid);
            return ControllerHelper.GetReturnData(foldersV2Accessor.ExistFolder(pathFromRoot));
        }

        [ActionName("FolderHandler_Batch")]
        [HttpGet]
        public FolderResource GetFolder(WebReports.Api.Api api, string pathFromRoot)
        {
            var foldersV2Accessor = new FolderAccessor(api);
            return foldersV2Accessor.ExistFolder(pathFromRoot);
        }

        [ActionName("FolderHandler")]
        [HttpDelete]
        public ActionResult DeleteFolder(string sid, string pathFromRoot)
        {
            var foldersV2Accessor = new FolderAccessor(sid);
            foldersV2Accessor.DeleteFolder(pathFromRoot);
            // The response is the no-content result itself; the batch form below sets the same
            // status but returns null.
            return RESTResponse.IndicateNoContent();
        }

        [ActionName("FolderHandler_Batch")]
        [HttpDelete]
        public ActionResult DeleteFolder(WebReports.Api.Api api, string pathFromRoot)
        {
            var foldersV2Accessor = new FolderAccessor(api);
            foldersV2Accessor.DeleteFolder(pathFromRoot);
            RESTResponse.IndicateNoContent();
            return null;
        }

        // RESTful support methods (end)
    }
}
