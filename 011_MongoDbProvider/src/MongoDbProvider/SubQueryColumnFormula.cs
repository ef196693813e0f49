using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Represents a column in the context of a subquery.
  /// </summary>
  internal sealed class SubQueryColumnFormula : ColumnFormula {
    /// <summary>
    /// Create a new SubQueryColumnFormula based on a subquery column.
    /// </summary>
    /// <param name="subQueryColumn">The subquery column</param>
    public SubQueryColumnFormula(EvdeFen.Sql.SqlSubQueryColumn subQueryColumn)
      : base(subQueryColumn) {
    }
  }
}
