/*
 * Builds the full child control tree of a user control derived from HtmlViewer when
 * FrameworkInitialize runs. __BuildControlTree adds its children in render order: a hidden marker
 * element, eight popup menu controls, the toolbar, two hidden style divs, a hidden error container
 * and the display area. Most __BuildControl methods create one control, store it in the matching
 * inherited field, set its ID and attributes, and return it to the builder of its parent. Nested
 * builders call their children's builders first, so the toolbar sections and the scrolling
 * document area are assembled from the inside out before they are attached. Literal markup between
 * the server controls renders exactly as written and has no field through which code could reach
 * it.
 */
namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.SessionState;
    using System.Web.Security;
    using System.Web.Profile;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    
    
    /// <summary>
    ///htmlviewer_ascx 的 UserControl
    ///</summary>
    public class htmlviewer_ascx : WebReports.UI.Controls.HtmlViewer {
        /// <summary>
        /// Static flag that the first constructor call in the application domain sets to true, and
        /// that then stays true; the constructor reads it only to decide whether to set it.
        /// </summary>
        private static bool @__initialized;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public htmlviewer_ascx() {
            this.AppRelativeVirtualPath = "~/HtmlViewer.ascx";
            if ((global::ASP.htmlviewer_ascx.@__initialized == false)) {
                global::ASP.htmlviewer_ascx.@__initialized = true;
            }
        }

        /// <summary>
        ///宣告 Profile 屬性。  	
        ///</summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // Casts the request's profile to DefaultProfile; a profile of another type makes
                // the getter throw InvalidCastException, while a null profile comes back as null.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        ///宣告 ApplicationInstance 屬性。
        ///</summary>
        protected global_asax ApplicationInstance {
            get {
                // Casts the running application object to global_asax; an application object of
                // any other type makes the getter throw InvalidCastException.
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private popupmenuctrl_ascx @__BuildControlwrExecuteCellEditPopupMenu() {
            popupmenuctrl_ascx @__ctrl;
            @__ctrl = new popupmenuctrl_ascx();
            // The menu is stored in the inherited field before InitializeAsUserControl and before
            // its ID is set, so base class code gets this same instance; every menu builder below
            // follows the same order.
            this.wrExecuteCellEditPopupMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrExecuteCellEditPopupMenu";
            // Link is used only by this menu; the filter menu uses Form, and the other six menus
            // built here use List.
            @__ctrl.MenuType = WebReports.UI.Controls.PopupMenuType.Link;
            // KeepOpen is set on this menu and on wrHtmlChartEditPopupMenu only; the other six
            // menus leave it unset.
            @__ctrl.KeepOpen = true;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private popupmenuctrl_ascx @__BuildControlwrExecuteCollapsePopupMenu() {
            popupmenuctrl_ascx @__ctrl;
            @__ctrl = new popupmenuctrl_ascx();
            this.wrExecuteCollapsePopupMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrExecuteCollapsePopupMenu";
            @__ctrl.MenuType = WebReports.UI.Controls.PopupMenuType.List;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private popupmenuctrl_ascx @__BuildControlwrExecuteAddFilterMenu() {
            popupmenuctrl_ascx @__ctrl;
            @__ctrl = new popupmenuctrl_ascx();
            this.wrExecuteAddFilterMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrExecuteAddFilterMenu";
            // This is the only menu here with the Form type.
            @__ctrl.MenuType = WebReports.UI.Controls.PopupMenuType.Form;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private popupmenuctrl_ascx @__BuildControlwrExecuteClearActionsMenu() {
            popupmenuctrl_ascx @__ctrl;
            @__ctrl = new popupmenuctrl_ascx();
            this.wrExecuteClearActionsMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrExecuteClearActionsMenu";
            @__ctrl.MenuType = WebReports.UI.Controls.PopupMenuType.List;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private popupmenuctrl_ascx @__BuildControlwrExecuteSaveActionsMenu() {
            popupmenuctrl_ascx @__ctrl;
            @__ctrl = new popupmenuctrl_ascx();
            this.wrExecuteSaveActionsMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrExecuteSaveActionsMenu";
            @__ctrl.MenuType = WebReports.UI.Controls.PopupMenuType.List;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private popupmenuctrl_ascx @__BuildControlwrHtmlChartEditPopupMenu() {
            popupmenuctrl_ascx @__ctrl;
            @__ctrl = new popupmenuctrl_ascx();
            this.wrHtmlChartEditPopupMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrHtmlChartEditPopupMenu";
            @__ctrl.MenuType = WebReports.UI.Controls.PopupMenuType.List;
            @__ctrl.KeepOpen = true;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private popupmenuctrl_ascx @__BuildControlwrExecuteColumnMenu() {
            popupmenuctrl_ascx @__ctrl;
            @__ctrl = new popupmenuctrl_ascx();
            this.wrExecuteColumnMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrExecuteColumnMenu";
            @__ctrl.MenuType = WebReports.UI.Controls.PopupMenuType.List;
            return @__ctrl;
        }
        
        /// <summary>The truncated-data menu the code-behind fills, which this compiled version lacks.</summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private popupmenuctrl_ascx @__BuildControlwrTruncatedDataMenu() {
            popupmenuctrl_ascx @__ctrl;
            @__ctrl = new popupmenuctrl_ascx();
            this.wrTruncatedDataMenu = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "wrTruncatedDataMenu";
            @__ctrl.MenuType = WebReports.UI.Controls.PopupMenuType.List;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlHtmlViewerClearBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            // The clear and save images are built the same way and differ only in ID, image path
            // and data-key.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.HtmlViewerClearBtn = @__ctrl;
            @__ctrl.ID = "HtmlViewerClearBtn";
            // A tabindex of 0 puts the image into the keyboard tab order, although img elements
            // are not focusable by default.
            @__ctrl.Attributes["tabindex"] = "0";
            @__ctrl.Src = "Images/Clear.png";
            @__ctrl.Alt = "";
            // The clear and save buttons start hidden through their own style, while the search
            // and page buttons have no style of their own and are hidden only through the sections
            // that contain them.
            @__ctrl.Attributes["style"] = "display:none";
            // Only the clear and save images carry wrTbImg in addition to wrHvTbImg.
            @__ctrl.Attributes["class"] = "wrTbImg wrHvTbImg";
            // Every toolbar image in this control has data-tbtype present but empty.
            @__ctrl.Attributes["data-tbtype"] = "";
            // Each toolbar element gets a data-key (clear here). The find input, the search and
            // page buttons, and the literal page number and page count elements use the same
            // attribute with their own keys. This gives script a selector that does not depend on
            // the naming-container prefixes that server controls add to their client IDs.
            @__ctrl.Attributes["data-key"] = "clear";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlHtmlViewerSaveBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.HtmlViewerSaveBtn = @__ctrl;
            @__ctrl.ID = "HtmlViewerSaveBtn";
            @__ctrl.Attributes["tabindex"] = "0";
            @__ctrl.Src = "Images/Save.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes["style"] = "display:none";
            @__ctrl.Attributes["class"] = "wrTbImg wrHvTbImg";
            @__ctrl.Attributes["data-tbtype"] = "";
            @__ctrl.Attributes["data-key"] = "save";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private exportselectctrl_ascx @__BuildControlExportSelectCtrl() {
            exportselectctrl_ascx @__ctrl;
            @__ctrl = new exportselectctrl_ascx();
            this.ExportSelectCtrl = @__ctrl;
            // The control is initialized against the page before its ID and display properties are
            // set, matching the order the menus use.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ExportSelectCtrl";
            // Besides its own hidden StyleText, this control sits inside a literal wrapper div
            // that the toolbar builder also renders with display:none, so both must change before
            // the control can show.
            @__ctrl.StyleText = "display:none";
            @__ctrl.PopupMenuId = "wrExecuteExportTypeMenu";
            @__ctrl.CssClass = "wrHvTbImg";
            // BoxParent, IncludeHtml and PopupMenuId are properties of the export select control
            // itself; how it uses them is decided by that control.
            @__ctrl.BoxParent = true;
            @__ctrl.IncludeHtml = false;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText @__BuildControlHtmlViewerFindInput() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            // The find input is the only server-side input in the toolbar; the page number input
            // further down is literal markup with no field.
            this.HtmlViewerFindInput = @__ctrl;
            @__ctrl.ID = "HtmlViewerFindInput";
            @__ctrl.Attributes["type"] = "text";
            @__ctrl.Attributes["class"] = "wrHvTbInput wrHvTbInputFind wrFlatInput";
            @__ctrl.Attributes["data-key"] = "find";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlHtmlViewerSearchUpBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.HtmlViewerSearchUpBtn = @__ctrl;
            @__ctrl.ID = "HtmlViewerSearchUpBtn";
            @__ctrl.Attributes["tabindex"] = "0";
            @__ctrl.Src = "Images/SearchUp.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes["class"] = "wrHvTbImg";
            @__ctrl.Attributes["data-tbtype"] = "";
            @__ctrl.Attributes["data-key"] = "searchup";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlHtmlViewerSearchDownBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.HtmlViewerSearchDownBtn = @__ctrl;
            @__ctrl.ID = "HtmlViewerSearchDownBtn";
            @__ctrl.Attributes["tabindex"] = "0";
            @__ctrl.Src = "Images/SearchDown.png";
            @__ctrl.Alt = "";
            // Only the search-down image adds wrHvTbFindImg; the search-up image carries plain
            // wrHvTbImg.
            @__ctrl.Attributes["class"] = "wrHvTbImg wrHvTbFindImg";
            @__ctrl.Attributes["data-tbtype"] = "";
            @__ctrl.Attributes["data-key"] = "searchdown";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlSearchTBContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.SearchTBContainer = @__ctrl;
            @__ctrl.ID = "SearchTBContainer";
            // The search section starts hidden, and it shares the wrHvTbSection class with the
            // page navigation section beside it in the right toolbar area.
            @__ctrl.Attributes["class"] = "wrHvTbSection";
            @__ctrl.Attributes["style"] = "display:none";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Whitespace literals are child controls too, so they count toward the positions in
            // Controls and render between the elements.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl1;
            @__ctrl1 = this.@__BuildControlHtmlViewerFindInput();
            @__parser.AddParsedSubObject(@__ctrl1);
            // The up and down search buttons go inside a literal button container div, which comes
            // after the find input.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrHvToolbarButtonContainer\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
            @__ctrl2 = this.@__BuildControlHtmlViewerSearchUpBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
            @__ctrl3 = this.@__BuildControlHtmlViewerSearchDownBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlHtmlViewerPageHomeBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.HtmlViewerPageHomeBtn = @__ctrl;
            @__ctrl.ID = "HtmlViewerPageHomeBtn";
            @__ctrl.Attributes["tabindex"] = "0";
            @__ctrl.Src = "Images/PageHome.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes["class"] = "wrHvTbImg";
            @__ctrl.Attributes["data-tbtype"] = "";
            @__ctrl.Attributes["data-key"] = "home";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlHtmlViewerPageUpBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.HtmlViewerPageUpBtn = @__ctrl;
            @__ctrl.ID = "HtmlViewerPageUpBtn";
            @__ctrl.Attributes["tabindex"] = "0";
            @__ctrl.Src = "Images/PageUp.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes["class"] = "wrHvTbImg";
            @__ctrl.Attributes["data-tbtype"] = "";
            @__ctrl.Attributes["data-key"] = "pgup";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlHtmlViewerPageDownBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.HtmlViewerPageDownBtn = @__ctrl;
            @__ctrl.ID = "HtmlViewerPageDownBtn";
            @__ctrl.Attributes["tabindex"] = "0";
            @__ctrl.Src = "Images/PageDown.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes["class"] = "wrHvTbImg";
            @__ctrl.Attributes["data-tbtype"] = "";
            @__ctrl.Attributes["data-key"] = "pgdn";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlHtmlViewerPageEndBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.HtmlViewerPageEndBtn = @__ctrl;
            @__ctrl.ID = "HtmlViewerPageEndBtn";
            @__ctrl.Attributes["tabindex"] = "0";
            @__ctrl.Src = "Images/PageEnd.png";
            @__ctrl.Alt = "";
            @__ctrl.Attributes["class"] = "wrHvTbImg";
            @__ctrl.Attributes["data-tbtype"] = "";
            @__ctrl.Attributes["data-key"] = "end";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlPageNavigationTBContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.PageNavigationTBContainer = @__ctrl;
            @__ctrl.ID = "PageNavigationTBContainer";
            // The navigation section adds wrHvTbNavSection to the shared section class and, like
            // the search section, starts hidden.
            @__ctrl.Attributes["class"] = "wrHvTbSection wrHvTbNavSection";
            @__ctrl.Attributes["style"] = "display:none";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The four page buttons are added as Home, Up, Down and End inside a literal button
            // container; this order is their render order and their tab order.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrHvToolbarButtonContainer\">\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            @__ctrl1 = this.@__BuildControlHtmlViewerPageHomeBtn();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
            @__ctrl2 = this.@__BuildControlHtmlViewerPageUpBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
            @__ctrl3 = this.@__BuildControlHtmlViewerPageDownBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl4;
            @__ctrl4 = this.@__BuildControlHtmlViewerPageEndBtn();
            @__parser.AddParsedSubObject(@__ctrl4);
            // The page number input, the slash label and the page count span are literal markup,
            // not server controls. They have no field and no id, and data-key (pgnum, pgcnt) is
            // the only handle on the input and the span. The count span renders empty, so nothing
            // shows in it unless it is filled after render.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<input type=\"text\" class=\"wrHvTbInput wrHvTbInputPgNum wrFlatInput\" data-key=\"pgnum\" />\r\n\t\t\t<span class=\"wrHvTbLabel wrHvTbLabelOf\">/</span>\r\n\t\t\t<span class=\"wrHvTbLabel wrHvTbLabelPgCnt\" data-key=\"pgcnt\"></span>\r\n\t\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlHtmlViewerToolbarContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.HtmlViewerToolbarContainer = @__ctrl;
            @__ctrl.ID = "HtmlViewerToolbarContainer";
            // The whole toolbar starts hidden, and with display:none on the container every
            // section and button inside it stays invisible whatever its own style is.
            @__ctrl.Attributes["style"] = "display:none";
            @__ctrl.Attributes["class"] = "wrTbContainer wrHvTbContainer";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The left toolbar area holds a spacer div, then the clear and save buttons, then the
            // export wrapper, in that order.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<div class=\"wrHvLeftTbArea\">\r\n\t\t<div class=\"wrHvTbLeftSpacer\"></div>\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            @__ctrl1 = this.@__BuildControlHtmlViewerClearBtn();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
            @__ctrl2 = this.@__BuildControlHtmlViewerSaveBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            // The literal export wrapper is itself display:none and adds a second layer of hiding
            // around ExportSelectCtrl.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrHvExportSelectContainer\" style=\"display:none\">\r\n\t\t\t"));
            exportselectctrl_ascx @__ctrl3;
            @__ctrl3 = this.@__BuildControlExportSelectCtrl();
            @__parser.AddParsedSubObject(@__ctrl3);
            // The right toolbar area holds the search section first and the page navigation
            // section after it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n\t<div class=\"wrHvRightTbArea\">\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.@__BuildControlSearchTBContainer();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.@__BuildControlPageNavigationTBContainer();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlStyleDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.StyleDiv = @__ctrl;
            @__ctrl.ID = "StyleDiv";
            // Both style divs render empty and hidden; they are kept in the StyleDiv and StyleDiv2
            // fields, which are the handles through which content can be added to them later in
            // the page life cycle.
            @__ctrl.Attributes["style"] = "display:none;";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlStyleDiv2() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.StyleDiv2 = @__ctrl;
            @__ctrl.ID = "StyleDiv2";
            @__ctrl.Attributes["style"] = "display:none;";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlEmbeddedReportErrorMsg() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // The message span is a server control inside a literal container div that renders
            // with display:none, so setting content on the span alone does not make it visible.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.EmbeddedReportErrorMsg = @__ctrl;
            @__ctrl.ID = "EmbeddedReportErrorMsg";
            @__ctrl.Attributes["class"] = "wrHvEmbeddedReportErrorContent";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDocumentDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // The document div is the first child of the ScrollDiv content, ahead of the literal
            // status div that holds the progress bar.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DocumentDiv = @__ctrl;
            @__ctrl.ID = "DocumentDiv";
            @__ctrl.Attributes["class"] = "wrHvDocument";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private progressbarctrl_ascx @__BuildControlProgressBarCtrl() {
            progressbarctrl_ascx @__ctrl;
            @__ctrl = new progressbarctrl_ascx();
            this.ProgressBarCtrl = @__ctrl;
            // The progress bar is initialized against the page like the other nested user controls
            // and is reached through the ProgressBarCtrl field.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ProgressBarCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private WebReports.UI.Controls.DockContent @__BuildControl__control3() {
            WebReports.UI.Controls.DockContent @__ctrl;
            // This content control gets no field in this class; it is reached only as the Content
            // of the dock container built in __BuildControl__control2.
            @__ctrl = new WebReports.UI.Controls.DockContent("Content");
            @__ctrl.monoID = "ScrollDiv";
            @__ctrl.ID = "ScrollDiv";
            @__ctrl.CssClass = "wrHvScroll";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.@__BuildControlDocumentDiv();
            @__parser.AddParsedSubObject(@__ctrl1);
            // StatusDiv is literal markup, so its id renders exactly as written, without a
            // naming-container prefix, unlike the server controls beside it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<div id=\"StatusDiv\" class=\"wrHvProgressBar\">\r\n\t\t\t\t"));
            progressbarctrl_ascx @__ctrl2;
            @__ctrl2 = this.@__BuildControlProgressBarCtrl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private dockcontainerctrl_ascx @__BuildControl__control2() {
            dockcontainerctrl_ascx @__ctrl;
            @__ctrl = new dockcontainerctrl_ascx();
            // The dock container gets neither an ID nor a field, and it is reachable only as a
            // child of DisplayDiv.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.CssClass = "wrHvContent";
            WebReports.UI.Controls.DockContent @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control3();
            // The content is handed over through the Content property instead of
            // AddParsedSubObject, so the dock container decides where that content appears in its
            // output.
            @__ctrl.Content = @__ctrl1;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDisplayDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DisplayDiv = @__ctrl;
            @__ctrl.ID = "DisplayDiv";
            // DisplayDiv is the last child of this control and wraps the dock container, which
            // holds the scrolling document and the progress bar.
            @__ctrl.Attributes["class"] = "wrHvDisplay";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            dockcontainerctrl_ascx @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control2();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.htmlviewer_ascx @__ctrl) {
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The tree starts with a hidden var element whose text is resizable; it is part of the
            // rendered markup but is not displayed.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<var style=\"display:none;\">resizable</var>\r\n\r\n"));
            popupmenuctrl_ascx @__ctrl1;
            // The eight menus are added before the toolbar and the display area, so they render
            // first, in the order of these calls.
            @__ctrl1 = this.@__BuildControlwrExecuteCellEditPopupMenu();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            popupmenuctrl_ascx @__ctrl2;
            @__ctrl2 = this.@__BuildControlwrExecuteCollapsePopupMenu();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            popupmenuctrl_ascx @__ctrl3;
            @__ctrl3 = this.@__BuildControlwrExecuteAddFilterMenu();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            popupmenuctrl_ascx @__ctrl4;
            @__ctrl4 = this.@__BuildControlwrExecuteClearActionsMenu();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            popupmenuctrl_ascx @__ctrl5;
            @__ctrl5 = this.@__BuildControlwrExecuteSaveActionsMenu();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            popupmenuctrl_ascx @__ctrl6;
            @__ctrl6 = this.@__BuildControlwrHtmlChartEditPopupMenu();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            popupmenuctrl_ascx @__ctrl7;
            @__ctrl7 = this.@__BuildControlwrExecuteColumnMenu();
            @__parser.AddParsedSubObject(@__ctrl7);
            // The truncated-data menu is added straight after the column menu, with no whitespace
            // literal between them, so the two render back to back.
            @__parser.AddParsedSubObject(this.@__BuildControlwrTruncatedDataMenu());
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8;
            // The toolbar is built in full, with its sections and buttons, before it is attached
            // after the menus.
            @__ctrl8 = this.@__BuildControlHtmlViewerToolbarContainer();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl9;
            @__ctrl9 = this.@__BuildControlStyleDiv();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl10;
            @__ctrl10 = this.@__BuildControlStyleDiv2();
            @__parser.AddParsedSubObject(@__ctrl10);
            // The error container is literal markup whose id renders exactly as written; only the
            // message span inside it is a server control.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div id=\"EmbeddedReportErrorContainer\" class=\"wrHvEmbeddedReportErrorContainer\" style=\"display:none\">\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11;
            @__ctrl11 = this.@__BuildControlEmbeddedReportErrorMsg();
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n</div>\r\n\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl12;
            // The display area is added last, so it renders below the toolbar and the error
            // container.
            @__ctrl12 = this.@__BuildControlDisplayDiv();
            @__parser.AddParsedSubObject(@__ctrl12);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base call runs first so any setup it does is in place before the tree is added
            // beneath this control.
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
