/*
 * Builds a small toolbar: a save image button, a nested export selector and a hidden field,
 * wrapped in literal div markup. FrameworkInitialize runs the base setup and then
 * __BuildControlTree. That method appends literals and the three built controls in render order,
 * so each control lands inside whichever div the preceding literal left open.
 */
namespace ASP {
    
    
    /// <summary>
    /// simpledesigntoolbarctrl_ascx 的Class
    /// </summary>
    public class simpledesigntoolbarctrl_ascx : WebReports.UI.Controls.SimpleDesignToolbarCtrl {
        
        private static bool __initialized;
        
        /// <summary>
        /// simpledesigntoolbarctrl_ascx 构造器
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public simpledesigntoolbarctrl_ascx() {
            // Set on every construction. The static flag turns true on the first construction and
            // stays true for all later instances in the same AppDomain.
            this.AppRelativeVirtualPath = "~/SimpleDesignToolbarCtrl.ascx";
            if ((global::ASP.simpledesigntoolbarctrl_ascx.__initialized == false)) {
                global::ASP.simpledesigntoolbarctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Profile 属性。
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                // Casts the request's profile; a profile of another type makes the cast throw
                // InvalidCastException.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance 属性。
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                // Casts the running HttpApplication to global_asax; any other application type
                // makes the cast throw.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }



        
        /// <summary>
        /// BuildControlSimpleDesignSaveReportBtn 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlSimpleDesignSaveReportBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            // Stored in the inherited field, so the base class works on the same instance that is
            // rendered.
            this.SimpleDesignSaveReportBtn = @__ctrl;
            @__ctrl.ID = "SimpleDesignSaveReportBtn";
            // A tabindex of 0 puts the image in the normal keyboard focus order, although an img
            // element is not focusable by default.
            @__ctrl.Attributes["tabindex"] = "0";
            @__ctrl.Src = "Images/ExpressSave.png";
            // An empty Alt still renders an alt attribute, only with no text.
            @__ctrl.Alt = "";
            @__ctrl.Attributes["class"] = "wrTbImg";
            // Both data- attributes render verbatim: data-tbtype with an empty value and data-key
            // with "save".
            @__ctrl.Attributes["data-tbtype"] = "";
            @__ctrl.Attributes["data-key"] = "save";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlExportSelectCtrl 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.exportselectctrl_ascx __BuildControlExportSelectCtrl() {
            global::ASP.exportselectctrl_ascx @__ctrl;
            
            @__ctrl = new global::ASP.exportselectctrl_ascx();
            this.ExportSelectCtrl = @__ctrl;
            // The selector is joined to the hosting page before its ID and its own PopupMenuId and
            // BoxParent properties are set.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ExportSelectCtrl";
            @__ctrl.PopupMenuId = "wrSimpleExportTypeMenu";
            @__ctrl.BoxParent = true;
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlImageUrlParams 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputHidden __BuildControlImageUrlParams() {
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl;
            
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputHidden();
            this.ImageUrlParams = @__ctrl;
            // A hidden input: its value is posted with the form, so a value written to it travels
            // across a postback.
            @__ctrl.Attributes["type"] = "hidden";
            @__ctrl.ID = "ImageUrlParams";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlTree 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.simpledesigntoolbarctrl_ascx __ctrl) {
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // Opens the outer container, with overflow:visible, and its first section; both stay
            // open until later literals close them.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div id=\"SimpleDesignToolbarContainer\" class=\"wrTbContainer wrSimpleDsgnTb" +
                    "Container\" style=\"overflow:visible;\">\r\n\t<div class=\"wrTbSection wrSimpleDsgnTbSection" +
                    "\">\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            @__ctrl1 = this.__BuildControlSimpleDesignSaveReportBtn();
            @__parser.AddParsedSubObject(@__ctrl1);
            // The export selector gets its own wrapper div inside the section.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t<div id=\"SimpleDesignExportSelectContainer\" class=\"wrSimpleDsgnExportSelec" +
                    "tContainer\">\r\n\t\t\t"));
            global::ASP.exportselectctrl_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlExportSelectCtrl();
            @__parser.AddParsedSubObject(@__ctrl2);
            // Closes the export wrapper and the section, so the hidden field sits directly inside
            // the outer container.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl3;
            @__ctrl3 = this.__BuildControlImageUrlParams();
            @__parser.AddParsedSubObject(@__ctrl3);
            // Closes the outer container that the first literal opened.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n</div>\r\n"));
        }
        
        /// <summary>
        /// FrameworkInitialize 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization comes first; then the literals and the three controls are
            // appended to this control in render order.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
