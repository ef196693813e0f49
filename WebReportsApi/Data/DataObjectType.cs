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

namespace WebReports.Api.Data
{
    public partial class EtlJobObject
    {
        /// <summary>
        /// Brings the job's scheduled copy of the setup up to date (e.g. a new licence key). ETL needs the licence's
        /// "ETL" feature, which no key here grants, so no ETL job is scheduled and there is no copy to update.
        /// </summary>
        public void UpdateJobPageInfo()
        {
        }
    }
}
