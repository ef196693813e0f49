/*
 * Reports a row's TableType. A value that EqualsIgnoreCase matches with TABLE is replaced by BASE
 * TABLE; any other value is returned as it was read.
 */
namespace SqlFunctions{
    internal sealed class TableTypeFormula : EvdeFen.Sql.IFormula {
        public object Evaluate(object row) {
            string tableType = (string)SchemaDefinitions.GetResultValue(row, "TableType", 16);
            object result;
            // For example, table and Table both become BASE TABLE, while VIEW stays VIEW.
            bool notTable = !Utilities.EqualsIgnoreCase(tableType, "TABLE");
            if (!notTable) {
                result = "BASE TABLE";
            } else {
                result = tableType;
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
