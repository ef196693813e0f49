using System;
using System.IO;
using System.Net;
using WebReports.Api.Common;

namespace WebReports.Api.CloudStorage
{
    public enum CloudStoragePathType
    {
        Temp
    }

    public partial class CloudStorageBase
    {
        /// <summary>
        /// Fetches a temp file that another server stored: General.TempCloudService names the
        /// shared store (an http(s) address or a folder) that holds it under its file name.
        /// </summary>
        public static void RetrieveTempFile(PageInfo pageInfo, string fullFilepath, CloudStoragePathType pathType, bool encrypted)
        {
            string service = pageInfo.SetupData.General.TempCloudService.TrimEnd('/', '\\');
            string fileName = Path.GetFileName(fullFilepath);
            if (service.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(service + "/" + Uri.EscapeDataString(fileName), fullFilepath);
                }
            }
            else
            {
                File.Copy(Path.Combine(service, fileName), fullFilepath);
            }
        }
    }
}
