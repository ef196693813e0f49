using System;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Data
{
    // The filter dialogs' share of a data object: its SQL-only mode (the dropdown's statements are thrown, not run).
    public partial class DataObjectBase
    {
        /// <summary>GetDropdownData throws the statements it would run (WrAllSqlStatementsGeneratedException) instead of running them.</summary>
        public bool IsSqlGenerationOnly { get; set; }

    }

    /// <summary>Carries the SQL statements a data object in SQL-only mode generated.</summary>
    public partial class WrAllSqlStatementsGeneratedException : Exception
    {
        public WrAllSqlStatementsGeneratedException(string[] sqlStatements) : base("SQL statements generated.") { SqlStatements = sqlStatements; }
        public string[] SqlStatements { get; set; }
    }
}
