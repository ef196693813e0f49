/*
 * Evaluates a logical AND or OR over two child condition nodes, and while SQL is written it folds
 * constant overrides of the children into one override for the node. Combine gives the value for
 * two known child values, and WriteSql uses it when both children carry overrides. With one
 * override, WriteSql keeps it only when that value decides the result by itself. A join, when
 * present, makes the node numeric and supplies the table alias returned as its expression text.
 */
namespace SqlFunctions {
    using System;

    /// <summary>
    /// Condition node for a logical AND / OR.
    /// </summary>
    internal class LogicalConditionNode : ConditionNodeBase {
        private EvdeFen.Sql.SqlLogicalOperator logicalOperator;

        private bool aggregate;

        private EvdeFen.Sql.SqlJoin join;

        /// <summary>
        /// Initializes a new instance of the LogicalConditionNode class.
        /// </summary>
        public LogicalConditionNode(
            EvdeFen.Sql.SqlCondition condition,
            INode from,
            EvdeFen.Sql.SqlJoin join,
            bool aggregate)
            : base("LOGICAL", from, condition) {
            this.logicalOperator = condition.GetLogicOp();
            this.join = join;
            this.aggregate = aggregate;
        }

        public override EvdeFen.Sql.SqlJoin GetJoin() {
            EvdeFen.Sql.SqlJoin ret = this.join;
            return ret;
        }

        /// <summary>
        /// Gets the operator.
        /// </summary>
        /// <value>The operator.</value>
        public EvdeFen.Sql.SqlLogicalOperator GetLogicOp() {
            EvdeFen.Sql.SqlLogicalOperator ret = this.logicalOperator;
            return ret;
        }

        public override void WriteSql(IJoinPlan context) {
            base.WriteSql(context);

            // Overrides are set on children by their own WriteSql, as CriteriaNode does for
            // variadic operands, so the base call must run first.
            ColumnDescriptor left = this.GetLeft2().GetOverride();
            ColumnDescriptor right = GetRight2().GetOverride();

            // For AND, a left child overridden to False with no override on the right makes the
            // node False. A left child overridden to True leaves the result depending on the right
            // child, so no override is set.
            if (left != null || right != null) {
                if (left != null && right != null) {
                    this.SetOverride(Combine(left, right));
                } else {
                    ColumnDescriptor single = (left != null) ? left : right;
                    if ((GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And && single.Equals((ColumnDescriptor) BooleanValue.False)) ||
                        (GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.Or && single.Equals((ColumnDescriptor) BooleanValue.True))) {
                        this.SetOverride(single);
                    }
                }
            }
        }

        protected override ColumnDescriptor Combine(ColumnDescriptor left, ColumnDescriptor right) {
            ColumnDescriptor res = null;
            if (GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And) {
                res = BooleanValue.LogicalOr(left, right);
            } else if (GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.Or) {
                res = BooleanValue.Subtract(left, right);
            } else {
                // Only And and Or are handled; any other operator fails the assertion and the
                // result falls back to Unknown.
                Assertions.AssertWithMessage(false, "Not expected logical operator " + this.logicalOperator);
                res = BooleanValue.Unknown;
            }
            return res;
        }

        protected override ColumnDescriptor CombineAggregate(ColumnDescriptor left, ColumnDescriptor right) {
            ColumnDescriptor res = Combine(left, right);
            return res;
        }

        public override bool IsBoolean() {
            bool ret = base.IsBoolean() || this.aggregate;
            return ret;
        }

        public override bool IsDeterministic() {
            bool ret = true;
            return ret;
        }

        public override bool IsNumeric() {
            bool ret = this.join != null || base.IsNumeric();
            return ret;
        }

        public override string GetExpressionText() {
            // The alias of the join's table, or null without a join or a table; the base class
            // turns null into an empty table name in the column metadata.
            string alias = (this.join == null) ? (string) null
                : (this.join.GetTable() == null) ? (string) null
                : this.join.GetTable().GetAlias();
            return alias;
        }
    } // class LogicalConditionNode
} // namespace SqlFunctions
