/*
 * Builds the tree control's markup: a popup search-mode menu, a header with its label, a search
 * bar, a drag handle, and the tree container whose content div takes keyboard and mouse events.
 * FrameworkInitialize calls the tree builder. The tree builder disables view state and appends the
 * top-level parts in that order, and the search bar and container builders nest their own children
 * the same way. Browser events are wired through attributes that call Utilities.TreeCtrl handlers,
 * while the server side keeps a field for each named part.
 */
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;

namespace ASP
{
    public class treectrl_ascx : WebReports.UI.Controls.TreeCtrl
    {
        /// <summary>
        /// Shared by every instance. The first construction sets it to true.
        /// </summary>
        private static bool @__initialized;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public treectrl_ascx() {
            // Ties each instance to its markup file.
            this.AppRelativeVirtualPath = "~/TreeCtrl.ascx";
            if ((treectrl_ascx.@__initialized == false)) {
                treectrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if the profile is not a DefaultProfile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if the application object is not a global_asax.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Creates the search-mode popup menu with MenuType Active. It is initialized on this page
        /// before its properties are set.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private ASP.popupmenuctrl_ascx @__BuildControlwrTreeSearchModeSelect() {
            ASP.popupmenuctrl_ascx @__ctrl;
            @__ctrl = new ASP.popupmenuctrl_ascx();
            this.wrTreeSearchModeSelect = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrTreeSearchModeSelect";
            @__ctrl.MenuType = global::WebReports.UI.Controls.PopupMenuType.Active;
            return @__ctrl;
        }

        /// <summary>
        /// Setting type=button stops a click on the add-root-folder button from submitting the
        /// form. Its classes are written as a raw attribute.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlButton @__BuildControlAddRootFolderButton() {
            System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlButton();
            this.AddRootFolderButton = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "button");
            @__ctrl.ID = "AddRootFolderButton";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrImageOnlyButton wrMainReportsTreeAddRootFolderButton");
            return @__ctrl;
        }
        
