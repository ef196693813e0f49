/*
 * Builds a two-pane picker: a tree or flat list of entries, plus one content panel per entry, of
 * which at most one starts visible. Markup fills listItemCollection through the ContentItem and
 * GroupItem setters, and a GroupItem also turns flat mode off. On load, Page_Load creates a
 * TreeCtrl and walks the collection with ProcessItem, which recurses through groups and adds one
 * node per element. For each content, ProcessItem calls AddContent with the path of node texts.
 * PageInfo must be set before load, and alreadySelected is shared across all AddContent calls so
 * the first qualifying panel wins.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.UI.Client;
using WebReports.Ajax;
using WebReports.UI.Callbacks;
using WebReports.Api;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    [ParseChildren(true)]
    [PersistChildren(true)]
    public partial class ListContentCtrl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Filled in markup order by the setters below; its Count drives the single-entry rule in
        /// AddContent.
        /// </summary>
        private ListItemCollection listItemCollection = new ListItemCollection();
        /// <summary>
        /// Stays true until a GroupItem is set; ProcessItem throws if it meets a group while this
        /// is still true.
        /// </summary>
        private bool isFlat = true;
        /// <summary>
        /// Texts of the group nodes above the item being processed, from the root down.
        /// </summary>
        private System.Collections.Generic.List<string> parentPath = new System.Collections.Generic.List<string>();

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "ListContentCtrl", false);
            TreeCtrl treeCtrl = new TreeCtrl();
            // A fresh GUID on every load, so the tree's ID is unique on the page.
            treeCtrl.ID = Guid.NewGuid().ToString();
            treeCtrl.ContainerCssClass += " wrListContentSelectContainer";
            treeCtrl.NodeCssClass += " wrListContentSelectItem";
            // isFlat must already be final here; the inner-property setters run when the markup is
            // parsed, before Load.
            treeCtrl.TreatAsListBox = this.isFlat;

            ListItemContainer.Controls.Add(treeCtrl);

            foreach (ListItemElement element in this.listItemCollection)
            {
                // Top-level elements become root nodes; their children are added inside
                // ProcessItem.
                ProcessItem(element, treeCtrl.Nodes, treeCtrl);
            }
            
            
        }
        /// <summary>
        /// Write-only; ProcessItem reads pageInfo.LanguageDict, so this must be assigned before
        /// Page_Load.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
            }
        }
        PageInfo pageInfo;
        /// <summary>
        /// Set by the first AddContent call that selects; every later panel is then hidden even if
        /// marked Selected.
        /// </summary>
        bool alreadySelected = false;

        /// <summary>
        /// The getter always returns null; each assignment from markup appends to the collection
        /// rather than replacing, so repeated tags accumulate.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListContentItem ContentItem
        {
            get
            {
                return null;
            }

            set
            {
                this.listItemCollection.Add(value);

            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListGroupItem GroupItem
        {
            get
            {
                return null;
            }

            set
            {
                // Any group forces tree mode, which ProcessItem requires.
                this.isFlat = false;
                this.listItemCollection.Add(value);
            }
        }

        /// <summary>
        /// Returns the live collection, so adding here also affects the selection rule and tree
        /// building.
        /// </summary>
        public ListItemCollection ListItems
        {
            get
            {
                return this.listItemCollection;
            }
        }

        /// <summary>
        /// Makes one node from the element's localized Name, Key, HelpKey, extra attributes and
        /// Bold flag, then either recurses into a group or hands a plain item to AddContent.
        /// Example: group "A" holding item "B" gives AddContent the path ["A","B"].
        /// </summary>
        private void ProcessItem(ListItemElement element, TreeNodeCollection nodeCollection, TreeCtrl tree)
        {
            TreeNode node = new TreeNode(TreeNode.NodeType.Any);
            node.Text = this.pageInfo.LanguageDict.GetInfo(element.Name).Html;
            node.Attributes["data-key"] = element.Key;
            node.Attributes["data-dialoghelpkey"] = element.HelpKey;
            foreach (string attributeKey in element.Attributes.Keys)
            {
                node.Attributes.Add(attributeKey,element.Attributes[attributeKey]);
            }

            if (element.Bold)
            {
                node.Attributes.Add("style", "font-weight:bold;");
            }

            // The node is attached before its children are processed, so the recursive calls add
            // into node.Nodes.
            nodeCollection.Add(node);
            
            if (element is ListGroupItem)
            {
                if (this.isFlat)
                {
                    throw new Exception("Cannot use ListGroupItem with flat=true, set flat=false");
                }
                ListGroupItem groupItem = (ListGroupItem)element;
                // A group node can be selected only when it carries its own content panel.
                node.Selectable = groupItem.GroupContent != null;
                node.Expanded = true;
                if (groupItem.GroupContent != null)
                {
                    // The group's content takes the group's key, so its panel div gets the same
                    // data-key as the node.
                    groupItem.GroupContent.Key = element.Key;
                    // The path holds the texts of the parent groups followed by this node's text.
                    AddContent(groupItem.GroupContent, tree, this.parentPath.Concat(new string[] {node.Text}).ToArray());
                }

                // Pushed before the recursion so descendants' paths include this group, and popped
                // after so siblings do not.
                this.parentPath.Add(node.Text);
                // Plain items are processed before nested groups, whatever their order in markup.
                foreach (ListItemElement item in groupItem.Items)
                {
                    ProcessItem(item, node.Nodes, tree);
                }
                foreach (ListGroupItem item in groupItem.Groups)
                {
                    ProcessItem(item, node.Nodes, tree);
                }
                this.parentPath.RemoveAt(this.parentPath.Count - 1);
            }
            else
            {
                AddContent((ListContentItem)element, tree, this.parentPath.Concat(new string[] {node.Text}).ToArray());
            }
        }

        /// <summary>
        /// Wraps the content in a div, copies Key, HelpKey and CssClass onto it when non-empty, and
        /// either selects the matching tree node or hides the div.
        /// </summary>
        public void AddContent(ListContentItem content, TreeCtrl tree, string[] nodePath)
        {
            // A single top-level entry is always shown, even when not marked Selected; with one
            // group holding several items, only the first of them passes this test.
            bool selected = (content.Selected || listItemCollection.Count == 1) && !this.alreadySelected;
            HtmlGenericControl contentDiv = new HtmlGenericControl("div");
            contentDiv.Controls.Add(content);
            if (!string.IsNullOrEmpty(content.Key))
            {
                contentDiv.Attributes["data-key"] = content.Key;
            }
            if (!string.IsNullOrEmpty(content.HelpKey))
            {
                contentDiv.Attributes["data-dialoghelpkey"] = content.HelpKey;
            }
            if (!string.IsNullOrEmpty(content.CssClass))
            {
                contentDiv.Attributes["class"] = content.CssClass;
            }
            if (selected)
            {
                // Selects the node at the same path used for this panel, so the tree and the
                // visible panel agree.
                tree.SetSelectedNode(nodePath, TreeCtrl.ExandNodesType.All);
                this.alreadySelected = true;
            }
            else
            {
                // Unselected panels are still rendered into the page, only hidden.
                contentDiv.Style["display"] = "none";
            }
            // Panels are appended in traversal order, matching the order of nodes in the tree.
            ListItemContentContainer.Controls.Add(contentDiv);
        }
    }
}
