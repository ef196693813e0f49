/*
 * Computes ROW_NUMBER from the row count of a ColumnEvaluationContext and ignores its arguments.
 * Any other context type fails the cast, and the formula reports itself as never constant.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  internal sealed class RowNumberFormula : FunctionFormula {

    /// <summary>
    /// Creates a new ROW_NUMBER Function
    /// </summary>
    public RowNumberFormula(EvdeFen.Sql.SqlFormulaColumn column, ItemList<IFormula> children)
      : base(column, "_ROW_NUMBER_", children) {
    }

    public override object Evaluate(FormulaEvaluationContext context, IResultSet result) {
      ColumnEvaluationContext evaluationContext = (ColumnEvaluationContext) context;
      object rowNumber = evaluationContext.GetRowCount();
      
      return rowNumber;
    }

    public override bool ResultIsConstant() {
      return false;
    }
  }
}
