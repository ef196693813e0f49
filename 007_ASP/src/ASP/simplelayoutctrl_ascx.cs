/*
 * Builds the simple layout control: a container div that holds an advanced layout control followed
 * by a cross-tab layout control, both of them nested user controls. FrameworkInitialize runs the
 * tree builder, which calls the container builder. That builder creates each nested control, ties
 * it to the current Page, stores it in an inherited field and appends it, so the advanced control
 * always precedes the cross-tab control in the output.
 */
namespace ASP {
    public class simplelayoutctrl_ascx : WebReports.UI.Controls.SimpleLayoutCtrl {
        
        /// <summary>
        /// Set to true by the first constructor call and shared by all instances in the application
        /// domain.
        /// </summary>
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public simplelayoutctrl_ascx() {
            this.AppRelativeVirtualPath = "~/SimpleLayoutCtrl.ascx";
            if ((global::ASP.simplelayoutctrl_ascx.@__initialized == false)) {
                global::ASP.simplelayoutctrl_ascx.@__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.simplelayoutadvancedctrl_ascx @__BuildControlSimpleLayoutAdvancedCtrl() {
            global::ASP.simplelayoutadvancedctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.simplelayoutadvancedctrl_ascx();
            this.SimpleLayoutAdvancedCtrl = @__ctrl;
            // Ties the advanced layout control to this control's Page and starts its own
            // initialization; the cross-tab builder does the same.
            @__ctrl.InitializeAsUserControl(Page);
            @__ctrl.ID = "SimpleLayoutAdvancedCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.simplelayoutcrosstabctrl_ascx @__BuildControlSimpleLayoutCrossTabCtrl() {
            global::ASP.simplelayoutcrosstabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.simplelayoutcrosstabctrl_ascx();
            this.SimpleLayoutCrossTabCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(Page);
            @__ctrl.ID = "SimpleLayoutCrossTabCtrl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlSimpleLayoutContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.SimpleLayoutContainer = @__ctrl;
            @__ctrl.ID = "SimpleLayoutContainer";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            // The advanced control is appended before the cross-tab control, so it always comes
            // first inside SimpleLayoutContainer.
            global::ASP.simplelayoutadvancedctrl_ascx @__ctrl1 = this.__BuildControlSimpleLayoutAdvancedCtrl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            global::ASP.simplelayoutcrosstabctrl_ascx @__ctrl2 = this.__BuildControlSimpleLayoutCrossTabCtrl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(global::ASP.simplelayoutctrl_ascx @__ctrl) {
            // View state is off for this control and its children, so their server-side settings
            // last for one request.
            @__ctrl.EnableViewState = false;
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlSimpleLayoutContainer();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization runs first, then the tree is built, so SimpleLayoutContainer and
            // both layout fields exist only after this returns.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
