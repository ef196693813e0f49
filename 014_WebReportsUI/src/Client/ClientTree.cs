/*
 * Converts a TreeCtrl's node hierarchy into a ClientTree by walking it depth first. AddNodes loads
 * each node, appends it, then recurses into that node's children, passing the new node's Children
 * list. The client tree therefore keeps the control's nesting and sibling order.
 */
using System.Collections.Generic;
using System.Web;
using WebReports.UI.Controls;

namespace WebReports.UI.Client
{
    public class ClientTree
    {
        public List<ClientTreeNode> Nodes = new List<ClientTreeNode>();
        
        public static ClientTree Load(TreeCtrl treeCtrl)
        {
            var tree = new ClientTree();

            AddNodes(treeCtrl.Nodes, tree.Nodes);

            return tree;
        }

        public static void AddNodes(TreeNodeCollection nodes, List<ClientTreeNode> nodeList)
        {
            foreach (TreeNode child in nodes)
            {
                ClientTreeNode clientTreeNode = ClientTreeNode.Load(child);
                
                nodeList.Add(clientTreeNode);

                AddNodes(child.Nodes, clientTreeNode.Children);
            }
        }
    }
}
