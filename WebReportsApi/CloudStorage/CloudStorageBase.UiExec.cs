using System;
using WebReports.Api.Common;

namespace WebReports.Api.CloudStorage
{
    public partial class CloudStorageBase
    {
        /// <summary>Stores a temp file in the cloud service General.TempCloudService names; none named: the file stays local.</summary>
        public static void StoreTempFile(PageInfo pageInfo, string fileName, CloudStoragePathType pathType)
        {
            if (!string.IsNullOrEmpty(pageInfo.SetupData.General.TempCloudService))
                throw new NotSupportedException("No cloud storage client in this build for " + pageInfo.SetupData.General.TempCloudServiceType + ": " + fileName);
        }

        public static void RetrieveTempFile(PageInfo pageInfo, string fullFilepath)
        {
            RetrieveTempFile(pageInfo, fullFilepath, CloudStoragePathType.Temp, false);
        }
    }
}
