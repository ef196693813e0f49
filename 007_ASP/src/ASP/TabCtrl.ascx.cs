/*
 * Builds the markup of a tab control on top of WebReports.UI.Controls.TabCtrl: a container div
 * holding a focusable tab strip and a content area. FrameworkInitialize calls __BuildControlTree,
 * which turns off view state and adds the container from __BuildControlTabContainer. That
 * container holds the strip from __BuildControlTabStripOuterContainer, which wraps an empty inner
 * div, followed by an empty content div. Each of these divs is stored in an inherited field. Key
 * and focus events on the strip go to client-side functions under Utilities.TabCtrl.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using WebReports.UI.Controls;

namespace ASP {
public class tabctrl_ascx: WebReports.UI.Controls.TabCtrl {

    private static bool __initialized;

    [System.Diagnostics.DebuggerNonUserCode()]
    public tabctrl_ascx() {
        // Gives the control its app-relative location, so relative paths inside it resolve against
        // the .ascx file.
        base.AppRelativeVirtualPath = "~/TabCtrl.ascx";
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
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlTabStripInnerContainer() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
        // Rendered empty. Anything placed inside the strip has to go through the
        // TabStripInnerContainer field.
        this.TabStripInnerContainer = __ctrl;
        __ctrl.ID = "TabStripInnerContainer";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrTabStripInnerContainer");
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlTabStripOuterContainer() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
        this.TabStripOuterContainer = __ctrl;
        // A tabindex of 0 puts the strip in the normal keyboard tab order. That is what lets it
        // take focus so the onkeyup, onfocus and onblur handlers can fire.
        __ctrl.ID = "TabStripOuterContainer";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("tabindex", "0");
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("onkeyup", "Utilities.TabCtrl.OnTabStripKeyUp(event);");
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("onfocus", "Utilities.TabCtrl.OnTabStripFocus(event);");
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("onblur", "Utilities.TabCtrl.OnTabStripBlur(event);");
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrTabStripOuterContainer");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        "));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlTabStripInnerContainer();
        __parser.AddParsedSubObject(__ctrl1);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlTabContentContainer() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
        // Also rendered empty. Tab content is reached through the TabContentContainer field.
        this.TabContentContainer = __ctrl;
        __ctrl.ID = "TabContentContainer";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrTabContent");
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlTabContainer() {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
        __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
        this.TabContainer = __ctrl;
        __ctrl.ID = "TabContainer";
        ((System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrTabContainer");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        // A hidden var element with the text tab, rendered first inside the container and before
        // the strip.
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    <var style=\"display:none;\">tab</var>\r\n    "));
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlTabStripOuterContainer();
        __parser.AddParsedSubObject(__ctrl1);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
        // The content div comes after the strip, so the tabs render above the content in source
        // order.
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlTabContentContainer();
        __parser.AddParsedSubObject(__ctrl2);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        return __ctrl;
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    private void __BuildControlTree(tabctrl_ascx __ctrl) {
        // Turns off view state for this control. In ASP.NET that also covers its children, so no
        // view state is saved for the tab markup between requests.
        __ctrl.EnableViewState = false;
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlTabContainer();

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
        __parser.AddParsedSubObject(__ctrl1);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
    }
    
    [System.Diagnostics.DebuggerNonUserCode()]
    protected override void FrameworkInitialize() {
        base.FrameworkInitialize();
        // Base initialization runs before the tree is built, so the view state setting and the
        // fields are applied on top of it.
        this.__BuildControlTree(this);
    }
}

}
