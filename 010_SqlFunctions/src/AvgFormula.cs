/*
 * Works out the result type of an AVG call once and caches it in resultDataType. It keeps the base
 * FunctionFormula type for codes 5, 6, 7 and 17, which CastFormula assigns to date, datetime or
 * timestamp, decimal and time. Every other code becomes 8, the code CAST gives double and real,
 * with sizes from SqlSchemaHelper.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class AvgFormula : FunctionFormula {
        private ResultDataType resultDataType;

        public AvgFormula(EvdeFen.Sql.SqlFormulaColumn aliasFor, RecordList<IFormula> bytecode) : base(aliasFor, "AVG", bytecode) {
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext c) {
            if (this.resultDataType == null) {
                ResultDataType aggType = base.GetResultDataType(c);

                int type = -1;

                switch (aggType.DataType) {
                    case 5:
                    case 6:
                    case 7:
                    case 17:
                        break;

                    default:
                        type = 8;
                        break;
                }

                if (type == -1) {
                    this.resultDataType = aggType;
                } else {
                    int[] p = SqlSchemaHelper.GetColumnSizes(c.GetConnection(), type, null, null, null, false);

                    this.resultDataType = new ResultDataType(type, p[0], p[1], p[2]);
                }
            }

            ResultDataType tmp0053 = this.resultDataType;

            return tmp0053;
        }
    }
}
