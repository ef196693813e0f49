/*
 * Holds a node's payload, column, kind and child list, and supports adding, counting and reading
 * children.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal partial class TreeNode {
        protected internal object payload;
        private ColumnInfo column;
        private TreeNode.NodeKind kind;
        private RecordList<TreeNode> children;

        internal TreeNode() {
            this.children = new RecordList<TreeNode>();
        }

        public virtual int GetChildCount() {
            return this.children.CountItems();
        }

        public virtual TreeNode GetChild(int index) {
            return (TreeNode) this.children.GetAt(index);
        }

        public virtual void AddChild(TreeNode child) {
            this.children.Add(child);
        }

        /// <summary>
        /// Clone copies references, not contents. The clone shares the original's children list, so
        /// AddChild on either node changes both, and payload and column point to the same objects.
        /// </summary>
        public virtual TreeNode Clone() {
            TreeNode clone = new TreeNode();

            clone.CopyFrom(this);

            TreeNode tmp0065 = clone;

            return tmp0065;
        }

        protected internal void CopyFrom(TreeNode c) {
            this.payload = c.payload;
            this.column = c.column;
            this.kind = c.kind;
            this.payload = c.payload;
            this.children = c.children;
        }
    }
}
