/*
 * Treats a list of nodes as one level of a tree and walks it by paths of node texts: each step
 * finds the first node at that level whose Text matches, then continues in that node's children.
 * Lookup, selection and creation use this walk, while sorting and filtering recurse through every
 * level in place.
 */
#region Use directives

using System;
using System.Collections.Generic;
using WebReports.UI.Controls;

#endregion

namespace WebReports.UI.Controls
{
    public class TreeNodeCollection : List<TreeNode>
    {
        /// <summary>
        /// The string goes in as Text, so it passes through the Text setter and is converted into
        /// Html, whatever the parameter's name suggests.
        /// </summary>
        public TreeNode Add(string html, TreeNode.NodeType nodeType = TreeNode.NodeType.Any)
        {
            TreeNode treeNode = new TreeNode(html, nodeType);
            this.Add(treeNode);
            return treeNode;
        }

        public TreeNode GetNode(string[] nodeNames, TreeNode.NodeType nodeType = TreeNode.NodeType.Any)
        {
            return GetNode(nodeNames, 0, nodeType);
        }

        /// <summary>
        /// nodeNames must hold at least nodeNamesIndex+1 items, or the indexing throws. For
        /// example, the path "Sales", "East" finds "Sales" here, then "East" among its children,
        /// and a missing step returns null. A type of Any matches every node.
        /// </summary>
        public TreeNode GetNode(string[] nodeNames, int nodeNamesIndex, TreeNode.NodeType nodeType)
        {
            string nodeName = nodeNames[nodeNamesIndex];
            TreeNode node = this.Find(delegate (TreeNode treeNode)
            {
                return treeNode.Text == nodeName && (nodeType == TreeNode.NodeType.Any || treeNode.Type == nodeType);
            });
            if (node != null && nodeNames.Length - 1 != nodeNamesIndex)
            {
                return node.Nodes.GetNode(nodeNames, nodeNamesIndex + 1, nodeType);
            }
            else
            {
                return node;
            }
        }

        public void SetSelectedNode(string[] nodeNames, TreeCtrl.ExandNodesType expandNodesType = TreeCtrl.ExandNodesType.All)
        {
            SetSelectedNode(nodeNames, 0, expandNodesType);
        }

        public void SetSelectedNode(string[] nodeNames, int nodeNamesIndex, TreeCtrl.ExandNodesType expandNodesType = TreeCtrl.ExandNodesType.All)
        {
            string nodeName = nodeNames[nodeNamesIndex];
            TreeNode node = this.Find(delegate (TreeNode treeNode)
            {
                return treeNode.Text == nodeName;
            });
            // A missing step ends the walk without an error and leaves the nodes already expanded
            // as they are.
            if (node != null)
            {
                // && binds before ||, so All expands every node on the path, AllExceptLast expands
                // all but the selected node, and any other value expands none. Matching here uses
                // Text only and ignores node type.
                if (expandNodesType == TreeCtrl.ExandNodesType.All || expandNodesType == TreeCtrl.ExandNodesType.AllExceptLast && nodeNames.Length - 1 > nodeNamesIndex)
                {
                    node.Expanded = true;
                }
                if (nodeNames.Length - 1 == nodeNamesIndex)
                {
                    node.Selected = true;
                }
                else
                {
                    node.Nodes.SetSelectedNode(nodeNames, nodeNamesIndex + 1, expandNodesType);
                }
            }
        }

        public TreeNode CreateNodeHierarchy(string[] nodeNames, string imageName, TreeNode.NodeType nodeType)
        {
            return CreateNodeHierarchy(nodeNames, imageName, 0, nodeType);
        }

        public TreeNode CreateNodeHierarchy(string[] nodeNames, string imageName, int nodeNamesIndex, TreeNode.NodeType nodeType)
        {
            string nodeName = nodeNames[nodeNamesIndex];
            TreeNode node = this.Find(delegate (TreeNode treeNode)
            {
                return treeNode.Text == nodeName && (nodeType == TreeNode.NodeType.Any || treeNode.Type == nodeType);
            });
            // Only newly created levels get imageName and the folder classes, and existing nodes
            // keep theirs. CssClass starts null, so += yields exactly "wrTrNd wrTrFolder".
            if (node == null)
            {
                node = this.Add(nodeName, nodeType);
                node.ImageName = imageName;
                node.CssClass += "wrTrNd wrTrFolder";
            }

            if (nodeNames.Length - 1 != nodeNamesIndex)
            {
                return node.Nodes.CreateNodeHierarchy(nodeNames, imageName, nodeNamesIndex + 1, nodeType);
            }
            else
            {
                return node;
            }
        }

        public void Sort()
        {
            // Sorts this level with String.CompareTo on Html, a culture-sensitive comparison, then
            // sorts each child level recursively.
            Sort(SortByHtmlContent);
            foreach (TreeNode treeNode in this)
            {
                treeNode.Nodes.Sort();
            }
        }

        public static int SortByHtmlContent(TreeNode node0, TreeNode node1)
        {
            return node0.Html.CompareTo(node1.Html);
        }

        /// <summary>
        /// Removes nodes that does not contain the specified searchText
        /// </summary>
        /// <param name="searchText"></param>
        /// <returns>True if one or more nodes is left, otherwise false</returns>
        public bool Filter(string searchText, bool ignoreCase = false)
        {
            // Removals are collected and applied after the loop, because a List can't change
            // during foreach. A matching node keeps all its children unfiltered, and a node that
            // doesn't match survives only if one of its descendants matches, after its own
            // children are pruned. Example with ignoreCase: given "Sales" with children "East" and
            // "West", plus "HR", searching "west" leaves only "Sales" with "West".
            List<TreeNode> itemsToRemove = new List<TreeNode>();
            if (ignoreCase)
            {
                // Both sides are lowered with ToLower, which uses the current culture, and IndexOf
                // is culture-sensitive as well.
                searchText = searchText.ToLower();
            }

            foreach (TreeNode treeNode in this)
            {
                string nodeText = ignoreCase ? treeNode.Text.ToLower() : treeNode.Text;
                if (nodeText.IndexOf(searchText) == -1) 
                {
                    if (!treeNode.Nodes.Filter(searchText, ignoreCase)) {
                        itemsToRemove.Add(treeNode);
                    }
                }
            }
            foreach (TreeNode treeNode in itemsToRemove)
            {
                Remove(treeNode);
            }
            return Count > 0;
        }
    }
}
