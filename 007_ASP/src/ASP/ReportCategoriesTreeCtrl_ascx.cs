/*
 * Builds the report-categories control, whose whole content is one nested tree control followed by
 * a line break. FrameworkInitialize runs base initialisation, then __BuildControlTree disables
 * view state for the control and attaches the tree created by __BuildControlCategoriesTree, which
 * stores it in the inherited CategoriesTree member.
 */
namespace ASP {
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using WebReports.UI;
    using WebReports.UI.Controls;
    using WebReports.Api;
    
    
    public class reportcategoriestreectrl_ascx : WebReports.UI.Controls.ReportCategoriesTreeCtrl {
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public reportcategoriestreectrl_ascx() {
            this.AppRelativeVirtualPath = "~/ReportCategoriesTreeCtrl.ascx";
            if ((global::ASP.reportcategoriestreectrl_ascx.__initialized == false)) {
                global::ASP.reportcategoriestreectrl_ascx.__initialized = true;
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
        
        /// <summary>
        /// Only this nested tree is a server control here; there is no wrapper div around it, so
        /// any styling has to target the tree or the markup around this control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.UserControl __BuildControlCategoriesTree() {
            global::ASP.treectrl_ascx treectrl_ascx;
            treectrl_ascx = new global::ASP.treectrl_ascx();
            this.CategoriesTree = treectrl_ascx;
            treectrl_ascx.InitializeAsUserControl(this.Page);
            treectrl_ascx.ID = "CategoriesTree";
            return treectrl_ascx;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.reportcategoriestreectrl_ascx __ctrl) {
            // View state is switched off for this control and therefore for the tree inside it, so
            // the tree's content must be rebuilt on each request rather than restored from view
            // state.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.UserControl __ctrl1;
            __ctrl1 = this.__BuildControlCategoriesTree();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Base initialisation first, then the tree, so CategoriesTree is set before Init
            // reaches the base class.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
