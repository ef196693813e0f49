/*
 * Builds the admin layout for the data source editor: DataSourceCtrl sits in two nested wrapper
 * divs, followed by a separator line and a centered button strip with ApplyBtn before OkBtn. The
 * child tree is assembled only when FrameworkInitialize runs, by interleaving HTML literal text
 * with the three child controls in render order. Each child builder creates the control, stores it
 * in the matching base-class field, initializes it against the Page and sets its ID before the
 * tree adds it. Profile and ApplicationInstance cast the current HttpContext values to their
 * concrete types.
 */
#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    /// admindatasourcemasterctrl_ascx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public class admindatasourcemasterctrl_ascx : global::WebReports.UI.Controls.AdminDataSourceMasterCtrl {
        private static bool @__initialized;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="admindatasourcemasterctrl_ascx"/> class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public admindatasourcemasterctrl_ascx() {
            // The app-relative path of the markup for this class, assigned on every construction.
            this.AppRelativeVirtualPath = "~/AdminDataSourceMasterCtrl.ascx";
            if ((admindatasourcemasterctrl_ascx.@__initialized == false)) {
                admindatasourcemasterctrl_ascx.@__initialized = true;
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
                // The cast throws InvalidCastException if the profile is of another type; a null
                // profile is returned as null.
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
                // Throws InvalidCastException when the running application object is not a
                // global_asax.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// DataSourceCtrl is set on the base class before initialization, so the base sees this
        /// instance as soon as the tree exists.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.admindatasourcectrl_ascx @__BuildControlDataSourceCtrl() {
            global::ASP.admindatasourcectrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admindatasourcectrl_ascx();
            this.DataSourceCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            // This ID is scoped to this user control as the naming container.
            @__ctrl.ID = "DataSourceCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Apply uses the bold ripple style, while OK below uses wrAdminOkBtn; apart from field, ID
        /// and classes the two builders are identical.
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
        private void @__BuildControlTree(global::ASP.admindatasourcemasterctrl_ascx @__ctrl) {
            // Each AddParsedSubObject call on this control appends to Controls, so call order
            // equals render order.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // Opens the outer and inner wrapper divs, which the next literal closes after
            // DataSourceCtrl.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"AdminMasterOuter\" id=\"AdminMasterOuter\">\r\n\t<div class=\"AdminMasterInner\" id" +
                    "=\"AdminMasterInner\">\r\n\t\t"));
            
            #line 8 "AdminDataSourceMasterCtrl.ascx"
            global::ASP.admindatasourcectrl_ascx @__ctrl1 = this.@__BuildControlDataSourceCtrl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl1);
            // Unlike the event panels, the strip div here lacks wrInlineContainer; that class goes
            // on an extra inner div around the buttons, so the final literal must close two divs.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\t\r\n</div>\r\n<div class=\"wrLine wrAdminOkLine\"></div>\r\n<div class=\"wrAdminOkBt" +
                    "nDiv wrMenuButtonStrip\" style=\"left:0; right:0; text-align:center;\">\r\n\t<div class=\"" +
                    "wrInlineContainer\">\r\n\t\t"));
            
            #line 11 "AdminDataSourceMasterCtrl.ascx"
            global::ASP.imagebtn_ascx @__ctrl2 = this.@__BuildControlApplyBtn();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl2);
            // Whitespace between the buttons; Apply renders before OK.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            
            #line 12 "AdminDataSourceMasterCtrl.ascx"
            global::ASP.imagebtn_ascx @__ctrl3 = this.@__BuildControlOkBtn();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl3);
            // Closes the inner wrInlineContainer div and then the strip div opened two literals
            // earlier.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n</div>"));
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // The base initialization runs first, and then the children are built and attached to
            // this instance, one fresh set per call.
            this.@__BuildControlTree(this);
        }
    }
}


#pragma warning restore 1591
