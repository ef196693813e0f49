/*
 * Returns the context's resolved count as the row number, ignoring the row and all arguments. The
 * context must be a SqlFormulaContext or the cast throws.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class RowNumberFormula : FunctionFormula {
        public RowNumberFormula(EvdeFen.Sql.SqlFormulaColumn aliasFor, RecordList<IFormula> bytecode) : base(aliasFor, "_ROW_NUMBER_", bytecode) {
        }

        public override object Evaluate(FormulaEvaluationContext c, IResultSet row) {
            object value = ((SqlFormulaContext) c).GetResolvedCount();

            return value;
        }
    }
}
