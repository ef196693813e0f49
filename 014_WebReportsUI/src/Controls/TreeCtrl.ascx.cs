/*
 * Renders a client-side tree or list box as nested HTML divs during Page_Load, passing CSS class
 * names and client callback names to the browser script through data- attributes on the container.
 * A hosting page sets the public fields and setters and fills Nodes before Page_Load runs.
 * Page_Load reads that state once, configures the optional search box, adds a startup script that
 * calls Utilities.TreeCtrl.OnLoad with the container's client id, and walks the node collection
 * recursively through AddNodes. When the markup supplies no TreeContainer, a bare container and
 * content div are built in code and the search setup is skipped. GetNode, SetSelectedNode,
 * CreateNodeHierarchy and Sort pass straight through to the node collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;
using System.Web.UI.WebControls;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
    public class TreeCtrl : UserControl
    {
        /// <summary>
        /// FilterTree and Callback can be combined (value 3), and Page_Load treats that value as
        /// offering both modes with a mode-switch button.
        /// </summary>
        [Flags]
        public enum SearchModes
        {
            None = 0,
            FilterTree = 1,
            Callback = 2,
        }

        /// <summary>
        /// ExpandPath and CollapseAll reuse the values of All and None, so the names in each pair
        /// cannot be told apart once passed to SetSelectedNode.
        /// </summary>
        public enum ExandNodesType
        {
            All = 0,
            None = 1,
            AllExceptLast = 2,
            ExpandPath = All,
            CollapseAll = None,
        }

        protected PopupMenuCtrl wrTreeSearchModeSelect;
        protected HtmlGenericControl SearchBoxContainer;
        protected HtmlInputText SearchBox;
        protected HtmlImage SearchBoxClearButton;
        protected HtmlImage SearchBoxModeButton;
        protected HtmlImage SearchBoxSearchButton;
        protected HtmlGenericControl TreeHeader;
        protected HtmlGenericControl TreeHeaderLbl;
        protected HtmlButton AddRootFolderButton;
        protected HtmlButton AddFormulaButton;
        protected HtmlGenericControl TreeContainer;
        protected HtmlGenericControl TreeContent;
        protected HtmlGenericControl TreeDragHandle;

        /// <summary>
        /// Default CSS class names; several can be replaced through the setters below, and
        /// Page_Load passes them to the client in data- attributes on the container.
        /// </summary>
        private string containerCssClass = "wrTree";
        private string contentCssClass = "wrTreeContent";
        /// <summary>
        /// Relative image path; it is sent as data-arrowimage only when the control is not in
        /// list-box mode.
        /// </summary>
        private string arrowImg = "Images/ArrowCollapse.png";
        private string levelCssClass = "wrTrLv";
        private string nodeCssClass = "wrTrNd";
        private string checkboxCssClass = "wrTrCb";
        private string arrowImageCssClass = "wrTrEi";
        private string imageCssClass = "wrTrI";
        private string disabledCssClass = "wrTrDsbd";
        private string treeHeaderCssClass = "wrTrHeader";
        private string selectedCssClass = "wrTreeItemSelected";
        private string leafCssClass = "wrTrLf";

        private bool visible = true;
        private bool selectable = true;

        /// <summary>
        /// Language dictionary keys looked up through PageInfo.LanguageDict for the search
        /// placeholders and button texts; assign other keys to show other text.
        /// </summary>
        public string SearchBoxFilterModePlaceholderId = "TreeSearchPlaceholderText";
        public string SearchBoxCallbackModePlaceholderId = "ReportTreeSearchDescriptionsPlaceholderText";
        public string AddRootFolderButtonId = "ReportTreeAddRootFolderButton";
        public string AddFormulaButtonId = "ReportTreeAddFormulaButton";
        private string onClientLoad;
        private string onClientAfterSelectionChange;
        private string onClientAfterNodeChecked;
        private string onClientDblClick;
        private string onClientImgClick;
        private bool treatAsListBox;
        private bool multiSelect;
        private string emptyText;
        /// <summary>
        /// Root nodes filled by the hosting page. Page_Load renders them if there are any, and
        /// otherwise shows emptyText.
        /// </summary>
        private TreeNodeCollection nodeCollection = new TreeNodeCollection();
        public PageInfo PageInfo;
        public SearchModes SearchMode;
        public string TreeHeaderLblId;
        public bool IncludeAddNodeButton;
        public bool IncludeAddRootFolderButton;
        public bool Resizable;
        public bool IncludeAddFormulaButton;
        public bool UseSelectedImages;

        /// <summary>
        /// Each field and setter value is read only here, so the hosting page must set them and
        /// fill Nodes before this runs; later changes do not reach the rendered markup.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // A null TreeContainer means the markup declared no full tree layout. Because this is
            // the first branch of the chain, any search mode set on such a tree is ignored, and
            // the header, search box and buttons do not exist.
            if (TreeContainer == null)
            {
                // This is not a full blown tree. Create a small version of the tree with no search controls and such.
                TreeContainer = new HtmlGenericControl("div");
                TreeContainer.ID = "TreeContainer";
                TreeContainer.Attributes["runat"] = "server";
                TreeContainer.Attributes["data-tree"] = "1";

                TreeContent = new HtmlGenericControl("div");
                TreeContent.ID = "TreeContent";
                TreeContent.Attributes["runat"] = "server";
                TreeContent.Attributes["tabindex"] = "0";
                // tabindex 0 makes the content div focusable, so the focus and keyboard handlers
                // below receive events.
                TreeContent.Attributes["onfocus"] = "Utilities.TreeCtrl.OnFocus(event);";
                TreeContent.Attributes["onblur"] = "Utilities.TreeCtrl.OnBlur(event);";
                TreeContent.Attributes["onclick"] = "Utilities.TreeCtrl.OnClick(event);";
                TreeContent.Attributes["ondblclick"] = "Utilities.TreeCtrl.OnDblClick(event);";
                TreeContent.Attributes["onkeydown"] = "Utilities.TreeCtrl.OnKeyDown(event);";
                TreeContent.Attributes["onkeypress"] = "Utilities.TreeCtrl.OnKeypress(event);";

                TreeContainer.Controls.Add(TreeContent);

                TreeDragHandle = new HtmlGenericControl("div");
                TreeDragHandle.ID = "TreeDragHandle";
                TreeDragHandle.Attributes["class"] = "wrTreeDragHandle";
                TreeDragHandle.Attributes["runat"] = "server";
                // The drag handle is added before the container, so it renders ahead of the tree.
                // Resizable still decides below whether it is shown.
                Controls.Add(TreeDragHandle);
                Controls.Add(TreeContainer);
            }
            else if (SearchMode == SearchModes.None)
            {
                SearchBoxContainer.Visible = false;
                TreeContainer.Attributes["data-searchmode"] = "None";
            }
            else
            {
                // Any search mode needs PageInfo for the language lookups below, so a missing
                // PageInfo stops here with an exception.
                if (PageInfo == null)
                    throw new Exception("PageInfo must be set if tree search is enabled");

                // This is appended before the class attribute is written further down, so search
                // trees carry both class names.
                containerCssClass += " wrTreeWithSearch";

                // This is an exact equality test. Only a pure FilterTree mode gets the filter
                // placeholder; Callback or the combined value 3 gets the callback placeholder.
                SearchBox.Attributes["placeholder"] = PageInfo.LanguageDict.GetInfo(SearchMode == SearchModes.FilterTree ? SearchBoxFilterModePlaceholderId : SearchBoxCallbackModePlaceholderId, false).Html;
                // Cancels Enter (key code 13) in the search box, so the browser's default action
                // for that key does not run.
                SearchBox.Attributes["onkeydown"] = "if (event.keyCode == 13) return false;";

                // x & (x - 1) clears the lowest set bit. 1&0=0 and 2&1=0 give zero, while 3&2=2
                // means both modes are on, so the mode button is shown.
                if ((SearchMode & (SearchMode - 1)) != 0)  // SearchMode has more than one flag
                {
                    SearchBoxContainer.Attributes["class"] += " wrTrSearchBoxContainerWithSettingsButton";
                    SearchBoxModeButton.Visible = true;
                }

                // Trees in filter-only mode get no search button.
                if (SearchMode.HasFlag(SearchModes.Callback))
                    SearchBoxSearchButton.Visible = true;

                // Both placeholders are sent as JSON keyed by enum name ("FilterTree", "Callback")
                // so the client can swap the text when the mode changes without a round trip.
                TreeContainer.Attributes["data-searchplaceholdertext"] = Json.Serialize(new Dictionary<string, string>
                {
                    { SearchModes.FilterTree.ToString(), PageInfo.LanguageDict.GetInfo(SearchBoxFilterModePlaceholderId, false).Html },
                    { SearchModes.Callback.ToString(), PageInfo.LanguageDict.GetInfo(SearchBoxCallbackModePlaceholderId, false).Html }
                });

                // The popup receives the same PageInfo before the two mode entries, keyed "filter"
                // and "callback", are added.
                wrTreeSearchModeSelect.PageInfo = PageInfo;

                wrTreeSearchModeSelect.AddItem(new PopupMenuItem("TreeSearchModeFilter", "filter"), null);
                wrTreeSearchModeSelect.AddItem(new PopupMenuItem("TreeSearchModeDescription", "callback"), null);
            }

            if (treatAsListBox)
            {
                containerCssClass += " wrListBoxTree";
            }

            // apply values of any public properties set by the page that uses the tree control
            TreeContainer.Attributes["class"] = string.Format("{0} {1}", containerCssClass, "wrDisableSelection").Trim();
            TreeContent.Attributes["class"] = contentCssClass;
            TreeContainer.Attributes["data-selectedclass"] = selectedCssClass;
            // Returning false from onselectstart cancels text selection that starts inside the
            // tree.
            TreeContainer.Attributes["onselectstart"] = "return false;";

            // The attribute is written with an empty value, so its presence alone carries the
            // setting. The same applies to data-includeaddnodebutton, data-rightimg and
            // data-isempty.
            if (UseSelectedImages)
                TreeContainer.Attributes["data-useselectedimages"] = "";

            if (TreeHeader != null)
                TreeHeader.Attributes["class"] = treeHeaderCssClass;

            // TreeHeaderLbl is used only when a label id is given, so a tree without a header
            // label must leave TreeHeaderLblId null.
            if (TreeHeaderLblId != null)
            {
                if (PageInfo == null)
                    throw new Exception("PageInfo must be set to fetch language data for tree header");

                TreeHeaderLbl.InnerText = PageInfo.LanguageDict.GetInfo(TreeHeaderLblId, false).Html;
            }

            // SearchBoxContainer and PageInfo are used here without checks. A tree that declares
            // this button must also have the search box container, and PageInfo is needed when the
            // button is shown. When the button is left out, the container gets an extra class.
            if (AddRootFolderButton != null)
            {
                if (!IncludeAddRootFolderButton)
                {
                    AddRootFolderButton.Visible = false;
                    SearchBoxContainer.Attributes["class"] += " wrTrSearchBoxContainerNoAddRootButton";
                }
                else
                {
                    AddRootFolderButton.InnerText = PageInfo.LanguageDict.GetInfo(AddRootFolderButtonId, false).Html;
                }
            }

            // PageInfo must be set whenever this button is included, because its text comes from
            // the language dictionary.
            if (AddFormulaButton != null && IncludeAddFormulaButton)
            {
                AddFormulaButton.InnerText = PageInfo.LanguageDict.GetInfo(AddFormulaButtonId, false).Html;
            }

            // A non-resizable tree keeps its handle in the control tree, but the handle is not
            // rendered.
            if (!Resizable)
            {
                TreeDragHandle.Visible = false;
            }

            if (IncludeAddNodeButton)
            {
                TreeContainer.Attributes.Add("data-includeaddnodebutton", "");
            }

            // List-box mode leaves out the arrow, level, checkbox, image and leaf settings, so the
            // client receives only the node and disabled classes.
            if (!treatAsListBox)
            {
                TreeContainer.Attributes["data-arrowimage"] = arrowImg;
                TreeContainer.Attributes["data-levelclass"] = levelCssClass;
                TreeContainer.Attributes["data-checkboxclass"] = checkboxCssClass;
                TreeContainer.Attributes["data-arrowimageclass"] = arrowImageCssClass;
                TreeContainer.Attributes["data-imageclass"] = imageCssClass;
                TreeContainer.Attributes["data-leafclass"] = leafCssClass;
            }

            TreeContainer.Attributes["data-nodeclass"] = nodeCssClass;
            TreeContainer.Attributes["data-disabledclass"] = disabledCssClass;

            // Attributes are written only for non-default values. selectable defaults to true and
            // multiSelect to false, so a missing attribute means the default.
            if (!selectable)
            {
                TreeContainer.Attributes["data-selectable"] = "0";
            }

            if (multiSelect)
            {
                TreeContainer.Attributes["data-multiselect"] = "1";
            }

            // The startup script is added as the last child of TreeContainer, so it comes after
            // the content already there. ClientID ties the call to this instance.
            var script = new HtmlGenericControl("script");
            script.Attributes["type"] = "text/javascript";
            var literal = new Literal();
            literal.Text = string.Format("if(Utilities != null)Utilities.TreeCtrl.OnLoad('{0}');", TreeContainer.ClientID);
            script.Controls.Add(literal);
            TreeContainer.Controls.Add(script);

            // add page specific function calls to the client-side load function
            if (!string.IsNullOrEmpty(onClientLoad))
            {
                // A second script calls the page's function by name with the container id. For
                // example, a value of "initTree" produces initTree('<client id>').
                script = new HtmlGenericControl("script");
                script.Attributes["type"] = "text/javascript";
                literal = new Literal();
                literal.Text = string.Format(" {0}('{1}');", onClientLoad, TreeContainer.ClientID);
                script.Controls.Add(literal);
                TreeContainer.Controls.Add(script);
            }

            // Callback names go to the client as plain strings in data- attributes. A name left
            // unset adds no attribute.
            if (!string.IsNullOrEmpty(onClientAfterSelectionChange))
            {
                TreeContainer.Attributes["data-afterselchange"] = onClientAfterSelectionChange;
            }

            if (!string.IsNullOrEmpty(onClientAfterNodeChecked))
            {
                TreeContainer.Attributes["data-afterchecked"] = onClientAfterNodeChecked;
            }

            if (!string.IsNullOrEmpty(onClientDblClick))
            {
                TreeContainer.Attributes["data-dblclick"] = onClientDblClick;
            }

            if (!string.IsNullOrEmpty(onClientImgClick))
            {
                TreeContainer.Attributes["data-imgclick"] = onClientImgClick;
            }

            // The tree is hidden with display:none rather than left out, so its markup is still
            // rendered.
            if (!visible)
            {
                TreeContainer.Style["display"] = "none";
            }

            // Empty text appears only when there are no root nodes. With neither nodes nor
            // emptyText, the content div stays empty and data-isempty is not set.
            if (nodeCollection.Count > 0)
            {
                AddNodes(nodeCollection, TreeContent);
            }
            else
            {
                if (emptyText != null)
                {
                    TreeContent.InnerHtml = string.Format("<div class='wrReportsTreeEmptyText'>{0}</div>", emptyText);
                    TreeContainer.Attributes["data-isempty"] = "";
                }
            }
        }

        /// <summary>
        /// Renders each node as a data-node div. It holds a highlight container (checkbox, text
        /// container, add, export and menu buttons) and, for nodes with children, a level div
        /// filled by a recursive call, so the markup nests the same way as the node tree.
        /// </summary>
        private void AddNodes(TreeNodeCollection nodes, HtmlGenericControl container)
        {
            foreach (TreeNode node in nodes)
            {
                var nodeParentDiv = new HtmlGenericControl("div");
                nodeParentDiv.Attributes["data-node"] = "1";
                // A node's own CssClass replaces the default node class instead of being added to
                // it.
                nodeParentDiv.Attributes["class"] = !(string.IsNullOrEmpty(node.CssClass)) ?
                    node.CssClass : nodeCssClass;
                
                var highlightContainer = new HtmlGenericControl("div");
                highlightContainer.Attributes["class"] = "wrTrHighlightContainer";
                nodeParentDiv.Controls.Add(highlightContainer);

                // The checkbox is the first child of the highlight container, ahead of the text.
                if (node.Checkbox)
                {
                    var cb = new HtmlInputCheckBox();
                    cb.Attributes["class"] = checkboxCssClass;
                    highlightContainer.Controls.Add(cb);
                }

                var textHighlightContainer = new HtmlGenericControl("div");
                textHighlightContainer.Attributes["class"] = "wrTrNodeTextHighlightContainer";
                highlightContainer.Controls.Add(textHighlightContainer);

                // A node with children, or with children to be loaded later, gets the expand arrow
                // at index 0 of the text container, ahead of the image and text. Any other node is
                // marked as a leaf.
                if (node.Nodes.Count > 0 || node.LoadChildrenDynamically)
                {
                    var ei = new HtmlGenericControl("div");
                    ei.Attributes["class"] = arrowImageCssClass;
                    if (node.Expanded)
                        ei.Attributes["class"] += " wrTrEiOpen";
                    // visibility:hidden keeps the arrow's space, so the node's text stays aligned
                    // with its siblings.
                    if (node.OnlyShowChildrenInSearch)
                        ei.Style.Add(HtmlTextWriterStyle.Visibility, "hidden");

                    if (node.Expanded)
                    {
                        nodeParentDiv.Attributes["data-wasexpanded"] = "1";
                    }

                    if (node.OnlyShowChildrenInSearch)
                    {
                        nodeParentDiv.Attributes.Add("data-onlyshowchildreninsearch", "1");
                    }

                    textHighlightContainer.Controls.AddAt(0, ei);
                }
                else if (!string.IsNullOrEmpty(leafCssClass))
                {
                    nodeParentDiv.Attributes["class"] += " " + leafCssClass;
                }

                // These flags go into node.Attributes, and the loop further down copies them onto
                // the text span, so they must be set before that loop. They also stay on the node
                // object afterwards.
                if (!node.Selectable)
                {
                    node.Attributes["data-selectable"] = "0";
                }

                if (node.LoadChildrenDynamically)
                {
                    node.Attributes["data-loadchildrendynamically"] = "";
                }

                if (node.Custom)
                {
                    node.Attributes["data-custom"] = "1";
                }

                // The last four characters of ImageName are dropped and .png is added, with
                // "Selected" inserted for selected nodes when UseSelectedImages is set. For
                // example, "Folder.png" becomes Images/Folder.png or Images/FolderSelected.png. A
                // name shorter than four characters makes Substring throw.
                if (!(string.IsNullOrEmpty(node.ImageName)))
                {
                    var carImage = new HtmlImage();
                    carImage.ID = !(string.IsNullOrEmpty(node.ImageId)) ? node.ImageId : "" ;
                    // The hover class is added only when an image-click handler name is set.
                    carImage.Attributes["class"] = imageCssClass + (!string.IsNullOrEmpty(onClientImgClick) ? " wrTrActiveImgHover" : "");
                    carImage.Src = string.Format("Images/{0}{1}.png",
                        node.ImageName.Substring(0, node.ImageName.Length - 4),
                        UseSelectedImages && node.Selected ? "Selected" : "");
                    carImage.Attributes["title"] = node.ImageTooltip;
                    carImage.Alt = "";
                    textHighlightContainer.Controls.Add(carImage);
                    // data-imagename holds the resolved Src, including any Selected suffix.
                    nodeParentDiv.Attributes["data-imagename"] = carImage.Src;
                }

                var nodeSpan = new HtmlGenericControl("span");
                if (node.Checkbox)
                {
                    nodeSpan.Attributes["class"] = "wrMdl";
                }
                nodeSpan.InnerHtml = node.Html;
                // Copies every node attribute, including the flags set above, onto the span, so
                // the span is the element that carries them.
                foreach (string k in node.Attributes.Keys)
                {
                    nodeSpan.Attributes.Add(k, node.Attributes[k]);
                }

                textHighlightContainer.Controls.Add(nodeSpan);

                if (!string.IsNullOrEmpty(node.RightImageName))
                {
                    var img = new HtmlImage();
                    img.Attributes["class"] = "wrTrIRight";
                    img.Src = string.Format("Images/{0}", node.RightImageName);
                    if (node.RightImageTooltipId != null)
                    {
                        // Only the language id is written here, not any tooltip text.
                        img.Attributes["data-languageid"] = node.RightImageTooltipId;
                    }
                    img.Alt = "";
                    textHighlightContainer.Attributes["data-rightimg"] = "";
                    textHighlightContainer.Controls.Add(img);
                }

                // The add-node button goes only on true leaves: nodes with no children and no
                // dynamic loading.
                if (node.Nodes.Count == 0 && !node.LoadChildrenDynamically && IncludeAddNodeButton)
                {
                    var img = new HtmlImage();
                    img.Attributes["class"] = "wrTrAddNodeButton";
                    img.Src = "Images/AddFieldArrow.png";
                    img.Alt = "";

                    highlightContainer.Controls.Add(img);
                }

                container.Controls.Add(nodeParentDiv);

                // The disabled and selected classes are appended to the span's existing class
                // (wrMdl for checkbox nodes). Trim removes the leading space when the span had no
                // class.
                if (node.Disabled)
                {
                    nodeSpan.Attributes["class"] = string.Format("{0} {1}", nodeSpan.Attributes["class"], disabledCssClass).Trim();
                    nodeParentDiv.Attributes["data-disabled"] = "1";
                }

                if (node.Selected)
                {
                    nodeSpan.Attributes["class"] = string.Format("{0} {1}", nodeSpan.Attributes["class"], selectedCssClass).Trim();
                    nodeSpan.Attributes["id"] = "TreeSelectedNode";
                    nodeParentDiv.Attributes["class"] += " wrTreeNodeContainerSelected";
                }

                if (node.IncludeExportButton)
                {
                    var btnExport = new HtmlGenericControl("button");
                    btnExport.Attributes["class"] = "wrImageOnlyButton wrTrDefaultExportButton";
                    btnExport.Attributes["type"] = "button";
                    highlightContainer.Controls.Add(btnExport);
                }
                if (node.IncludeHamburgerButton)
                {
                    var btnMenu = new HtmlGenericControl("button");
                    btnMenu.Attributes["class"] = "wrImageOnlyButton wrTrHamburgerMenu";
                    btnMenu.Attributes["type"] = "button";
                    highlightContainer.Controls.Add(btnMenu);
                }
                

                // Only nodes that already have children get a level div, so dynamically loaded
                // nodes get none here. data-lvl is "1" at every depth.
                if (node.Nodes.Count > 0)
                {
                    var childContainer = new HtmlGenericControl("div");
                    childContainer.Attributes["data-lvl"] = "1";
                    childContainer.Attributes["class"] = levelCssClass;

                    // Collapsed nodes still render their children, hidden with display:none, so
                    // expanding works on markup that is already in the page.
                    if (!node.Expanded)
                    {
                        childContainer.Style["display"] = "none";
                    }

                    nodeParentDiv.Controls.Add(childContainer);

                    AddNodes(node.Nodes, childContainer);
                }
            }
        }

        /// <summary>
        /// This setter writes to TreeContainer at once, so TreeContainer must exist when it is set.
        /// It also stores the text for Page_Load to show when there are no nodes.
        /// </summary>
        public string EmptyText
        {
            set
            {
                TreeContainer.Attributes["data-emptytext"] = value;
                emptyText = value;
            }
        }

        /// <summary>
        /// Page_Load may append wrTreeWithSearch and wrListBoxTree to this value before writing the
        /// container's class, so set it before Page_Load.
        /// </summary>
        public string ContainerCssClass
        {
            get { return containerCssClass; }
            set { containerCssClass = value; }
        }

        /// <summary>
        /// This and the setters that follow only store values for Page_Load and AddNodes to read,
        /// so they affect the output only when set before Page_Load.
        /// </summary>
        public string LevelCssClass
        {
            set { levelCssClass = value; }
        }

        public string NodeCssClass
        {
            get { return nodeCssClass; }
            set { nodeCssClass = value; }
        }

        public string CheckboxCssClass
        {
            set { checkboxCssClass = value; }
        }

        public string ArrowImageCssClass
        {
            set { arrowImageCssClass = value; }
        }

        public string ImageCssClass
        {
            set { imageCssClass = value; }
        }

        public string SelectedCssClass
        {
            set { selectedCssClass = value; }
        }

        public string DisabledCssClass
        {
            set{ disabledCssClass = value; }
        }

        public string TreeHeaderCssClass
        {
            get { return treeHeaderCssClass; }
            set { treeHeaderCssClass = value; }
        }

        public string OnClientLoad
        {
            set { onClientLoad = value; }
        }

        public string OnClientAfterSelectionChange
        {
            set { onClientAfterSelectionChange = value; }
        }

        public string OnClientAfterNodeChecked
        {
            set { onClientAfterNodeChecked = value; }
        }

        public string OnClientDblClick
        {
            set { onClientDblClick = value; }
        }

        public string OnClientImgClick
        {
            set { onClientImgClick = value; }
        }

        /// <summary>
        /// Stores a flag only. A false value makes Page_Load render the tree with display:none
        /// instead of leaving it out.
        /// </summary>
        public bool Visible
        {
            set { visible = value; }
        }

        public bool TreatAsListBox
        {
            set { treatAsListBox = value; }
        }

        public bool Selectable
        {
            set { selectable = value; }
        }

        public bool MultiSelect
        {
            set { multiSelect = value; }
        }

        /// <summary>
        /// Returns the live root collection. Callers add nodes to it, because the collection itself
        /// cannot be replaced.
        /// </summary>
        public TreeNodeCollection Nodes
        {
            get { return nodeCollection; }
        }

        public TreeNode GetNode(string[] nodeNames, TreeNode.NodeType nodeType)
        {
            return Nodes.GetNode(nodeNames, nodeType);
        }

        /// <summary>
        /// Callers that pass no expansion mode get All, which is the same value as ExpandPath.
        /// </summary>
        public void SetSelectedNode(string[] nodeNames, ExandNodesType expandNodesType = ExandNodesType.All)
        {
            Nodes.SetSelectedNode(nodeNames, expandNodesType);
        }

        public TreeNode CreateNodeHierarchy(string[] nodeNames, string imageName,
            TreeNode.NodeType nodeType)
        {
            return Nodes.CreateNodeHierarchy(nodeNames, imageName, nodeType);
        }

        public void Sort()
        {
            Nodes.Sort();
        }
    }
}
