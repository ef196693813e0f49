/*
 * Builds the fixed child controls of the ConditionalWidgetFormatDialog.ascx user control on top of
 * WebReports.UI.Controls.ConditionalWidgetFormatDialog. When ASP.NET calls FrameworkInitialize,
 * __BuildControlTree adds a hidden var element, a line break and then the Main div, and
 * __BuildControlMain nests a ConditionalGrid grid control and an AddBtn image button between
 * literal HTML fragments. Each builder stores its new control in an inherited field, so base-class
 * code can reach dialog, Main, ConditionalGrid and AddBtn once the tree exists. Children render in
 * the order they are added, so the order of the calls sets the page markup.
 */
namespace ASP {
    
    
    public class conditionalwidgetformatdialog_ascx : WebReports.UI.Controls.ConditionalWidgetFormatDialog {
        
        /// <summary>
        /// Static, so one flag is shared by every instance in the application domain; the first
        /// constructor call sets it to true and it stays true.
        /// </summary>
        private static bool __initialized;
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public conditionalwidgetformatdialog_ascx() {
            // Path of the markup file this control stands for, relative to the application root.
            this.AppRelativeVirtualPath = "~/ConditionalWidgetFormatDialog.ascx";
            if ((global::ASP.conditionalwidgetformatdialog_ascx.__initialized == false)) {
                global::ASP.conditionalwidgetformatdialog_ascx.__initialized = true;
            }
        }
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // Direct cast: if the current profile is not a DefaultProfile, the getter throws
                // InvalidCastException instead of returning null.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                // Also a direct cast, so it throws if the running application object is not of
                // type global_asax.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControldialog() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Renders as a var element holding the text dialog; the inline display:none keeps it
            // in the HTML but hidden.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("var");
            this.dialog = @__ctrl;
            // This control is a naming container, so the id written to the page is prefixed with
            // this control's own ID and does not collide with a same-named child elsewhere.
            @__ctrl.ID = "dialog";
            @__ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("dialog"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.gridctrl_ascx __BuildControlConditionalGrid() {
            global::ASP.gridctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.gridctrl_ascx();
            this.ConditionalGrid = @__ctrl;
            // The grid is a user control created in code, so it is bound to the hosting page here,
            // before its ID is set and before it joins this tree.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ConditionalGrid";
            @__ctrl.DefaultRowHeight = 16;
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.imagebtn_ascx __BuildControlAddBtn() {
            global::ASP.imagebtn_ascx @__ctrl;
            @__ctrl = new global::ASP.imagebtn_ascx();
            this.AddBtn = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "AddBtn";
            @__ctrl.CssClass = "wrDialogAddButton";
            @__ctrl.ImageName = "Add2.png";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMain() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.Main = @__ctrl;
            @__ctrl.ID = "Main";
            @__ctrl.Attributes.Add("class", "wrDialogMainDiv wrDialogForm wrTabContentWizard");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // This literal leaves two divs open; the grid goes inside the inner one, the next
            // literal closes it, the add button follows, and the last literal closes the outer
            // container, so these adds must keep this order for the HTML to nest correctly.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
    <div class=""wrLineBreak1""></div>
	<div id=""ConditionalChartFormatConditionalContainer"" class=""wrFillContainer"">
		<div class=""wrFullWidth wrDialogTreeContainer"">
			"));
            global::ASP.gridctrl_ascx @__ctrl1;
            @__ctrl1 = this.__BuildControlConditionalGrid();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t\t"));
            global::ASP.imagebtn_ascx @__ctrl2;
            @__ctrl2 = this.__BuildControlAddBtn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.conditionalwidgetformatdialog_ascx __ctrl) {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControldialog();
            System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlMain();
            @__parser.AddParsedSubObject(@__ctrl2);
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
