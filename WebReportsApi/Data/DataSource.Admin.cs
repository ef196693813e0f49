using System;

namespace WebReports.Api.Data
{
    public static partial class DataObjectType
    {
        /// <summary>True for the object types that are a statement rather than a named database object.</summary>
        public static bool IsStmtType(string objectType)
        {
            return string.Equals(objectType, "sql", StringComparison.OrdinalIgnoreCase);
        }
    }
}
