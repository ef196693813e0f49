using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    public enum wrFieldPanelItemType { Text = 0, Formula = 1, Image = 2 }

    /// <summary>An item the admin adds to the designers' field panel: a text, a formula or an image (kept embedded).</summary>
    public partial class FieldPanelItem
    {
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public wrFieldPanelItemType Type { get; set; }
        public string Value { get; set; }
    }

    public partial class FieldPanelItemCollection : List<FieldPanelItem>
    {
        public FieldPanelItem GetFieldPanelItem(string id)
        {
            return Find(i => string.Equals(i.Id, id, StringComparison.OrdinalIgnoreCase));
        }
    }

    public partial class SetupData
    {
        public FieldPanelItemCollection FieldPanelItems { get; set; } = new FieldPanelItemCollection();
    }

    /// <summary>Images kept in the setup as text: "data:image/&lt;ext&gt;;base64,..." and back to a file to show.</summary>
    public static partial class Base64Encoding
    {
        /// <summary>The image file as embedded text; empty when there is no file.</summary>
        public static string CreateEmbeddedImage(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return "";
            return "data:image/" + Path.GetExtension(fileName).TrimStart('.').ToLowerInvariant() + ";base64," + Convert.ToBase64String(File.ReadAllBytes(fileName));
        }

        /// <summary>Writes an embedded image to a new file in the temp folder and returns its path.</summary>
        public static string CreateHtmlFileImage(PageInfo pageInfo, string embedded)
        {
            int comma = (embedded ?? "").IndexOf(',');
            string ext = comma < 0 ? "png" : embedded.Substring(11, embedded.IndexOf(';') - 11);
            string fn = Path.Combine(pageInfo.SetupData.TempPath, Guid.NewGuid().ToString("N") + "." + ext);
            Directory.CreateDirectory(pageInfo.SetupData.TempPath);
            File.WriteAllBytes(fn, comma < 0 ? new byte[0] : Convert.FromBase64String(embedded.Substring(comma + 1)));
            return fn;
        }
    }

    public static partial class Utilities
    {
        /// <summary>The image resource URL of a file: its folder and name encrypted ("t", "f"), as WrImageResource.axd reads them.</summary>
        public static string GetImageSrc(PageInfo pageInfo, string path)
        {
            return "WrImageResource.axd?t=" + SymmetricCryptography.EncryptData(Path.GetDirectoryName(path) + Path.DirectorySeparatorChar)
                + "&f=" + SymmetricCryptography.EncryptData(Path.GetFileName(path));
        }
    }
}
