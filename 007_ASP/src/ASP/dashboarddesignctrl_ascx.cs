/*
 * Builds, once per instance, the fixed server-side control tree of a dashboard design surface on
 * top of WebReports.UI.Controls.DashboardDesignCtrl. FrameworkInitialize calls __BuildControlTree,
 * which descends through private builder methods. Each builder creates one control, usually stores
 * it in an inherited member so base-class code can reach it, sets its ID and attributes, and
 * appends its children with IParserAccessor.AddParsedSubObject. LiteralControls between the
 * children carry whitespace and plain HTML that has no server object. Children are appended in
 * call order, so reordering builder calls reorders the rendered HTML, and several containers start
 * with display:none that nothing in this class clears.
 */
namespace ASP {
    
    
    /// <summary>
    /// Members such as DashboardDesignOptionsMenu, DesignArea and MainDiv are assigned here but not
    /// declared here, so they are inherited from DashboardDesignCtrl; this class declares only the
    /// __initialized field and fills those inherited members with concrete controls during
    /// FrameworkInitialize.
    /// </summary>
    public class dashboarddesignctrl_ascx : WebReports.UI.Controls.DashboardDesignCtrl {
        
        /// <summary>
        /// Static, so one value is shared by every instance in the application domain rather than
        /// by each request. The constructor sets it on the first construction, and later
        /// constructions find it already true. Nothing else in this class reads it.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        /// DebuggerNonUserCode, here and on every builder below, makes debuggers step over these
        /// methods by default. The constructor only sets the virtual path and the shared flag; no
        /// child controls exist yet at this point, because they are created later by
        /// FrameworkInitialize.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        public dashboarddesignctrl_ascx() {
            // Ties the instance to the "~/DashboardDesignCtrl.ascx" markup path. ASP.NET derives
            // the control's template source directory from this path, and that directory is the
            // base that relative URLs such as the export images' "Images/ExecuteExcel.png" resolve
            // against.
            this.AppRelativeVirtualPath = "~/DashboardDesignCtrl.ascx";
            // Check-then-set on the shared flag: only the first constructed instance takes this
            // branch, and no per-instance state depends on whether it was taken.
            if ((global::ASP.dashboarddesignctrl_ascx.@__initialized == false)) {
                global::ASP.dashboarddesignctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Typed view of the request's profile. The cast succeeds only when Context.Profile is a
        /// DefaultProfile and throws InvalidCastException for any other profile type; a null
        /// profile comes back as null, since casting null to a reference type succeeds.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Returns the running HttpApplication as the site's global_asax type. The same cast rules
        /// apply: a different application class throws InvalidCastException, while a null
        /// ApplicationInstance is returned as null.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Builds the options popup menu, the first child added to this control by
        /// __BuildControlTree. The new instance is stored in DashboardDesignOptionsMenu before it
        /// is initialized, so the member is already set while the remaining properties are applied.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.popupmenuctrl_ascx __BuildControlDashboardDesignOptionsMenu() {
            global::ASP.popupmenuctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.popupmenuctrl_ascx();
            this.DashboardDesignOptionsMenu = @__ctrl;
            // A user control created with new has no child tree until
            // InitializeAsUserControl(Page) runs its own initialization. The ID and other
            // properties are assigned after this call, so they are applied on top of whatever that
            // initialization sets.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardDesignOptionsMenu";
            // ToolbarKey is a plain string key for this menu; the export popup near the end of
            // this control carries a key of the same kind, "exporttype", as a data-tbkey attribute
            // in raw markup instead of a property.
            @__ctrl.ToolbarKey = "options";
            // OnClick and OnClose are plain strings holding dotted names under
            // wrWebReportsCtrl.GetDesignObj. Nothing here resolves or checks them, so renaming
            // those members elsewhere would leave these strings pointing at names that no longer
            // exist, with no build error.
            @__ctrl.OnClick = "wrWebReportsCtrl.GetDesignObj.OptionsMenu_ItemClick";
            @__ctrl.OnClose = "wrWebReportsCtrl.GetDesignObj.OptionsMenu_OnClose";
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the second top-level child, the keyword suggestion popup menu. It uses MenuType
        /// Custom and its own CSS class; unlike the options menu it receives no ToolbarKey and no
        /// OnClick or OnClose names here.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.popupmenuctrl_ascx __BuildControlwrDashboardKeywordSuggestionPopupMenu() {
            global::ASP.popupmenuctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.popupmenuctrl_ascx();
            this.wrDashboardKeywordSuggestionPopupMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrDashboardKeywordSuggestionPopupMenu";
            @__ctrl.MenuType = global::WebReports.UI.Controls.PopupMenuType.Custom;
            @__ctrl.CssClass = "wrDashboardKeywordSuggstionMenu";
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the toolbar user control that becomes MainDiv's first child. Only its ID is set
        /// here, so everything else about it comes from the toolbar control's own initialization.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.dashboarddesigntoolbarctrl_ascx __BuildControlDashboardDesignToolbarCtrl() {
            global::ASP.dashboarddesigntoolbarctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.dashboarddesigntoolbarctrl_ascx();
            this.DashboardDesignToolbarCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardDesignToolbarCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Innermost part of the empty-dashboard hint: a div styled by
        /// wrDashboardNewInstructionsLbl whose only child is a LiteralControl with the
        /// drag-from-toolbox sentence. LiteralControl renders its text as written, so the sentence
        /// appears in the page exactly as typed here.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardNewInstructionsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardNewInstructionsLbl = @__ctrl;
            @__ctrl.ID = "DashboardNewInstructionsLbl";
            @__ctrl.Attributes.Add("class", "wrDashboardNewInstructionsLbl");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Drag items from the toolbox located at the left onto this area"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Wraps the instruction label and starts hidden through an inline display:none style, so
        /// the hint is in the page on every request but not shown until that style is changed. The
        /// label's builder runs inside this one, so its member is assigned while the container is
        /// being filled.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardNewInstructionsContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardNewInstructionsContainer = @__ctrl;
            @__ctrl.ID = "DashboardNewInstructionsContainer";
            @__ctrl.Attributes.Add("style", "display:none;");
            @__ctrl.Attributes.Add("class", "wrDashboardNewInstructionsContainer");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The whitespace literals on either side of the label only reproduce the markup's
            // indentation; removing them changes the rendered whitespace, not the element nesting.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlDashboardNewInstructionsLbl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t        "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the design area div, giving the nesting DesignArea &gt;
        /// DashboardNewInstructionsContainer &gt; DashboardNewInstructionsLbl. Each builder stores
        /// its own control before calling the next, so the three members are assigned outer-first:
        /// DesignArea, then the container, then the label.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDesignArea() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DesignArea = @__ctrl;
            @__ctrl.ID = "DesignArea";
            @__ctrl.Attributes.Add("class", "wrDashboardDesignArea");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlDashboardNewInstructionsContainer();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t        "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the DockContent that holds the design area, with CSS class
        /// wrVisualizationDesignContainer. It is not stored in any member, so from this class it is
        /// reachable only through the Content property of the dock container built by
        /// __BuildControl__control2.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::WebReports.UI.Controls.DockContent __BuildControl__control3() {
            global::WebReports.UI.Controls.DockContent @__ctrl;
            @__ctrl = new global::WebReports.UI.Controls.DockContent("Content");
            @__ctrl.monoID = "Content1";
            @__ctrl.ID = "Content1";
            @__ctrl.CssClass = "wrVisualizationDesignContainer";
            // Design area placed between two indentation literals; this is the only server child
            // of the DockContent.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlDesignArea();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t        "));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the dock container around the design content. Unlike the other children in this
        /// control, the DockContent is handed over through the Content property rather than
        /// appended with AddParsedSubObject, so how it reaches the output is up to the dock
        /// container.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.dockcontainerctrl_ascx __BuildControl__control2() {
            global::ASP.dockcontainerctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.dockcontainerctrl_ascx();
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.CssClass = "wrVisualizationDesignDockContainer";
            global::WebReports.UI.Controls.DockContent __ctrl1;
            __ctrl1 = this.__BuildControl__control3();
            @__ctrl.Content = __ctrl1;
            return @__ctrl;
        }
        
