/*
 * Derives and caches SUM's result type from the base FunctionFormula's type, widening small
 * integer codes. Code 2 (tinyint in CAST) becomes 11 (int), and 10 (smallint) or 11 becomes 12
 * (bigint), each with fresh sizes from SqlSchemaHelper. Every other code, decimal and floating
 * ones included, keeps the base type and its sizes unchanged.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class SumFormula : FunctionFormula {
        private ResultDataType resultDataType;

        public SumFormula(EvdeFen.Sql.SqlFormulaColumn aliasFor, RecordList<IFormula> bytecode) : base(aliasFor, "SUM", bytecode) {
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext c) {
            if (this.resultDataType == null) {
                ResultDataType aggType = base.GetResultDataType(c);

                int type = -1;

                switch (aggType.DataType) {
                    case 2:
                        type = 11;
                        break;

                    case 10:
                    case 11:
                        type = 12;
                        break;
                }

                if (type == -1) {
                    this.resultDataType = aggType;
                } else {
                    int[] p = SqlSchemaHelper.GetColumnSizes(c.GetConnection(), type, null, null, null, false);

                    this.resultDataType = new ResultDataType(type, p[0], p[1], p[2]);
                }
            }

            ResultDataType tmp0037 = this.resultDataType;

            return tmp0037;
        }
    }
}
