/*
 * Builds the linked-action dialog's control tree: a main div holding a grid inside a container
 * div, followed by an add button. FrameworkInitialize runs base initialisation and then
 * __BuildControlTree, which turns off view state for the whole control and attaches the div from
 * __BuildControlMainDiv. That method calls the grid builder and then the button builder, so
 * controls are added in render order. Each builder stores its control in an inherited member
 * (MainDiv, ActionGrid, AddBtn) so the base class can use them once the tree exists.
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
    
    
    public class linkedactionctrl_ascx : WebReports.UI.Controls.LinkedActionCtrl {
        
        /// <summary>
        /// Static flag shared by all instances; only the first construction sets it, and later ones
        /// skip the branch.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public linkedactionctrl_ascx() {
            this.AppRelativeVirtualPath = "~/LinkedActionCtrl.ascx";
            if ((global::ASP.linkedactionctrl_ascx.__initialized == false)) {
                global::ASP.linkedactionctrl_ascx.__initialized = true;
            }
        }
        
        /// <summary>
        /// Casts the request's profile to DefaultProfile; another profile type makes this getter
        /// throw InvalidCastException.
        /// </summary>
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
        /// Creates the grid, stores it in the inherited ActionGrid member, initialises it against
        /// the host page and fixes DefaultRowHeight at 17 before the grid is placed in the tree.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.UserControl __BuildControlActionGrid() {
            global::ASP.gridctrl_ascx gridctrl_ascx;
            gridctrl_ascx = new global::ASP.gridctrl_ascx();
            this.ActionGrid = gridctrl_ascx;
            gridctrl_ascx.InitializeAsUserControl(this.Page);
            gridctrl_ascx.ID = "ActionGrid";
            gridctrl_ascx.DefaultRowHeight = 17;
            return gridctrl_ascx;
        }
        
        /// <summary>
        /// Creates the add button and stores it in AddBtn; ImageName takes a bare file name with no
        /// folder, unlike the src paths used by plain images elsewhere.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.UserControl __BuildControlAddBtn() {
            global::ASP.imagebtn_ascx imagebtn_ascx;
            imagebtn_ascx = new global::ASP.imagebtn_ascx();
            this.AddBtn = imagebtn_ascx;
            imagebtn_ascx.InitializeAsUserControl(this.Page);
            imagebtn_ascx.ID = "AddBtn";
            imagebtn_ascx.CssClass = "wrDialogAddButton";
            imagebtn_ascx.ImageName = "Add2.png";
            return imagebtn_ascx;
        }
        
        /// <summary>
        /// Literal order matters: the first literal opens the container div the grid sits in and
        /// the second closes it before the add button, so the button renders after that container,
        /// not inside it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = __ctrl;
            __ctrl.ID = "MainDiv";
            __ctrl.SetAttribute("class", "wrDialogMainDiv");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrFullWidth wrDialogTreeContainer\">\r\n\t\t"));
            global::System.Web.UI.UserControl __ctrl1;
            __ctrl1 = this.__BuildControlActionGrid();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t"));
            global::System.Web.UI.UserControl __ctrl2;
            __ctrl2 = this.__BuildControlAddBtn();
            __parser.AddParsedSubObject(__ctrl2);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.linkedactionctrl_ascx __ctrl) {
            // With view state off on this control, its children do not persist state through view
            // state across postbacks either, so anything they show has to be set again on each
            // request.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        /// <summary>
        /// Base initialisation runs first, then the tree is attached, so all three members are set
        /// before Init and later stages in the base class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
