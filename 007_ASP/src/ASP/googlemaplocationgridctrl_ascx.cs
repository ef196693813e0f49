/*
 * Builds the control tree for the map location grid control: a nested grid control followed by a
 * data dropdown control, separated by newline literals. FrameworkInitialize calls the tree
 * builder. The tree builder turns off view state for this control and then appends each builder's
 * result in order. Each builder stores its control in a field that this class does not declare.
 */
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;

namespace ASP
{
    public class googlemaplocationgridctrl_ascx : WebReports.UI.Controls.GoogleMapLocationGridCtrl
    {
        /// <summary>
        /// Shared by every instance in the application domain. The first constructor call sets it
        /// to true, and it stays true after that.
        /// </summary>
        private static bool @__initialized;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public googlemaplocationgridctrl_ascx() {
            // Sets the markup path on every construction.
            this.AppRelativeVirtualPath = "~/GoogleMapLocationGridCtrl.ascx";
            if ((googlemaplocationgridctrl_ascx.@__initialized == false)) {
                googlemaplocationgridctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if the current profile is not a DefaultProfile.
        /// </summary>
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
        /// Creates the grid and initializes it on this page before it gets its ID and a default row
        /// height of 17.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private ASP.gridctrl_ascx @__BuildControlGoogleMapLocationGrid() {
            ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new ASP.gridctrl_ascx();
            this.GoogleMapLocationGrid = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GoogleMapLocationGrid";
            @__ctrl.DefaultRowHeight = 17;
            return @__ctrl;
        }
        
        /// <summary>
        /// The display value is passed through the dropdown's attribute accessor as an attribute
        /// named display, not as a style property, so how it renders depends on that control.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private ASP.datadropdownctrl_ascx @__BuildControlMapLocationTypeCellID_DD() {
            ASP.datadropdownctrl_ascx @__ctrl;
            @__ctrl = new ASP.datadropdownctrl_ascx();
            this.MapLocationTypeCellID_DD = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MapLocationTypeCellID_DD";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("display", "none");
            return @__ctrl;
        }
        
        /// <summary>
        /// View state is disabled before any child is added, so neither the grid nor the dropdown
        /// saves view state across postbacks.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(googlemaplocationgridctrl_ascx @__ctrl) {
            @__ctrl.EnableViewState = false;
            ASP.gridctrl_ascx @__ctrl1;
            @__ctrl1 = this.@__BuildControlGoogleMapLocationGrid();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            ASP.datadropdownctrl_ascx @__ctrl2;
            @__ctrl2 = this.@__BuildControlMapLocationTypeCellID_DD();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
        }
        
        /// <summary>
        /// The base initialization runs before the tree is built.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
