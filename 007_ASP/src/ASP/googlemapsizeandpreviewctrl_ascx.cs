/*
 * Builds the size-and-preview step of the map wizard: an instruction line, a widget preview, two
 * radio buttons that choose between fitting the map to its cell and a specific size, height and
 * width numeric editors, and a base map select. FrameworkInitialize calls the tree builder. The
 * tree builder disables view state, then appends each child from its builder, with literal markup
 * between children that opens and closes the surrounding divs. Each child except the preview is
 * stored in a field that this class does not declare, and the preview can be reached only through
 * the Controls collection.
 */
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;

namespace ASP
{
    public class googlemapsizeandpreviewctrl_ascx : WebReports.UI.Controls.GoogleMapSizeAndPreviewCtrl
    {
        /// <summary>
        /// Static and shared by every instance. The first construction sets it to true.
        /// </summary>
        private static bool @__initialized;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public googlemapsizeandpreviewctrl_ascx() {
            // Ties each instance to its markup file.
            this.AppRelativeVirtualPath = "~/GoogleMapSizeAndPreviewCtrl.ascx";
            if ((googlemapsizeandpreviewctrl_ascx.@__initialized == false)) {
                googlemapsizeandpreviewctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if the profile is of another type.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if the application object is not a global_asax.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// The preview has no ID and is not stored in a field, so code can reach it only through
        /// this control's Controls collection. Its class is set through CssClass after it is
        /// initialized on the page.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private ASP.widgetpreviewctrl_ascx @__BuildControl__control2() {
            ASP.widgetpreviewctrl_ascx @__ctrl;
            @__ctrl = new ASP.widgetpreviewctrl_ascx();
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.CssClass = "wrGoogleMapWidgetPreviewContainer";
            return @__ctrl;
        }
        
        /// <summary>
        /// The fit-to-cell radio starts checked, so it is the selected option when the control
        /// first renders. The specific-size radio is created unchecked.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputRadioButton @__BuildControlGoogleMapSizeAndPreviewFitToCellInput() {
            System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.GoogleMapSizeAndPreviewFitToCellInput = @__ctrl;
            @__ctrl.ID = "GoogleMapSizeAndPreviewFitToCellInput";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "radio");
            @__ctrl.Checked = true;
            return @__ctrl;
        }
        
