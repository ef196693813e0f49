/*
 * Client-side copy of a tree node's CSS class, image, checkbox flag, HTML text, attributes,
 * expanded state and child list. Load reads these values from a TreeNode and Save writes them onto
 * one.
 */
using System.Collections.Generic;
using System.Web;
using WebReports.UI.Controls;

namespace WebReports.UI.Client
{
    public class ClientTreeNode
    {
        public string CssClass;
        public string ImageName;
        public string ImageTooltip;
        public bool IsCheckbox;
        public string Html;
        public List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();
        public List<ClientTreeNode> Children = new List<ClientTreeNode>();
        public bool IsExpanded;
        public bool IsLoadChildrenDynamically;

        /// <summary>
        /// Writes display settings onto the node and adds each attribute with Attributes.Add.
        /// IsLoadChildrenDynamically becomes the data-loadchildrendynamically attribute with an
        /// empty value. Children are not written here.
        /// </summary>
        public void Save(TreeNode treeNode)
        {
            treeNode.CssClass = CssClass;
            treeNode.ImageName = ImageName;
            treeNode.ImageTooltip = ImageTooltip;
            treeNode.Checkbox = IsCheckbox;
            treeNode.Text = Html;
            foreach (var attribute in Attributes)
            {
                treeNode.Attributes.Add(attribute.Key, attribute.Value);
            }

            treeNode.Expanded = this.IsExpanded;

            if (IsLoadChildrenDynamically)
            {
                treeNode.Attributes["data-loadchildrendynamically"] = "";
            }
        }

        /// <summary>
        /// Copies a single node. Its Children list stays empty, and ClientTree.AddNodes fills it
        /// in.
        /// </summary>
        public static ClientTreeNode Load(TreeNode treeNode)
        {
            var clientNode = new ClientTreeNode();

            clientNode.CssClass = treeNode.CssClass;
            clientNode.ImageName = treeNode.ImageName;
            clientNode.ImageTooltip = treeNode.ImageTooltip;
            clientNode.IsCheckbox = treeNode.Checkbox;
            clientNode.Html = treeNode.Text;
            foreach (string key in treeNode.Attributes.Keys)
            {
                clientNode.Attributes.Add(new KeyValuePair<string, string>(key, treeNode.Attributes[key]));
            }

            clientNode.IsExpanded = treeNode.Expanded;

            // Any non-null value for this attribute counts as true, including the empty string
            // that Save writes. The loop above has already copied the attribute into Attributes as
            // well.
            if (treeNode.Attributes["data-loadchildrendynamically"] != null)
            {
                clientNode.IsLoadChildrenDynamically = true;
            }

            return clientNode;
        }
    }    
}
