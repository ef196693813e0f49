/*
 * Builds a dialog body when the page framework initializes the control. The body is one div
 * holding a nested tree control configured to act as a list box with selection turned off. View
 * state is disabled for the whole control. The tree is stored in the inherited DataFieldsTree
 * member so the ReportCategoryFieldsCtrl base can reach it.
 */
namespace ASP {
    public class reportcategoryfieldsctrl_ascx : WebReports.UI.Controls.ReportCategoryFieldsCtrl {
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public reportcategoryfieldsctrl_ascx() {
            this.AppRelativeVirtualPath = "~/ReportCategoryFieldsCtrl.ascx";
            if ((ASP.reportcategoryfieldsctrl_ascx.__initialized == false)) {
                ASP.reportcategoryfieldsctrl_ascx.__initialized = true;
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
        /// Sets the two flags after InitializeAsUserControl, so they already apply to the tree
        /// before MainDiv adds it as a child.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private ASP.treectrl_ascx __BuildControlDataFieldsTree() {
            ASP.treectrl_ascx @__ctrl;
            @__ctrl = new ASP.treectrl_ascx();
            this.DataFieldsTree = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DataFieldsTree";
            @__ctrl.TreatAsListBox = true;
            @__ctrl.Selectable = false;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDialogMainDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            ASP.treectrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlDataFieldsTree();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(ASP.reportcategoryfieldsctrl_ascx @__ctrl) {
            // Turning view state off here also stops every child, including the nested tree, from
            // saving view state. Their state must therefore be rebuilt on each request.
            @__ctrl.EnableViewState = false;
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        /// <summary>
        /// Runs base initialization first, then builds the tree, so the children are created on an
        /// already initialized control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
