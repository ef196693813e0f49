/*
 * Resolves a SQL column reference to metadata. It compares the column's alias, or its name when it
 * has no alias, case-insensitively against a fixed array of definitions, and builds a ColumnInfo
 * from the matching definition's name and scale.
 */
using System;
namespace SqlFunctions {
    using EvdeFen.Sql;
    
    internal sealed class ColumnResolver3 : ColumnResolverBase {
        private ColumnDefinition4[] columns;
        internal ColumnResolver3(ColumnDefinition4[] pvs) {
            this.columns = pvs;
        }
        public override ColumnInfo FindColumnInfo(SqlTable tbl, SqlColumn col) {
            for (int i = 0; (i < this.columns.Length); i = (i + 1)) {
ColumnDefinition4 pv = this.columns[i];
                if (StringUtil.EqualsIgnoreCase((col.HasAlias() ? col.GetAlias() : col.GetColumnName()), pv.Name)) {
                    int[] vs = SchemaDefinitions.GetDataLengths(pv.Scale, "0", "0");
                    return new ColumnInfo(-1, "", "", "", "", pv.Name, pv.Name, pv.Scale, 0, vs[0], vs[1], vs[2], false, false, false, true, true, false, false, null, null, null);
                }
            }
            // When no definition matches, it throws instead of returning null.
            throw new Exception((("Could not find the \"" + col) 
                        + "\"."));
        }
    }
}
