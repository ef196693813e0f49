/*
 * Abstract contract for mapping a table column reference to ColumnInfo metadata.
 */
namespace SqlFunctions {
    using EvdeFen.Sql;
    
    
    
    internal abstract class ColumnResolverBase {
        public abstract ColumnInfo FindColumnInfo(SqlTable tbl, SqlColumn col);
    }
}
