/*
 * Evaluates GREATEST through the base FunctionFormula, passes a null result through, and converts
 * any other result to this formula's type and scale with the context converter. The type is chosen
 * once over all arguments and cached. The first argument's type is taken, and each later
 * argument's type replaces it when DataTypeRules.HasHigherPrecedence(current, candidate) returns
 * true.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class GreatestFormula : FunctionFormula {
        private ResultDataType resultDataType;

        public GreatestFormula(EvdeFen.Sql.SqlFormulaColumn aliasFor, RecordList<IFormula> bytecode) : base(aliasFor, "GREATEST", bytecode) {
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
                int cnt = this.GetArgumentCount();

                for (int i = 0; i < cnt; i++) {
                    ResultDataType currType = this.GetArgumentFormula(i).GetResultDataType(c);

                    // For types A, B, C the pick starts at A. B replaces it only if the test on
                    // (A, B) passes, and C is then tested against whichever was kept.
                    if (this.resultDataType == null || DataTypeRules.HasHigherPrecedence(this.resultDataType.DataType, currType.DataType)) {
                        this.resultDataType = currType;
                    }
                }

                if (this.resultDataType == null) {
                    throw ErrorFactory.o("Formula", "Invalid GREATEST expression.", new Object[] {
                    });
                }
            }

            ResultDataType tmp0066 = this.resultDataType;

            return tmp0066;
        }
    }
}
