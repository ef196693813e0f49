using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Azure.Storage;
using Microsoft.Azure.Storage.Blob;
using WebReports.Api.Common;

namespace WebReports.Api.CloudStorage
{
    /// <summary>
    /// Temp files kept in the cloud store that General.TempCloudService names, so that the servers sharing it find each
    /// other's files. An Azure storage connection string (its BlobEndpoint may name any blob service) keeps them, by file
    /// name, as blobs of the container "temp", whatever their path type; Amazon S3 has no client in this build.
    /// </summary>
    public partial class CloudStorageBase
    {
        public const string TempContainer = "temp";

        /// <summary>The kind of store a connection string names: none, an Azure storage account, else Amazon S3.</summary>
        public static wrCloudServiceType GetServiceType(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
                return wrCloudServiceType.Local;
            bool azure = Regex.IsMatch(connectionString, @"(^|;)\s*(AccountName|BlobEndpoint|UseDevelopmentStorage|DefaultEndpointsProtocol)\s*=", RegexOptions.IgnoreCase);
            return azure ? wrCloudServiceType.Azure : wrCloudServiceType.AmazonS3;
        }

        /// <summary>A container of the store the connection string names (not created here).</summary>
        public static CloudBlobContainer GetContainer(string connectionString, string name)
        {
            if (GetServiceType(connectionString) != wrCloudServiceType.Azure)
                throw new WrUserMessage("No Amazon S3 client in this build: temp files on Amazon S3 are not available");
            CloudStorageAccount account;
            if (!CloudStorageAccount.TryParse(connectionString, out account))
                throw new WrUserMessage("Not a valid Azure storage connection string");
            return account.CreateCloudBlobClient().GetContainerReference(name);
        }

        /// <summary>The blob of a temp file (a full path, or a name in the temp folder).</summary>
        static CloudBlockBlob GetTempBlob(PageInfo pageInfo, string fileName)
        {
            return GetContainer(pageInfo.SetupData.General.TempCloudService, TempContainer).GetBlockBlobReference(Path.GetFileName(fileName));
        }
    }
}
