/*
 * Builds a user control's fixed markup: an outer DataFieldsContainer div, a hidden title span, a
 * select list and a data-fields div. The outer div and the span exist only as literal HTML, while
 * the select and the inner div are server controls. FrameworkInitialize calls __BuildControlTree,
 * which appends children in source order and calls __BuildControlEntitiesDD and
 * __BuildControlDataFieldsDiv to create the two server controls. Each builder stores its control
 * in an inherited field (EntitiesDD, DataFieldsDiv), so the base class can fill the list and the
 * div later.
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
    
    
    public class datafieldsctrl_ascx : WebReports.UI.Controls.DataFieldsCtrl {
        
        /// <summary>
        /// Set on the first construction and not read anywhere else in this class.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public datafieldsctrl_ascx() {
            this.AppRelativeVirtualPath = "~/DataFieldsCtrl.ascx";
            if ((ASP.datafieldsctrl_ascx.__initialized == false)) {
                ASP.datafieldsctrl_ascx.__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(((System.Web.HttpContext)(this.Context)).Profile));
            }
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(((System.Web.HttpContext)(this.Context)).ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlEntitiesDD() {
            System.Web.UI.HtmlControls.HtmlSelect __ctrl;
            
            __ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            // Stored before its attributes are set; the field and the tree child are the same
            // object.
            this.EntitiesDD = __ctrl;
            
            #line 3 "~\DataFieldsCtrl.ascx"
            __ctrl.ID = "EntitiesDD";
            
            #line default
            #line hidden
            
            #line 3 "~\DataFieldsCtrl.ascx"
            // A tabindex of 0 puts the select in the page's normal keyboard tab order.
            __ctrl.Attributes["tabindex"] = "0";
            
            #line default
            #line hidden
            
            #line 3 "~\DataFieldsCtrl.ascx"
            // Two CSS classes in one space-separated value; this replaces any class attribute set
            // earlier.
            __ctrl.Attributes["class"] = "wrInputText wrBorderedInputText";
            
            #line default
            #line hidden
            
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFieldsDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            
            __ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Stored in the inherited field so base-class code can add field content to this div
            // after the tree is built.
            this.DataFieldsDiv = __ctrl;
            
            #line 5 "~\DataFieldsCtrl.ascx"
            __ctrl.ID = "DataFieldsDiv";
            
            #line default
            #line hidden
            
            #line 5 "~\DataFieldsCtrl.ascx"
            // Two CSS classes in one space-separated value.
            __ctrl.Attributes["class"] = "wrFullWidth wrDataFields";
            
            #line default
            #line hidden
            
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(datafieldsctrl_ascx __ctrl) {
            
            #line 1 "~\DataFieldsCtrl.ascx"
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            
            #line default
            #line hidden
            
            #line 1 "~\DataFieldsCtrl.ascx"
            // This literal opens the DataFieldsContainer div and the last literal closes it, so
            // the select and the data-fields div render inside it; removing or reordering either
            // literal breaks that nesting. The title span is hidden by inline display:none and has
            // only a client-side id, so server code cannot reach it.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n<div id=\"DataFieldsContainer\" class=\"wrFillContainer\">\r\n\t<span id=\"condition" +
                        "alTitle\" class =\"wrDialogTitle\" style =\"display:none\"></span>\r\n    "));
            
            #line 3 "~\DataFieldsCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlSelect __ctrl1 = this.__BuildControlEntitiesDD();
            
            #line default
            #line hidden
            
            #line 3 "~\DataFieldsCtrl.ascx"
            __parser.AddParsedSubObject(__ctrl1);
            
            #line default
            #line hidden
            
            #line 3 "~\DataFieldsCtrl.ascx"
            // Whitespace between the select and the data-fields div, kept in the same order as the
            // markup.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
            
            #line default
            #line hidden
            
            #line 5 "~\DataFieldsCtrl.ascx"
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControlDataFieldsDiv();
            
            #line default
            #line hidden
            
            #line 5 "~\DataFieldsCtrl.ascx"
            __parser.AddParsedSubObject(__ctrl2);
            
            #line default
            #line hidden
            
            #line 7 "~\DataFieldsCtrl.ascx"
            // Closes the DataFieldsContainer div opened in the first literal.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>"));
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            // Base setup runs first, then the literal and control children are added in order.
            this.__BuildControlTree(this);
        }
    }
}
