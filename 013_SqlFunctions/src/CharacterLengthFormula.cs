/*
 * Returns a row's Length as an int when its DataType code is 1 or 16, and null for any other code,
 * including the -1 parse fallback.
 */
namespace SqlFunctions{
    internal sealed class CharacterLengthFormula : EvdeFen.Sql.IFormula {
        public object Evaluate(object row) {
            int length = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "Length", 16), -1);
            int dataType = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "DataType", 16), -1);
            object result;
            int type = dataType;
            // Length is not checked against -1 here. A type 1 or 16 row without a parsable Length
            // therefore returns that -1 fallback instead of null.
            switch (type) {
            case 1:
            case 16:
            result = length;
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
