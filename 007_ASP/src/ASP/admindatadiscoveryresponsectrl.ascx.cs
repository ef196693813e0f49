/*
 * Renders the AdminDataDiscoveryResponseCtrl user control as a div that wraps one nested tree
 * control. When the framework initializes the control, FrameworkInitialize runs the base setup and
 * then __BuildControlTree. That method appends an opening literal, then the tree built by
 * __BuildControlDataObjectDiscoveryResponseTree, then a closing literal, so the tree renders
 * between the two div tags.
 */
namespace ASP {
    
    
    /// <summary>
    /// admindatadiscoveryresponsectrl_ascx 的Class
    /// </summary>
    public class admindatadiscoveryresponsectrl_ascx : WebReports.UI.Controls.AdminDataDiscoveryResponseCtrl {
        
        private static bool __initialized;
        
        /// <summary>
        /// admindatadiscoveryresponsectrl_ascx 构造器
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public admindatadiscoveryresponsectrl_ascx() {
            // Set on every construction. The static flag below turns true on the first
            // construction and stays true for every later instance in the same AppDomain.
            this.AppRelativeVirtualPath = "~/AdminDataDiscoveryResponseCtrl.ascx";
            if ((global::ASP.admindatadiscoveryresponsectrl_ascx.__initialized == false)) {
                global::ASP.admindatadiscoveryresponsectrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Profile 属性。
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                // Reads the current request's profile and casts it; if the configured profile is
                // not a DefaultProfile, the cast throws InvalidCastException.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance 属性。
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }



        
        /// <summary>
        /// BuildControlDataObjectDiscoveryResponseTree 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.treectrl_ascx __BuildControlDataObjectDiscoveryResponseTree() {
            global::ASP.treectrl_ascx @__ctrl;
            
            @__ctrl = new global::ASP.treectrl_ascx();
            // The tree goes into the inherited field first, so base-class code works on the same
            // instance that is added below. InitializeAsUserControl then attaches it to the
            // hosting page so it runs its own setup.
            this.DataObjectDiscoveryResponseTree = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DataObjectDiscoveryResponseTree";
            return @__ctrl;
        }
        
        /// <summary>
        /// BuildControlTree 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.admindatadiscoveryresponsectrl_ascx __ctrl) {
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div>\r\n"));
            global::ASP.treectrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlDataObjectDiscoveryResponseTree();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n</div>"));
        }
        
        /// <summary>
        /// FrameworkInitialize 方法。
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // Base initialization runs first, and only then are the literal and tree children
            // appended to this control's Controls collection.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
