/*
 * Evaluates ISNULL through the base FunctionFormula and converts any non-null result to the first
 * argument's type and scale.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Represents the ISNULL operator/function.
  /// </summary>
  internal sealed class IsNullFormula : FunctionFormula {

    public IsNullFormula(EvdeFen.Sql.SqlFormulaColumn column, ItemList<IFormula> children)
      : base(column, "ISNULL", children) {
    }

    public override object Evaluate(FormulaEvaluationContext context, IResultSet result) {
      object o = base.Evaluate(context, result);
      if (o == null) {
        return null;
      }

      ResultDataType rdt = GetResultDataType(context);
      return context.GetConverter().GetValueAsObject(o, rdt.DataType, rdt.Scale, null);
    }

    private ResultDataType resultType;
    public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
      if (this.resultType == null) {
        // The first argument must exist. Its type is used for the whole formula, e.g.
        // ISNULL(price, 0) takes price's type rather than the constant's.
        this.resultType = GetArgument(0x0).GetResultDataType(context);
      }

      return resultType;
    }
  }
}
