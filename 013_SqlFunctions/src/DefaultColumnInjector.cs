/*
 * Rewrites the select-column list of the statement that the parser holds, dropping constant
 * columns when the configured source cannot resolve them. Only the COLUMNS clause is touched. When
 * the list ends up empty, one column is put in its place: a constant numeric column, the table's
 * first key column, or its first column. The connection supplies the table's column metadata.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
internal sealed class DefaultColumnInjector : SqlModifier {
    private IDataConnection connection;
    private DbOption options;
    private SqlParser parser;
    public DefaultColumnInjector(SqlParser sqlParser, DbOption dbOptions, IDataConnection dataConnection) {
        parser = sqlParser;
        options = dbOptions;
        connection = dataConnection;
    }
    protected override SqlCollection<TColumn> Visit<TColumn>(SqlCollection<TColumn> columns) {
        // Collections visited in any other clause pass through as the same instance.
        if (_clause != SqlModifier.CLAUSE_TYPE.COLUMNS) {
            return columns;
        }
        SqlCollection<TColumn> result = new SqlCollection<TColumn>();
        bool removed = false;
        foreach (TColumn column in columns) {
            if ((column is SqlConstantColumn) && !options.GetSourceResolvesConstantColumns()) {
                removed = true;
                continue;
            }
            result.Add(column);
        }
        // A non-empty list with nothing removed is returned as is, not as the copy; an empty input
        // falls through to the fallback selection below.
        if (!removed && columns.Size() != 0) {
            return columns;
        }
        if (result.Size() > 0) {
            return result;
        }
        SqlTable table = parser.GetStatement().GetTable();
        // With no connection the constant column is used even when no table is known; with a
        // connection but no table the empty list is returned.
        if (null == connection) {
            result.Add((TColumn)(object)new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1")));
            return result;
        }
        else if (null == table) {
            return result;
        }
        else {
            ColumnInfo[] tableColumns = connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            SqlColumn chosen = null;
            ColumnInfo[] candidates = tableColumns;
            // The first column whose metadata marks it as a key wins; for example, columns [name,
            // id(key)] yield id.
            for (int i = 0; i < candidates.Length; i++) {
                ColumnInfo info = candidates[i];
                if (info.GetIsKey()) {
                    chosen = new SqlGeneralColumn(table, info.GetColumnName(), info.GetColumnName());
                    break;
                }
            }
            // With no key column, use the first reported column, or the constant column when the
            // table reports none.
            if (null == chosen) {
                if (tableColumns.Length > 0) {
                    chosen = new SqlGeneralColumn(table, tableColumns[0].GetColumnName(), tableColumns[0].GetColumnName());
                }
                else {
                    chosen = new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1"));
                }
            }
            result.Add((TColumn)(object)chosen);
            return result;
        }
    }
}
}
