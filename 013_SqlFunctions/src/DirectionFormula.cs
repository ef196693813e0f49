/*
 * Maps a row's Direction code to a parameter mode string. Codes 0 and 2 give INOUT; 3, 4 and 5
 * give OUT; 1 and every other value give IN.
 */
namespace SqlFunctions{
    internal sealed class DirectionFormula : EvdeFen.Sql.IFormula {
        public object Evaluate(object row) {
            int direction = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "Direction", 16), -1);
            object result;
            int code = direction;
            // Every branch assigns a string, so Evaluate never returns null. A missing Direction,
            // parsed to the -1 fallback, is reported as IN.
            switch (code) {
            case 0:
            result = "INOUT";
            break;
            case 1:
            result = "IN";
            break;
            case 2:
            result = "INOUT";
            break;
            case 3:
            result = "OUT";
            break;
            case 4:
            result = "OUT";
            break;
            case 5:
            result = "OUT";
            break;
            default:
            result = "IN";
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
