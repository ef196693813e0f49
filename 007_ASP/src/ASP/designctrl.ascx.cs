/*
 * Assembles a report design surface as a nested control tree when FrameworkInitialize runs. Seven
 * popup menus are added first as top-level children, each naming dotted handler paths for item
 * clicks, and three of them also name one for closing. A splitter then holds a left pane and a
 * right pane: the left pane contains a vertical tool splitter whose pane wraps the data fields
 * control and an add button, and the right pane holds the design toolbar followed by an editable
 * grid. After the tree is built, two more popup menus are appended, and Initialize passes the page
 * info to the data fields control after the base class.
 */
#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    /// designctrl_ascx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public class designctrl_ascx : global::WebReports.UI.Controls.DesignCtrl {
        private static bool @__initialized;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="designctrl_ascx"/> class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public designctrl_ascx() {
            // Records the app-relative path of the markup for this class on every construction.
            this.AppRelativeVirtualPath = "~/DesignCtrl.ascx";
            if ((designctrl_ascx.@__initialized == false)) {
                designctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Profile property.
        /// </summary>
        /// <remarks>
        /// Auto-generated property.
        /// </remarks>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // The cast throws InvalidCastException for a profile of another type and passes
                // null through.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance property.
        /// </summary>
        /// <remarks>
        /// Auto-generated property.
        /// </remarks>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                // Throws InvalidCastException unless the application object is a global_asax.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Every menu builder follows one pattern: create the menu, store it in its base-class
        /// field, initialize it against the Page, set the ID and then set the handler names.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.popupmenuctrl_ascx @__BuildControlCellEditPopupMenu() {
            global::ASP.popupmenuctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.popupmenuctrl_ascx();
            this.CellEditPopupMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "CellEditPopupMenu";
            // OnClick is a plain string holding a dotted path, so nothing at build time checks
            // that it resolves, and renaming the handler it names means editing this text.
            @__ctrl.OnClick = "wrWebReportsCtrl.GetDesignObj.CellContextMenu_ItemClick";
            return @__ctrl;
        }
        
        /// <summary>
        /// The row, column and group menus set only OnClick, each with its own handler path on the
        /// design object.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.popupmenuctrl_ascx @__BuildControlwrRowMenu() {
            global::ASP.popupmenuctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.popupmenuctrl_ascx();
            this.wrRowMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrRowMenu";
            @__ctrl.OnClick = "wrWebReportsCtrl.GetDesignObj.RowMenu_ItemClick";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.popupmenuctrl_ascx @__BuildControlwrColumnMenu() {
            global::ASP.popupmenuctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.popupmenuctrl_ascx();
            this.wrColumnMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrColumnMenu";
            @__ctrl.OnClick = "wrWebReportsCtrl.GetDesignObj.ColumnMenu_ItemClick";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.popupmenuctrl_ascx @__BuildControlwrGroupMenu() {
            global::ASP.popupmenuctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.popupmenuctrl_ascx();
            this.wrGroupMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrGroupMenu";
            @__ctrl.OnClick = "wrWebReportsCtrl.GetDesignObj.GroupMenu_ItemClick";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.popupmenuctrl_ascx @__BuildControlwrCrossTabMenu() {
            global::ASP.popupmenuctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.popupmenuctrl_ascx();
            this.wrCrossTabMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrCrossTabMenu";
            @__ctrl.OnClick = "wrWebReportsCtrl.GetDesignObj.CrossTabMenu_ItemClick";
            // Besides OnClick, this menu sets OnClose; in this class only the cross-tab, options
            // and underline menus set one.
            @__ctrl.OnClose = "wrWebReportsCtrl.GetDesignObj.CrossTabMenu_OnClose";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.popupmenuctrl_ascx @__BuildControlwrOptionsMenu() {
            global::ASP.popupmenuctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.popupmenuctrl_ascx();
            this.wrOptionsMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrOptionsMenu";
            @__ctrl.OnClick = "wrWebReportsCtrl.GetDesignObj.OptionsMenu_ItemClick";
            @__ctrl.OnClose = "wrWebReportsCtrl.GetDesignObj.OptionsMenu_OnClose";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.popupmenuctrl_ascx @__BuildControlwrUnderlineMenu() {
            global::ASP.popupmenuctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.popupmenuctrl_ascx();
            this.wrUnderlineMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrUnderlineMenu";
            @__ctrl.OnClick = "wrWebReportsCtrl.GetDesignObj.UnderlineMenu_ItemClick";
            @__ctrl.OnClose = "wrWebReportsCtrl.GetDesignObj.UnderlineMenu_OnClose";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.datafieldsctrl_ascx @__BuildControlDataFieldsCtrl() {
            global::ASP.datafieldsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.datafieldsctrl_ascx();
            // DataFieldsCtrl is assigned here, deep inside the tree build, and Initialize later
            // reads this field.
            this.DataFieldsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DataFieldsCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx @__BuildControlDesignAddFieldToCellButton() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.DesignAddFieldToCellButton = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DesignAddFieldToCellButton";
            @__ctrl.CssClass = "wrDialogAddButton";
            // This button names an image file, whereas the admin Apply and OK buttons leave
            // ImageName blank.
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.SplitterPane @__BuildControl__control3() {
            global::WebReports.UI.Controls.SplitterPane @__ctrl;
            // The pane is created directly, with the same name as the splitter property it is
            // later assigned to; it gets no ID, no field and no InitializeAsUserControl call.
            @__ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            @__ctrl.CssClass = "wrDesignLeftTopPane";
            // Children added through this accessor go into the pane rather than into DesignCtrl,
            // which is what nests the data fields inside the tool splitter.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 19 "DesignCtrl.ascx"
            // Opens the tree container div, which stays open across the data fields control and
            // the button wrapper until the last literal of this pane.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div class=\"wrFullWidth wrDialogTreeContainer\">\r\n\t\t\t\t\t"));
            
            #line default
            #line hidden
            
            #line 22 "DesignCtrl.ascx"
            global::ASP.datafieldsctrl_ascx @__ctrl1 = this.@__BuildControlDataFieldsCtrl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl1);
            // Opens the wrapper around the add button; the next literal closes it along with the
            // tree container.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t<div class=\"wrDesignDataFieldsAddButtonWrapper\">\r\n\t\t\t\t\t\t"));
            
            #line 25 "DesignCtrl.ascx"
            global::ASP.imagebtn_ascx @__ctrl2 = this.@__BuildControlDesignAddFieldToCellButton();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl2);
            
            #line 27 "DesignCtrl.ascx"
            // Closes the button wrapper, then the tree container, leaving the pane's tags
            // balanced.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t\t\r\n\t\t\t"));
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.splitterctrl_ascx @__BuildControlDesignToolSplitter() {
            global::ASP.splitterctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.splitterctrl_ascx();
            this.DesignToolSplitter = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DesignToolSplitter";
            @__ctrl.Placement = global::WebReports.UI.Controls.SplitterPlacement.Vertical;
            // Placement and collapse are set from the splitter enums before content is attached;
            // this splitter receives a single content pane.
            @__ctrl.Collapse = global::WebReports.UI.Controls.SplitterCollapse.First;
            
            #line 10 "DesignCtrl.ascx"
            // Building this pane runs the DataFieldsCtrl and add button builders, so both fields
            // are set by the time the tool splitter returns.
            global::WebReports.UI.Controls.SplitterPane @__ctrl1 = this.@__BuildControl__control3();
            
            #line default
            #line hidden
            // The pane reaches the splitter through this property rather than through
            // AddParsedSubObject, so it is not a parsed child of the splitter.
            @__ctrl.SplitterPaneContent = @__ctrl1;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.SplitterPane @__BuildControl__control2() {
            global::WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            @__ctrl.CssClass = "wrDesignLeftPane";
            // The left pane's only control child is the tool splitter, padded by whitespace
            // literals.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 3 "DesignCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));

            #line default
            #line hidden
            
            #line 4 "DesignCtrl.ascx"
            // Nests the whole tool splitter, with the data fields inside it, into the left pane.
            global::ASP.splitterctrl_ascx @__ctrl1 = this.@__BuildControlDesignToolSplitter();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.designtoolbarctrl_ascx @__BuildControlDesignToolbarCtrl() {
            global::ASP.designtoolbarctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.designtoolbarctrl_ascx();
            this.DesignToolbarCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DesignToolbarCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.gridctrl_ascx @__BuildControlDesignGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            this.DesignGrid = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DesignGrid";
            // These four switches are the only settings on the grid besides its ID; all of them
            // are turned on for design use.
            @__ctrl.VariableWidth = true;
            @__ctrl.Editable = true;
            @__ctrl.CanResizeColumns = true;
            @__ctrl.HasExcelHeader = true;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.SplitterPane @__BuildControl__control4() {
            global::WebReports.UI.Controls.SplitterPane @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            @__ctrl.CssClass = "wrDesignRightPane";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 38 "DesignCtrl.ascx"
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        "));
            
            #line default
            #line hidden
            
            #line 39 "DesignCtrl.ascx"
            // The toolbar is added before the grid container, so it precedes the grid in markup
            // order within the right pane.
            global::ASP.designtoolbarctrl_ascx @__ctrl1 = this.@__BuildControlDesignToolbarCtrl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        <div class=\"wrDesignGridContainer\">\r\n            "));
            
            #line 41 "DesignCtrl.ascx"
            // The grid sits inside a container div that is opened by the literal before it and
            // closed by the literal after it.
            global::ASP.gridctrl_ascx @__ctrl2 = this.@__BuildControlDesignGrid();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </div>\r\n    "));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.splitterctrl_ascx @__BuildControlDesignSplitter() {
            global::ASP.splitterctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.splitterctrl_ascx();
            this.DesignSplitter = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DesignSplitter";
            @__ctrl.CssClass = "wrDesignSplitter";
            // The outer splitter also carries its own CSS class and shows an expand/collapse
            // button, settings the tool splitter inside it does not use.
            @__ctrl.ShowExpandCollapseButton = true;
            
            #line 1 "DesignCtrl.ascx"
            // The left pane is built first, and its nested builders run the tool splitter, its
            // pane, the data fields control and the add button.
            global::WebReports.UI.Controls.SplitterPane @__ctrl1 = this.@__BuildControl__control2();
            
            #line default
            #line hidden
            // Both panes are handed over through the same property, left first and then right, so
            // swapping these two blocks changes the order in which the splitter receives them.
            @__ctrl.SplitterPaneContent = @__ctrl1;
            
            #line 32 "DesignCtrl.ascx"
            global::WebReports.UI.Controls.SplitterPane @__ctrl2 = this.@__BuildControl__control4();
            
            #line default
            #line hidden
            @__ctrl.SplitterPaneContent = @__ctrl2;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.designctrl_ascx @__ctrl) {
            
            #line 1 "DesignCtrl.ascx"
            // This menu is built before the accessor is obtained, but it is still the first child
            // added, so the seven menus lead the Controls collection.
            global::ASP.popupmenuctrl_ascx @__ctrl1 = this.@__BuildControlCellEditPopupMenu();
            
            #line default
            #line hidden
            // Casting to IParserAccessor uses Control.AddParsedSubObject, which appends to
            // Controls in call order.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line 3 "DesignCtrl.ascx"
            global::ASP.popupmenuctrl_ascx @__ctrl2 = this.@__BuildControlwrRowMenu();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line 4 "DesignCtrl.ascx"
            global::ASP.popupmenuctrl_ascx @__ctrl3 = this.@__BuildControlwrColumnMenu();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line 5 "DesignCtrl.ascx"
            global::ASP.popupmenuctrl_ascx @__ctrl4 = this.@__BuildControlwrGroupMenu();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line 6 "DesignCtrl.ascx"
            global::ASP.popupmenuctrl_ascx @__ctrl5 = this.@__BuildControlwrCrossTabMenu();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line 7 "DesignCtrl.ascx"
            global::ASP.popupmenuctrl_ascx @__ctrl6 = this.@__BuildControlwrOptionsMenu();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line 8 "DesignCtrl.ascx"
            global::ASP.popupmenuctrl_ascx @__ctrl7 = this.@__BuildControlwrUnderlineMenu();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl7);
            // Two line breaks separate the menu block from the splitter in the rendered output.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
            
            #line 10 "DesignCtrl.ascx"
            // The splitter, holding both panes and all of their contents, is the last parsed
            // child; the menus added afterwards in FrameworkInitialize follow it.
            global::ASP.splitterctrl_ascx @__ctrl8 = this.@__BuildControlDesignSplitter();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // Building the tree first means the two extra menus land after every parsed child, and
            // DataFieldsCtrl is set before Initialize needs it.
            this.@__BuildControlTree(this);
            // the alignment menus the code-behind fills, which this compiled version lacks
            this.wrAlignHorizMenuId = AddMenu("wrAlignHorizMenuId");
            this.wrAlignVerticalMenuId = AddMenu("wrAlignVerticalMenuId");
        }

        // the data fields this compiled version shows beside the grid, which the code-behind does not set up
        public override void Initialize(global::WebReports.Api.Common.PageInfo pageInfo) {
            // After the base initializes with pageInfo, the same object goes to the data fields
            // control; this relies on the tree build having already set DataFieldsCtrl.
            base.Initialize(pageInfo);
            this.DataFieldsCtrl.PageInfo = pageInfo;
        }

        /// <summary>
        /// Creates a popup menu outside the parsed tree and adds it with Controls.Add, so it
        /// follows all parsed children; unlike the builders above, it sets no OnClick or OnClose
        /// name. The menu is returned typed as PopupMenuCtrl, the type its fields hold.
        /// </summary>
        private global::WebReports.UI.Controls.PopupMenuCtrl AddMenu(string id) {
            var menu = new global::ASP.popupmenuctrl_ascx();
            // It is initialized against the same Page before its ID is set and it is added, the
            // same order the builders use.
            menu.InitializeAsUserControl(this.Page);
            menu.ID = id;
            this.Controls.Add(menu);
            return menu;
        }
    }
}


#pragma warning restore 1591
