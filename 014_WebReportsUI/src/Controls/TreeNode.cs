/*
 * Models a tree of display nodes held in memory: each node keeps raw text, an HTML form of it,
 * display flags and images, an attribute bag and a child collection. A node counts as a leaf
 * exactly when it has no children. The Text setter also fills Html, and collection code matches
 * nodes by Text but sorts them by Html. Two subclasses mark nodes as custom at construction, and
 * one of them also tags itself as a leaf through an attribute.
 */
#region Use directives

using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using WebReports.UI.Controls;

#endregion

namespace WebReports.UI.Controls
{
    public class TreeNode
    {
        private string text;
        private string html;


        private bool checkbox;
        private bool expanded;
        private bool selected;
        private bool selectable = true;
        private bool disabled;
        private bool loadChildrenDynamically;
        private bool onlyShowChildrenInSearch;
        private string cssClass;
        private string imageName;
        private bool custom;
        private string imageTooltip;
        private string rightImageName;
        private string rightImageTooltipId;
        private string imageId;
        private bool includeHamburgerButton;
        private bool includeExportButton;
        private readonly NodeType nodeType;

        /// <summary>
        /// Each node creates its own bag, so attributes set on one node never show up on another.
        /// </summary>
        private AttributeCollection attributes = new AttributeCollection(new StateBag());
        private TreeNodeCollection nodes = new TreeNodeCollection();

        /// <summary>
        /// The type is fixed here because the field is readonly; collection lookups can filter on
        /// it.
        /// </summary>
        public TreeNode(NodeType type = NodeType.Any)
        {
            this.nodeType = type;
        }

        /// <summary>
        /// Chains to the type constructor first, then sets Text, which also fills Html.
        /// </summary>
        public TreeNode(string text, NodeType type = NodeType.Any) : this(type)
        {
            Text = text;
        }

        public NodeType Type
        {
            get { return nodeType; }
        }

        public string Html
        {
            // Stores the converted value and leaves Text untouched, so Text-based lookups won't
            // see a change made only through Html.
            set { html = UIUtilities.ConvertTextToHtml(value); }
            get { return html; }
        }

        public string Text
        {
            set
            {
                text = value;
                // Keeps Html in step with Text; Filter and GetNode match on Text, while Sort
                // compares Html.
                this.Html = value;                
            }
            get { return text; }
        }

        public bool Checkbox
        {
            set { checkbox = value; }
            get { return checkbox; }
        }

        public bool Expanded
        {
            set { expanded = value; }
            get { return expanded; }
        }

        public bool Selected
        {
            set { selected = value; }
            get { return selected; }
        }

        public bool Disabled
        {
            set { disabled = value; }
            get { return disabled; }
        }

        public bool Selectable
        {
            set { selectable = value; }
            get { return selectable; }
        }

        public bool LoadChildrenDynamically
        {
            set { loadChildrenDynamically = value; }
            get { return loadChildrenDynamically; }
        }

        public bool IncludeHamburgerButton
        {
            set { includeHamburgerButton = value; }
            get { return includeHamburgerButton; }
        }

        public bool IncludeExportButton
        {
            set { includeExportButton = value; }
            get { return includeExportButton; }
        }

        /// <summary>
        /// Computed from the child count, so a node whose children load later still reads as a leaf
        /// until some are added.
        /// </summary>
        public bool Leaf
        {
            get { return nodes.Count == 0; }
        }

        public bool OnlyShowChildrenInSearch
        {
            set { onlyShowChildrenInSearch = value; }
            get { return onlyShowChildrenInSearch; }
        }

        public string CssClass
        {
            set { cssClass = value; }
            get { return cssClass; }
        }

        public string ImageName
        {
            set { imageName = value; }
            get { return imageName; }
        }

        public bool Custom
        {
            set { custom = value; }
            get { return custom; }
        }

        public string ImageTooltip
        {
            set { imageTooltip = value; }
            get { return imageTooltip; }
        }

        public string NodeTooltip
        {
            set
            {
                // The tooltip has no field of its own; it lives in the title entry of Attributes.
                this.Attributes["title"] = value;
            }
            get
            {
                return this.Attributes["title"];
            }
        }

        public void ShowStandardToolTip(bool isShow)
        {
            // The flag is inverted: true assigns null and false sets "1", so the value "1" is set
            // only when isShow is false.
            Attributes["data-showstandardtooltip"] = isShow? null : "1";
        }

        public string RightImageName
        {
            set { rightImageName = value; }
            get { return rightImageName; }
        }

        public string RightImageTooltipId
        {
            set { rightImageTooltipId = value; }
            get { return rightImageTooltipId; }
        }

        public string ImageId
        {
            set { imageId = value; }
            get { return imageId; }
        }

        public AttributeCollection Attributes
        {
            get { return attributes; }
        }

        public TreeNodeCollection Nodes
        {
            get { return nodes; }
        }

        /// <summary>
        /// Recurses depth-first and sets the flag on every descendant; CollapseAll does the same
        /// with false.
        /// </summary>
        public void ExpandAll()
        {
            this.Expanded = true;
            foreach (TreeNode node in nodes)
            {
                node.ExpandAll();
            }
        }

        public void CollapseAll()
        {
            this.Expanded = false;
            foreach (TreeNode node in nodes)
            {
                node.CollapseAll();
            }
        }

        public enum NodeType
        {
            Any,
            Entity,
            Category
        }
    }

    /// <summary>
    /// A folder that marks itself Custom; unlike CustomTreeNode it adds no data-leaf attribute.
    /// </summary>
    public class CustomTreeFolder : TreeNode
    {
        public CustomTreeFolder() : base()
        {
            Initialize();
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, because C# prefers the
        /// candidate that needs no omitted optional arguments.
        /// </summary>
        public CustomTreeFolder(string text = null) : base(text)
        {           
            Initialize();
        }

        private void Initialize()
        {
            this.Custom = true;            
        }
    }

    public class CustomTreeNode : TreeNode
    {
        public CustomTreeNode() : base()
        {
            Initialize();
        }

        public CustomTreeNode(string text) : base(text)
        {
            Initialize();
        }

        private void Initialize()
        {
            this.Custom = true;
            // data-leaf is set in the attributes whatever the Leaf property says, and Leaf still
            // counts children.
            this.Attributes.Add("data-leaf", "1");
        }
    }
}
