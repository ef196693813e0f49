/*
 * Supplies ColumnInfo for the compiled query's columns while the result set is chained. A column
 * is matched by its position in the query column list, and that same position is then read from
 * the source result metadata and, when present, from the separately read meta columns.
 */
using System;

namespace SqlFunctions {
    using EvdeFen.Sql;

    internal sealed class ColumnInfoResolver : ColumnResolverBase {
        private SqlCollection<SqlColumn> queryColumns;
        private SqlCollection<SqlColumn> sourceColumns;
        private ColumnInfo[] resultColumns;
        private ColumnInfo[] metaColumns;

        public ColumnInfoResolver(SqlCollection<SqlColumn> query, SqlCollection<SqlColumn> source, ColumnInfo[] meta, ColumnInfo[] result) {
            queryColumns = query;
            sourceColumns = source;
            resultColumns = result;
            metaColumns = meta;
        }

        /// <summary>
        /// The table argument is not consulted, and the result is null for a column not in the
        /// list. Name and alias come from the query column, falling back to the result column's
        /// when null. Assumes resultColumns, and metaColumns when present, are at least as long as
        /// queryColumns.
        /// </summary>
        public override ColumnInfo FindColumnInfo(SqlTable table, SqlColumn column) {
            int index = queryColumns.IndexOf(column);
            if (index > -1) {
                ColumnInfo resultColumn = resultColumns[index];
                ColumnInfo baseColumn = (this.metaColumns == null) ? resultColumn : this.metaColumns[index];
                SqlColumn queryColumn = queryColumns.Get(index);
                String name = queryColumn.GetColumnName() == null ? resultColumn.GetColumnName() : queryColumn.GetColumnName();
                String alias = queryColumn.GetAlias() == null ? resultColumn.GetColumnAlias() : queryColumn.GetAlias();
                return MetaInfo.CreateFrom(index, queryColumn.GetTableName(), null, name, alias, baseColumn);
            }
            return null;
        }
    }
}
