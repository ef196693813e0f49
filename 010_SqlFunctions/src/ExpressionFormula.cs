/*
 * Derives and caches the result type of an EXPR call. With three arguments, argument 0 is
 * evaluated without a row as the operator name. CONCAT gives 16, the code CAST assigns to
 * character names; PLUS gives 16 when either operand's type is 16 and 8 otherwise; every other
 * operator gives 8. With one argument the type is that argument's type.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class ExpressionFormula : FunctionFormula {
        private ResultDataType resultDataType;

        public ExpressionFormula(EvdeFen.Sql.SqlFormulaColumn aliasFor, RecordList<IFormula> bytecode) : base(aliasFor, "EXPR", bytecode) {
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext c) {
            if (this.resultDataType == null) {
                int type = -99;

                int cnt = this.GetArgumentCount();

                if (cnt == 3) {
                    object o = this.GetArgumentFormula(0).Evaluate(c, null);

                    SqlOperationType op = ExpressionFunction.ToOperationType((string) o);

                    if (op == SqlOperationType.CONCAT) {
                        type = 16;
                    } else {
                        // For example, a PLUS whose left operand is 11 and right operand is 16
                        // checks the left, then the right, and ends at 16.
                        if (SqlOperationType.PLUS == ExpressionFunction.ToOperationType((string) o)) {
                            IFormula left = this.GetArgumentFormula(1);

                            if (left.GetResultDataType(c).DataType == 16) {
                                type = 16;
                            } else {
                                IFormula right = this.GetArgumentFormula(2);

                                if (right.GetResultDataType(c).DataType == 16) {
                                    type = 16;
                                } else {
                                    type = 8;
                                }
                            }
                        } else {
                            type = 8;
                        }
                    }
                } else {
                    // Any argument count other than one or three leaves type at -99, which still
                    // goes to GetColumnSizes and into the cached type.
                    if (cnt == 1) {
                        IFormula left = this.GetArgumentFormula(0);

                        type = left.GetResultDataType(c).DataType;
                    }
                }

                int[] p = SqlSchemaHelper.GetColumnSizes(c.GetConnection(), type, null, null, null, false);

                this.resultDataType = new ResultDataType(type, p[0], p[1], p[2]);
            }

            ResultDataType tmp0120 = this.resultDataType;

            return tmp0120;
        }
    }
}
