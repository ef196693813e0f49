using System.Data;
using System.Data.Common;

namespace System.Data.CData.Snowflake {
  /// <summary>
  /// Provides data for the RowUpdated event. This class cannot be inherited.
  /// </summary>
  sealed class TemplateRowUpdatedEventArgs : RowUpdatedEventArgs {
    /// <summary>
    /// Adds nothing to the base constructor.
    /// </summary>
    public TemplateRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping) {
    }
  }
}
