/*
 * Builds a fixed control tree in which one text input sits inside two nested divs, on top of the
 * AdminWrappedInputCtrl base class. FrameworkInitialize calls the tree builder, which asks the
 * outer-div builder for its div. That builder calls the inner-div builder, which in turn calls the
 * input builder, so construction runs from the outside in. Each builder stores its control in the
 * matching base-class field (WrappedOuterDiv, WrappedInnerDiv, WrappedInput), and these fields are
 * set only once FrameworkInitialize has run. The whitespace literals reproduce the markup's
 * indentation in the rendered HTML.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Wr = WebReports;

namespace ASP
{
    public class adminwrappedinputctrl_ascx : global::WebReports.UI.Controls.AdminWrappedInputCtrl
    {

        private static bool __initialized;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public adminwrappedinputctrl_ascx()
        {
            // Pointing AppRelativeVirtualPath at the .ascx file makes relative URLs inside the
            // control resolve against the control's own location rather than against the hosting
            // page.
            this.AppRelativeVirtualPath = "~/AdminWrappedInputCtrl.ascx";
            // The flag is static and shared by all instances, so this branch runs only for the
            // first instance created in the application domain.
            if ((global::ASP.adminwrappedinputctrl_ascx.__initialized == false))
            {
                global::ASP.adminwrappedinputctrl_ascx.__initialized = true;
            }
        }

        /// <summary>
        /// The cast expects the request's profile to be a DefaultProfile; any other profile type
        /// throws InvalidCastException when this property is read, not when the control is built.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Reading this property throws InvalidCastException if the running application object is
        /// not the global_asax class.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlWrappedInput()
        {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            // Assigning the field is what lets base-class code reach the input, and the fixed ID
            // gives it a stable server-side id for lookups within the naming container.
            this.WrappedInput = @__ctrl;
            @__ctrl.ID = "WrappedInput";
            @__ctrl.Attributes["type"] = "text";
            @__ctrl.Attributes["class"] = "wrAdminTextInput wrFlatInput";
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWrappedInnerDiv()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.WrappedInnerDiv = @__ctrl;
            @__ctrl.ID = "WrappedInnerDiv";
            @__ctrl.Attributes["class"] = "wrAdminWrappedInputInnerDiv";
            // AddParsedSubObject appends children in call order, so the newline, input, newline
            // sequence fixes both the child order and the indentation in the output.
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl1 = this.__BuildControlWrappedInput();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWrappedOuterDiv()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.WrappedOuterDiv = @__ctrl;
            @__ctrl.Attributes["class"] = "wrAdminWrapperDiv";
            @__ctrl.ID = "WrappedOuterDiv";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlWrappedInnerDiv();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.adminwrappedinputctrl_ascx @__ctrl)
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlWrappedOuterDiv();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("  "));
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize()
        {
            // The base initialization runs first and the tree is built afterwards, so the three
            // fields are set only once this method returns.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
#pragma warning restore 1591
