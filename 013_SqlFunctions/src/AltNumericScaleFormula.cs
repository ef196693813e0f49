/*
 * Returns a column's scale from a schema row as an int when a scale is present and the row's
 * DataType code is one of those listed in the switch; otherwise it returns null. GetColumn and
 * GetFunction return null.
 */
namespace SqlFunctions{
    /// <summary>
    /// Same rule as NumericScaleFormula: scale only for type codes 2, 7, 10, 11 and 12.
    /// The scale is read from NumbericScale, as sys_procedureparameters spells that column.
    /// </summary>
    internal sealed class AltNumericScaleFormula : EvdeFen.Sql.IFormula {
        public object Evaluate(object row) {
            int scale = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "NumbericScale", 16), -1);
            int dataType = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "DataType", 16), -1);
            object result;
            // -1 is the fallback passed to ParseIntOrDefault, so only a scale of 0 or more counts.
            // A scale of 0 on a type 2 row therefore returns 0, not null.
            bool hasScale = scale > -1;
            if (!hasScale) {
                result = null;
            } else {
                int type = dataType;
                switch (type) {
                case 2:
                case 7:
                case 10:
                case 11:
                case 12:
                result = scale;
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
