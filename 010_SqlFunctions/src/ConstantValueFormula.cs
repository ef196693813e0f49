/*
 * Wraps a SqlValue literal as a formula whose result is constant. Evaluation returns null for a
 * missing value or a NULL-typed one, and otherwise converts the original value to the result type
 * and scale. Numbers go through a ValueConverter created on first use and kept on the instance;
 * other types go through the context's converter. The result type is the value's own data type,
 * sized by SqlSchemaHelper and cached.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class ConstantValueFormula : FormulaBase {
        public static ConstantValueFormula TrueConstant = new ConstantValueFormula(SqlValue.GetTrueValueInstance());
        private readonly SqlValue value;
        private ResultDataType resultDataType;
        private IValueConverter numberConverter;

        public ConstantValueFormula(SqlValue a) {
            this.value = a;
        }

        public override object Evaluate(FormulaEvaluationContext h, IResultSet s) {
            if (this.value == null) {
                return null;
            }

            SqlValueType type = this.value.GetValueType();

            if (SqlValueType.NULL == type) {
                return null;
            }

            ResultDataType rdt = this.GetResultDataType(h);

            IValueConverter converter;

            if (type == SqlValueType.NUMBER) {
                if (this.numberConverter == null) {
                    this.numberConverter = new ValueConverter();
                }

                converter = this.numberConverter;
            } else {
                converter = h.GetConverter();
            }

            object value = converter.GetValueAsObject(this.value.GetOriginalValue(), rdt.DataType, rdt.Scale, null);

            return value;
        }

        /// <summary>
        /// The type is fixed after the first call, whatever connection later contexts carry.
        /// </summary>
        public override ResultDataType GetResultDataType(FormulaEvaluationContext c) {
            if (this.resultDataType == null) {
                int t = this.value.GetDataType();

                int[] p = SqlSchemaHelper.GetColumnSizes(c.GetConnection(), t, null, null, null, false);

                this.resultDataType = new ResultDataType(t, p[0], p[1], p[2]);
            }

            ResultDataType tmp0097 = this.resultDataType;

            return tmp0097;
        }

        public override bool ResultIsConstant() {
            bool tmp0099 = true;

            return tmp0099;
        }
    }
}
