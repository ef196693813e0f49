/*
 * Evaluates LEAST through the base FunctionFormula and converts a non-null result to this
 * formula's type and scale with the context converter. Its type selection matches
 * GreatestFormula's. It starts from argument 0's type and replaces it whenever
 * DataTypeRules.HasHigherPrecedence(current, candidate) returns true, so the same precedence rule
 * decides both functions.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class LeastFormula : FunctionFormula {
        private ResultDataType resultDataType;

        public LeastFormula(EvdeFen.Sql.SqlFormulaColumn aliasFor, RecordList<IFormula> bytecode) : base(aliasFor, "LEAST", bytecode) {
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

                    if (this.resultDataType == null || DataTypeRules.HasHigherPrecedence(this.resultDataType.DataType, currType.DataType)) {
                        this.resultDataType = currType;
                    }
                }

                // Throws when no argument supplied a type, for example with zero arguments.
                if (this.resultDataType == null) {
                    throw ErrorFactory.o("Formula", "Invalid LEAST expression.", new Object[] {
                    });
                }
            }

            ResultDataType tmp0066 = this.resultDataType;

            return tmp0066;
        }
    }
}