        /// <summary>
        /// The search box turns off browser autocomplete and calls the client key-up handler on
        /// every key release. This builder sets no value, so the box starts empty.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlSearchBox() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.SearchBox = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text");
            @__ctrl.ID = "SearchBox";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("autocomplete", "off");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrFlatInput wrTrSearchBox");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onkeyup", "Utilities.TreeCtrl.OnSearchKeyUp(event);");
            return @__ctrl;
        }
        
        /// <summary>
        /// The clear button is an image with an onclick handler. Its alt text is set to an empty
        /// string.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlImage @__BuildControlSearchBoxClearButton() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.SearchBoxClearButton = @__ctrl;
            @__ctrl.Src = "Images/SearchBoxClearButton.png";
            @__ctrl.ID = "SearchBoxClearButton";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTrSearchBoxClearButton");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onclick", "Utilities.TreeCtrl.OnSearchClear(event);");
            @__ctrl.Alt = "";
            return @__ctrl;
        }
        
        /// <summary>
        /// The mode and search buttons start with Visible false. ASP.NET renders no HTML for an
        /// invisible control, so these images appear only if Visible is set to true later in the
        /// request.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlImage @__BuildControlSearchBoxModeButton() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.SearchBoxModeButton = @__ctrl;
            @__ctrl.Src = "Images/TreeGeneralNode.png";
            @__ctrl.Visible = false;
            @__ctrl.ID = "SearchBoxModeButton";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTrSearchBoxModeButton");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onclick", "Utilities.TreeCtrl.OnSearchModeButtonClick(event)");
            @__ctrl.Alt = "";
            return @__ctrl;
        }
        
        /// <summary>
        /// Hidden by default, like the mode button. Its onclick calls the client search handler.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlImage @__BuildControlSearchBoxSearchButton() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.SearchBoxSearchButton = @__ctrl;
            @__ctrl.Src = "Images/SearchBoxSearchButton.png";
            @__ctrl.Visible = false;
            @__ctrl.ID = "SearchBoxSearchButton";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTrSearchBoxSearchButton");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onclick", "Utilities.TreeCtrl.OnSearchSearchButtonClick(event)");
            @__ctrl.Alt = "";
            return @__ctrl;
        }
        
        /// <summary>
        /// Search bar div, filled in order with the add-root-folder button, the search box, then
        /// the clear, mode and search images, with whitespace literals between them.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlSearchBoxContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.SearchBoxContainer = @__ctrl;
            @__ctrl.ID = "SearchBoxContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTrSearchBoxContainer");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlButton @__ctrl1;
            @__ctrl1 = this.@__BuildControlAddRootFolderButton();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl2;
            @__ctrl2 = this.@__BuildControlSearchBox();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
            @__ctrl3 = this.@__BuildControlSearchBoxClearButton();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlImage @__ctrl4;
            @__ctrl4 = this.@__BuildControlSearchBoxModeButton();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlImage @__ctrl5;
            @__ctrl5 = this.@__BuildControlSearchBoxSearchButton();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlTreeContent() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.TreeContent = @__ctrl;
            // The tabindex of 0 makes this div focusable, so it can receive focus, blur and
            // keydown events. onselectstart returning false blocks text selection during clicks
            // and double-clicks. This builder adds only a whitespace literal and no nodes.
            @__ctrl.ID = "TreeContent";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTreeContent");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("tabindex", "0");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onfocus", "Utilities.TreeCtrl.OnFocus(event);");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onblur", "Utilities.TreeCtrl.OnBlur(event);");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onclick", "Utilities.TreeCtrl.OnClick(event);");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("ondblclick", "Utilities.TreeCtrl.OnDblClick(event);");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onkeydown", "Utilities.TreeCtrl.OnKeyDown(event);");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("onselectstart", "return false;");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
            return @__ctrl;
        }
        
        /// <summary>
        /// The outer tree div carries data-tree=1 as a raw attribute and wraps one server child,
        /// the content div.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlTreeContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.TreeContainer = @__ctrl;
            @__ctrl.ID = "TreeContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTree");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tree", "1");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.@__BuildControlTreeContent();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Disables view state first, then appends the top-level parts. The order of the
        /// AddParsedSubObject calls is the render order.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(treectrl_ascx @__ctrl) {
            @__ctrl.EnableViewState = false;
            ASP.popupmenuctrl_ascx @__ctrl1;
            @__ctrl1 = this.@__BuildControlwrTreeSearchModeSelect();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
            // the tree's header with its label (named by TreeHeaderLblId), which this compiled version lacked
            this.TreeHeader = new System.Web.UI.HtmlControls.HtmlGenericControl("div") { ID = "TreeHeader" };
            // Controls.Add puts the label inside the header. The assignment inside the call stores
            // the label field and also passes the label as the argument.
            this.TreeHeader.Controls.Add(this.TreeHeaderLbl = new System.Web.UI.HtmlControls.HtmlGenericControl("div") { ID = "TreeHeaderLbl" });
            // The header is appended with no literal after it, so the search bar's markup follows
            // it directly.
            @__parser.AddParsedSubObject(this.TreeHeader);
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.@__BuildControlSearchBoxContainer();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            // Declared here but assigned only after the drag handle is appended, which keeps the
            // handle before the tree container in render order.
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            // the drag handle that resizes the tree (hidden unless Resizable)
            this.TreeDragHandle = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.TreeDragHandle.ID = "TreeDragHandle";
            // The handle gets only an ID and a class. No client handler is attached in this
            // builder.
            this.TreeDragHandle.Attributes["class"] = "wrTreeDragHandle";
            @__parser.AddParsedSubObject(this.TreeDragHandle);
            @__ctrl3 = this.@__BuildControlTreeContainer();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        /// <summary>
        /// The base initialization runs first, then the tree builder assigns every field used by
        /// the parts above.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
