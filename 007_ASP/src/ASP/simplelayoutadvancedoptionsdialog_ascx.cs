/*
 * Builds the child tree of a dialog with two fieldsets inside one main div. The General fieldset
 * holds a legend, a checkbox and its label, and the Row Shading fieldset holds a legend and a
 * section shading user control. FrameworkInitialize calls __BuildControlTree, which builds
 * MainDiv, which in turn builds both fieldsets. Every server control is stored in an inherited
 * field as it is created, so those fields are null until FrameworkInitialize has run.
 */
namespace ASP {
    /// <summary>
    /// All fields assigned here are members of the base type, since this non-partial class declares
    /// none of them.
    /// </summary>
    public class simplelayoutadvancedoptionsdialog_ascx : WebReports.UI.Controls.SimpleLayoutAdvancedOptionsDialog {
        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public simplelayoutadvancedoptionsdialog_ascx() {
            // Sets the path against which "~/" URLs in this control are resolved.
            this.AppRelativeVirtualPath = "~/SimpleLayoutAdvancedOptionsDialog.ascx";
            if ((global::ASP.simplelayoutadvancedoptionsdialog_ascx.__initialized == false)) {
                global::ASP.simplelayoutadvancedoptionsdialog_ascx.__initialized = true;
            }
        }

        /// <summary>
        /// Throws InvalidCastException if the configured profile is not a DefaultProfile, on each
        /// access.
        /// </summary>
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
        /// The legend text is a literal child, so setting InnerText later replaces it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSimpleLayoutOptionsGeneralLegend() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");

            this.SimpleLayoutOptionsGeneralLegend = @__ctrl;

            @__ctrl.ID = "SimpleLayoutOptionsGeneralLegend";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLegend1");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("General"));
            return @__ctrl;
        }

        /// <summary>
        /// The checkbox's checked state is its own; the label built next is a separate span-like
        /// element, not a child of it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlSuppressDetailRowCB() {
            System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl = new System.Web.UI.HtmlControls.HtmlInputCheckBox();

            this.SuppressDetailRowCB = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "checkbox");

            @__ctrl.ID = "SuppressDetailRowCB";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrCheckbox");
            return @__ctrl;
        }

        /// <summary>
        /// The label is a generic label element whose attributes are written out as set; its text
        /// is the literal child added below.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSuppressDetailRowLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            this.SuppressDetailRowLbl = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1");

            @__ctrl.ID = "SuppressDetailRowLbl";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("for", "SuppressDetailRowsCB");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Suppress Detail Rows"));
            return @__ctrl;
        }

        /// <summary>
        /// Children are appended as legend, checkbox, then label, which is also their render order
        /// inside the fieldset.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGeneralFieldSet() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("fieldset");

            this.GeneralFieldSet = @__ctrl;

            @__ctrl.ID = "GeneralFieldSet";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));

            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlSimpleLayoutOptionsGeneralLegend();
            __parser.AddParsedSubObject(__ctrl1);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));

            System.Web.UI.HtmlControls.HtmlInputCheckBox __ctrl2;
            __ctrl2 = this.__BuildControlSuppressDetailRowCB();
            __parser.AddParsedSubObject(__ctrl2);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));

            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3;
            __ctrl3 = this.__BuildControlSuppressDetailRowLbl();
            __parser.AddParsedSubObject(__ctrl3);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSimpleLayoutOptionsShadingLegend() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");

            this.SimpleLayoutOptionsShadingLegend = @__ctrl;

            @__ctrl.ID = "SimpleLayoutOptionsShadingLegend";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLegend1");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Row Shading"));
            return @__ctrl;
        }

        /// <summary>
        /// InitializeAsUserControl lets the shading control build its own tree with this page
        /// before it is placed in ShadingFieldSet.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private sectionshadingctrl_ascx __BuildControlSectionShadingCtrl() {
            sectionshadingctrl_ascx @__ctrl = new sectionshadingctrl_ascx();

            this.SectionShadingCtrl = @__ctrl;

            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "SectionShadingCtrl";
            return @__ctrl;
        }

        /// <summary>
        /// The wrSimpleLayoutOptionsShadingContainer div is plain literal text, not a server
        /// control, so code cannot reach it by ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlShadingFieldSet() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("fieldset");

            this.ShadingFieldSet = @__ctrl;

            @__ctrl.ID = "ShadingFieldSet";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));

            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlSimpleLayoutOptionsShadingLegend();
            __parser.AddParsedSubObject(__ctrl1);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrSimpleLayoutOptionsShadingContainer\">\r\n\t\t\t"));

            sectionshadingctrl_ascx __ctrl2;
            __ctrl2 = this.__BuildControlSectionShadingCtrl();
            __parser.AddParsedSubObject(__ctrl2);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t"));
            return @__ctrl;
        }

        /// <summary>
        /// The line-break div between the two fieldsets is literal text, so only the fieldsets
        /// themselves are reachable as fields.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            this.MainDiv = @__ctrl;

            @__ctrl.ID = "MainDiv";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDialogMainDiv");
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));

            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlGeneralFieldSet();
            __parser.AddParsedSubObject(__ctrl1);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrLineBreak1\"></div>\r\n\t"));

            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControlShadingFieldSet();
            __parser.AddParsedSubObject(__ctrl2);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
            return @__ctrl;
        }

        /// <summary>
        /// MainDiv and one trailing line break are the only direct children of this control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(simplelayoutadvancedoptionsdialog_ascx __ctrl) {

            // With view state off on this control, its children save none either. Values shown in
            // the dialog must come from posted form data or be set again on each request.
            __ctrl.EnableViewState = false;
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControlMainDiv();
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(__ctrl1);

            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
        }

        /// <summary>
        /// Base setup runs first; the fields built here stay null until __BuildControlTree returns.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();

            this.__BuildControlTree(this);
        }
    }
}
