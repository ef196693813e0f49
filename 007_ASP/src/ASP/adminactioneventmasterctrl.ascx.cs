/*
 * Builds a fixed admin panel layout, in which ActionEventCtrl sits inside two nested wrapper divs,
 * followed by a separator line and a centered strip that holds ApplyBtn and then OkBtn. Nothing is
 * built until FrameworkInitialize runs on an instance; at that point the tree builder interleaves
 * HTML literal text with the three child controls. Each child builder creates its control, stores
 * it in the matching base-class field, initializes it against this control's Page and sets its ID
 * before the tree adds it. Profile and ApplicationInstance are typed views over the current
 * HttpContext.
 */
#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    /// adminactioneventmasterctrl_ascx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public class adminactioneventmasterctrl_ascx : global::WebReports.UI.Controls.AdminActionEventMasterCtrl {
        private static bool @__initialized;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="adminactioneventmasterctrl_ascx"/> class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public adminactioneventmasterctrl_ascx() {
            // Records the app-relative path of the .ascx markup this class represents; it is set
            // on every construction, not only the first.
            this.AppRelativeVirtualPath = "~/AdminActionEventMasterCtrl.ascx";
            if ((adminactioneventmasterctrl_ascx.@__initialized == false)) {
                adminactioneventmasterctrl_ascx.@__initialized = true;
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
                // A profile of any other type throws InvalidCastException here, while a null
                // profile passes through the cast as null.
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
                // Follows the same cast pattern as Profile: an application object that is not a
                // global_asax throws InvalidCastException.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// The base-class field is assigned before the child is initialized, so base-class code
        /// that reads ActionEventCtrl gets this exact instance once the tree is built.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.adminactioneventctrl_ascx @__BuildControlActionEventCtrl() {
            global::ASP.adminactioneventctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminactioneventctrl_ascx();
            this.ActionEventCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            // The ID names the child within this user control, which acts as its naming container,
            // so the rendered client IDs carry this control's prefix.
            @__ctrl.ID = "ActionEventCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Apply and OK are built by the same steps; they differ only in field, ID and CSS classes,
        /// where Apply gets wrRippleButtonBold and OK gets wrAdminOkBtn.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx @__BuildControlApplyBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.ApplyBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ApplyBtn";
            @__ctrl.CssClass = "wrImageButton wrRippleButton wrRippleButtonBold";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx @__BuildControlOkBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.OkBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "OkBtn";
            @__ctrl.CssClass = "wrImageButton wrAdminOkBtn wrRippleButton";
            @__ctrl.ImageName = "";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.adminactioneventmasterctrl_ascx @__ctrl) {
            // Control.AddParsedSubObject appends each object to Controls, so the order of the
            // calls below is exactly the render order.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // Opens two divs that stay open across the child control that follows; the next
            // literal closes them, so edits here must keep the tags balanced with it.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"AdminMasterOuter\" id=\"AdminMasterOuter\">\r\n\t<div class=\"AdminMasterInner\" id" +
                    "=\"AdminMasterInner\">\r\n\t\t"));
            
            #line 8 "AdminActionEventMasterCtrl.ascx"
            global::ASP.adminactioneventctrl_ascx @__ctrl1 = this.@__BuildControlActionEventCtrl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl1);
            // Closes both wrapper divs, draws the separator line and opens the button strip div,
            // which stays open until the last literal.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\t\r\n</div>\r\n<div class=\"wrLine wrAdminOkLine\"></div>\r\n<div class=\" wrIn" +
                    "lineContainer wrAdminOkBtnDiv wrMenuButtonStrip\" style=\"left:0; right:0; text-ali" +
                    "gn:center;\">\r\n\t"));
            
            #line 11 "AdminActionEventMasterCtrl.ascx"
            global::ASP.imagebtn_ascx @__ctrl2 = this.@__BuildControlApplyBtn();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl2);
            // Apply is added before this whitespace and OK after it, so Apply comes first in the
            // centered strip.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            
            #line 12 "AdminActionEventMasterCtrl.ascx"
            global::ASP.imagebtn_ascx @__ctrl3 = this.@__BuildControlOkBtn();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>"));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The base runs first, and then the tree is built on this same instance; the builders
            // read this.Page to initialize each child, and each call builds a new set of children.
            this.@__BuildControlTree(this);
        }
    }
}


#pragma warning restore 1591
