/*
 * NEGATE takes its result type from argument 0, reading it on the first request and caching it.
 * Evaluation itself is left to the base FunctionFormula.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class NegateFormula : FunctionFormula {
        private ResultDataType resultDataType;

        public NegateFormula(EvdeFen.Sql.SqlFormulaColumn aliasFor, RecordList<IFormula> bytecode) : base(aliasFor, "NEGATE", bytecode) {
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext c) {
            if (this.resultDataType == null) {
                this.resultDataType = this.GetArgumentFormula(0).GetResultDataType(c);
            }

            ResultDataType tmp0022 = this.resultDataType;

            return tmp0022;
        }
    }
}
