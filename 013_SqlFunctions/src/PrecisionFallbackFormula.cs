/*
 * Same rule as PrecisionDefaultFormula: codes 5 and 6 default to 6, code 17 defaults to 0, and
 * other codes give null.
 */
namespace SqlFunctions{
    internal sealed class PrecisionFallbackFormula : EvdeFen.Sql.IFormula {
        public object Evaluate(object row) {
            int precision = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "NumericPrecision", 16), -1);
            int dataType = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "DataType", 16), -1);
            object result;
            int type = dataType;
            switch (type) {
            case 5:
            case 6:
            // Any precision at or below -1 takes the default, so a code 17 row with an unparsable
            // NumericPrecision returns 0 through the -1 fallback.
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
