using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Reports;
using WebReports.Api.Roles;

namespace WebReports.Api.Execute
{
    // The active role's security in a run: only its data objects, and of each only the rows its row filters let through.
    public partial class ReportQuery
    {
        private RoleCollection roles;

        /// <summary>
        /// Refuses a data object the active role does not list (a parameter dropdown's own statement is no setup object);
        /// the role's row filters then apply to the query's sources.
        /// </summary>
        private void ApplyRole(RoleCollection roles, IEnumerable<Entity> used)
        {
            this.roles = roles;
            if (roles == null || !roles.IsActiveRole)
            {
                return;
            }
            var objects = roles.ActiveRole.Security.DataObjects;
            foreach (var e in used)
            {
                if (e.Id != Common.Parameter.ParamEntityName && !objects.IsAllowed(e.Id) && !objects.IsAllowed(e.Name))
                {
                    throw new Exception("The active role may not use data object " + e.Name + ".");
                }
            }
        }

        /// <summary>The source of a data object (table or statement) narrowed to the rows of the active role's row filters of it.</summary>
        private string RoleRows(Entity e, string source)
        {
            if (roles == null || !roles.IsActiveRole)
            {
                return source;
            }
            var filters = roles.ActiveRole.Security.DataObjectRows
                .Where(r => !string.IsNullOrWhiteSpace(r.FilterString) && (Eq(r.ObjectName, e.Id) || Eq(r.ObjectName, e.Name)))
                .Select(r => "(" + BindSqlParameters(r.FilterString) + ")").ToList();
            if (filters.Count == 0)
            {
                return source;
            }
            return "(SELECT * FROM " + source + " " + open + e.Name + close + " WHERE " + string.Join(" AND ", filters) + ")";
        }
    }
}
