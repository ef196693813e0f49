/*
 * A ColumnFormula built from a sub-query column, with no behaviour of its own.
 */
namespace SqlFunctions {
    internal sealed class SubQueryColumnFormula : ColumnFormula {
        public SubQueryColumnFormula(EvdeFen.Sql.SqlSubQueryColumn c) : base(c) {
        }
    }
}
