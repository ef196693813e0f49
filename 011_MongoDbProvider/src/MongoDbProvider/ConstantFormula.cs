/*
 * Wraps a parsed SQL literal as a formula whose value does not depend on the row. Evaluate
 * converts the literal's original value through the context's converter, using the type and scale
 * that GetResultDataType works out once.
 */
using System;
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// Represents a constant value
  /// </summary>
  internal sealed class ConstantFormula : FormulaBase {

    private readonly EvdeFen.Sql.SqlValue value;
    private ResultDataType resultType;

    public ConstantFormula(SqlValue value) {
      this.value = value;
    }

    public override Object Evaluate(FormulaEvaluationContext context, IResultSet result) {
      // A missing value and an SQL NULL literal both evaluate to null without the type lookup
      // being run.
      if (this.value == null) {
        return null;
      }

      SqlValueType type = this.value.GetValueType();
      if (SqlValueType.NULL == type) {
        return null;
      }

      ResultDataType rdt = GetResultDataType(context);
      return context.GetConverter().GetValueAsObject(value.GetOriginalValue(), rdt.DataType, rdt.Scale, null);
    }

    public override ResultDataType GetResultDataType(FormulaEvaluationContext context) {
      if (resultType == null) {
        // The type code comes from the literal itself, and the size values come from
        // ColumnTypeInfo.M for the current connection.
        int dataType = this.value.GetDataType();
        int[] size = ColumnTypeInfo.M(context.GetConnection(), dataType, null, null, null, false);
        resultType = new ResultDataType(dataType, size[0x0], size[0x1], size[0x2]);
      }
      return resultType;
    }

    // this is the "true" constant
    public static ConstantFormula TrueFormula = new ConstantFormula(SqlValue.GetTrueValueInstance());
  }
}
