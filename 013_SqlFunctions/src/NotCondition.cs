/*
 * A NOT node over one inner tree node that turns the inner value into its tri-state opposite. The
 * constructor records the correlation flag and the alias of the qualifying join's table; Resolve
 * takes the inner node's base value after the base class resolves.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class NotCondition : WrappedExpression, ITreeNode, IValueHolder
    {
        private bool correlated;
        private string tableAlias;

        public NotCondition(SqlConditionNot condition, ITreeNode node, SqlJoin qualifyingJoin, bool doq) : base("NOT", node)
        {
            correlated = doq;
            SetValue(condition);
            // Without a join or table the alias stays null, and IsDerived then depends only on the
            // base class.
            SqlTable table = qualifyingJoin == null ? null : qualifyingJoin.GetTable();
            tableAlias = table == null ? null : table.GetAlias();
        }

        public override void Resolve(IQueryExecutor compactNots)
        {
            base.Resolve(compactNots);
            ITreeNode inner = GetInner();
            if (inner != null)
            {
                SetValue(inner.GetBaseValue());
            }
        }

        /// <summary>
        /// Empty values give Unknown; a value equal to True gives False, and every other value,
        /// False included, gives True.
        /// </summary>
        protected override IComparableItem RewriteSource(IComparableItem value)
        {
            IComparableItem result;
            if (value.IsEmpty())
            {
                result = TriState.Unknown;
            }
            else
            {
                result = (value.CompareValue(TriState.True) == 0 ? TriState.False : TriState.True);
            }
            return result;
        }

        public override bool IsFlattened()
        {
            bool result = true;
            return result;
        }

        public override bool IsCorrelated()
        {
            bool result = base.IsCorrelated() || correlated;
            return result;
        }

        public override bool IsDerived()
        {
            bool result = tableAlias != null || base.IsDerived();
            return result;
        }

        public override string GetTableAlias()
        {
            string alias = tableAlias;
            return alias;
        }

        protected override IComparableItem RewriteTarget(IComparableItem value)
        {
            IComparableItem result = RewriteSource(value);
            return result;
        }
    }

}
