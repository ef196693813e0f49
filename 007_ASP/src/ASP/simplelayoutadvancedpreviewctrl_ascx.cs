/*
 * Builds the markup tree of the ~/SimpleLayoutAdvancedPreviewCtrl.ascx user control on top of the
 * SimpleLayoutAdvancedPreviewCtrl base class. FrameworkInitialize calls __BuildControlTree, which
 * adds a single MainDiv. MainDiv holds a hidden marker, a nested toolbar control and
 * PreviewContainer. PreviewContainer holds DesignGridArea, which holds a grid user control that is
 * configured before it joins the tree. Each builder stores its control in the inherited member of
 * the same name, so base-class code can reach all five without searching the tree. View state is
 * switched off for the whole tree.
 */
#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    /// simplelayoutadvancedpreviewctrl_ascx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public class simplelayoutadvancedpreviewctrl_ascx : global::WebReports.UI.Controls.SimpleLayoutAdvancedPreviewCtrl {
        
        /// <summary>
        /// Shared by all instances of this type; the constructor sets it to true once, on the first
        /// construction.
        /// </summary>
        private static bool @__initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public simplelayoutadvancedpreviewctrl_ascx() {
            // Binds the control to its .ascx location, so relative paths that the control resolves
            // start from there.
            this.AppRelativeVirtualPath = "~/SimpleLayoutAdvancedPreviewCtrl.ascx";
            if ((global::ASP.simplelayoutadvancedpreviewctrl_ascx.@__initialized == false)) {
                global::ASP.simplelayoutadvancedpreviewctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Gets the Profile property. Provides strongly typed access
        /// to custom profiles. To use, add a profile property to the
        /// web.config file.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // A plain cast: it throws InvalidCastException if the configured profile is
                // another type, and it yields null when Context.Profile is null.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Gets the ApplicationInstance property. Returns a
        /// strongly typed reference to the ASP.global_asax class
        /// associated with the application.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                // Casts the running application object; it throws InvalidCastException if that
                // object is not a global_asax.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Creates the toolbar user control, ties it to this.Page and publishes it as
        /// SimpleLayoutAdvancedToolbarCtrl. MainDiv adds it ahead of the preview area.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.simplelayoutadvancedtoolbarctrl_ascx @__BuildControlSimpleLayoutAdvancedToolbarCtrl() {
            global::ASP.simplelayoutadvancedtoolbarctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.simplelayoutadvancedtoolbarctrl_ascx();
            this.SimpleLayoutAdvancedToolbarCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "SimpleLayoutAdvancedToolbarCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the grid user control and publishes it as DesignGrid. Its CSS classes and five
        /// boolean flags are all assigned here, before the grid is added to DesignGridArea, so they
        /// are in place when it joins the tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.gridctrl_ascx @__BuildControlDesignGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            this.DesignGrid = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DesignGrid";
            @__ctrl.CssClass = "wrSimpleLayoutPreviewGrid";
            @__ctrl.TableCss = "wrSimpleLayoutPreviewTable";
            @__ctrl.VariableWidth = true;
            @__ctrl.Editable = true;
            @__ctrl.CanResizeColumns = true;
            @__ctrl.CellSelectable = true;
            @__ctrl.HasExcelHeader = false;
            return @__ctrl;
        }
        
        /// <summary>
        /// Wraps the grid in a div with class wrSimpleLayoutPreviewArea. Only whitespace literals
        /// surround the grid.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDesignGridArea() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DesignGridArea = @__ctrl;
            @__ctrl.ID = "DesignGridArea";
            @__ctrl.Attributes.Add("class", "wrSimpleLayoutPreviewArea");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t\t"));
            global::ASP.gridctrl_ascx @__ctrl1 = this.__BuildControlDesignGrid();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Outer preview div that holds DesignGridArea, which gives two levels of div between
        /// MainDiv and the grid.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlPreviewContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.PreviewContainer = @__ctrl;
            @__ctrl.ID = "PreviewContainer";
            @__ctrl.Attributes.Add("class", "wrFillContainer wrSimpleLayoutPreviewField");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlDesignGridArea();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Root element of this control's content. It has an ID but no class attribute, unlike the
        /// other divs built here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The var element with the text resizable is plain literal markup hidden by
            // display:none, not a server control, so no member refers to it. It is the first
            // element inside MainDiv, ahead of the toolbar.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t<var style=\"display:none;\">resizable</var>\r\n" +
                        "\t"));
            global::ASP.simplelayoutadvancedtoolbarctrl_ascx @__ctrl1 = this.__BuildControlSimpleLayoutAdvancedToolbarCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        "\t"));
            // PreviewContainer is added after the toolbar, so the toolbar renders above the grid
            // area in source order.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlPreviewContainer();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        ""));
            return @__ctrl;
        }
        
        /// <summary>
        /// MainDiv is the only element child; a trailing line-break literal follows it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.simplelayoutadvancedpreviewctrl_ascx @__ctrl) {
            // The setting also covers every child, including the grid and the toolbar, so none of
            // them saves view state across postbacks.
            @__ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n" +
                        ""));
        }
        
        /// <summary>
        /// Base initialization runs first and the tree is built next, so the grid and toolbar exist
        /// before the later lifecycle stages run.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
