/*
 * Builds the color-range inputs of the design control: a theme drop-down, a Begin and an End
 * label, and two color choosers. Each builder creates one control, stores it in the matching field
 * of this partial class so other members can reach it, sets its ID and styling, and returns it to
 * its caller for placement.
 */
namespace ASP {
    
    
    public partial class expressviewdesignctrl_ascx : global::WebReports.UI.Controls.ExpressViewDesignCtrl {
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlColorThemeSelect() {
            global::System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            // The field is set before the ID, so each call replaces the stored reference with a
            // fresh control.
            this.ColorThemeSelect = __ctrl;
            __ctrl.ID = "ColorThemeSelect";
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlBeginColorLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            // The tag name makes this element render as a label rather than a span or div.
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.BeginColorLbl = __ctrl;
            __ctrl.ID = "BeginColorLbl";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // The literal becomes the label's only child, so its visible text is Begin; the End
            // label repeats this pattern.
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Begin"));
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.moderncolorchooser_ascx __BuildControlBeginColorChooser() {
            global::ASP.moderncolorchooser_ascx __ctrl;
            __ctrl = new global::ASP.moderncolorchooser_ascx();
            this.BeginColorChooser = __ctrl;
            // Binds the chooser to the current page before its ID and attributes are set, so it
            // can run its own setup within that page.
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "BeginColorChooser";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("CssClass", "wrExpressViewLinearRangeBeginChooser");
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEndColorLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.EndColorLbl = __ctrl;
            __ctrl.ID = "EndColorLbl";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("End"));
            return __ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.moderncolorchooser_ascx __BuildControlEndColorChooser() {
            global::ASP.moderncolorchooser_ascx __ctrl;
            __ctrl = new global::ASP.moderncolorchooser_ascx();
            this.EndColorChooser = __ctrl;
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "EndColorChooser";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("CssClass", "wrExpressViewLinearRangeEndChooser");
            return __ctrl;
        }
    }
}
