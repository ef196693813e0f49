/*
 * Base for column nodes that wrap one inner segment and take its place in the tree. Alias,
 * expression check, resolution and column info all come from the inner segment. Values pass
 * through two hooks: RewriteSource for values built from a row by GetValueFrom, and RewriteTarget
 * for GetRowValue. The child list is built lazily and cached until ReplaceChild swaps the inner
 * segment.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal abstract class WrappedExpression
    : ScalarColumn
    {
        private ISegment inner;
        private ItemList<ISegment> children;

        protected abstract IComparableItem RewriteSource(IComparableItem item);

        protected abstract IComparableItem RewriteTarget(IComparableItem item);

        protected WrappedExpression(string name, ITreeNode parent)
        :
        base(name, parent)
        {}

        protected ITreeNode GetInner() {
            ITreeNode node = this.inner;
            return node;
        }

        /// <summary>
        /// oldChild is not compared: any replacement overwrites the inner segment and drops the
        /// cached child list.
        /// </summary>
        public override void ReplaceChild(ISegment oldChild, ISegment newChild) {
            this.inner = newChild;
            this.children = null;
        }

        /// <summary>
        /// Returns null while no inner segment is set; otherwise it returns a one-element list that
        /// is cached for later calls.
        /// </summary>
        public override ItemList<ISegment> GetChildren() {
            ItemList<ISegment> result;
            if (children != null) {
                result = this.children;
            }
            else {
                if (this.inner != null) {
                    this.children = new ItemList<ISegment>();
                    this.children.Add(this.inner);
                }
                result = this.children;
            }
            return result;
        }

        public override bool HasExpression() {
            bool result = this.inner.HasExpression();
            return result;
        }

        public override String GetTableAlias() {
            String alias = this.inner.GetTableAlias();
            return alias;
        }

        public override void Resolve(IQueryExecutor executor) {
            this.inner.Resolve(executor);
        }

        /// <summary>
        /// The inner node's value for this row goes through RewriteSource before it is used.
        /// </summary>
        protected override IComparableItem BuildCombinedOperand(IRowCollection row) {
            IComparableItem item = this.RewriteSource(((ITreeNode) this.inner).GetValueFrom(row));
            return item;
        }

        public override IComparableItem GetRowValue(IRowCollection row) {
            IComparableItem item = this.RewriteTarget(((ITreeNode) this.inner).GetRowValue(row));
            return item;
        }

        /// <summary>
        /// Without an inner segment, the base builds the info from the index alone, and offset is
        /// not used.
        /// </summary>
        protected override ColumnInfo CreateColumnInfo2(int index, int offset) {
            ColumnInfo info =
                this.inner == null ?
                base.BuildColumnInfo(index) :
                this.inner.CreateColumnInfo(index, offset);
            return info;
        }
    }
}
