/*
 * Returns the string UNICODE for rows whose DataType code is 16, and null for every other row.
 * That includes a row whose DataType falls back to -1 when parsed.
 */
namespace SqlFunctions{
    internal sealed class UnicodeTypeFormula : EvdeFen.Sql.IFormula {
        public object Evaluate(object row) {
            int dataType = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "DataType", 16), -1);
            object result;
            int type = dataType;
            // Only the type code is read, so the row's other values never affect the result.
            if (type != 16) {
                result = null;
            } else {
                result = "UNICODE";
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
