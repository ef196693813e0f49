/*
 * Works out the result type of AVG from the type its base FunctionFormula reports, and caches it
 * after the first call.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Represents the AVG aggregate function
  /// </summary>
  internal sealed class AverageFormula : FunctionFormula {
    public AverageFormula(EvdeFen.Sql.SqlFormulaColumn column, ItemList<IFormula> children)
      : base(column, "AVG", children) {
    }

    private ResultDataType resultType;
    public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
      if (this.resultType == null) {
        ResultDataType rdt = base.GetResultDataType(context);
        int dataType = -1;

        // Type codes 5, 6, 7 and 17 keep the base type unchanged. Any other code, e.g. 4, is
        // replaced by code 8, with its three size values taken from ColumnTypeInfo.M.
        switch (rdt.DataType) {
          case 5:
          case 6:
          case 7:
          case 17:
          break;
          default:
            dataType = 8;
            break;
        }

        if (dataType == -1) {
          this.resultType = rdt;
        } else {
          int[] size = ColumnTypeInfo.M(context.GetConnection(), dataType, null, null, null, false);
          this.resultType = new ResultDataType(dataType, size[0x0], size[0x1], size[0x2]);
        }
      }

      return this.resultType;
    }
  }
}
