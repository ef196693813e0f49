using System;
using System.Linq;

namespace WebReports.Api.Common.Constants
{
    public static partial class DatabaseType
    {
        static readonly string[] filterObjectTypes = { "mssql", "mysql", "oracle", "postgres", "db2", "informix", "odbc", "sqlite" };

        /// <summary>True for the database sources whose objects can feed a dropdown (filter) list.</summary>
        public static bool IsValidFilterObject(string dbType)
        {
            return dbType != null && (filterObjectTypes.Contains(dbType.ToLowerInvariant()) || dbType.StartsWith("cdata[", StringComparison.OrdinalIgnoreCase));
        }
    }
}
