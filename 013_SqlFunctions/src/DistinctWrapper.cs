/*
 * Wraps a column expression under the name DISTINCT so that repeated values are suppressed. Each
 * value read through RewriteSource is remembered per row collection instance, and a value already
 * seen is replaced by the null constant. Values read through GetRowValue pass through unchanged.
 * Resolve empties the remembered values, so each resolution starts fresh.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class DistinctWrapper
    : WrappedExpression
    {
        private static IComparableItem nullValue = ConstantOperand.Null;
        private static IRowCollection emptyRow = new ExpressionList(0);

        /// <summary>
        /// Maps the instance id of a row collection to the values already returned for it; only the
        /// keys are checked.
        /// </summary>
        private TypedHashtable<int, TypedHashtable<Object, Object>> seenValues =
            new TypedHashtable<int, TypedHashtable<Object, Object>>();

        public DistinctWrapper(SqlFormulaColumn column, ITreeNode parent)
        :
        base("DISTINCT", parent)
        {
            this.SetValue(column);
        }

        public override void ReplaceChild(ISegment oldChild, ISegment newChild) {
            if (newChild != null && newChild is IColumnNode) {
                // A '*' column is rejected, so DISTINCT * cannot be wrapped.
                if (StringHelper.EqualsIgnoreCase(((IColumnNode) newChild).GetText(), "*")) {
                    throw new Exception(
                        "Incorrect syntax near '*': " + GetName2()
                    );
                }
            }
            base.ReplaceChild(oldChild, newChild);
        }

        public override void Resolve(IQueryExecutor executor) {
            base.Resolve(executor);
            foreach (TypedHashtable<Object, Object> values in this.seenValues.Values) {
                values.Clear();
            }
        }

        /// <summary>
        /// This node has no output slot of its own: the index goes to the parent, and nothing
        /// happens when there is no parent.
        /// </summary>
        public override void SetOutputIndex(int index) {
            if (GetParent() != null) {
                GetParent().SetOutputIndex(index);
            }
        }

        protected override IComparableItem RewriteSource(IComparableItem item) {
            // Null or empty items become the null constant and are not recorded as seen.
            if (item == null || item.IsEmpty()) {
                return nullValue;
            }
            // When the parent is a literal node, values are grouped by its join root. Otherwise
            // they all share the one empty row collection, and so one set of seen values.
            IRowCollection row =
                GetParent() != null && GetParent().IsLiteral() ?
                ((IJoinNode) GetParent()).GetRoot() :
                emptyRow;
            if (!this.seenValues.ContainsKey(row.GetInstanceId())) {
                this.seenValues.SetItem(row.GetInstanceId(), new TypedHashtable<Object, Object>());
            }
            TypedHashtable<Object, Object> values = this.seenValues.GetItem(row.GetInstanceId());
            // Example: reading 5, 5, 7 under the same root returns 5, then the null constant, then
            // 7.
            if (values.ContainsKey(item.GetItem())) {
                return nullValue;
            }
            values.SetItem(item.GetItem(), nullValue);
            return item;
        }

        protected override IComparableItem RewriteTarget(IComparableItem item) {
            IComparableItem result = item;
            return result;
        }
    }
}
