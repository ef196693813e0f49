/*
 * Returns NumericPrecision as an int when it parsed to 0 or more and the DataType code is 2, 7, 8,
 * 10, 11, 12 or 15; otherwise it returns null. DecimalPrecisionFormula applies the identical rule.
 */
namespace SqlFunctions{
    internal sealed class NumericPrecisionFormula : EvdeFen.Sql.IFormula {
        public object Evaluate(object row) {
            int precision = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "NumericPrecision", 16), -1);
            int dataType = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "DataType", 16), -1);
            object result;
            bool hasPrecision = precision > -1;
            if (!hasPrecision) {
                result = null;
            } else {
                int type = dataType;
                // A precision of 0 still passes the check above, so a type 8 row with precision 0
                // returns 0 rather than null.
                switch (type) {
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                result = precision;
                break;
                default:
                result = null;
                break;
                }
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
