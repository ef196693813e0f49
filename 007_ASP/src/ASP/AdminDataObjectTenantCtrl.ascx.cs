/*
 * Builds the child controls of a tenant admin user control whose behaviour comes from
 * WebReports.UI.Controls.AdminDataObjectTenantCtrl. FrameworkInitialize calls __BuildControlTree,
 * which adds the div returned by __BuildControlMainDiv. That method builds the grid and the add
 * button and places them between literal markup. Each builder stores its control in an inherited
 * field, so the base class can reach TenantGrid, AddBtn and MainDiv once FrameworkInitialize has
 * run.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using WebReports.UI.Controls;

namespace ASP {
public class admindataobjecttenantctrl_ascx: WebReports.UI.Controls.AdminDataObjectTenantCtrl {

    private static bool __initialized;

    [System.Diagnostics.DebuggerNonUserCode()]
    public admindataobjecttenantctrl_ascx() {
        // Gives the control its app-relative location, so relative paths inside it resolve against
        // the .ascx file.
        base.AppRelativeVirtualPath = "~/AdminDataObjectTenantCtrl.ascx";
        if (!__initialized) {
            __initialized = true;
        }
    }
        
    /// <summary>
    /// The explicit cast throws InvalidCastException if the request's profile object is not a
    /// DefaultProfile.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }
        
    protected global_asax ApplicationInstance {
        get { return (global_asax)this.Context.ApplicationInstance; }
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private gridctrl_ascx __BuildControlTenantGrid() {
        gridctrl_ascx __ctrl;
        __ctrl = new gridctrl_ascx();
        // The field is set before the grid is initialized and configured, so the base class and
        // the tree share this one instance.
        this.TenantGrid = __ctrl;
        ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
        ((System.Web.UI.Control)(__ctrl)).ID = "TenantGrid";
        __ctrl.DefaultRowHeight = 17;
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private imagebtn_ascx __BuildControlAddBtn() {
        imagebtn_ascx __ctrl;
        __ctrl = new imagebtn_ascx();
        this.AddBtn = __ctrl;
        ((System.Web.UI.UserControl)(__ctrl)).InitializeAsUserControl(this.Page);
        ((System.Web.UI.Control)(__ctrl)).ID = "AddBtn";
        __ctrl.CssClass = "wrAdminMenuAddButton";
        __ctrl.ImageName = "Add2.png";
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
        this.MainDiv = __ctrl;
        __ctrl.ID = "MainDiv";

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        // The grid sits inside a plain container div written as literal text. The add button comes
        // after that div, directly inside MainDiv.
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrAdminMenuGridContainer\">\r\n\t\t"));
        gridctrl_ascx __ctrl1 = this.__BuildControlTenantGrid();
        __parser.AddParsedSubObject(__ctrl1);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t"));
        imagebtn_ascx __ctrl2 = this.__BuildControlAddBtn();
        __parser.AddParsedSubObject(__ctrl2);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private void __BuildControlTree(admindataobjecttenantctrl_ascx __ctrl) {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(__ctrl1);
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    protected override void FrameworkInitialize() {
        base.FrameworkInitialize();
        // Base initialization runs first and the tree is built after it. Children are added in
        // sequence, and that sequence is their render order.
        this.__BuildControlTree(this);
    }
}

}
