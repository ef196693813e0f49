using System.Data;
using System.Data.Common;

namespace System.Data.CData.Snowflake {
  /// <summary>
  /// Provides data for the RowUpdating event. This class cannot be inherited.
  /// </summary>
  sealed class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs {
    /// <summary>
    /// Adds nothing to the base constructor.
    /// </summary>
    public TemplateRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping) {
    }
  }
}
