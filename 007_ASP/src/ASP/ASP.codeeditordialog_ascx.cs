/*
 * Builds the fixed control tree for a dialog user control: one div with CSS class wrDialogMainDiv
 * that wraps a nested code editor user control, with whitespace literals around it.
 * FrameworkInitialize calls __BuildControlTree, which gets the div from __BuildControlMainDiv,
 * which in turn gets the inner editor from __BuildControlCodeEditor. Each builder stores its
 * control in an inherited field (MainDiv, CodeEditor) before the control joins the tree, so
 * base-class code can reach both by field once initialization is done. Profile and
 * ApplicationInstance give typed access to the current request's profile and application object.
 */
namespace ASP {
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Web.Profile;
    using System.Web.Configuration;
    
    
    public class codeeditordialog_ascx : WebReports.UI.Controls.CodeEditorDialog {
        
        /// <summary>
        /// Set on the first construction and not read anywhere else in this class.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public codeeditordialog_ascx() {
            // Tells the control which .ascx it belongs to, so relative paths used inside it
            // resolve from ~/CodeEditorDialog.ascx.
            this.AppRelativeVirtualPath = "~/CodeEditorDialog.ascx";
            if ((ASP.codeeditordialog_ascx.__initialized == false)) {
                ASP.codeeditordialog_ascx.__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                // The cast throws InvalidCastException when the request's profile is not a
                // DefaultProfile.
                return ((System.Web.Profile.DefaultProfile)(((System.Web.HttpContext)(this.Context)).Profile));
            }
        }
        
        protected global_asax ApplicationInstance {
            get {
                // The cast throws InvalidCastException when the running application object is not
                // a global_asax.
                return ((global_asax)(((System.Web.HttpContext)(this.Context)).ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private ASP.codeeditorctrl_ascx __BuildControlCodeEditor() {
            ASP.codeeditorctrl_ascx __ctrl;
            
            __ctrl = new ASP.codeeditorctrl_ascx();
            // Assigned before initialization so the inherited CodeEditor field and the tree child
            // are the same instance.
            this.CodeEditor = __ctrl;
            // Binds the nested user control to the hosting page so it initializes as if it had
            // been declared in markup.
            __ctrl.InitializeAsUserControl(this.Page);
            
            #line 1 "~\CodeEditorDialog.ascx"
            __ctrl.ID = "CodeEditor";
            
            #line default
            #line hidden
            
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = __ctrl;
            
            #line 1 "~\CodeEditorDialog.ascx"
            __ctrl.ID = "MainDiv";
            
            #line default
            #line hidden
            
            #line 1 "~\CodeEditorDialog.ascx"
            __ctrl.Attributes["class"] = "wrDialogMainDiv";
            
            #line default
            #line hidden
            
            #line 2 "~\CodeEditorDialog.ascx"
            // AddParsedSubObject appends children in call order, so the three calls below fix the
            // rendered order as newline and tab, then the editor, then newline.
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 2 "~\CodeEditorDialog.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            
            #line default
            #line hidden
            
            #line 2 "~\CodeEditorDialog.ascx"
            ASP.codeeditorctrl_ascx __ctrl1 = this.__BuildControlCodeEditor();
            
            #line default
            #line hidden
            
            #line 2 "~\CodeEditorDialog.ascx"
            __parser.AddParsedSubObject(__ctrl1);
            
            #line default
            #line hidden
            
            #line 2 "~\CodeEditorDialog.ascx"
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            
            #line default
            #line hidden
            
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(codeeditordialog_ascx __ctrl) {
            
            #line 1 "~\CodeEditorDialog.ascx"
            // The div arrives fully built, with the editor already inside it, before it is
            // attached to the dialog.
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlMainDiv();
            
            #line default
            #line hidden
            
            #line 1 "~\CodeEditorDialog.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 1 "~\CodeEditorDialog.ascx"
            __parser.AddParsedSubObject(__ctrl1);
            
            #line default
            #line hidden
            
            #line 5 "~\CodeEditorDialog.ascx"
            // The trailing whitespace literal renders after the div.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // Base setup runs first, then the child tree is added; the tree is built only from
            // this call.
            this.__BuildControlTree(this);
        }
    }
}
