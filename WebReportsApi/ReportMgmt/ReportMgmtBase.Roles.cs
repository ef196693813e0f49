using System;
using System.Linq;
using System.Xml.Linq;
using WebReports.Api.Roles;

namespace WebReports.Api.ReportMgmt
{
    // The report list as the active role sees it.
    public partial class ReportMgmtBase
    {
        /// <summary>
        /// The list with only the folders (and their reports) the active role may see, each flagged read-only where
        /// the role's folder is; a folder that only leads to one of the role's folders is listed read-only without
        /// its reports. Without an active role the list stays as it is.
        /// </summary>
        XElement ForActiveRole(XElement list)
        {
            if (pageInfo == null || pageInfo.SetupData == null || !pageInfo.SetupData.Roles.IsActiveRole)
            {
                return list;
            }
            ForRoleFolders(list, "", pageInfo.SetupData.Roles.ActiveRole.Security.Folders);
            return list;
        }

        static void ForRoleFolders(XElement parent, string path, FolderCollection folders)
        {
            foreach (XElement e in parent.Elements("entity").ToList())
            {
                bool leaf = (string)e.Element("leaf_flag") == "true";
                string name = path.Length == 0 ? (string)e.Element("name") : path + "\\" + (string)e.Element("name");
                FolderAttributes attributes = folders.GetFolderAttributes(leaf ? path : name);
                bool leads = !leaf && folders.Any(f => FolderCollection.Normal(f.Name).StartsWith(name + "\\", StringComparison.OrdinalIgnoreCase));
                if (!attributes.Visible && !leads)
                {
                    e.Remove();
                    continue;
                }
                if (attributes.ReadOnly || !attributes.Visible)
                {
                    e.SetElementValue("readonly_flag", "true");
                }
                if (!leaf)
                {
                    ForRoleFolders(e, name, folders);
                }
            }
        }
    }
}
