/*
 * Works out the result type of SUM from the type its base FunctionFormula reports, and caches the
 * answer after the first call.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Represents the SUM aggregate function
  /// </summary>
  internal sealed class SumFormula : FunctionFormula {
    public SumFormula(EvdeFen.Sql.SqlFormulaColumn column, ItemList<IFormula> children)
      : base(column, "SUM", children) {
    }

    private ResultDataType resultType;
    public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
      if (this.resultType == null) {
        ResultDataType rdt = base.GetResultDataType(context);
        int dataType = -1;

        // Type code 2 widens to 11, and codes 10 and 11 widen to 12, each with sizes from
        // ColumnTypeInfo.M. Any other code, e.g. 5, keeps the base type as reported.
        switch (rdt.DataType) {
          case 2:
            dataType = 11;
            break;
          case 10:
          case 11:
            dataType = 12;
            break;
        }

        if (dataType == -1) {
          this.resultType = rdt;
        } else {
          int[] size = ColumnTypeInfo.M(context.GetConnection(), dataType, null, null, null, false);
          this.resultType = new ResultDataType(dataType, size[0x0], size[0x1], size[0x2]);
        }
      }

      return resultType;
    }
  }
}
