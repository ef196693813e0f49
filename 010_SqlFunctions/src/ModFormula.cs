/*
 * Derives and caches the result type of MOD from its first two arguments' types. Code 8, which
 * CAST assigns to double and real, wins if either side has it. Otherwise 15 (float) wins if either
 * side has it, and otherwise 11 (int) applies only when both sides are 11. Any other pair throws,
 * so 11 with 15 gives 15 but 11 with 12 fails.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class ModFormula : FunctionFormula {
        private ResultDataType resultDataType;

        public ModFormula(EvdeFen.Sql.SqlFormulaColumn aliasFor, RecordList<IFormula> bytecode) : base(aliasFor, "MOD", bytecode) {
        }

        public override ResultDataType GetResultDataType(FormulaEvaluationContext c) {
            if (this.resultDataType == null) {
                int type = this.GetArgumentFormula(0).GetResultDataType(c).DataType;
                int type0 = this.GetArgumentFormula(1).GetResultDataType(c).DataType;

                int newType = -99;

                if (type == 8 || type0 == 8) {
                    newType = 8;
                } else {
                    if (type == 15 || type0 == 15) {
                        newType = 15;
                    } else {
                        if (type == 11 && type0 == 11) {
                            newType = 11;
                        }
                    }
                }

                if (newType == -99) {
                    throw ErrorFactory.o("Formula", "Invalid MOD expression.", new Object[] {
                    });
                }

                int[] p = SqlSchemaHelper.GetColumnSizes(c.GetConnection(), newType, null, null, null, false);

                this.resultDataType = new ResultDataType(newType, p[0], p[1], p[2]);
            }

            ResultDataType tmp0088 = this.resultDataType;

            return tmp0088;
        }
    }
}
