/*
 * Prunes criteria-clause columns that the given table cannot filter on. A general column is usable
 * when its ColumnInfo marks it as a key or its IsValidInWhere extra info parses as true. When
 * removeUnsupported is set, any other column, including one with no ColumnInfo, is replaced by
 * null. The condition-node visit drops a criteria with a null side, and collapses a logical
 * condition with one null branch to the other branch.
 */
namespace SqlFunctions{
    internal class WhereColumnFilter : EvdeFen.Sql.SqlModifier {
        /// <summary>
        /// Column metadata keyed by lower-case table name; only the entry for table is consulted.
        /// </summary>
        private readonly TypedHashtable<string, ColumnInfoCollection> tableColumns;
        /// <summary>
        /// When false, unsupported columns are still checked but kept, leaving the clause
        /// unchanged.
        /// </summary>
        private readonly bool removeUnsupported;
        /// <summary>
        /// Every column is matched against this table's name, whatever table the column itself
        /// refers to.
        /// </summary>
        private readonly EvdeFen.Sql.SqlTable table;
        public WhereColumnFilter(TypedHashtable<string, ColumnInfoCollection> columns, EvdeFen.Sql.SqlTable sqlTable, bool remove) {
            tableColumns = columns;
            this.removeUnsupported = remove;
            table = sqlTable;
        }
        protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column) {
            // Columns outside the criteria clause, non-general columns, and tables missing from
            // tableColumns fall through to the base visit.
            bool skip = EvdeFen.Sql.SqlModifier.CLAUSE_TYPE.CRITERIA != _clause || !(column is EvdeFen.Sql.SqlGeneralColumn);
            if (!skip) {
                string tableName = Utilities.ToLowerInvariant(table.GetName());
                skip = !tableColumns.ContainsKey(tableName);
                if (!skip) {
                    EvdeFen.Sql.ColumnInfo info = tableColumns.GetItem(tableName).RemoveItem(column.GetColumnName());
                    bool usable = false;
                    // A column with no ColumnInfo is unusable. A key column is accepted even when
                    // IsValidInWhere is absent or false.
                    skip = info == null || !info.GetIsKey() && !Utilities.ParseBoolStrict(info.GetExtraInfo("IsValidInWhere"), false);
                    if (!skip) {
                        usable = true;
                    }
                    skip = usable || !this.removeUnsupported;
                    if (!skip) {
                        EvdeFen.Sql.SqlColumn removed = null;
                        return removed;
                    }
                }
            }
            EvdeFen.Sql.SqlColumn visited = base.Visit(column);
            return visited;
        }
        protected override EvdeFen.Sql.SqlConditionNode Visit(EvdeFen.Sql.SqlConditionNode node) {
            bool skip = !(node is EvdeFen.Sql.SqlCondition);
            if (!skip) {
                EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)node;
                EvdeFen.Sql.SqlExpression left = Visit(condition.GetLeft());
                EvdeFen.Sql.SqlExpression right = Visit(condition.GetRight());
                // Reference comparison: when neither branch changed, the original condition object
                // is returned.
                skip = left == condition.GetLeft() && right == condition.GetRight();
                if (!skip) {
                    // For A AND B where B comes back null, the result is just A; if both come back
                    // null, the whole condition disappears.
                    skip = left == null || right == null;
                    if (!skip) {
                        EvdeFen.Sql.SqlConditionNode combined = new EvdeFen.Sql.SqlCondition(left, condition.GetLogicOp(), right);
                        return combined;
                    } else {
                        skip = left == null;
                        if (!skip) {
                            EvdeFen.Sql.SqlConditionNode leftOnly = (EvdeFen.Sql.SqlConditionNode)left;
                            return leftOnly;
                        } else {
                            skip = right == null;
                            if (!skip) {
                                EvdeFen.Sql.SqlConditionNode rightOnly = (EvdeFen.Sql.SqlConditionNode)right;
                                return rightOnly;
                            } else {
                                EvdeFen.Sql.SqlConditionNode none = null;
                                return none;
                            }
                        }
                    }
                } else {
                    EvdeFen.Sql.SqlConditionNode unchanged = condition;
                    return unchanged;
                }
            } else {
                skip = !(node is EvdeFen.Sql.SqlCriteria);
                if (!skip) {
                    EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
                    EvdeFen.Sql.SqlExpression criteriaLeft = Visit(criteria.GetLeft());
                    EvdeFen.Sql.SqlExpression criteriaRight = Visit(criteria.GetRight());
                    skip = criteriaLeft == criteria.GetLeft() && criteriaRight == criteria.GetRight();
                    if (!skip) {
                        // A criteria such as col = value cannot stand with one side missing, so it
                        // is removed entirely, leaving the enclosing condition to collapse.
                        skip = criteriaLeft == null || criteriaRight == null;
                        if (!skip) {
                            EvdeFen.Sql.SqlConditionNode rebuilt = new EvdeFen.Sql.SqlCriteria(criteriaLeft, criteria.GetOperator(), criteriaRight);
                            return rebuilt;
                        } else {
                            EvdeFen.Sql.SqlConditionNode dropped = null;
                            return dropped;
                        }
                    } else {
                        EvdeFen.Sql.SqlConditionNode original = criteria;
                        return original;
                    }
                } else {
                    // Any other node kind is handled by the base SqlModifier.
                    EvdeFen.Sql.SqlConditionNode visited = base.Visit(node);
                    return visited;
                }
            }
        }
    }
}
