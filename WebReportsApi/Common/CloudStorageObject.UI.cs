using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WebReports.Api.Common
{
    /// <summary>
    /// A storage folder that holds named files (keys): configurations, reports, temp files. Here the path is a
    /// folder of this machine.
    /// </summary>
    public partial class CloudStorageObject
    {
        private readonly string folder;

        private CloudStorageObject(string folder)
        {
            this.folder = folder;
        }

        /// <summary>The storage at path, in its subFolder (created when create is set).</summary>
        public static CloudStorageObject GetObject(PageInfo pageInfo, string path, string subFolder, bool create)
        {
            string folder = Path.Combine(path, subFolder ?? "");
            if (create)
                Directory.CreateDirectory(folder);
            return new CloudStorageObject(folder);
        }

        /// <summary>The names of the files the storage holds.</summary>
        public IEnumerable<string> GetAllKeys()
        {
            return Directory.Exists(folder) ? Directory.GetFiles(folder).Select(Path.GetFileName) : Enumerable.Empty<string>();
        }
    }
}
