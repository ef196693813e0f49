/*
 * Rewrites a criteria comparing a column of data type code 5 with a value through > or <=. The
 * value is replaced by a bound rebuilt from year, month and day after AddDays(1). Then > becomes
 * >= and <= becomes <. Column metadata is fetched from the connection on the first
 * column-versus-value criteria and cached for the life of the modifier. Every node, rewritten or
 * not, then goes through the base visit.
 */
namespace SqlFunctions{
    internal sealed class ExclusiveBoundModifier : EvdeFen.Sql.SqlModifier {
        private ConnectionBase connection;
        /// <summary>
        /// Column metadata keyed by table name; it stays null until the first qualifying criteria
        /// reaches Visit.
        /// </summary>
        private TypedHashtable<string, ColumnInfoCollection> tableColumns;
        public ExclusiveBoundModifier(ConnectionBase conn) {
            connection = conn;
            tableColumns = null;
        }
        protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode node) {
            bool skip = !(node is EvdeFen.Sql.SqlCriteria);
            if (!skip) {
                EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
                EvdeFen.Sql.SqlExpression left = criteria.GetLeft();
                EvdeFen.Sql.SqlExpression right = criteria.GetRight();
                // Only a general column on the left against a value expression on the right is
                // considered; column-versus-column criteria pass through unchanged.
                skip = !(left is EvdeFen.Sql.SqlGeneralColumn) || !(right is EvdeFen.Sql.SqlValueExpression);
                if (!skip) {
                    EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn)left;
                    // Loaded once from the statement being modified; later criteria reuse the same
                    // lookup.
                    skip = !(tableColumns == null);
                    if (!skip) {
                        tableColumns = connection.GetStatementTables(_statement);
                    }
                    // A column without a table reference passes a null alias to GetResolvedTable.
                    // The resolved name is lower-cased before the lookup.
                    EvdeFen.Sql.SqlTable resolvedTable = _statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetAlias());
                    ColumnInfoCollection columns = tableColumns.GetItem(resolvedTable.GetName().ToLower());
                    skip = columns == null || columns.FindOrdinal(column.GetColumnName(), column.GetAlias()) == -1;
                    if (!skip) {
                        EvdeFen.Sql.ColumnInfo info = columns.RemoveItem(column.GetColumnName());
                        // Columns unknown to the collection, or whose type code is not 5, are left
                        // as they are.
                        skip = !(info.GetDataType() == 5);
                        if (!skip) {
                            EvdeFen.Sql.SqlValueExpression valueExpression = (EvdeFen.Sql.SqlValueExpression)right;
                            EvdeFen.Sql.ComparisonType op = criteria.GetOperator();
                            // Only > and <= are rewritten; >=, < and other operators keep the
                            // original criteria.
                            skip = op != EvdeFen.Sql.ComparisonType.SMALLER_EQUAL && !(op == EvdeFen.Sql.ComparisonType.BIGGER);
                            if (!skip) {
                                EvdeFen.Sql.SqlValueExpression bound = null;
                                int paramType = valueExpression.GetParameterDataType();
                                // A type 16 parameter holds text, which is parsed with
                                // ParseInvariant before the day is advanced. The bound becomes a
                                // plain string value.
                                skip = !(paramType == 16);
                                if (!skip) {
                                    string text = valueExpression.GetParameterValueAsString();
                                    FlexibleDateTime date = FlexibleDateTime.ParseInvariant(text, false);
                                    date.AddDays(1);
                                    FlexibleDateTime nextDay = new FlexibleDateTime(date.Year(), date.Month(), date.Day());
                                    bound = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, nextDay.ToString());
                                } else {
                                    // Types 5 and 6 already hold a FlexibleDateTime. The new value
                                    // keeps the parameter name and type, with the default
                                    // date-time format. Any other type leaves bound null.
                                    skip = paramType != 5 && !(paramType == 6);
                                    if (!skip) {
                                        FlexibleDateTime date = (FlexibleDateTime)valueExpression.GetParameterValue();
                                        date.AddDays(1);
                                        FlexibleDateTime nextDay = new FlexibleDateTime(date.Year(), date.Month(), date.Day());
                                        bound = new EvdeFen.Sql.SqlValueExpression(valueExpression.GetParameterName(), new EvdeFen.Sql.SqlValue(valueExpression.GetParameterDataType(), (object)nextDay, EvdeFen.Sql.SqlValue.DEFAULTDATETIMEFORMAT));
                                    }
                                }
                                skip = bound == null;
                                if (!skip) {
                                    // With bound B, col > v becomes col >= B and col <= v becomes
                                    // col < B; the left column is reused as is.
                                    skip = !(op == EvdeFen.Sql.ComparisonType.BIGGER);
                                    if (!skip) {
                                        node = new EvdeFen.Sql.SqlCriteria(left, EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, (EvdeFen.Sql.SqlExpression)bound);
                                    } else {
                                        skip = !(op == EvdeFen.Sql.ComparisonType.SMALLER_EQUAL);
                                        if (!skip) {
                                            node = new EvdeFen.Sql.SqlCriteria(left, EvdeFen.Sql.ComparisonType.SMALLER, (EvdeFen.Sql.SqlExpression)bound);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            EvdeFen.Sql.SqlConditionNode visited = base.Visit(node);
            return visited;
        }
    }
}
