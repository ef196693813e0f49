using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Azure.Storage.Blob;
using WebReports.Api.CloudStorage;

namespace WebReports.Api.Common
{
    /// <summary>
    /// A storage folder that holds named files (keys): configurations, reports, temp files. The path is a folder of this
    /// machine, or an Azure storage connection string, whose container named as the sub-folder (in lower case) holds them.
    /// </summary>
    public partial class CloudStorageObject
    {
        private readonly string folder;
        private readonly CloudBlobContainer container;

        private CloudStorageObject(string folder, CloudBlobContainer container)
        {
            this.folder = folder;
            this.container = container;
        }

        /// <summary>The storage at path, in its subFolder (created when create is set).</summary>
        public static CloudStorageObject GetObject(PageInfo pageInfo, string path, string subFolder, bool create)
        {
            if (CloudStorageBase.GetServiceType(path) == wrCloudServiceType.Azure)
            {
                CloudBlobContainer container = CloudStorageBase.GetContainer(path, (subFolder ?? "").ToLowerInvariant());
                if (create)
                    container.CreateIfNotExists();
                return new CloudStorageObject(null, container);
            }
            string folder = Path.Combine(path, subFolder ?? "");
            if (create)
                Directory.CreateDirectory(folder);
            return new CloudStorageObject(folder, null);
        }

        /// <summary>The names of the files the storage holds.</summary>
        public IEnumerable<string> GetAllKeys()
        {
            if (container != null)
                return container.Exists() ? container.ListBlobs(null, true).OfType<CloudBlob>().Select(b => b.Name) : Enumerable.Empty<string>();
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName) : Enumerable.Empty<string>();
        }
    }
}
