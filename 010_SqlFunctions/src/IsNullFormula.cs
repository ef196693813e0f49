/*
 * Evaluates ISNULL through the base FunctionFormula, returns null when that result is null, and
 * otherwise converts it to the result type and scale with the context converter. The result type
 * is argument 0's type, taken on first request and cached, so the other arguments never affect it.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class IsNullFormula : FunctionFormula {
        private ResultDataType resultDataType;

        public IsNullFormula(EvdeFen.Sql.SqlFormulaColumn aliasFor, RecordList<IFormula> bytecode) : base(aliasFor, "ISNULL", bytecode) {
        }

        public override object Evaluate(FormulaEvaluationContext c, IResultSet row) {
            object o = base.Evaluate(c, row);

            if (o == null) {
                return null;
            }

            ResultDataType rdt = this.GetResultDataType(c);

            object value = c.GetConverter().GetValueAsObject(o, rdt.DataType, rdt.Scale, null);

            return value;
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext c) {
            if (this.resultDataType == null) {
                this.resultDataType = this.GetArgumentFormula(0).GetResultDataType(c);
            }

            ResultDataType tmp0080 = this.resultDataType;

            return tmp0080;
        }
    }
}
