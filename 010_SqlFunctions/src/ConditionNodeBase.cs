/*
 * Holds the parsed SQL condition behind a binary condition node and builds the column metadata
 * that describes the node's result. Subclasses supply the join and the expression text, and that
 * text becomes the table name in the metadata. The condition is registered as a dependent of the
 * node when it is built, so dependency checks made by subclasses also see it.
 */
namespace SqlFunctions {
    /// <summary>
    /// Base class for condition nodes.
    /// </summary>
    internal abstract class ConditionNodeBase : BinaryExpressionBase, IConditionNode {
        private EvdeFen.Sql.SqlConditionNode condition;

        public abstract EvdeFen.Sql.SqlJoin GetJoin();

        /// <summary>
        /// Initializes a new instance of the ConditionNodeBase class.
        /// </summary>
        public ConditionNodeBase(string verb, INode from, EvdeFen.Sql.SqlConditionNode condition)
            : base(verb, from) {
            // Registering the condition as a dependent makes dependent lookups on this node, such
            // as ContainsAnyDependent in CriteriaNode, include it.
            AddDependent(condition);
            this.condition = condition;
        }

        protected override EvdeFen.Sql.ColumnInfo CreateColumnInfo(int ordinal, int jdbcType) {
            string tab = this.GetExpressionText();
            // A null expression text, as when a subclass has no join, becomes an empty string, so
            // both table fields of the metadata always hold a string.
            tab = (tab == null) ? "" : tab;
            EvdeFen.Sql.ColumnInfo ci = new EvdeFen.Sql.MetaInfo(
                ordinal,
                "",
                "",
                tab,
                tab,
                this.GetName(),
                this.GetAlias3(),
                3,
                0,
                1,
                0,
                0,
                false,
                false,
                false,
                true,
                true,
                false,
                false,
                null,
                null,
                null);
            return ci;
        }

        /// <summary>
        /// Gets the condition.
        /// </summary>
        /// <value>The condition.</value>
        public EvdeFen.Sql.SqlConditionNode GetConditionNode() {
            EvdeFen.Sql.SqlConditionNode ret = condition;
            return ret;
        }
    } // class ConditionNodeBase
} // namespace SqlFunctions
