/*
 * NEGATE evaluates through its base FunctionFormula and reports its first argument's result type,
 * looked up once and cached. At least one argument must be present.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Represents the NEGATE operator
  /// </summary>
  internal sealed class NegateFormula : FunctionFormula {

    private ResultDataType resultType;

    public NegateFormula(EvdeFen.Sql.SqlFormulaColumn column, ItemList<IFormula> children)
      : base(column, "NEGATE", children) {
    }

    public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
      if (this.resultType == null) {
        this.resultType = this.GetArgument(0x0).GetResultDataType(context);
      }

      return resultType;
    }
  }
}
