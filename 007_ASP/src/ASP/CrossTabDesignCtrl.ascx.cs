/*
 * Builds the child control tree of a cross-tab designer user control and stores each child that
 * gets an ID in a member inherited from WebReports.UI.Controls.CrossTabDesignCtrl.
 * FrameworkInitialize calls __BuildControlTree, which adds a horizontal DesignSplitter followed by
 * three hidden dialog divs. Each builder method creates one element, assigns it to its member,
 * sets its ID and attributes, then calls the builders for its own children and interleaves
 * LiteralControl chunks of static HTML between them. The top splitter pane holds a second
 * splitter: on one side a data-fields tree with three add buttons, on the other three group grids
 * plus theme and options controls. The bottom pane holds the preview, and the dialogs carry
 * option, group-header and tabulation settings as labels, dropdowns and text inputs. Because every
 * builder is reached only through __BuildControlTree, each named child is created exactly once per
 * tree build.
 */
namespace ASP {
    
    
    /// <summary>
    /// Concrete control type for the designer; it declares no event handlers or data logic, so any
    /// behaviour beyond building the tree comes from the inherited base class, which also declares
    /// every member the builders assign (DataFieldsCtrl, RowGroupsGrid, ThemeDD and the rest).
    /// </summary>
    public class crosstabdesignctrl_ascx : WebReports.UI.Controls.CrossTabDesignCtrl {
        /// <summary>
        /// Static, so one value is shared by every instance in the application domain. It starts
        /// false, the first constructor call sets it to true, and because it is private and nothing
        /// else here writes it, it stays true from then on.
        /// </summary>
        private static bool __initialized;
        
        /// <summary>
        /// Sets the virtual path the control reports for itself before anything else runs, so the
        /// path is already in place when the framework later calls FrameworkInitialize. The flag
        /// check is not locked; two first constructions racing can both see false, but both only
        /// write true, so the end state is the same.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public crosstabdesignctrl_ascx() {
            this.AppRelativeVirtualPath = "~/CrossTabDesignCtrl.ascx";
            if ((global::ASP.crosstabdesignctrl_ascx.__initialized == false)) {
                global::ASP.crosstabdesignctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Exposes the current request's profile typed as DefaultProfile. The getter uses a direct
        /// cast, so a profile object of any other type makes it throw InvalidCastException, while a
        /// null Context.Profile comes back as null. Each access re-reads Context, so the value
        /// belongs to whatever request the control is serving at that moment.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Returns the request's HttpApplication cast to global_asax; as with Profile, an
        /// application object of another type throws on access rather than yielding null.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// Creates the data-fields user control that sits inside the left pane's tree container.
        /// The instance is written to the inherited DataFieldsCtrl member first, so base-class code
        /// refers to the same object that ends up in the tree. InitializeAsUserControl then
        /// attaches it to this control's Page as a user control, and only after that is its ID
        /// assigned. The only caller is __BuildControl__control3, so one instance is made per tree
        /// build.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.datafieldsctrl_ascx __BuildControlDataFieldsCtrl() {
            global::ASP.datafieldsctrl_ascx ctrl = new global::ASP.datafieldsctrl_ascx();
            this.DataFieldsCtrl = ctrl;
            ctrl.InitializeAsUserControl(this.Page);
            ctrl.ID = "DataFieldsCtrl";
            return ctrl;
        }
        
        /// <summary>
        /// Builds the first of the three add buttons in the left pane's add strip. It shares the
        /// CSS class wrCrossTabDataAddButton with the column and tabulation buttons, so a style
        /// change to that class affects all three; only the ID and ImageName set it apart. The same
        /// ordering holds here as for DataFieldsCtrl: the member is assigned, the control is
        /// initialized against the page, then its properties are set.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx __BuildControlCrossTabDesignAddRowBtn() {
            global::ASP.imagebtn_ascx ctrl = new global::ASP.imagebtn_ascx();
            this.CrossTabDesignAddRowBtn = ctrl;
            ctrl.InitializeAsUserControl(this.Page);
            ctrl.ID = "CrossTabDesignAddRowBtn";
            ctrl.CssClass = "wrCrossTabDataAddButton";
            ctrl.ImageName = "AddCrossTabRow.png";
            return ctrl;
        }
        
