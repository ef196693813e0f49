/*
 * Regroups the leading pushable joins of a SELECT under a new aliased table, and leaves the first
 * blocked join and everything after it outside. BuildStatement walks the join chain against the
 * translator's excluded Join-rank elements. SplitCondition peels excluded conjuncts out of INNER
 * join conditions so they can move to WHERE. WithJoin copies tables with a replaced join while the
 * chain is rebuilt.
 */
using System;

namespace SqlFunctions {
    internal class JoinEliminationRewriter : SelectListRewriter {
        public JoinEliminationRewriter(QueryTranslator translator) : base(translator) {
        }
        /// <summary>
        /// Returns null when the statement is not a SELECT, has no table, has no joins or its first
        /// join is blocked; otherwise it returns a modified clone. Example: for A JOIN B ON c1 JOIN
        /// C ON c2 with the C join excluded, the loop keeps (B, c1) and stops at C. The result
        /// reads FROM a wrapper whose nested join is A INNER JOIN B ON c1 and whose own join is C
        /// ON c2 with its original join type.
        /// </summary>
        protected override EvdeFen.Sql.SqlQueryStatement BuildStatement(QueryTranslator translator) {
            EvdeFen.Sql.SqlStatement statement = translator.GetStatement();
            if (!(statement is EvdeFen.Sql.SqlSelectStatement)) {
                return (null);
            }
            // May be null, meaning nothing is excluded; an item blocks a join by identity or, when
            // it lies inside the join's condition, has to be split out of it.
            RecordList<object> excluded = translator.GetElements(EvdeFen.Sql.OperationRank.Join);
            EvdeFen.Sql.SqlTable table = statement.GetTable();
            if (table == null) {
                return (null);
            }
            EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement) statement.Clone();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> joins = null;
            RecordList<EvdeFen.Sql.SqlConditionNode> conditions = null;
            EvdeFen.Sql.SqlConditionNode extracted = null;
            EvdeFen.Sql.SqlTable remaining = null;
            EvdeFen.Sql.SqlJoin blocking = null;
            EvdeFen.Sql.SqlConditionNode blockingCondition = null;
            while (table != null && table.GetJoin() != null) {
                EvdeFen.Sql.SqlJoin join = table.GetJoin();
                // Both sides' nested joins are checked: the left one for the first table, the right
                // one for each joined table.
                EvdeFen.Sql.SqlTable leftNested = table.GetNestedJoin();
                EvdeFen.Sql.SqlTable nested = join.GetTable().GetNestedJoin();
                table = join.GetTable();
                bool pushable = true;
                EvdeFen.Sql.SqlConditionNode condition = join.GetCondition();
                if (excluded != null) {
                    using (ItemEnumerator<object> items = excluded.CreateEnumerator()) {
                        while (items.MoveNext()) {
                            object item = items.Current;
                            if (item == null) {
                                continue;
                            }
                            if (item == (object) join || item == (object) condition) {
                                pushable = false;
                                break;
                            }
                            if (nested != null && (item == (object) nested || item == (object) nested.GetJoin())) {
                                pushable = false;
                                break;
                            }
                            if (leftNested != null && (item == (object) leftNested || item == (object) leftNested.GetJoin())) {
                                pushable = false;
                                break;
                            }
                            // Only an item contained in the condition is handled further; any
                            // other conflict kind skips it for this join.
                            if (QueryTranslator.FindExpressionConflict(condition, item) != QueryTranslator.ConflictKind.Contains) {
                                continue;
                            }
                            // Moving part of an ON condition to WHERE keeps the result the same
                            // only for inner joins; for an outer join it changes which rows
                            // survive, so the join is blocked instead.
                            if (join.GetJoinType() != EvdeFen.Sql.JoinType.INNER) {
                                pushable = false;
                                break;
                            }
                            // split[0] is the excluded conjunct and split[1] the rest; null means
                            // the item sits under a non-AND node and cannot be separated.
                            EvdeFen.Sql.SqlConditionNode[] split = SplitCondition(condition, item);
                            if (split == null) {
                                pushable = false;
                                break;
                            }
                            // Pulled-out conjuncts of all joins are ANDed together, and later
                            // items and the rebuilt join see only the remainder.
                            extracted = extracted == null ? split[0] : new EvdeFen.Sql.SqlCondition(extracted, EvdeFen.Sql.SqlLogicalOperator.And, split[0]);
                            condition = split[1];
                        }
                    }
                }
                // table was already moved to the blocked join's right side, so remaining keeps
                // that table together with every join chained after it.
                if (!pushable) {
                    remaining = table;
                    blocking = join;
                    blockingCondition = condition;
                    break;
                }
                if (joins == null) {
                    joins = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin>();
                }
                if (conditions == null) {
                    conditions = new RecordList<EvdeFen.Sql.SqlConditionNode>();
                }
                joins.Add(join);
                conditions.Add(condition);
            }
            if (joins == null) {
                return (null);
            }
            EvdeFen.Sql.SqlJoin chained = null;
            // Built back to front so each joined table points at the already-built rest of the
            // chain; each pushable join is rebuilt as INNER with its possibly reduced condition.
            for (int index = joins.Size() - 1; index >= 0; index--) {
                EvdeFen.Sql.SqlTable joinedTable = WithJoin(joins.Get(index).GetTable(), chained);
                EvdeFen.Sql.SqlConditionNode condition = conditions.GetAt(index);
                chained = new EvdeFen.Sql.SqlJoin(EvdeFen.Sql.JoinType.INNER, joinedTable, condition);
            }
            EvdeFen.Sql.SqlTable root = WithJoin(select.GetTable(), chained);
            // This outer join keeps the blocking join's type and its remaining condition.
            EvdeFen.Sql.SqlJoin remainingJoin = remaining == null ? null : new EvdeFen.Sql.SqlJoin(blocking.GetJoinType(), remaining, blockingCondition);
            string alias = QueryStage.MakeUnique("mj1234567890");
            // Its name and alias are the unique alias and its nested join holds the pushable
            // chain; its own join is present only when a join was blocked, and it carries the rest
            // of the chain.
            EvdeFen.Sql.SqlTable wrapper = new EvdeFen.Sql.SqlTable(null, null, alias, alias, remainingJoin, root, null, null);
            select.SetTable(wrapper);
            EvdeFen.Sql.SqlConditionNode criteria = select.GetCriteria();
            if (extracted != null) {
                if (criteria != null) {
                    select.SetCriteria(new EvdeFen.Sql.SqlCondition(criteria, EvdeFen.Sql.SqlLogicalOperator.And, extracted));
                } else {
                    select.SetCriteria(extracted);
                }
            }
            return (select);
        }
        /// <summary>
        /// Copies every table property except the join, which is replaced; passing null gives the
        /// last table of a rebuilt chain no following join.
        /// </summary>
        public static EvdeFen.Sql.SqlTable WithJoin(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlJoin join) {
            EvdeFen.Sql.SqlTable result = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply());
            return (result);
        }
        /// <summary>
        /// Splits an AND tree into [target, rest] when target, matched by reference, can be reached
        /// through AND nodes alone. It returns null for other operators, for non-condition
        /// operands, or for a node that is not a SqlCondition. Example: for (a AND b) AND c with
        /// target b, the recursive call on the left returns [b, a], giving [b, a AND c].
        /// </summary>
        private EvdeFen.Sql.SqlConditionNode[] SplitCondition(EvdeFen.Sql.SqlConditionNode node, object target) {
            if (node is EvdeFen.Sql.SqlCondition) {
                EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition) node;
                if (condition.GetLogicOp() != EvdeFen.Sql.SqlLogicalOperator.And) {
                    return (null);
                }
                EvdeFen.Sql.SqlExpression leftExpr = condition.GetLeft();
                if (!(leftExpr is EvdeFen.Sql.SqlConditionNode)) {
                    return (null);
                }
                EvdeFen.Sql.SqlConditionNode left = (EvdeFen.Sql.SqlConditionNode) leftExpr;
                EvdeFen.Sql.SqlExpression rightExpr = condition.GetRight();
                if (!(rightExpr is EvdeFen.Sql.SqlConditionNode)) {
                    return (null);
                }
                EvdeFen.Sql.SqlConditionNode right = (EvdeFen.Sql.SqlConditionNode) rightExpr;
                if ((object) left == target) {
                    return (new EvdeFen.Sql.SqlConditionNode[]{left, right});
                }
                if ((object) right == target) {
                    return (new EvdeFen.Sql.SqlConditionNode[]{right, left});
                }
                if (QueryTranslator.FindExpressionConflict(left, target) == QueryTranslator.ConflictKind.Contains) {
                    EvdeFen.Sql.SqlConditionNode[] parts = SplitCondition(left, target);
                    if (parts == null) {
                        return (null);
                    }
                    return (new EvdeFen.Sql.SqlConditionNode[]{parts[0], new EvdeFen.Sql.SqlCondition(parts[1], EvdeFen.Sql.SqlLogicalOperator.And, right)});
                }
                if (QueryTranslator.FindExpressionConflict(right, target) == QueryTranslator.ConflictKind.Contains) {
                    EvdeFen.Sql.SqlConditionNode[] parts = SplitCondition(right, target);
                    if (parts == null) {
                        return (null);
                    }
                    return (new EvdeFen.Sql.SqlConditionNode[]{parts[0], new EvdeFen.Sql.SqlCondition(parts[1], EvdeFen.Sql.SqlLogicalOperator.And, left)});
                }
            }
            return (null);
        }
    }
}
