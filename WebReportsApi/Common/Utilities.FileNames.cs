using System;
using System.IO;

namespace WebReports.Api.Common
{
    public static partial class Utilities
    {
        /// <summary>A new file name in folder: baseName, a unique part, then extension (given with or without its dot).</summary>
        public static string GetTempFn(string folder, string baseName, string extension)
        {
            Directory.CreateDirectory(folder);
            var name = Path.GetFileName(baseName ?? "") + "_" + GetGuid() + (extension.StartsWith(".") ? "" : ".") + extension;
            return Path.Combine(folder, name);
        }

        /// <summary>
        /// The URL the image handler (WrImageResource.axd) serves a file of the temp folder under; with a cloud temp store
        /// (General.TempCloudService) named in it too, so that the handler fetches a file that is not here.
        /// </summary>
        public static string GetFullImageSrc(PageInfo pageInfo, string fileName)
        {
            string cloud = pageInfo.SetupData.General.TempCloudService;
            string src = "WrImageResource.axd?t=" + SymmetricCryptography.EncryptData(pageInfo.SetupData.TempPath) + "&f=" + SymmetricCryptography.EncryptData(fileName);
            return string.IsNullOrEmpty(cloud) ? src : src + "&c=" + SymmetricCryptography.EncryptData(cloud);
        }
    }
}
