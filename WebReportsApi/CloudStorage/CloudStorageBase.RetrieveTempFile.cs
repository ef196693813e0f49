using System.IO;
using WebReports.Api.Common;

namespace WebReports.Api.CloudStorage
{
    public enum CloudStoragePathType
    {
        Temp, TempEncrypted, Temporary, Application
    }

    public partial class CloudStorageBase
    {
        /// <summary>
        /// Fetches a temp file that is not here (another server stored it) from the cloud service General.TempCloudService
        /// names, as it was stored; with no service named, or the file here, there is nothing to fetch.
        /// </summary>
        public static void RetrieveTempFile(PageInfo pageInfo, string fullFilepath, CloudStoragePathType pathType, bool encrypted)
        {
            if (string.IsNullOrEmpty(pageInfo.SetupData.General.TempCloudService) || File.Exists(fullFilepath))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(fullFilepath));
            GetTempBlob(pageInfo, fullFilepath).DownloadToFile(fullFilepath, FileMode.CreateNew);
        }
    }
}
