using System;
using WebReports.Api;
using WebReports.Api.Reports;
using wrApi = WebReports.Api.Api;

namespace WebServiceApi
{
    /// <summary>
    /// Folder Object wrapper for WebService API
    /// </summary>
    public class WsFolder
    {
        #region Folder methods

        // Add folder
        public static bool Add(string apiId, string parentName, string name)
        {
            // Folder calls pass straight to ReportManagement. Any failure is routed through
            // WsApi.ThrowException rather than returned as false.
            try
            {
                // get the Api object
                wrApi api = WsApi.GetApiObject(apiId);

                // add folder
                api.ReportManagement.AddFolder(parentName, name);
                return true;

            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        // Rename folder
        public static bool Rename(string apiId, string oldName, string newName)
        {
            try
            {
                // get the Api object
                wrApi api = WsApi.GetApiObject(apiId);

                // rename folder
                api.ReportManagement.RenameFolder(oldName, newName);
                return true;

            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        // Delete Folder
        public static bool Delete(string apiId, string folderName)
        {
            try
            {
                // get the Api object
                wrApi api = WsApi.GetApiObject(apiId);

                // delete folder
                api.ReportManagement.DeleteFolder(folderName);
                return true;

            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        // Folder Exists
        public static bool Exist(string apiId, string folderName)
        {
            // When the lookup fails, the error is raised through WsApi.ThrowException rather than
            // returned as "does not exist".
            try
            {
                // get the Api object
                wrApi api = WsApi.GetApiObject(apiId);

                // check whether the folder exists
                return api.ReportManagement.ExistFolder(folderName);

            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        #endregion
    }
}
