/*
 * Builds the visualization editor's markup as server controls. It has a popup menu user control
 * keyed to "options", then a joins container hidden by default that holds an overlay, a
 * click-to-close span and an empty inner host div. FrameworkInitialize calls __BuildControlTree,
 * which adds these in order. The menu and the span are stored in fields inherited from the base
 * class; everything else is static literal HTML.
 */
namespace ASP {
    using System.Web.Security;
    using System.Web;
    using System.Web.Profile;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using WebReports.UI.Controls;
    
    
    public class visualizationeditctrl_ascx : WebReports.UI.Controls.VisualizationEditCtrl {
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public visualizationeditctrl_ascx() {
            this.AppRelativeVirtualPath = "~/VisualizationEditCtrl.ascx";
            if ((global::ASP.visualizationeditctrl_ascx.__initialized == false)) {
                global::ASP.visualizationeditctrl_ascx.__initialized = true;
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
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.popupmenuctrl_ascx __BuildControlVisualizationEditWidgetContextMenu() {
            global::ASP.popupmenuctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.popupmenuctrl_ascx();
            this.VisualizationEditWidgetContextMenu = @__ctrl;
            // Lets the menu user control initialize itself against this page before its properties
            // are set and it joins the tree.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "VisualizationEditWidgetContextMenu";
            @__ctrl.ToolbarKey = "options";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlVisualizationEditJoinsContainerClickToClose() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.VisualizationEditJoinsContainerClickToClose = @__ctrl;
            @__ctrl.ID = "VisualizationEditJoinsContainerClickToClose";
            @__ctrl.Attributes["class"] = "wrJoinsVisualizerContainerClickToCloseText";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("[click to close]"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.visualizationeditctrl_ascx __ctrl) {
            // The menu is built and added first, so it renders ahead of the joins container.
            global::ASP.popupmenuctrl_ascx __ctrl1;
            __ctrl1 = this.__BuildControlVisualizationEditWidgetContextMenu();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(__ctrl1);
            // The outer container starts hidden through an inline display:none, and its opening
            // tag stays open until the last literal.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\r\n<div id=\"VisualizationEditJoinsContainer\" class=\"wrJoinsVisualizerContainer\" style=\"display:none\">\r\n    <div id=\"VisualizationEditJoinsContainerOverlay\" class=\"wrJoinsVisualizerOverlay\"></div>\r\n    "));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlVisualizationEditJoinsContainerClickToClose();
            @__parser.AddParsedSubObject(__ctrl2);
            // Closes the inner host div and then the outer container.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    <div id=\"JoinsVisualizerContainer\" class=\"wrJoinsVisualizerContainer\"></div>\r\n</div>\r\n\r\n\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
