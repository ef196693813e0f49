using System.IO;
using WebReports.Api.Common;

namespace WebReports.Api.CloudStorage
{
    public partial class CloudStorageBase
    {
        /// <summary>Stores a temp file (a full path, or a name in the temp folder) in the cloud service General.TempCloudService names; none named: the file stays local.</summary>
        public static void StoreTempFile(PageInfo pageInfo, string fileName, CloudStoragePathType pathType)
        {
            if (string.IsNullOrEmpty(pageInfo.SetupData.General.TempCloudService))
                return;
            var blob = GetTempBlob(pageInfo, fileName);
            blob.Container.CreateIfNotExists();
            blob.UploadFromFile(Path.IsPathRooted(fileName) ? fileName : Path.Combine(pageInfo.SetupData.TempPath, fileName));
        }

        public static void RetrieveTempFile(PageInfo pageInfo, string fullFilepath)
        {
            RetrieveTempFile(pageInfo, fullFilepath, CloudStoragePathType.Temp, false);
        }
    }
}
