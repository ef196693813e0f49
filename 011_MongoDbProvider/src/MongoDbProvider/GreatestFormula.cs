using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Represents the GREATEST operator: returns the largest of the list of numbers.
  /// The GREATEST operator accepts a variable number of numeric inputs and returns
  /// the number with the largest numeric value.
  /// </summary>
  internal sealed class GreatestFormula : FunctionFormula {

    public GreatestFormula(EvdeFen.Sql.SqlFormulaColumn column, ItemList<IFormula> children)
      : base(column, "GREATEST", children) {
    }

    public override object Evaluate(FormulaEvaluationContext context, IResultSet result) {
      object o = base.Evaluate(context, result);
      if (o == null) {
        return null;
      }

      // The base result is converted to the common argument type, which is computed once.
      ResultDataType rdt = GetResultDataType(context);
      return context.GetConverter().GetValueAsObject(o, rdt.DataType, rdt.Scale, null);
    }

    private ResultDataType resultType;
    public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
      if (this.resultType == null) {
        int size = this.GetArgumentCount();
        for (int c = 0x0; c < size; c++) {
          ResultDataType dataType = this.GetArgument(c).GetResultDataType(context);
          // A later argument replaces the chosen type only when the two are compatible. With
          // arguments of types A, B and C, the last compatible one wins. No arguments means an
          // invalid expression.
          if ((resultType == null) || (TypeCompatibility.AreCompatible(resultType.DataType, dataType.DataType))) {
            this.resultType = dataType;
          }
        }
        if (resultType == null) {
          throw MessageFormatter.n("Formula", "Invalid GREATEST expression.", new object[0]);
        }
      }

      return this.resultType;
    }
  }
}
