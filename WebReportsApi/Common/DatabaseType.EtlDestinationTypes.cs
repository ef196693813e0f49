using System.Linq;

namespace WebReports.Api.Common.Constants
{
    public static partial class DatabaseType
    {
        static readonly string[] etlDestinationTypes = { "mssql", "mysql", "oracle", "postgres" };

        /// <summary>True for the database sources an ETL job can load data into.</summary>
        public static bool IsValidEtlDestinationType(string dbType)
        {
            return dbType != null && etlDestinationTypes.Contains(dbType.ToLowerInvariant());
        }
    }
}