        /// <summary>
        /// Second add button, identical in shape to the row button; it differs only in its ID,
        /// CrossTabDesignAddColumnBtn, and in the image file name AddCrossTabColumn.png.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx __BuildControlCrossTabDesignAddColumnBtn() {
            global::ASP.imagebtn_ascx ctrl = new global::ASP.imagebtn_ascx();
            this.CrossTabDesignAddColumnBtn = ctrl;
            ctrl.InitializeAsUserControl(this.Page);
            ctrl.ID = "CrossTabDesignAddColumnBtn";
            ctrl.CssClass = "wrCrossTabDataAddButton";
            ctrl.ImageName = "AddCrossTabColumn.png";
            return ctrl;
        }
        
        /// <summary>
        /// Third add button, for tabulations; same class and construction order as the row and
        /// column buttons, with image AddCrossTabTabulation.png.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx __BuildControlCrossTabDesignAddTabulationBtn() {
            global::ASP.imagebtn_ascx ctrl = new global::ASP.imagebtn_ascx();
            this.CrossTabDesignAddTabulationBtn = ctrl;
            ctrl.InitializeAsUserControl(this.Page);
            ctrl.ID = "CrossTabDesignAddTabulationBtn";
            ctrl.CssClass = "wrCrossTabDataAddButton";
            ctrl.ImageName = "AddCrossTabTabulation.png";
            return ctrl;
        }
        
        /// <summary>
        /// Builds the left pane of DataSplitter: a SplitterPane created with the string
        /// SplitterPaneContent and the class wrCrossTabDesignLeftPane. Children are handed over in
        /// document order, so the resulting sequence is: an opening tree-container div,
        /// DataFieldsCtrl, the close of that div plus the opening of the add strip, then the row,
        /// column and tabulation buttons separated by whitespace, and finally the closing tags.
        /// Opening and closing tags are in different LiteralControls, so the div nesting holds only
        /// if every chunk is added and none is moved.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.SplitterPane __BuildControl__control3() {
            global::WebReports.UI.Controls.SplitterPane __ctrl;
            __ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            __ctrl.CssClass = "wrCrossTabDesignLeftPane";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // This div is plain HTML text, not a server control, so it has no member and no
            // server-side ID; its closing tag arrives in the literal that follows DataFieldsCtrl.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div class=\"wrFullWidth wrDialogTreeContainer\">\r\n\t\t\t\t\t"));
            global::ASP.datafieldsctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlDataFieldsCtrl();
            __parser.AddParsedSubObject(__ctrl1);
            // One chunk both closes the tree container and opens the add strip, so the three
            // buttons that follow render as children of the wrCrossTabDesignDataAdd div.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrCrossTabDesignDataAdd\">\r\n\t\t\t\t\t"));
            global::ASP.imagebtn_ascx __ctrl2;
            __ctrl2 = this.__BuildControlCrossTabDesignAddRowBtn();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::ASP.imagebtn_ascx __ctrl3;
            __ctrl3 = this.__BuildControlCrossTabDesignAddColumnBtn();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::ASP.imagebtn_ascx __ctrl4;
            __ctrl4 = this.__BuildControlCrossTabDesignAddTabulationBtn();
            __parser.AddParsedSubObject(__ctrl4);
            // Closes the add strip; the buttons are added as siblings of the literals within the
            // pane, so their visual nesting comes only from these tag strings.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Creates the grid that lists row groups. DefaultRowHeight is set to 18 here, and the
        /// column and tabulation grids receive the same 18, so changing one value alone makes the
        /// three grids differ in row height.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.gridctrl_ascx __BuildControlRowGroupsGrid() {
            global::ASP.gridctrl_ascx ctrl = new global::ASP.gridctrl_ascx();
            this.RowGroupsGrid = ctrl;
            ctrl.InitializeAsUserControl(this.Page);
            ctrl.ID = "RowGroupsGrid";
            ctrl.DefaultRowHeight = 18;
            return ctrl;
        }
        
        /// <summary>
        /// Wraps RowGroupsGrid in a server-side div whose class is written through
        /// IAttributeAccessor.SetAttribute, which stores the attribute exactly as given. The
        /// wrapper gets no ID and is not kept in any member, so it can only be reached through the
        /// Controls collection of the right pane that adds it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control5() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignDataRowGroupsContainer");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::ASP.gridctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlRowGroupsGrid();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Creates the column-groups grid; it mirrors the row-groups grid exactly apart from its
        /// ID, including the shared DefaultRowHeight of 18.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.gridctrl_ascx __BuildControlColumnGroupsGrid() {
            global::ASP.gridctrl_ascx ctrl = new global::ASP.gridctrl_ascx();
            this.ColumnGroupsGrid = ctrl;
            ctrl.InitializeAsUserControl(this.Page);
            ctrl.ID = "ColumnGroupsGrid";
            ctrl.DefaultRowHeight = 18;
            return ctrl;
        }
        
        /// <summary>
        /// Wrapper div for ColumnGroupsGrid with the class
        /// wrCrossTabDesignDataColumnGroupsContainer; like the row wrapper it has no ID and no
        /// member.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control6() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignDataColumnGroupsContainer");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::ASP.gridctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlColumnGroupsGrid();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Creates the tabulation-groups grid, the third grid with DefaultRowHeight 18, stored in
        /// TabulationGroupsGrid.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.gridctrl_ascx __BuildControlTabulationGroupsGrid() {
            global::ASP.gridctrl_ascx ctrl = new global::ASP.gridctrl_ascx();
            this.TabulationGroupsGrid = ctrl;
            ctrl.InitializeAsUserControl(this.Page);
            ctrl.ID = "TabulationGroupsGrid";
            ctrl.DefaultRowHeight = 18;
            return ctrl;
        }
        
        /// <summary>
        /// Wrapper div for TabulationGroupsGrid; the three wrappers differ only in their class
        /// name, so layout differences between the grid areas come from those classes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control7() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignDataTabulationGroupsContainer");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            global::ASP.gridctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlTabulationGroupsGrid();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// A label element holding the static text Theme: with two classes. It has no for
        /// attribute, unlike the repeat-header label, so in the browser clicking it does not move
        /// focus to ThemeDD.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignThemeLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.CrossTabDesignThemeLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignThemeLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "CrossTabDesignThemeLbl wrLabel2Float");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Theme:"));
            return __ctrl;
        }
        
        /// <summary>
        /// Theme dropdown, created with no option items, so as built here it renders an empty
        /// select. Its server ID is ThemeDD; the id written into the page is computed by ASP.NET
        /// from that ID and the enclosing naming containers, unlike ids written inside literal
        /// strings, which appear verbatim.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlThemeDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ThemeDD = __ctrl;
            __ctrl.ID = "ThemeDD";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignStyleInput");
            return __ctrl;
        }
        
        /// <summary>
        /// Options button placed after the theme dropdown in the right pane's options area. It uses
        /// its own class, wrCrossTabOptionsButton, rather than the add-button class, and the image
        /// TabCrosstabSelected.png; ImageName is set before CssClass here, the reverse of the add
        /// buttons.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx __BuildControlCrossTabDesignOptionsBtn() {
            global::ASP.imagebtn_ascx ctrl = new global::ASP.imagebtn_ascx();
            this.CrossTabDesignOptionsBtn = ctrl;
            ctrl.InitializeAsUserControl(this.Page);
            ctrl.ID = "CrossTabDesignOptionsBtn";
            ctrl.ImageName = "TabCrosstabSelected.png";
            ctrl.CssClass = "wrCrossTabOptionsButton";
            return ctrl;
        }
        
        /// <summary>
        /// Builds the right pane of DataSplitter with the class wrCrossTabDesignRightPane. It first
        /// opens a data-area div holding the three grid wrappers in row, column, tabulation order,
        /// then closes it and opens an options-area div holding the theme label, ThemeDD and the
        /// options button. The three wrapper builders run in that order, so RowGroupsGrid is
        /// created before ColumnGroupsGrid and TabulationGroupsGrid.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.SplitterPane __BuildControl__control4() {
            global::WebReports.UI.Controls.SplitterPane __ctrl;
            __ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            __ctrl.CssClass = "wrCrossTabDesignRightPane";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div class=\"wrCrossTabDesignDataArea\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControl__control5();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControl__control6();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControl__control7();
            __parser.AddParsedSubObject(__ctrl3);
            // A single chunk closes the data area and opens the options area, so everything after
            // it up to the final literal lands inside wrCrossTabDesignOptionsArea.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrCrossTabDesignOptionsArea\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlCrossTabDesignThemeLbl();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl5;
            __ctrl5 = this.__BuildControlThemeDD();
            __parser.AddParsedSubObject(__ctrl5);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
            global::ASP.imagebtn_ascx __ctrl6;
            __ctrl6 = this.__BuildControlCrossTabDesignOptionsBtn();
            __parser.AddParsedSubObject(__ctrl6);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Builds the inner splitter that divides the top pane. Placement is left at whatever the
        /// splitter control defaults to, whereas DesignSplitter sets Horizontal explicitly. The two
        /// panes are passed to the same SplitterPaneContent property one after the other, left pane
        /// first and right pane second; the builders run in that order as well, so the data-fields
        /// tree and add buttons exist before the grids.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.splitterctrl_ascx __BuildControlDataSplitter() {
            global::ASP.splitterctrl_ascx ctrl = new global::ASP.splitterctrl_ascx();
            this.DataSplitter = ctrl;
            ctrl.InitializeAsUserControl(this.Page);
            ctrl.ID = "DataSplitter";
            global::WebReports.UI.Controls.SplitterPane __ctrl1;
            __ctrl1 = this.__BuildControl__control3();
            // First of two assignments to SplitterPaneContent; the left pane goes in before the
            // right one.
            ctrl.SplitterPaneContent = __ctrl1;
            global::WebReports.UI.Controls.SplitterPane __ctrl2;
            __ctrl2 = this.__BuildControl__control4();
            // Second assignment, made with the right pane after the left pane has already been
            // passed in.
            ctrl.SplitterPaneContent = __ctrl2;
            return ctrl;
        }
        
        /// <summary>
        /// Builds the top pane of DesignSplitter with the class wrCrossTabDesignTopContainer. Its
        /// only server child is DataSplitter, framed by whitespace literals, so building this pane
        /// builds the whole data area, including DataFieldsCtrl, the buttons and the three grids.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.SplitterPane __BuildControl__control2() {
            global::WebReports.UI.Controls.SplitterPane __ctrl;
            __ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            __ctrl.CssClass = "wrCrossTabDesignTopContainer";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            global::ASP.splitterctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlDataSplitter();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Innermost preview element, a div with ID PreviewFill and the class
        /// wrCrossTabPreviewFill. It has no children here, so it renders empty until something
        /// fills it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlPreviewFill() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.PreviewFill = ctrl;
            ctrl.ID = "PreviewFill";
            ((System.Web.UI.IAttributeAccessor)(ctrl)).SetAttribute("class", "wrCrossTabPreviewFill");
            return ctrl;
        }
        
        /// <summary>
        /// Builds the bottom pane of DesignSplitter. One literal opens three nested plain divs:
        /// PreviewContainer, which carries a fixed id written verbatim, then the preview area and
        /// the preview container. PreviewFill goes in the innermost div, and the next literal
        /// closes all three. Because the id PreviewContainer is literal text, it is not adjusted by
        /// naming containers, and it appears once for every instance of this control on a page.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::WebReports.UI.Controls.SplitterPane __BuildControl__control8() {
            global::WebReports.UI.Controls.SplitterPane __ctrl;
            __ctrl = new global::WebReports.UI.Controls.SplitterPane("SplitterPaneContent");
            __ctrl.CssClass = "wrCrossTabDesignBottomContainer";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div id=\"PreviewContainer\" class=\"wrFillContainer wrCrossTabPreviewField\">" +
                        "\r\n\t\t\t<div class=\"wrCrossTabPreviewArea\">\r\n\t\t\t\t<div class=\"wrCrossTabPreviewContai" +
                        "ner\">\r\n\t\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlPreviewFill();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t</div>\r\n\t\t</div>\r\n\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Builds the outer splitter with Placement set to Horizontal. It receives the top pane and
        /// then the bottom pane through SplitterPaneContent, in the same pattern DataSplitter uses.
        /// Building the top pane first cascades through the entire data area before the preview
        /// pane is created.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.splitterctrl_ascx __BuildControlDesignSplitter() {
            global::ASP.splitterctrl_ascx ctrl = new global::ASP.splitterctrl_ascx();
            this.DesignSplitter = ctrl;
            ctrl.InitializeAsUserControl(this.Page);
            ctrl.ID = "DesignSplitter";
            // The only explicit Placement in this tree; DataSplitter keeps its default value.
            ctrl.Placement = global::WebReports.UI.Controls.SplitterPlacement.Horizontal;
            global::WebReports.UI.Controls.SplitterPane __ctrl1;
            __ctrl1 = this.__BuildControl__control2();
            ctrl.SplitterPaneContent = __ctrl1;
            global::WebReports.UI.Controls.SplitterPane __ctrl2;
            __ctrl2 = this.__BuildControl__control8();
            ctrl.SplitterPaneContent = __ctrl2;
            return ctrl;
        }
        
        /// <summary>
        /// Legend with the text General Options for the options dialog's first fieldset, class
        /// wrLegend1. The group-header and tabulation dialogs each build their own separate legend
        /// with the same text.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignOptionsGeneralLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.CrossTabDesignOptionsGeneralLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignOptionsGeneralLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLegend1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("General Options"));
            return __ctrl;
        }
        
        /// <summary>
        /// Caption for the row-headers placement choice. It is a div rather than a label, so it is
        /// not tied to RowHeadersPlacementDD for focus or accessibility.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignOptionsRowHeadersPlacementLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignOptionsRowHeadersPlacementLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignOptionsRowHeadersPlacementLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Row Headers Placement"));
            return __ctrl;
        }
        
        /// <summary>
        /// Row-headers placement dropdown, created without option items; it has its own class,
        /// unlike the four total-placement selects, which share one class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlRowHeadersPlacementDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.RowHeadersPlacementDD = __ctrl;
            __ctrl.ID = "RowHeadersPlacementDD";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignRowHeadersPlacementInput");
            return __ctrl;
        }
        
        /// <summary>
        /// Label for the repeat-header checkbox. The checkbox itself is a plain input written
        /// inside a literal, so it is not a server control and has no member. Its id,
        /// RepeatHeaderPerPageCB, is emitted verbatim, and the for attribute here must keep exactly
        /// that spelling (Header, not Headers) for a click on the label to toggle the box.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignOptionsRepeatHeadersPerPageLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.CrossTabDesignOptionsRepeatHeadersPerPageLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignOptionsRepeatHeadersPerPageLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel2");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("for", "RepeatHeaderPerPageCB");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Repeat CrossTab Header every new page"));
            return __ctrl;
        }
        
        /// <summary>
        /// Server-side fieldset for the options dialog's general settings. In order it holds the
        /// legend, a first box with the row-headers caption and dropdown, a line-break div, then a
        /// second box in which the literal checkbox comes before its label. Since the checkbox
        /// lives only in literal text, server code cannot read its state through a control member.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlOptionsDialogGeneralFieldSet() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("fieldset");
            this.OptionsDialogGeneralFieldSet = __ctrl;
            __ctrl.ID = "OptionsDialogGeneralFieldSet";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlCrossTabDesignOptionsGeneralLbl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrCrossTabDesignOptionFirstBox\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlCrossTabDesignOptionsRowHeadersPlacementLbl();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl3;
            __ctrl3 = this.__BuildControlRowHeadersPlacementDD();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t<div class=\"wrCrossT" +
                        "abDesignOptionFirstBox\">\r\n\t\t\t\t<input id=\"RepeatHeaderPerPageCB\" type=\"checkbox" +
                        "\" class=\"wrCheckbox\" />\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlCrossTabDesignOptionsRepeatHeadersPerPageLbl();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Legend Row Total for the row grand-total fieldset. That fieldset is plain HTML in the
        /// dialog's literals, so this legend is a direct child of OptionsDialog in the control
        /// tree, even though it renders inside the fieldset.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignOptionsGrandTotalRowLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.CrossTabDesignOptionsGrandTotalRowLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignOptionsGrandTotalRowLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLegend1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Row Total"));
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Placement above GrandTotalRowDD; the column grand total and group-header
        /// total sections each have their own caption with the same text.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignOptionsGrandTotalRowPlacementLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignOptionsGrandTotalRowPlacementLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignOptionsGrandTotalRowPlacementLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Placement"));
            return __ctrl;
        }
        
        /// <summary>
        /// Row grand-total placement dropdown. Its class, wrCrossTabDesignTotalPlacementInput, is
        /// shared by four selects: this one, GrandTotalColumnDD, RowHeaderTotalPlacementDD and
        /// ColumnHeaderTotalPlacementDD.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlGrandTotalRowDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.GrandTotalRowDD = __ctrl;
            __ctrl.ID = "GrandTotalRowDD";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignTotalPlacementInput");
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Label for the row grand-total text input.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignOptionsGrandTotalRowLabelLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignOptionsGrandTotalRowLabelLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignOptionsGrandTotalRowLabelLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Label"));
            return __ctrl;
        }
        
        /// <summary>
        /// Text input for the row grand-total label. The type attribute is written explicitly as
        /// text alongside the class wrInputText; GrandTotalColumnLabel, GroupHeaderLabel,
        /// GroupHeaderTotalLabel and TabulationLabel are built the same way.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlGrandTotalRowLabel() {
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.GrandTotalRowLabel = __ctrl;
            __ctrl.ID = "GrandTotalRowLabel";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrInputText");
            return __ctrl;
        }
        
        /// <summary>
        /// Legend Column Total for the column grand-total fieldset; as with the row total, its
        /// fieldset is plain HTML, so this legend sits directly under OptionsDialog.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignOptionsGrandTotalColumnLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.CrossTabDesignOptionsGrandTotalColumnLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignOptionsGrandTotalColumnLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLegend1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Column Total"));
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Placement above GrandTotalColumnDD.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignOptionsGrandTotalColumnPlacementLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignOptionsGrandTotalColumnPlacementLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignOptionsGrandTotalColumnPlacementLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Placement"));
            return __ctrl;
        }
        
        /// <summary>
        /// Column grand-total placement dropdown; it mirrors GrandTotalRowDD, including the shared
        /// class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlGrandTotalColumnDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.GrandTotalColumnDD = __ctrl;
            __ctrl.ID = "GrandTotalColumnDD";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignTotalPlacementInput");
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Label for the column grand-total text input.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignOptionsGrandTotalColumnLabelLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignOptionsGrandTotalColumnLabelLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignOptionsGrandTotalColumnLabelLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Label"));
            return __ctrl;
        }
        
        /// <summary>
        /// Text input for the column grand-total label, built in the same way as
        /// GrandTotalRowLabel.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlGrandTotalColumnLabel() {
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.GrandTotalColumnLabel = __ctrl;
            __ctrl.ID = "GrandTotalColumnLabel";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrInputText");
            return __ctrl;
        }
        
        /// <summary>
        /// Builds the options dialog as a hidden div with the class wrDialogContentContainer. Its
        /// first fieldset is a server control. The row-total and column-total fieldsets, with ids
        /// OptionsDialogGrandTotalRowFieldSet and OptionsDialogGrandTotalColumnFieldSet, exist only
        /// as literal tags, so their legends, captions, dropdowns and inputs are added directly to
        /// this div and appear inside the fieldsets only in the rendered HTML. Each total fieldset
        /// follows the same shape: a legend, a first box with placement, and an other box with the
        /// label text.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlOptionsDialog() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.OptionsDialog = __ctrl;
            __ctrl.ID = "OptionsDialog";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogContentContainer");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("style", "display:none;");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // Includes an invisible var element whose data-helpkey attribute carries
            // dialogCrosstabOptions, readable from client script; the wrDialogMainDiv opened here
            // is closed only by the last literal of the method.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<var style=\"display:none\" data-helpkey=\"dialogCrosstabOptions\"></var>\r\n" +
                        "\t<div class=\"wrDialogMainDiv\">\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlOptionsDialogGeneralFieldSet();
            __parser.AddParsedSubObject(__ctrl1);
            // Opens the row-total fieldset as plain text; it has a fixed id and no member, and its
            // closing tag is in the literal that also opens the column-total fieldset.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<fieldset id=\"OptionsDialogGrandTotalRowFieldSet\" class=\"wrCrossTabDesign" +
                        "OptionsGroupContainer\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlCrossTabDesignOptionsGrandTotalRowLbl();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\t\t<div class=\"wrCrossTabDesignOptionFirstBox\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControlCrossTabDesignOptionsGrandTotalRowPlacementLbl();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl4;
            __ctrl4 = this.__BuildControlGrandTotalRowDD();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrCrossTabDesignOptionOtherBox\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5;
            __ctrl5 = this.__BuildControlCrossTabDesignOptionsGrandTotalRowLabelLbl();
            __parser.AddParsedSubObject(__ctrl5);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl6;
            __ctrl6 = this.__BuildControlGrandTotalRowLabel();
            __parser.AddParsedSubObject(__ctrl6);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t</fieldset>\r\n\t\t<fieldset id=\"OptionsDialogGrandTotalColumnFi" +
                        "eldSet\" class=\"wrCrossTabDesignOptionsGroupContainer\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7;
            __ctrl7 = this.__BuildControlCrossTabDesignOptionsGrandTotalColumnLbl();
            __parser.AddParsedSubObject(__ctrl7);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\t\t<div class=\"wrCrossTabDesignOptionFirstBox\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl8;
            __ctrl8 = this.__BuildControlCrossTabDesignOptionsGrandTotalColumnPlacementLbl();
            __parser.AddParsedSubObject(__ctrl8);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl9;
            __ctrl9 = this.__BuildControlGrandTotalColumnDD();
            __parser.AddParsedSubObject(__ctrl9);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrCrossTabDesignOptionOtherBox\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl10;
            __ctrl10 = this.__BuildControlCrossTabDesignOptionsGrandTotalColumnLabelLbl();
            __parser.AddParsedSubObject(__ctrl10);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl11;
            __ctrl11 = this.__BuildControlGrandTotalColumnLabel();
            __parser.AddParsedSubObject(__ctrl11);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t</fieldset>\r\n\t</div>\r\n"));
            return __ctrl;
        }
        
        /// <summary>
        /// Legend General Options for the group-header dialog's first fieldset; it is separate from
        /// the options dialog legend with the same text and has its own member.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignGroupHeaderGeneralOptionsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.CrossTabDesignGroupHeaderGeneralOptionsLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignGroupHeaderGeneralOptionsLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLegend1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("General Options"));
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Label for GroupHeaderLabel. Unlike the captions in the other sections,
        /// it is not wrapped in a first-box div, because its fieldset puts caption and input
        /// directly after the legend.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignGroupHeaderLabelLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignGroupHeaderLabelLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignGroupHeaderLabelLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Label"));
            return __ctrl;
        }
        
        /// <summary>
        /// Text input for a group header's label, type text with class wrInputText.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlGroupHeaderLabel() {
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.GroupHeaderLabel = __ctrl;
            __ctrl.ID = "GroupHeaderLabel";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrInputText");
            return __ctrl;
        }
        
        /// <summary>
        /// Server-side fieldset for group-header general settings: the legend, then the caption and
        /// GroupHeaderLabel, separated only by whitespace literals and with no box divs.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGroupHeaderDialogGeneralFieldSet() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("fieldset");
            this.GroupHeaderDialogGeneralFieldSet = __ctrl;
            __ctrl.ID = "GroupHeaderDialogGeneralFieldSet";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlCrossTabDesignGroupHeaderGeneralOptionsLbl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlCrossTabDesignGroupHeaderLabelLbl();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl3;
            __ctrl3 = this.__BuildControlGroupHeaderLabel();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Legend Sort Options for the group-header sort fieldset.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignGroupHeaderSortOptionsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.CrossTabDesignGroupHeaderSortOptionsLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignGroupHeaderSortOptionsLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLegend1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Sort Options"));
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Method above SortMethodDD.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignGroupHeaderSortMethodLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignGroupHeaderSortMethodLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignGroupHeaderSortMethodLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Method"));
            return __ctrl;
        }
        
        /// <summary>
        /// Sort-method dropdown, with the class wrCrossTabDesignSortMethodInput and no option items
        /// as built here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlSortMethodDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.SortMethodDD = __ctrl;
            __ctrl.ID = "SortMethodDD";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignSortMethodInput");
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Direction above SortDirectionDD.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignGroupHeaderSortDirectionLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignGroupHeaderSortDirectionLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignGroupHeaderSortDirectionLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Direction"));
            return __ctrl;
        }
        
        /// <summary>
        /// Sort-direction dropdown, with the class wrCrossTabDesignSortDirectionInput and no option
        /// items as built here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlSortDirectionDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.SortDirectionDD = __ctrl;
            __ctrl.ID = "SortDirectionDD";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignSortDirectionInput");
            return __ctrl;
        }
        
        /// <summary>
        /// Server-side fieldset for sorting: the legend, a first box holding method caption and
        /// dropdown, and an other box holding direction caption and dropdown, following the same
        /// first-box and other-box pattern as the options dialog.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGroupHeaderDialogSortFieldSet() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("fieldset");
            this.GroupHeaderDialogSortFieldSet = __ctrl;
            __ctrl.ID = "GroupHeaderDialogSortFieldSet";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlCrossTabDesignGroupHeaderSortOptionsLbl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\r\n\t\t\t<div class=\"wrCrossTabDesignOptionFirstBox\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlCrossTabDesignGroupHeaderSortMethodLbl();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl3;
            __ctrl3 = this.__BuildControlSortMethodDD();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrCrossTabDesignOptionOtherBox\">\r\n\t\t\t" +
                        "\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlCrossTabDesignGroupHeaderSortDirectionLbl();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl5;
            __ctrl5 = this.__BuildControlSortDirectionDD();
            __parser.AddParsedSubObject(__ctrl5);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Legend Total Options for the group-header total fieldset. That fieldset is plain HTML,
        /// so this legend is a direct child of GroupHeaderDialog in the control tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignGroupHeaderTotalOptionsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.CrossTabDesignGroupHeaderTotalOptionsLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignGroupHeaderTotalOptionsLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLegend1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Total Options"));
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Placement. It sits above two dropdowns, row and column, that share one
        /// first box.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignGroupHeaderTotalPlacementLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignGroupHeaderTotalPlacementLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignGroupHeaderTotalPlacementLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Placement"));
            return __ctrl;
        }
        
        /// <summary>
        /// Placement dropdown for row-header totals, placed first in the shared box.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlRowHeaderTotalPlacementDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.RowHeaderTotalPlacementDD = __ctrl;
            __ctrl.ID = "RowHeaderTotalPlacementDD";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignTotalPlacementInput");
            return __ctrl;
        }
        
        /// <summary>
        /// Placement dropdown for column-header totals, placed right after the row one in the same
        /// box and with the same class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlColumnHeaderTotalPlacementDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ColumnHeaderTotalPlacementDD = __ctrl;
            __ctrl.ID = "ColumnHeaderTotalPlacementDD";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignTotalPlacementInput");
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Label for GroupHeaderTotalLabel.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignGroupHeaderTotalLabelLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignGroupHeaderTotalLabelLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignGroupHeaderTotalLabelLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Label"));
            return __ctrl;
        }
        
        /// <summary>
        /// Text input for a group header's total label, type text with class wrInputText.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlGroupHeaderTotalLabel() {
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.GroupHeaderTotalLabel = __ctrl;
            __ctrl.ID = "GroupHeaderTotalLabel";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrInputText");
            return __ctrl;
        }
        
        /// <summary>
        /// Builds the hidden group-header dialog. Inside wrDialogMainDiv it places the general
        /// fieldset, a line-break div, the sort fieldset, another line-break div, then a total
        /// fieldset written as plain HTML with the fixed id GroupHeaderDialogTotalFieldSet. That
        /// fieldset holds the total legend, both placement dropdowns in one first box, and the
        /// total label caption and input in an other box; those controls are direct children of
        /// this div.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGroupHeaderDialog() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.GroupHeaderDialog = __ctrl;
            __ctrl.ID = "GroupHeaderDialog";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogContentContainer");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("style", "display:none;");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrDialogMainDiv\">\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlGroupHeaderDialogGeneralFieldSet();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlGroupHeaderDialogSortFieldSet();
            __parser.AddParsedSubObject(__ctrl2);
            // Opens the total fieldset as literal text; its closing tag comes in the method's
            // final literal together with the closing of wrDialogMainDiv.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t<fieldset id=\"GroupHeaderDialogT" +
                        "otalFieldSet\" class=\"wrCrossTabDesignGroupHeaderTotalContainer\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControlCrossTabDesignGroupHeaderTotalOptionsLbl();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\t\t<div class=\"wrCrossTabDesignOptionFirstBox\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlCrossTabDesignGroupHeaderTotalPlacementLbl();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl5;
            __ctrl5 = this.__BuildControlRowHeaderTotalPlacementDD();
            __parser.AddParsedSubObject(__ctrl5);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl6;
            __ctrl6 = this.__BuildControlColumnHeaderTotalPlacementDD();
            __parser.AddParsedSubObject(__ctrl6);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrCrossTabDesignOptionOtherBox\">\r\n\t\t\t" +
                        "\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7;
            __ctrl7 = this.__BuildControlCrossTabDesignGroupHeaderTotalLabelLbl();
            __parser.AddParsedSubObject(__ctrl7);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl8;
            __ctrl8 = this.__BuildControlGroupHeaderTotalLabel();
            __parser.AddParsedSubObject(__ctrl8);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t</fieldset>\r\n\t</div>\r\n"));
            return __ctrl;
        }
        
        /// <summary>
        /// Legend General Options for the tabulation dialog's first fieldset.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignTabulationGeneralOptionsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.CrossTabDesignTabulationGeneralOptionsLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignTabulationGeneralOptionsLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLegend1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("General Options"));
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Label for TabulationLabel; unlike the group-header general section, this
        /// one is wrapped in a first-box div.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignTabulationLabelLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignTabulationLabelLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignTabulationLabelLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Label"));
            return __ctrl;
        }
        
        /// <summary>
        /// Text input for a tabulation's label, type text with class wrInputText.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlTabulationLabel() {
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.TabulationLabel = __ctrl;
            __ctrl.ID = "TabulationLabel";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrInputText");
            return __ctrl;
        }
        
        /// <summary>
        /// Server-side fieldset for tabulation general settings: the legend, then a first box
        /// holding the caption and TabulationLabel.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlTabulationDialogGeneralFieldSet() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("fieldset");
            this.TabulationDialogGeneralFieldSet = __ctrl;
            __ctrl.ID = "TabulationDialogGeneralFieldSet";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlCrossTabDesignTabulationGeneralOptionsLbl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrCrossTabDesignOptionFirstBox\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlCrossTabDesignTabulationLabelLbl();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl3;
            __ctrl3 = this.__BuildControlTabulationLabel();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Legend Tabulation Options for the second tabulation fieldset.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignTabulationTabulationOptionsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.CrossTabDesignTabulationTabulationOptionsLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignTabulationTabulationOptionsLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLegend1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Tabulation Options"));
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Method above MethodDD.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignTabulationMethodLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignTabulationMethodLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignTabulationMethodLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Method"));
            return __ctrl;
        }
        
        /// <summary>
        /// Tabulation method dropdown, with the class wrCrossTabDesignTabMethodInput and no option
        /// items as built here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlMethodDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.MethodDD = __ctrl;
            __ctrl.ID = "MethodDD";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignTabMethodInput");
            return __ctrl;
        }
        
        /// <summary>
        /// Caption reading Value above ValueDD.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCrossTabDesignTabulationValueLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.CrossTabDesignTabulationValueLbl = __ctrl;
            __ctrl.ID = "CrossTabDesignTabulationValueLbl";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Value"));
            return __ctrl;
        }
        
        /// <summary>
        /// Tabulation value dropdown, with the class wrCrossTabDesignTabValueInput and no option
        /// items as built here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlValueDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ValueDD = __ctrl;
            __ctrl.ID = "ValueDD";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrCrossTabDesignTabValueInput");
            return __ctrl;
        }
        
        /// <summary>
        /// Server-side fieldset for tabulation settings: the legend, a first box with the method
        /// caption and dropdown, and an other box with the value caption and dropdown.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlTabulationDialogTabulationFieldSet() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("fieldset");
            this.TabulationDialogTabulationFieldSet = __ctrl;
            __ctrl.ID = "TabulationDialogTabulationFieldSet";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlCrossTabDesignTabulationTabulationOptionsLbl();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrCrossTabDesignOptionFirstBox\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlCrossTabDesignTabulationMethodLbl();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl3;
            __ctrl3 = this.__BuildControlMethodDD();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrCrossTabDesignOptionOtherBox\">\r\n\t\t\t" +
                        "\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlCrossTabDesignTabulationValueLbl();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl5;
            __ctrl5 = this.__BuildControlValueDD();
            __parser.AddParsedSubObject(__ctrl5);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return __ctrl;
        }
        
        /// <summary>
        /// Builds the hidden tabulation dialog. Unlike the other two dialogs, both of its fieldsets
        /// are server controls, so every control in it sits under a fieldset member, and a single
        /// line-break div separates them.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlTabulationDialog() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.TabulationDialog = __ctrl;
            __ctrl.ID = "TabulationDialog";
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrDialogContentContainer");
            ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("style", "display:none;");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrDialogMainDiv\">\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlTabulationDialogGeneralFieldSet();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlTabulationDialogTabulationFieldSet();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return __ctrl;
        }
        
        /// <summary>
        /// Fills the given root control, which FrameworkInitialize passes as this, in a fixed
        /// order: the designer splitter first, then the options, group-header and tabulation
        /// dialogs, each followed by whitespace literals. Since the dialogs come after the
        /// splitter, they render after the entire designer layout.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.crosstabdesignctrl_ascx __ctrl) {
            // Turns view state off for the root. In ASP.NET a child cannot save view state while
            // its parent has it disabled, so nothing in this tree persists across postbacks
            // through view state. Posted form values of the text inputs and selects still arrive
            // with the form, but option items added at runtime are not kept.
            __ctrl.EnableViewState = false;
            global::ASP.splitterctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlDesignSplitter();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlOptionsDialog();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControlGroupHeaderDialog();
            __parser.AddParsedSubObject(__ctrl3);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlTabulationDialog();
            __parser.AddParsedSubObject(__ctrl4);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        /// <summary>
        /// Framework hook for building the control's contents; it is called as the control is
        /// initialized and adds all children through __BuildControlTree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base class runs first, so whatever setup it performs is complete before any
            // child is added.
            base.FrameworkInitialize();
            // Passes this as the root; every builder also stores its child in this instance's
            // inherited members, so the tree and the members refer to the same objects.
            this.__BuildControlTree(this);
        }
    }
}
