/*
 * Builds the formula editor dialog user control as a MainDiv with the dialog class, wrapping one
 * formula editor user control and followed by a newline literal. FrameworkInitialize calls
 * __BuildControlTree, which disables view state for the whole tree, builds MainDiv through
 * __BuildControlMainDiv and appends it. That builder creates FormulaEditorCtrl and places it
 * between whitespace literals. Each named child is also stored in the inherited member of the same
 * name, so code in the base class acts on the instances that are rendered.
 */
namespace ASP {
    using WebReports.UI.Controls;


    
    public class formulaeditordialog_ascx : WebReports.UI.Controls.FormulaEditorDialog {
        
        private static bool @__initialized;
        
        public formulaeditordialog_ascx() {
            this.AppRelativeVirtualPath = "~/FormulaEditorDialog.ascx";
            if ((formulaeditordialog_ascx.@__initialized == false)) {
                formulaeditordialog_ascx.@__initialized = true;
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
        /// FormulaEditorCtrl is assigned before initialization, so the inherited member is already
        /// set if InitializeAsUserControl throws.
        /// </summary>
        private formulaeditorctrl_ascx __BuildControlFormulaEditorCtrl() {
            formulaeditorctrl_ascx @__ctrl;
            @__ctrl = new formulaeditorctrl_ascx();

            this.FormulaEditorCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FormulaEditorCtrl";
            
            return @__ctrl;
        }
        
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDialogMainDiv");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
	"));
            
            formulaeditorctrl_ascx @__ctrl1 = __BuildControlFormulaEditorCtrl();

            // The editor is the only server control inside MainDiv; the literals around it carry
            // whitespace only.
            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
"));
            
            return @__ctrl;
        }
        
        private void __BuildControlTree(formulaeditordialog_ascx @__ctrl) {
            // With view state off on the root, neither MainDiv nor the editor keeps server-side
            // changes across postbacks.
            @__ctrl.EnableViewState = false;
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = __BuildControlMainDiv();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            @__parser.AddParsedSubObject(@__ctrl1);

            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(@"
"));
            
        }
        
        /// <summary>
        /// Base setup runs before the tree is built, so FormulaEditorCtrl and MainDiv are null
        /// until this method has run.
        /// </summary>
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            __BuildControlTree(this);
        }
    }
}
#pragma warning restore 1591