        /// <summary>
        /// Report entry of the toolbox. This and the next six builders make empty divs that differ
        /// only in ID and a type-specific CSS class; all seven also carry wrDashboardDesignTBItem,
        /// so one selector on that class matches every toolbox entry.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardAddReportItem() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardAddReportItem = @__ctrl;
            @__ctrl.ID = "DashboardAddReportItem";
            @__ctrl.Attributes.Add("class", "wrDashboardDesignReportTBItem wrDashboardDesignTBItem");
            return @__ctrl;
        }
        
        /// <summary>
        /// Existing-visualization entry; second in the toolbox, after the report entry, in the
        /// order set by __BuildControlDesignContainer.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardAddExistingVisualizationItem() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardAddExistingVisualizationItem = @__ctrl;
            @__ctrl.ID = "DashboardAddExistingVisualizationItem";
            @__ctrl.Attributes.Add("class", "wrDashboardDesignExistingVisualizationTBItem wrDashboardDesignTBItem");
            return @__ctrl;
        }
        
        /// <summary>
        /// Keyword entry; third in the toolbox order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardAddKeywordItem() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardAddKeywordItem = @__ctrl;
            @__ctrl.ID = "DashboardAddKeywordItem";
            @__ctrl.Attributes.Add("class", "wrDashboardDesignKeywordTBItem wrDashboardDesignTBItem");
            return @__ctrl;
        }
        
        /// <summary>
        /// Text entry; fourth in the toolbox order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardAddTextItem() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardAddTextItem = @__ctrl;
            @__ctrl.ID = "DashboardAddTextItem";
            @__ctrl.Attributes.Add("class", "wrDashboardDesignTextTBItem wrDashboardDesignTBItem");
            return @__ctrl;
        }
        
        /// <summary>
        /// Image entry; fifth in the toolbox order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardAddImageItem() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardAddImageItem = @__ctrl;
            @__ctrl.ID = "DashboardAddImageItem";
            @__ctrl.Attributes.Add("class", "wrDashboardDesignImageTBItem wrDashboardDesignTBItem");
            return @__ctrl;
        }
        
        /// <summary>
        /// URL entry; sixth in the toolbox order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardAddUrlItem() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardAddUrlItem = @__ctrl;
            @__ctrl.ID = "DashboardAddUrlItem";
            @__ctrl.Attributes.Add("class", "wrDashboardDesignUrlTBItem wrDashboardDesignTBItem");
            return @__ctrl;
        }
        
        /// <summary>
        /// Filter entry; seventh and last in the toolbox, directly before the literal that closes
        /// the toolbox div.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardAddFilterItem() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardAddFilterItem = @__ctrl;
            @__ctrl.ID = "DashboardAddFilterItem";
            @__ctrl.Attributes.Add("class", "wrDashboardDesignFilterTBItem wrDashboardDesignTBItem");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the nested data-fields user control. __BuildControlDesignContainer places it
        /// inside a raw VisualizationDataFieldsCtrlContainer div with display:none, so the control
        /// is always rendered but not displayed until that wrapper's style changes.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.nesteddatafieldsctrl_ascx __BuildControlDataFieldsCtrl() {
            global::ASP.nesteddatafieldsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.nesteddatafieldsctrl_ascx();
            this.DataFieldsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DataFieldsCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Lays out the design container in this order: the dock container with the design area, a
        /// raw toolbox div with the seven entry divs, then a hidden raw div around the data-fields
        /// control. The toolbox and data-fields wrappers are plain HTML inside literals, so no
        /// server object exists for them and server code cannot find them by ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDesignContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DesignContainer = @__ctrl;
            @__ctrl.ID = "DesignContainer";
            @__ctrl.Attributes.Add("class", "wrDashboardDesignContainer");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        "));
            global::ASP.dockcontainerctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControl__control2();
            @__parser.AddParsedSubObject(__ctrl1);
            // This literal opens the DashboardToolboxContainer div, and the literal after the
            // filter entry closes it; the element is split across two literals with seven entries
            // (__ctrl2 to __ctrl8) between them, so an edit must keep the opening and closing tags
            // in step or the page nesting changes.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        \r\n        <div id=\"DashboardToolboxContainer\" class=\"wrDashboardToolboxContainer\">\r\n            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlDashboardAddReportItem();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControlDashboardAddExistingVisualizationItem();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlDashboardAddKeywordItem();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5;
            __ctrl5 = this.__BuildControlDashboardAddTextItem();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6;
            __ctrl6 = this.__BuildControlDashboardAddImageItem();
            @__parser.AddParsedSubObject(__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7;
            __ctrl7 = this.__BuildControlDashboardAddUrlItem();
            @__parser.AddParsedSubObject(__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl8;
            __ctrl8 = this.__BuildControlDashboardAddFilterItem();
            @__parser.AddParsedSubObject(__ctrl8);
            // One literal both closes the toolbox div and opens the hidden
            // VisualizationDataFieldsCtrlContainer div; the literal after the data-fields control
            // closes that wrapper and ends the container's content.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </div>\r\n\r\n        <div id=\"VisualizationDataFieldsCtrlContainer\" style=\"display:none\">\r\n            "));
            global::ASP.nesteddatafieldsctrl_ascx __ctrl9;
            __ctrl9 = this.__BuildControlDataFieldsCtrl();
            @__parser.AddParsedSubObject(__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </div>\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Title of the text item's menu, with fixed text "Text". The class wrCanvasItemMenuText is
        /// shared with the image, URL, report, filter and visualization menu titles, while the
        /// first class is specific to this title.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardTextItemMenuTitle() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardTextItemMenuTitle = @__ctrl;
            @__ctrl.ID = "DashboardTextItemMenuTitle";
            @__ctrl.Attributes.Add("class", "wrDashboardTextItemMenuTitle wrCanvasItemMenuText");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Text"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Hidden menu for text items. It holds only its title; unlike the other item menus it has
        /// no button.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlTextItemMenu() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.TextItemMenu = @__ctrl;
            @__ctrl.ID = "TextItemMenu";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlDashboardTextItemMenuTitle();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Title of the image item's menu, with fixed text "Image" and the shared title class
        /// wrCanvasItemMenuText.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardImageItemMenuTitle() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardImageItemMenuTitle = @__ctrl;
            @__ctrl.ID = "DashboardImageItemMenuTitle";
            @__ctrl.Attributes.Add("class", "wrDashboardImageItemMenuTitle wrCanvasItemMenuText");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Image"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Empty div used as the image menu's edit button. wrCanvasItemMenuBtn is the class every
        /// item-menu button in this control shares; the first class is the one specific to this
        /// button.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardImageItemMenuEditBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardImageItemMenuEditBtn = @__ctrl;
            @__ctrl.ID = "DashboardImageItemMenuEditBtn";
            @__ctrl.Attributes.Add("class", "wrDashboardImageItemMenuEditBtn wrCanvasItemMenuBtn");
            return @__ctrl;
        }
        
        /// <summary>
        /// File upload user control with UploadType set to Image. Like the other user controls
        /// here, its properties are assigned after InitializeAsUserControl so they are applied
        /// after its own initialization.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.fileuploadctrl_ascx __BuildControlDashboardImageItemMenuUploadCtrl() {
            global::ASP.fileuploadctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.fileuploadctrl_ascx();
            this.DashboardImageItemMenuUploadCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DashboardImageItemMenuUploadCtrl";
            @__ctrl.CssClass = "wrDashboardImageItemMenuUploadCtrl";
            @__ctrl.UploadType = global::WebReports.UI.Controls.FileUploadCtrl.FileUploadType.Image;
            return @__ctrl;
        }
        
        /// <summary>
        /// Hidden menu for image items: title, edit button, then upload control, rendered in that
        /// order because the three children are appended in that order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlImageItemMenu() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ImageItemMenu = @__ctrl;
            @__ctrl.ID = "ImageItemMenu";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlDashboardImageItemMenuTitle();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlDashboardImageItemMenuEditBtn();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::ASP.fileuploadctrl_ascx __ctrl3;
            __ctrl3 = this.__BuildControlDashboardImageItemMenuUploadCtrl();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Title of the URL item's menu, with fixed text "Url" and the shared title class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardUrlItemMenuTitle() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardUrlItemMenuTitle = @__ctrl;
            @__ctrl.ID = "DashboardUrlItemMenuTitle";
            @__ctrl.Attributes.Add("class", "wrDashboardUrlItemMenuTitle wrCanvasItemMenuText");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Url"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Empty div used as the URL menu's edit button, with the shared button class
        /// wrCanvasItemMenuBtn.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardUrlItemMenuEditBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardUrlItemMenuEditBtn = @__ctrl;
            @__ctrl.ID = "DashboardUrlItemMenuEditBtn";
            @__ctrl.Attributes.Add("class", "wrDashboardUrlItemMenuEditBtn wrCanvasItemMenuBtn");
            return @__ctrl;
        }
        
        /// <summary>
        /// Hidden menu for URL items: title first, then the edit button.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlUrlItemMenu() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.UrlItemMenu = @__ctrl;
            @__ctrl.ID = "UrlItemMenu";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlDashboardUrlItemMenuTitle();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlDashboardUrlItemMenuEditBtn();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Refresh button of the report item menu. Its class wrDashboardReportItemMenuRefreshBtn is
        /// also given to the visualization menu's refresh button, so both buttons share the same
        /// styling hook.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardReportItemMenuRefreshBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardReportItemMenuRefreshBtn = @__ctrl;
            @__ctrl.ID = "DashboardReportItemMenuRefreshBtn";
            @__ctrl.Attributes.Add("class", "wrDashboardReportItemMenuRefreshBtn wrCanvasItemMenuBtn");
            return @__ctrl;
        }
        
        /// <summary>
        /// Autosize button of the report item menu, with the shared button class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardReportItemMenuAutosizeBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardReportItemMenuAutosizeBtn = @__ctrl;
            @__ctrl.ID = "DashboardReportItemMenuAutosizeBtn";
            @__ctrl.Attributes.Add("class", "wrDashboardReportItemMenuAutosizeBtn wrCanvasItemMenuBtn");
            return @__ctrl;
        }
        
        /// <summary>
        /// Title of the report item's menu, with fixed text "Report". It sits between buttons in
        /// the menu rather than first.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardReportItemMenuTitle() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardReportItemMenuTitle = @__ctrl;
            @__ctrl.ID = "DashboardReportItemMenuTitle";
            @__ctrl.Attributes.Add("class", "wrDashboardReportItemMenuTitle wrCanvasItemMenuText");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Report"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Edit-properties button of the report item menu, with the shared button class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardReportItemMenuEditPropertiesBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardReportItemMenuEditPropertiesBtn = @__ctrl;
            @__ctrl.ID = "DashboardReportItemMenuEditPropertiesBtn";
            @__ctrl.Attributes.Add("class", "wrDashboardReportItemMenuEditPropertiesBtn wrCanvasItemMenuBtn");
            return @__ctrl;
        }
        
        /// <summary>
        /// Edit-report button of the report item menu; last child of that menu.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardReportItemMenuEditReportBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardReportItemMenuEditReportBtn = @__ctrl;
            @__ctrl.ID = "DashboardReportItemMenuEditReportBtn";
            @__ctrl.Attributes.Add("class", "wrDashboardReportItemMenuEditReportBtn wrCanvasItemMenuBtn");
            return @__ctrl;
        }
        
        /// <summary>
        /// Hidden menu for report items with five children in this rendered order: refresh,
        /// autosize, title, edit properties, edit report. The title is third, so moving it in the
        /// output means moving its builder call, not just its styling.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportItemMenu() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ReportItemMenu = @__ctrl;
            @__ctrl.ID = "ReportItemMenu";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlDashboardReportItemMenuRefreshBtn();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlDashboardReportItemMenuAutosizeBtn();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControlDashboardReportItemMenuTitle();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlDashboardReportItemMenuEditPropertiesBtn();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5;
            __ctrl5 = this.__BuildControlDashboardReportItemMenuEditReportBtn();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Title of the filter item's menu, with fixed text "Filter" and the shared title class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardFilterItemMenuTitle() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardFilterItemMenuTitle = @__ctrl;
            @__ctrl.ID = "DashboardFilterItemMenuTitle";
            @__ctrl.Attributes.Add("class", "wrDashboardFilterItemMenuTitle wrCanvasItemMenuText");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Filter"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Empty div used as the filter menu's edit button, with the shared button class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardFilterItemMenuEditBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardFilterItemMenuEditBtn = @__ctrl;
            @__ctrl.ID = "DashboardFilterItemMenuEditBtn";
            @__ctrl.Attributes.Add("class", "wrDashboardFilterItemMenuEditBtn wrCanvasItemMenuBtn");
            return @__ctrl;
        }
        
        /// <summary>
        /// Hidden menu for filter items: title first, then the edit button.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlFilterItemMenu() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.FilterItemMenu = @__ctrl;
            @__ctrl.ID = "FilterItemMenu";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlDashboardFilterItemMenuTitle();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlDashboardFilterItemMenuEditBtn();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Title of the visualization item's menu, with fixed text "Visualization" and the shared
        /// title class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardVisualizationItemMenuTitle() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardVisualizationItemMenuTitle = @__ctrl;
            @__ctrl.ID = "DashboardVisualizationItemMenuTitle";
            @__ctrl.Attributes.Add("class", "wrDashboardVisualizationItemMenuTitle wrCanvasItemMenuText");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Visualization"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Edit button of the visualization menu. Unlike the buttons of the other menus, it has its
        /// own display:none as well, so showing the menu alone does not show this button.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardVisualizationItemMenuEditBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardVisualizationItemMenuEditBtn = @__ctrl;
            @__ctrl.ID = "DashboardVisualizationItemMenuEditBtn";
            @__ctrl.Attributes.Add("class", "wrDashboardVisualizationItemMenuEditBtn wrCanvasItemMenuBtn");
            @__ctrl.Attributes.Add("style", "display:none");
            return @__ctrl;
        }
        
        /// <summary>
        /// New-report button of the visualization menu; also individually hidden by its own inline
        /// style.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardVisualizationItemMenuNewReportBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardVisualizationItemMenuNewReportBtn = @__ctrl;
            @__ctrl.ID = "DashboardVisualizationItemMenuNewReportBtn";
            @__ctrl.Attributes.Add("class", "wrDashboardVisualizationItemMenuNewReportBtn wrCanvasItemMenuBtn");
            @__ctrl.Attributes.Add("style", "display:none");
            return @__ctrl;
        }
        
        /// <summary>
        /// Refresh button of the visualization menu. It reuses the report menu's refresh class
        /// rather than a visualization-specific one, and is individually hidden like the other two
        /// visualization buttons.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardVisualizationItemMenuRefreshBtn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardVisualizationItemMenuRefreshBtn = @__ctrl;
            @__ctrl.ID = "DashboardVisualizationItemMenuRefreshBtn";
            @__ctrl.Attributes.Add("class", "wrDashboardReportItemMenuRefreshBtn wrCanvasItemMenuBtn");
            @__ctrl.Attributes.Add("style", "display:none");
            return @__ctrl;
        }
        
        /// <summary>
        /// Hidden menu for visualization items with the title and three buttons. Both the menu and
        /// each button carry display:none, so making the menu visible still leaves all three
        /// buttons hidden until each one's own style is changed.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlVisualizationItemMenu() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.VisualizationItemMenu = @__ctrl;
            @__ctrl.ID = "VisualizationItemMenu";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlDashboardVisualizationItemMenuTitle();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlDashboardVisualizationItemMenuEditBtn();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControlDashboardVisualizationItemMenuNewReportBtn();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlDashboardVisualizationItemMenuRefreshBtn();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the visualization editing user control; MainDiv places it inside a raw
        /// VisualizationEditContainer div that, unlike most wrappers here, has no display:none.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.visualizationeditctrl_ascx __BuildControlVisualizationEditCtrl() {
            global::ASP.visualizationeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.visualizationeditctrl_ascx();
            this.VisualizationEditCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "VisualizationEditCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the main div, the third top-level child. Its children render in this order:
        /// toolbar, design container, the six hidden item menus (text, image, URL, report, filter,
        /// visualization), then a raw VisualizationEditContainer div around the visualization edit
        /// control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::ASP.dashboarddesigntoolbarctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlDashboardDesignToolbarCtrl();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlDesignContainer();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControlTextItemMenu();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlImageItemMenu();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5;
            __ctrl5 = this.__BuildControlUrlItemMenu();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6;
            __ctrl6 = this.__BuildControlReportItemMenu();
            @__parser.AddParsedSubObject(__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7;
            __ctrl7 = this.__BuildControlFilterItemMenu();
            @__parser.AddParsedSubObject(__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl8;
            __ctrl8 = this.__BuildControlVisualizationItemMenu();
            @__parser.AddParsedSubObject(__ctrl8);
            // This literal opens VisualizationEditContainer and the next one after the edit
            // control closes it. The wrapper is plain HTML, so there is no server object for it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    \r\n    <div id=\"VisualizationEditContainer\">\r\n        "));
            global::ASP.visualizationeditctrl_ascx __ctrl9;
            __ctrl9 = this.__BuildControlVisualizationEditCtrl();
            @__parser.AddParsedSubObject(__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    </div>\r\n    \r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Excel image for the export type menu. Src is a relative path resolved against the
        /// control's directory, and the title attribute supplies the hover text "Excel".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlExportTypeMenuExcel() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.ExportTypeMenuExcel = @__ctrl;
            @__ctrl.ID = "ExportTypeMenuExcel";
            @__ctrl.Src = "Images/ExecuteExcel.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("title", "Excel");
            return @__ctrl;
        }
        
        /// <summary>
        /// PDF image for the export type menu, built the same way as the Excel image with its own
        /// Src and title.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlExportTypeMenuPdf() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.ExportTypeMenuPdf = @__ctrl;
            @__ctrl.ID = "ExportTypeMenuPdf";
            @__ctrl.Src = "Images/ExecutePdf.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("title", "PDF");
            return @__ctrl;
        }
        
        /// <summary>
        /// RTF image for the export type menu, built the same way with its own Src and title.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlExportTypeMenuRtf() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.ExportTypeMenuRtf = @__ctrl;
            @__ctrl.ID = "ExportTypeMenuRtf";
            @__ctrl.Src = "Images/ExecuteRtf.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("title", "RTF");
            return @__ctrl;
        }
        
        /// <summary>
        /// CSV image for the export type menu; the fourth and last export image.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlExportTypeMenuCsv() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.ExportTypeMenuCsv = @__ctrl;
            @__ctrl.ID = "ExportTypeMenuCsv";
            @__ctrl.Src = "Images/ExecuteCsv.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes.Add("title", "CSV");
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the export popup container, the last top-level child. The menu inside,
        /// wrDashboardExportTypeMenu, is raw hidden markup with data-popup and data-tbkey
        /// attributes; each item div carries a data-key of excel, pdf, rtf or csv and wraps one
        /// server image. Only the outer container and the four images are server controls.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardExportPopupContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DashboardExportPopupContainer = @__ctrl;
            @__ctrl.ID = "DashboardExportPopupContainer";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // This literal opens the menu and the first item div; each following literal closes
            // one item and opens the next, and the final literal closes the CSV item and the menu.
            // With four images between five literals, adding a format means adding one image
            // builder and splitting a literal the same way.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<div id=\"wrDashboardExportTypeMenu\" tabindex=\"0\" class=\"wrPopupMenu\" style=\"display:none;\" data-popup=\"1\" data-tbkey=\"exporttype\">\r\n\t\t<div class=\"wrPopupMenuItem\" data-pui=\"1\" data-key=\"excel\">"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl1;
            __ctrl1 = this.__BuildControlExportTypeMenuExcel();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</div>\r\n\t\t<div class=\"wrPopupMenuItem\" data-pui=\"1\" data-key=\"pdf\">"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl2;
            __ctrl2 = this.__BuildControlExportTypeMenuPdf();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</div>\r\n\t\t<div class=\"wrPopupMenuItem\" data-pui=\"1\" data-key=\"rtf\">"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl3;
            __ctrl3 = this.__BuildControlExportTypeMenuRtf();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</div>\r\n\t\t<div class=\"wrPopupMenuItem\" data-pui=\"1\" data-key=\"csv\">"));
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl4;
            __ctrl4 = this.__BuildControlExportTypeMenuCsv();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</div>\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Fills the control passed in with its four top-level children in rendered order: options
        /// menu, keyword suggestion menu, MainDiv, export popup container. Builders assign members
        /// on this while children are added to __ctrl, so the two must be the same object;
        /// FrameworkInitialize passes this.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.dashboarddesignctrl_ascx __ctrl) {
            global::ASP.popupmenuctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlDashboardDesignOptionsMenu();
            // The parser accessor is taken once and reused for all four children and the
            // line-break literals between them.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            global::ASP.popupmenuctrl_ascx __ctrl2;
            __ctrl2 = this.__BuildControlwrDashboardKeywordSuggestionPopupMenu();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControlMainDiv();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControlDashboardExportPopupContainer();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
        }
        
        /// <summary>
        /// ASP.NET calls FrameworkInitialize while setting up the control, before its Init stage.
        /// base.FrameworkInitialize runs first so the base class is set up before the tree is
        /// added. After this method returns, every member assigned by the builders is set, so code
        /// that reads those members should run after this point.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
