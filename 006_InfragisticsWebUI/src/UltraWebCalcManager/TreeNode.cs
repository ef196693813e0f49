/*
 * Holds one parse-tree node: its text, whether it is a call or a value, the position of its token
 * in the reversed token list, its parent link and its ordered child list.
 */
using System;
using System.Collections.Generic;

namespace Infragistics.WebUI.UltraWebCalcManager
{
    public class TreeNode<T>
    {
        private T name;

        private List<TreeNode<T>> children;

        private TreeNodeType type;

        private TreeNode<T> parent;

        public TreeNode(T name, TreeNodeType type, int index)
        {
            this.name = name;

            this.type = type;

            this.children = new List<TreeNode<T>>();

            // Parent stays null until the tree sets it; the tree links its root to itself.
            this.parent = null;

            this.tokenIndex = index;
        }

        /// <summary>
        /// Leaves type at its default, which is Branch because that member's value is zero.
        /// </summary>
        public TreeNode(T name, int index)
        {
            this.name = name;

            this.children = new List<TreeNode<T>>();

            this.tokenIndex = index;

            this.parent = null;
        }

        public T Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        private int tokenIndex;

        public int TokenIndex
        {
            get { return tokenIndex; }
        }

        public List<TreeNode<T>> Children
        {
            get { return this.children; }
        }
        public TreeNode<T> Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }
        public TreeNodeType Type
        {
            get { return this.type; }
        }
    }
}
