using System;
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Represents a column reference in context of a query.
  /// </summary>
  internal class ColumnFormula : FormulaBase {

    /// <summary>
    /// Create a new ColumnFormula based on a SqlColumn reference.
    /// <param name="column">The SqlColumn this formula represents</param>
    /// </summary>
    public ColumnFormula(EvdeFen.Sql.SqlColumn column) {
      // -1 means the index has not been resolved yet. It is resolved on the first Evaluate.
      this.column = column;
      this.columnIndex = -1;
    }

    /// <summary>
    /// Get value of the column, based on its referenced
    /// metadata column index. If the metadata column index
    /// has not been resolved, the ResolveColumnIndex
    /// function will do so.
    /// </summary>
    /// <param name="context">The formula evaluation context</param>
    /// <param name="result">The current ResultSet</param>
    public override object Evaluate(FormulaEvaluationContext context, IResultSet result) {
      // The index is resolved only once. After that, the first result set's column order is
      // assumed for every later result.
      return result.GetValue(this.ResolveColumnIndex(result.GetMetadata()));
    }

    /// <summary>
    /// Gets the ResultDataType of the object as it is retrieved from a query/result set.
    /// </summary>
    /// <param name="context">The formula evaluation context</param>
    public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
      if (this.resultType == null) {
        ColumnInfo info = context.GetMetadata(this.column);
        if (info == null) {
          // The message uses the column name when an alias exists, and the alias otherwise. This
          // is the reverse of the message in ResolveColumnIndex.
          throw MessageFormatter.n("", "The column '{0}' was not found.", new Object[] { (this.column.HasAlias() ? this.column.GetColumnName() : this.column.GetAlias()) });
        }

        this.resultType = new ResultDataType(info.GetDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale());
      }

      return resultType;
    }

    /// <summary>
    /// Returns the lower case name of the supporting column
    /// </summary>
    public string GetLowerColumnName() {
      if (lowerName == null) {
        lowerName = column.GetColumnName().ToLower();
      }

      return lowerName;
    }

    /// <summary>
    /// Gets the metadata column index that this formula represents.
    /// </summary>
    private int ResolveColumnIndex(ColumnInfo[] metadata) {
      if (columnIndex == -1) {
        if (metadata != null) {
          SqlTable table = column.GetTable();
          string alias = column.GetAlias();

          // iterate over metadata and attempt to match
          // the column alias
          for (int x = 0x0; x < metadata.Length; x++) {
            ColumnInfo info = metadata[x];

            // if the user specified a column name, ensure
            // that we are pulling from the correct table
            // by comparing aliases of the tables
            if (table != null) {
              string tableAlias = table.GetAlias();
              // A table alias is compared only when both sides have one. A missing alias on either
              // side never filters a column out.
              if (tableAlias != null && info.GetTableAlias() != null && !StringUtil.eq(tableAlias, info.GetTableAlias())) {
                continue;
              }
            }

            // Columns are matched by alias only. The first match wins.
            if (StringUtil.eq(alias, info.GetColumnAlias())) {
              this.columnIndex = x;
              break;
            }
          }
        }

        // A column that is not found, or metadata that is null, throws. The index stays -1, so the
        // next call tries again.
        if (this.columnIndex == -1) {
          throw MessageFormatter.n("Formula", "Unable to find the '{0}' column in the ResultSet.", new Object[] { (this.column.HasAlias() ? this.column.GetAlias() : this.column.GetColumnName()) });
        }
      }
      return this.columnIndex;
    }

    private readonly EvdeFen.Sql.SqlColumn column;
    private int columnIndex;
    private ResultDataType resultType;
    private string lowerName;
  }

}
