/*
 * Assembles a drop-down from five server elements. An outer container div holds a select, an image
 * and an inner container, and the inner container holds a text input and a read-only text div.
 * FrameworkInitialize calls __BuildControlTree, which builds the outer container; each container
 * builder calls its children's builders and appends them in markup order, so the HTML nesting
 * follows the call nesting. Every builder stores its element in a field (DropDownSelect here, the
 * others inherited), so server code can reach each part by name. At the start only the text div of
 * that input pair is visible, and view state stays on.
 */
namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    
    public class dropdownctrl_ascx : WebReports.UI.Controls.DropDownCtrl {
        /// <summary>
        /// The only element field declared in this class; the other four builders assign fields
        /// provided by the base class.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlSelect DropDownSelect;
        
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public dropdownctrl_ascx() {
            base.AppRelativeVirtualPath = "~/DropDownCtrl.ascx";
            if ((dropdownctrl_ascx.@__initialized == false)) {
                dropdownctrl_ascx.@__initialized = true;
            }
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect @__BuildControlDropDownSelect() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            // No option items are added here, so the select renders empty unless items are added
            // through this field before rendering.
            this.DropDownSelect = @__ctrl;
            @__ctrl.ID = "DropDownSelect";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "");
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage @__BuildControlDropDownImage() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();
            this.DropDownImage = @__ctrl;
            @__ctrl.ID = "DropDownImage";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDDImage");
            @__ctrl.Alt = "";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlInputText @__BuildControlDropDownInput() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.DropDownInput = @__ctrl;
            // The attributes set next give the input the text type, its two classes, and
            // autocomplete off, which asks the browser not to offer saved entries.
            @__ctrl.ID = "DropDownInput";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDDInput wrInputText");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("autocomplete", "off");
            // A control with Visible false is left out of the HTML entirely, so this input is
            // absent from the output until the flag is changed.
            @__ctrl.Visible = false;
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDropDownText() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DropDownText = @__ctrl;
            @__ctrl.ID = "DropDownText";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDDInput wrInputText wrDDInputReadOnly wrDisableSelection");
            // Its visibility is the opposite of the input's, so exactly one of the pair is
            // rendered at the start.
            @__ctrl.Visible = true;
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // A single non-breaking space is the div's only content, so it never renders empty.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("&nbsp;"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDropDownInputContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DropDownInputContainer = @__ctrl;
            @__ctrl.ID = "DropDownInputContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDDInputContainer");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The whitespace literals between children reproduce the markup's line breaks and
            // indentation in the output.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl1 = this.__BuildControlDropDownInput();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        "));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlDropDownText();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlDropDownContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.DropDownContainer = @__ctrl;
            // The data-dd attribute set next is written to the HTML as is; nothing in this class
            // reads it.
            @__ctrl.ID = "DropDownContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDDContainer");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-dd", "1");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
            // Children are built and appended in display order: select, then image, then the inner
            // container with the input pair.
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl1 = this.__BuildControlDropDownSelect();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlImage @__ctrl2 = this.__BuildControlDropDownImage();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3 = this.__BuildControlDropDownInputContainer();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void @__BuildControlTree(dropdownctrl_ascx @__ctrl) {
            // Unlike most of the neighbouring controls, this one keeps view state on, so state
            // tracked by these server elements is saved and restored on postback.
            @__ctrl.EnableViewState = true;
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlDropDownContainer();
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