        /// <summary>
        /// The label text is a fixed literal. The class and data-languageid values are rendered as
        /// attributes on the label element.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlGoogleMapSizeAndPreviewFitToCellLabel() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.GoogleMapSizeAndPreviewFitToCellLabel = @__ctrl;
            @__ctrl.ID = "GoogleMapSizeAndPreviewFitToCellLabel";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrGoogleMapWizardSizeAndPreviewRadioLabel");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "GoogleMapWizardFitToCell");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Fit map to cell"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Created without Checked, so it starts unselected next to the checked fit-to-cell radio.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlInputRadioButton @__BuildControlGoogleMapSizeAndPreviewSpecificSizeInput() {
            System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputRadioButton();
            this.GoogleMapSizeAndPreviewSpecificSizeInput = @__ctrl;
            @__ctrl.ID = "GoogleMapSizeAndPreviewSpecificSizeInput";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "radio");
            return @__ctrl;
        }
        
        /// <summary>
        /// Label for the specific-size option. Its fixed text and data-languageid are set the same
        /// way as the fit-to-cell label.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlGoogleMapSizeAndPreviewSpecificSizeLabel() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.GoogleMapSizeAndPreviewSpecificSizeLabel = @__ctrl;
            @__ctrl.ID = "GoogleMapSizeAndPreviewSpecificSizeLabel";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrGoogleMapWizardSizeAndPreviewRadioLabel");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "GoogleMapAppearanceSetSpecificSize");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Set specific size"));
            return @__ctrl;
        }
        
        /// <summary>
        /// This label has only an ID and a text literal. It sets no class or for attribute.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlGoogleMapWizardHeightLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.GoogleMapWizardHeightLbl = @__ctrl;
            @__ctrl.ID = "GoogleMapWizardHeightLbl";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Height"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Height editor: 50 pixels wide, blank input not allowed, minimum value 50.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private ASP.numericeditctrl_ascx @__BuildControlGoogleMapWizardHeight() {
            ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new ASP.numericeditctrl_ascx();
            this.GoogleMapWizardHeight = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GoogleMapWizardHeight";
            @__ctrl.CssClass = "wrGoogleMapWizardSizeAndPreviewNumericEdit";
            @__ctrl.Width = new System.Web.UI.WebControls.Unit(50, System.Web.UI.WebControls.UnitType.Pixel);
            @__ctrl.AllowBlank = false;
            // The decimal is built from its four-int bit form. The low word is 50, the middle and
            // high words are 0, and flags 0 mean positive with scale 0, so the value is exactly
            // 50.
            @__ctrl.MinValue = new decimal(new int[] {
                    50,
                    0,
                    0,
                    0});
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlGoogleMapWizardWidthLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.GoogleMapWizardWidthLbl = @__ctrl;
            @__ctrl.ID = "GoogleMapWizardWidthLbl";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Width"));
            return @__ctrl;
        }
        
        /// <summary>
        /// The width editor uses the same settings as the height editor, including the minimum of
        /// 50 built from the same bit array, so both dimensions share one lower bound.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private ASP.numericeditctrl_ascx @__BuildControlGoogleMapWizardWidth() {
            ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new ASP.numericeditctrl_ascx();
            this.GoogleMapWizardWidth = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "GoogleMapWizardWidth";
            @__ctrl.CssClass = "wrGoogleMapWizardSizeAndPreviewNumericEdit";
            @__ctrl.Width = new System.Web.UI.WebControls.Unit(50, System.Web.UI.WebControls.UnitType.Pixel);
            @__ctrl.AllowBlank = false;
            @__ctrl.MinValue = new decimal(new int[] {
                    50,
                    0,
                    0,
                    0});
            return @__ctrl;
        }
        
        /// <summary>
        /// The base map label uses class wrLabel1 and fixed text.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlGoogleMapSizeAndPreviewMapTypeSelectLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.GoogleMapSizeAndPreviewMapTypeSelectLbl = @__ctrl;
            @__ctrl.ID = "GoogleMapSizeAndPreviewMapTypeSelectLbl";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrLabel1");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Base Map"));
            return @__ctrl;
        }
        
        /// <summary>
        /// The select is created empty, because this method adds no options.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private System.Web.UI.HtmlControls.HtmlSelect @__BuildControlGoogleMapSizeAndPreviewMapTypeSelect() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.GoogleMapSizeAndPreviewMapTypeSelect = @__ctrl;
            @__ctrl.ID = "GoogleMapSizeAndPreviewMapTypeSelect";
            return @__ctrl;
        }
        
        /// <summary>
        /// Disables view state, then appends the children in render order. The literals carry the
        /// HTML that opens and closes the surrounding divs, so they must stay paired with the
        /// controls around them.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void @__BuildControlTree(googlemapsizeandpreviewctrl_ascx @__ctrl) {
            @__ctrl.EnableViewState = false;
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The instruction text is plain HTML inside a literal, not a server control, so it has
            // no field and server code cannot change it.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div id=\"GoogleMapSizeAndPreviewCtrlLbl\"class=\"wrLabel1\">Zoom and/or pan on the preview map below to specify the initial view.</div>\r\n"));
            ASP.widgetpreviewctrl_ascx @__ctrl1;
            @__ctrl1 = this.@__BuildControl__control2();
            @__parser.AddParsedSubObject(@__ctrl1);
            // Opens the bottom container div. It stays open until the last literal, so the radios,
            // the numeric container, the label and the select all sit inside it.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"wrDialogForm wrGoogleMapWizardPreviewBottomContainer\">\r\n\t"));
            System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl2;
            @__ctrl2 = this.@__BuildControlGoogleMapSizeAndPreviewFitToCellInput();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.@__BuildControlGoogleMapSizeAndPreviewFitToCellLabel();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t"));
            System.Web.UI.HtmlControls.HtmlInputRadioButton @__ctrl4;
            @__ctrl4 = this.@__BuildControlGoogleMapSizeAndPreviewSpecificSizeInput();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.@__BuildControlGoogleMapSizeAndPreviewSpecificSizeLabel();
            @__parser.AddParsedSubObject(@__ctrl5);
            // Opens the numeric container inside the bottom container. It holds the height and
            // width labels and editors.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t<div class=\"wrGoogleMapWizardSizeAndPreviewNumericContainer\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.@__BuildControlGoogleMapWizardHeightLbl();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            ASP.numericeditctrl_ascx @__ctrl7;
            @__ctrl7 = this.@__BuildControlGoogleMapWizardHeight();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8;
            @__ctrl8 = this.@__BuildControlGoogleMapWizardWidthLbl();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            ASP.numericeditctrl_ascx @__ctrl9;
            @__ctrl9 = this.@__BuildControlGoogleMapWizardWidth();
            @__parser.AddParsedSubObject(@__ctrl9);
            // Closes only the numeric container, so the base map label and select that follow stay
            // inside the bottom container.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\r\n\t</div>"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl10;
            @__ctrl10 = this.@__BuildControlGoogleMapSizeAndPreviewMapTypeSelectLbl();
            @__parser.AddParsedSubObject(@__ctrl10);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl11;
            @__ctrl11 = this.@__BuildControlGoogleMapSizeAndPreviewMapTypeSelect();
            @__parser.AddParsedSubObject(@__ctrl11);
            // Closes the bottom container opened earlier.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n</div>\r\n"));
        }
        
        /// <summary>
        /// The base initialization runs first, and then the tree builder fills the control.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
