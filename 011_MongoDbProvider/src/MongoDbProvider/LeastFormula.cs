using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Represents the LEAST operator: returns the smallest of the list of numbers.
  /// The LEAST operator accepts a variable number of numeric inputs and returns
  /// the number with the smallest numeric value.
  /// </summary>
  internal sealed class LeastFormula : FunctionFormula {

    /// <summary>
    /// The function name passed to the base is "LEAST"; it names the function in the
    /// not-supported error, while the function itself is resolved from the column.
    /// </summary>
    public LeastFormula(EvdeFen.Sql.SqlFormulaColumn column, ItemList<IFormula> children)
      : base(column, "LEAST", children) {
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
        int size = this.GetArgumentCount();
        for (int c = 0x0; c < size; c++) {
          ResultDataType dataType = this.GetArgument(c).GetResultDataType(context);
          // The type is chosen the same way as in GreatestFormula. With no arguments, this throws.
          if ((this.resultType == null) || (TypeCompatibility.AreCompatible(this.resultType.DataType, dataType.DataType))) {
            this.resultType = dataType;
          }
        }
        if (this.resultType == null) {
          throw MessageFormatter.n("Formula", "Invalid LEAST expression.", new object[0]);
        }
      }

      return this.resultType;
    }
  }
}
