/*
 * Gives a precision only for DataType codes 5, 6 and 17. When NumericPrecision is -1 or below, it
 * substitutes 6 for codes 5 and 6, and 0 for code 17. Other codes give null.
 */
namespace SqlFunctions{
    internal sealed class PrecisionDefaultFormula : EvdeFen.Sql.IFormula {
        public object Evaluate(object row) {
            int precision = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "NumericPrecision", 16), -1);
            int dataType = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "DataType", 16), -1);
            object result;
            int type = dataType;
            switch (type) {
            case 5:
            case 6:
            // For example, a code 6 row with no precision yields 6, while one with precision 3
            // yields 3.
            result = precision <= -1 ? 6 : precision;
            break;
            case 17:
            result = precision <= -1 ? 0 : precision;
            break;
            default:
            result = null;
            break;
            }
            return result;
        }
        public EvdeFen.Sql.SqlFormulaColumn GetColumn() {
            EvdeFen.Sql.SqlFormulaColumn column = null;
            return column;
        }
        public EvdeFen.Sql.IFunction GetFunction() {
            EvdeFen.Sql.IFunction function = null;
            return function;
        }
    }
}
