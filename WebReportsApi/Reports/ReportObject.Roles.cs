using System;
using System.Linq;
using WebReports.Api.Execute;

namespace WebReports.Api.Reports
{
    // What the active role lets be done with a stored report: its folders and data objects.
    public partial class ReportObject
    {
        /// <summary>The active role may see the report: its folder is one of the role's, and the data objects an advanced report reads are.</summary>
        bool IsRoleAllowed
        {
            get
            {
                var roles = pageInfo == null || pageInfo.SetupData == null ? null : pageInfo.SetupData.Roles;
                if (roles == null || !roles.IsActiveRole)
                {
                    return true;
                }
                var security = roles.ActiveRole.Security;
                if (!string.IsNullOrEmpty(Name) && !security.Folders.GetFolderAttributes(FolderName).Visible)
                {
                    return false;
                }
                var report = this as Report;
                if (report == null)
                {
                    return true;
                }
                var entities = pageInfo.SetupData.Entities;
                return ReportQuery.GetReportFields(report).Where(f => f.IndexOf('.') > 0).Select(f => entities.GetEntity(f.Substring(0, f.IndexOf('.')), true))
                    .All(e => e == null || security.DataObjects.IsAllowed(e.Id) || security.DataObjects.IsAllowed(e.Name));
            }
        }

        /// <summary>The active role keeps the report's folder read-only.</summary>
        bool IsRoleReadOnly
        {
            get
            {
                var roles = pageInfo == null || pageInfo.SetupData == null ? null : pageInfo.SetupData.Roles;
                return roles != null && roles.IsActiveRole && roles.ActiveRole.Security.Folders.GetFolderAttributes(FolderName).ReadOnly;
            }
        }
    }
}
