/*
 * Builds the cross-tab wizard user control as a single MainDiv with the dialog main-div class,
 * wrapping a cross-tab design user control. FrameworkInitialize calls __BuildControlTree, which
 * turns off view state, calls __BuildControlMainDiv and appends the result. That builder in turn
 * creates CrossTabDesignCtrl and places it between whitespace literals. Both MainDiv and
 * CrossTabDesignCtrl are also stored in inherited members, so the base class works on the same
 * instances that render.
 */
namespace ASP {
    using WebReports.UI.Controls;


    
    public class crosstabwizardctrl_ascx : WebReports.UI.Controls.CrossTabWizardCtrl {
        
        private static bool @__initialized;
        
        public crosstabwizardctrl_ascx() {
            this.AppRelativeVirtualPath = "~/CrossTabWizardCtrl.ascx";
            if ((crosstabwizardctrl_ascx.@__initialized == false)) {
                crosstabwizardctrl_ascx.@__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// The design control is stored and tied to the Page through InitializeAsUserControl before
        /// it is added to MainDiv.
        /// </summary>
        private crosstabdesignctrl_ascx __BuildControlCrossTabDesignCtrl() {
            crosstabdesignctrl_ascx @__ctrl;
            @__ctrl = new crosstabdesignctrl_ascx();

            this.CrossTabDesignCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "CrossTabDesignCtrl";
            
            return @__ctrl;
        }
        
        /// <summary>
        /// The class attribute goes in as a plain attribute after the ID, so the div renders with
        /// wrDialogMainDiv.
        /// </summary>
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDialogMainDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
	"));
            
            crosstabdesignctrl_ascx @__ctrl1 = __BuildControlCrossTabDesignCtrl();

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
"));
            
            return @__ctrl;
        }
        
        private void __BuildControlTree(crosstabwizardctrl_ascx @__ctrl) {
            // Disabling view state here also disables it for MainDiv and the design control
            // beneath it.
            @__ctrl.EnableViewState = false;
            // Unlike the sibling dialogs, no literal follows MainDiv, so the control renders only
            // the div.
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = __BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(@__ctrl1);

        }
        
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            __BuildControlTree(this);
        }
    }
}
#pragma warning restore 1591
