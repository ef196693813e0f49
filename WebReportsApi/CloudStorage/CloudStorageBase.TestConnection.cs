using System;
using System.IO;
using Microsoft.Azure.Storage;
using WebReports.Api.Common;

namespace WebReports.Api.CloudStorage
{
    public partial class CloudStorageBase
    {
        /// <summary>
        /// Checks the temp storage: the cloud service General.TempCloudService names must take, keep and delete a blob
        /// (else a message says why); without one, the local temp folder must take a file.
        /// </summary>
        public static void TestTempStorageConnection(PageInfo pageInfo)
        {
            if (!string.IsNullOrWhiteSpace(pageInfo.SetupData.General.TempCloudService))
            {
                var blob = GetTempBlob(pageInfo, Guid.NewGuid().ToString("N") + ".tmp");
                try
                {
                    blob.Container.CreateIfNotExists();
                    blob.UploadText("");
                    blob.Delete();
                }
                catch (StorageException e)
                {
                    throw new WrUserMessage(e.Message);
                }
                return;
            }
            string file = Path.Combine(pageInfo.SetupData.TempPath, Guid.NewGuid().ToString("N") + ".tmp");
            File.WriteAllText(file, "");
            File.Delete(file);
        }
    }
}
