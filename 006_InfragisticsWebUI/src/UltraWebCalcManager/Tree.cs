namespace Infragistics.WebUI.UltraWebCalcManager
{
    /// <summary>
    /// Built top-down from a prefix token stream; AddNode attaches to the current branch and
    /// EndChildren climbs back up.
    /// </summary>
    public class Tree<T>
    {

        /// <summary>
        /// Root node of the tree.
        /// </summary>
        private TreeNode<T> root;

        private TreeNode<T> currentNode;

        public TreeNode<T> Root
        {
            get { return this.root; }
        }

        public void AddNode(T name, TreeNodeType type, int index)
        {
            TreeNode<T> node = new TreeNode<T>(name, type, index);

            //If the tree is empty
            //don't add as a child since it is the parent node
            if (this.root == null)
            {
                this.root = node;
                // The root is its own parent, so climbing from the root in EndChildren stays at
                // the root instead of reaching null.
                this.root.Parent = this.root;
            }
            else
            {
                node.Parent = this.currentNode;

                // Children are inserted at the front, so a branch ends up holding its arguments in
                // the reverse of the order they were added.
                this.currentNode.Children.Insert(0, node);
            }

            if (type == TreeNodeType.Branch)
            {
                this.currentNode = node;
            }

        }

        public void EndChildren()
        {
            // Stops at a node whose parent has a null name; with a null root name the tree would
            // never climb past it.
            if (this.currentNode != null && this.currentNode.Parent.Name != null)
            {
                this.currentNode = this.currentNode.Parent;
            }
        }
    }
}
