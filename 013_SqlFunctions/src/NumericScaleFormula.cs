/*
 * Returns the row's NumericScale as an int when it parsed to 0 or more and the DataType code is 2,
 * 7, 10, 11 or 12; other rows give null. Unlike the precision formulas, codes 8 and 15 get no
 * scale.
 */
namespace SqlFunctions{
    internal sealed class NumericScaleFormula : EvdeFen.Sql.IFormula {
        public object Evaluate(object row) {
            int scale = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "NumericScale", 16), -1);
            int dataType = Utilities.ParseIntOrDefault((string)SchemaDefinitions.GetResultValue(row, "DataType", 16), -1);
            object result;
            bool hasScale = scale > -1;
            if (!hasScale) {
                result = null;
            } else {
                int type = dataType;
                // A missing scale, parsed to the -1 fallback, yields null even for an accepted
                // type such as 10.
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
