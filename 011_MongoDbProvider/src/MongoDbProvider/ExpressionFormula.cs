/*
 * Decides the result type of an EXPR formula from its argument count and, when there are three
 * arguments, from the operator name held in the first one. The type is computed once and cached.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Represents the EXPR operator, which defers to its children
  /// for appropriate evaluations.
  /// </summary>
  internal sealed class ExpressionFormula : FunctionFormula {
    public ExpressionFormula(EvdeFen.Sql.SqlFormulaColumn column, ItemList<IFormula> children)
      : base(column, "EXPR", children) {
    }

    private ResultDataType resultType;
    public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
      if (this.resultType == null) {
        int dataType = -99;
        int count = this.GetArgumentCount();
        if (count == 0x3) {
          // The operator name is evaluated with no result set, so the first argument must produce
          // its value without a row.
          object operatorName = GetArgument(0x0).Evaluate(context, null);
          EvdeFen.Sql.SqlOperationType operation = ExpressionFunction.ToOperationType((string) operatorName);
          if (operation == EvdeFen.Sql.SqlOperationType.CONCAT) {
            dataType = 16;
          } else if (EvdeFen.Sql.SqlOperationType.PLUS == ExpressionFunction.ToOperationType((string) operatorName)) {
            // For PLUS, type code 16 on either operand wins. For example, operands of codes 16 and
            // 4 give 16, while 4 and 4 give 8.
            if (GetArgument(0x1).GetResultDataType(context).DataType == 16) {
              dataType = 16;
            } else if (GetArgument(0x2).GetResultDataType(context).DataType == 16) {
              dataType = 16;
            } else {
              dataType = 8;
            }
          } else {
            dataType = 8;
          }
        } else if (count == 0x1) {
          // A single argument passes its type through. Any count other than one or three leaves
          // code -99 for ColumnTypeInfo.M.
          dataType = GetArgument(0x0).GetResultDataType(context).DataType;
        }
        int[] size = ColumnTypeInfo.M(context.GetConnection(), dataType, null, null, null, false);
        this.resultType = new ResultDataType(dataType, size[0x0], size[0x1], size[0x2]);
      }

      return this.resultType;
    }
  }
}
