/*
 * Builds part of the server-side control tree for the ExpressView design control: the Top N filter
 * tab, the filters tab container, the toolbar menu headings, the report-info and convert panels,
 * and the first part of the formatting panel. Each builder method creates one control, sets its
 * ID, attributes and properties, adds its children in order, and returns it to the caller that
 * places it in the tree. Builders that assign a class field make that control reachable from the
 * rest of the class; builders that do not assign a field return controls that only the parent
 * holds. Child order matters because fixed HTML literals open and close tags around the controls
 * added between them.
 */
using System.Diagnostics;
using System.Resources;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.Security;

namespace ASP {
    public partial class expressviewdesignctrl_ascx : WebReports.UI.Controls.ExpressViewDesignCtrl {
        /// <summary>
        /// Builds the Top N filter tab. Its content is one HTML fragment made of literal markup and
        /// server controls, added to the tab in render order. The debugger attribute makes the
        /// debugger step over this method.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private WebReports.UI.Controls.TabItem __BuildControl__control34() {
            WebReports.UI.Controls.TabItem @__ctrl;
            // The string passed to the TabItem constructor is handled inside TabItem, which is not
            // described here.
            @__ctrl = new WebReports.UI.Controls.TabItem("TabItem");

            // Children are added through IParserAccessor.AddParsedSubObject, the same path markup
            // parsing uses, so the tab handles them as its parsed content.
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            // ID is the server-side identifier. Key and Name are separate TabItem properties, and
            // each holds its own string.
            @__ctrl.ID = "ExpressViewTopNFiltersTab";
            @__ctrl.Key = "expressViewTopNFilters";
            @__ctrl.Name = "TopNFilters";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "ExpressViewTopNFiltersTab");
            // This class applies only to this tab's content area. The filters tab control below
            // sets its own ContentCssClass for the whole control.
            @__ctrl.ContentCssClass = "wrExpressViewTopNFilterTabContent";
            // Opens the outer ExpressViewTopNContentContainer div and the description div. Both
            // are closed by later literals, so every literal and control from here on must stay in
            // this order or the rendered HTML nesting breaks.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div id=\"ExpressViewTopNContentContainer\" class=\"wrExpressViewTopNCon" +
                    "tentContainer\">\r\n\t\t\t\t\t<div class =\"wrExpressViewTopNFilterDescription\">\r\n\t\t" +
                    "\t\t\t\t"));



            global::ASP.customcheckboxctrl_ascx @__ctrl1;
            // The Use Top N checkbox is the only child of the description div, which the next
            // literal closes.
            @__ctrl1 = this.__BuildControlExpressViewUseTopNCheckbox();
            __parser.AddParsedSubObject(@__ctrl1);
            // Closes the description div and opens the first row, which holds the display label,
            // the display select, the count input and the aggregate select.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div class=\"wrExpressViewTopNPanelRow1\">\r\n\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlExpressViewTopNFilterDisplayLabel();
            __parser.AddParsedSubObject(@__ctrl2);
            // Opens the select element as raw HTML. Its id is written literally, so unlike server
            // control IDs it cannot be altered by a naming container. The two controls added
            // before the closing literal render inside this select.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<select id=\"ExpressViewTopNFilterDisplayDD\" class=\"wrExpressViewTopNF" +
                    "ilterDD wrExpressViewTopBottomFilterDD\">\r\n\t\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControl__control35();
            __parser.AddParsedSubObject(@__ctrl3);
            // Whitespace literal between the two children of the display select. It keeps the
            // rendered markup spaced but does not change the structure.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControl__control36();
            __parser.AddParsedSubObject(@__ctrl4);
            // Closes the display select, writes the count input with a default value of 10, and
            // opens the aggregate select. The onkeypress handler accepts a key only when its
            // charCode is 48 to 57, the ASCII digits 0 to 9. For example, typing "5" (charCode 53)
            // is kept and typing "a" (charCode 97) is blocked. Pasted text is not filtered by this
            // handler.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t</select>\r\n\t\t\t\t\t\t<input type=\"text\" id=\"ExpressViewTopNFilterNu" +
                    "mInput\" class=\"wrExpressViewTopNFilterNumInput\" value=\"10\" onkeypress=\'return e" +
                    "vent.charCode >= 48 && event.charCode <= 57\'>\r\n\t\t\t\t\t\t<select id=\"ExpressView" +
                    "TopNFilterAggDD\" class=\"wrExpressViewTopNFilterDD wrExpressViewAggTypeFilterDD\"" +
                    ">\r\n\t\t\t\t\t\t\t"));



            // The seven controls added from here through the control43 call render inside the
            // aggregate select, in the order they are added.
            HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControl__control37();
            __parser.AddParsedSubObject(@__ctrl5);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.__BuildControl__control38();
            __parser.AddParsedSubObject(@__ctrl6);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl7;
            @__ctrl7 = this.__BuildControl__control39();
            __parser.AddParsedSubObject(@__ctrl7);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl8;
            @__ctrl8 = this.__BuildControl__control40();
            __parser.AddParsedSubObject(@__ctrl8);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl9;
            @__ctrl9 = this.__BuildControl__control41();
            __parser.AddParsedSubObject(@__ctrl9);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl10;
            @__ctrl10 = this.__BuildControl__control42();
            __parser.AddParsedSubObject(@__ctrl10);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl11;
            @__ctrl11 = this.__BuildControl__control43();
            __parser.AddParsedSubObject(@__ctrl11);
            // Closes the aggregate select and the first row, then opens the second row for the
            // field label, the searchable field dropdown and one more control.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t</select>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div class=\"wrExpressView" +
                    "TopNPanelRow2\">\r\n\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl12;
            @__ctrl12 = this.__BuildControlExpressViewTopNFilterFieldLabel();
            __parser.AddParsedSubObject(@__ctrl12);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));



            // A searchable dropdown user control placed between the field label and the control44
            // child in the second row.
            global::ASP.searchabledropdownctrl_ascx @__ctrl13;
            @__ctrl13 = this.__BuildControlEVSearchableFieldDD();
            __parser.AddParsedSubObject(@__ctrl13);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl14;
            @__ctrl14 = this.__BuildControl__control44();
            __parser.AddParsedSubObject(@__ctrl14);
            // Closes the second row and opens the third. TopNForEachGroupContainer is written as
            // an empty div, and nothing in this method fills it.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\t\r\n\t\t\t\t\t<div class=\"wrExpressViewTopNPanelRow3\">\r\n" +
                    "\t\t\t\t\t\t<div id=\"TopNForEachGroupContainer\"></div>\r\n\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl15;
            @__ctrl15 = this.__BuildControl__control45();
            __parser.AddParsedSubObject(@__ctrl15);
            // Opens a div that is hidden with inline display:none and marked with
            // data-seriestemplate="1". The ForEach label and group dropdown added next sit inside
            // it, so they are in the page but not visible.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t<div data-seriestemplate=\"1\" style=\"display:none\" id=\"TopNForEachGr" +
                    "oupTemplate\">\r\n\t\t\t\t\t\t\t"));



            HtmlGenericControl @__ctrl16;
            @__ctrl16 = this.__BuildControlExpressViewTopNForEachLabel();
            __parser.AddParsedSubObject(@__ctrl16);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t\t"));



            global::ASP.searchabledropdownctrl_ascx @__ctrl17;
            @__ctrl17 = this.__BuildControlExpressViewTopNGroupDD();
            __parser.AddParsedSubObject(@__ctrl17);
            // Closes the hidden template div and the third row, then writes an empty TopNSummary
            // paragraph that this method gives no content.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t</div>\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<p class=\"wrExpressView" +
                    "TopNSummary\"></p>\r\n\t\t\t\t\t"));



            // An image control follows the summary paragraph as the last child before the outer
            // container closes.
            HtmlImage @__ctrl18;
            @__ctrl18 = this.__BuildControl__control46();
            __parser.AddParsedSubObject(@__ctrl18);
            // Closes the outer content container opened by the first literal, which balances the
            // fragment.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\t\t\t\t\r\n\t\t\t"));
            // The caller receives the filled TabItem. This file's filters tab builder is one such
            // caller.
            return @__ctrl;
        }

        /// <summary>
        /// Builds the filters tab control and attaches two tab items: the item returned by
        /// __BuildControl__control17 and the Top N tab built above.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private tabctrl_ascx __BuildControlExpressViewFiltersTabCtrl() {
            global::ASP.tabctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.tabctrl_ascx();


            // The field is assigned before InitializeAsUserControl and before any property is set.
            // Code that reads ExpressViewFiltersTabCtrl therefore sees this same instance.
            this.ExpressViewFiltersTabCtrl = @__ctrl;
            // Ties the user control to the hosting page before its properties are configured.
            @__ctrl.InitializeAsUserControl(this.Page);




            // CssClass styles the whole tab control. ContentCssClass here is separate from the Top
            // N tab's own ContentCssClass.
            @__ctrl.ID = "ExpressViewFiltersTabCtrl";
            @__ctrl.CssClass = "wrExpressViewFilterContainer";
            @__ctrl.ContentCssClass = "wrExpressViewStandardFilterTabContent";

            // TabItem is assigned once per tab, first here and again below. How the two
            // assignments combine depends on the TabItem setter of tabctrl_ascx.
            WebReports.UI.Controls.TabItem __ctrl0;
            __ctrl0 = this.__BuildControl__control17();
            @__ctrl.TabItem = __ctrl0;

            // The second assignment passes the Top N tab built by __BuildControl__control34.
            WebReports.UI.Controls.TabItem __ctrl1;
            __ctrl1 = this.__BuildControl__control34();
            @__ctrl.TabItem = __ctrl1;
            return @__ctrl;
        }

        /// <summary>
        /// Builds an h1 toolbar menu heading with the default text "Sorts". The data-languageid
        /// attribute carries the key ExpressViewSortsMenuTitle alongside that text. The heading has
        /// no ID or field, so only its parent holds it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control47() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("h1");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewToolbarMenuTitle");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewSortsMenuTitle");
            // The literal is the heading's only child and becomes its visible default text.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Sorts"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the "Settings" toolbar menu heading. It uses the same h1 element, class and
        /// pattern as the Sorts heading, with its own language key.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control48() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("h1");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewToolbarMenuTitle");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewSettingsMenuTitle");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Settings"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the report-info accordion item. It is a div holding an empty placeholder div and
        /// a Save Report Info button.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewReportInfoContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));


            // Stored in a field, so other members of the class can reach this container, for
            // example to show or hide it.
            this.ExpressViewReportInfoContainer = @__ctrl;

            @__ctrl.ID = "ExpressViewReportInfoContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemContainer wrExpressViewReportInfoContai" +
                    "ner");
            // The placeholder div and the button are raw HTML with fixed ids. type="button" stops
            // the button from submitting the form when clicked.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n \t\t\t\t<div id=\"ExpressViewReportInfoCtrlContainer\"></div>\r\n\t\t\t\t<but" +
                    "ton id=\"SaveReportInfoButton\" type=\"button\" class=\"wrRippleButton wrRippleButton" +
                    "Bold\">Save Report Info</button>\r\n\t\t\t"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the export settings user control, stores it in ExportSettingsCtrl, initializes
        /// it against the page and gives it its ID. It sets no other properties.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private expressviewexportsettingsctrl_ascx __BuildControlExportSettingsCtrl() {
            global::ASP.expressviewexportsettingsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.expressviewexportsettingsctrl_ascx();


            // Assigned before initialization, following the same order as the other user control
            // builders in this file.
            this.ExportSettingsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);




            @__ctrl.ID = "ExportSettingsCtrl";
            return @__ctrl;
        }

        /// <summary>
        /// Builds the convert accordion item. It is a div with an empty info placeholder and a
        /// Create Advanced Report button, both written as raw HTML.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlConvertToAdvancedContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));


            this.ConvertToAdvancedContainer = @__ctrl;

            @__ctrl.ID = "ConvertToAdvancedContainer";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemContainer wrExpressViewConvertContainer");
            // type="button" on ConvertToAdvancedButton keeps the click from posting the form.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div class=\"wrExpressViewConvertReportInfoContainer\"></div>\r\n\t\t\t" +
                    "\t<button id=\"ConvertToAdvancedButton\" type=\"button\" class=\"wrRippleButton wrRip" +
                    "pleButtonBold\">Create Advanced Report</button>\r\n\t\t\t"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the "Formatting" toolbar menu heading, using the same h1 class and pattern as the
        /// Sorts and Settings headings.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control49() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("h1");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewToolbarMenuTitle");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatMenuTitle");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Formatting"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the legend element for the theme selector group. It has the default text "Theme
        /// Selector" and a language key.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlwrExpressViewFormatThemeLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));


            // Held in a field whose name starts with "wr", unlike most fields in this file. The ID
            // set below matches the field name.
            this.wrExpressViewFormatThemeLbl = @__ctrl;

            @__ctrl.ID = "wrExpressViewFormatThemeLbl";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatThemeSelectorLbl");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Theme Selector"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates an empty HtmlSelect for themes. No options are added here, so any options must
        /// come from elsewhere before or during rendering.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlExpressViewFormatThemeSelect() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();


            // The field gives other members access to this select, for example to fill its items.
            this.ExpressViewFormatThemeSelect = @__ctrl;




            @__ctrl.ID = "ExpressViewFormatThemeSelect";
            return @__ctrl;
        }

        /// <summary>
        /// Builds the Font Attributes legend. Unlike the theme legend, it has no data-languageid
        /// attribute, only its default text.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewFormatStylingFontAttributesLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));


            this.ExpressViewFormatStylingFontAttributesLbl = @__ctrl;

            @__ctrl.ID = "ExpressViewFormatStylingFontAttributesLbl";
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Font Attributes"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the Font Family input label. It has no ID, so it is styled only by its class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control50() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatStylingFontFamilyLbl");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Font Family"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the font family dropdown user control and sets its size and format properties.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private dropdownctrl_ascx __BuildControlExpressViewFormatStylingFontFamilyDD() {
            global::ASP.dropdownctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.dropdownctrl_ascx();


            // Assigned to its field before InitializeAsUserControl, the same order used for every
            // user control in this file.
            this.ExpressViewFormatStylingFontFamilyDD = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);




            @__ctrl.ID = "ExpressViewFormatStylingFontFamilyDD";
            @__ctrl.CssClass = "wrExpressViewFormatFontDD";
            // Sizes are given as Unit values. The list is 280 pixels wide and 300 pixels tall.
            @__ctrl.DropDownWidth = new System.Web.UI.WebControls.Unit(280D, System.Web.UI.WebControls.UnitType.Pixel);
            @__ctrl.DropDownHeight = new System.Web.UI.WebControls.Unit(300D, System.Web.UI.WebControls.UnitType.Pixel);
            // The integer 0 is cast to DropDownCtrlFormat, so Format becomes whichever member of
            // that enum has the value 0.
            @__ctrl.Format = ((WebReports.UI.Controls.DropDownCtrlFormat)(0));
            // The list font size uses points, not pixels. For example, this is 10pt while the
            // width and height above are in px.
            @__ctrl.DropDownFontSize = new System.Web.UI.WebControls.Unit(10D, System.Web.UI.WebControls.UnitType.Point);
            return @__ctrl;
        }

        /// <summary>
        /// Builds the Size label. It sets the same two attributes as the Font Family label, in the
        /// opposite order, which does not change the rendered result.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control51() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatSizeLbl");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Size"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the numeric edit control for font size, with the wrSelect1 class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private numericeditctrl_ascx __BuildControlExpressViewFormatStylingFontSizeCtrl() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();


            this.ExpressViewFormatStylingFontSizeCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);




            @__ctrl.ID = "ExpressViewFormatStylingFontSizeCtrl";
            @__ctrl.CssClass = "wrSelect1";
            // BlankWhenZero is set to false explicitly. The top border weight control below uses
            // the same setting.
            @__ctrl.BlankWhenZero = false;
            return @__ctrl;
        }

        /// <summary>
        /// Builds the Font Color label for the font color chooser that follows.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control52() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatFontColorLbl");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Font Color"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the font color chooser user control, stores it in its field and initializes it.
        /// It sets only the ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private moderncolorchooser_ascx __BuildControlExpressViewFormatFontColor() {
            global::ASP.moderncolorchooser_ascx @__ctrl;
            @__ctrl = new global::ASP.moderncolorchooser_ascx();


            this.ExpressViewFormatFontColor = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);




            @__ctrl.ID = "ExpressViewFormatFontColor";
            return @__ctrl;
        }

        /// <summary>
        /// Builds the Background Color label, using the same label pattern as Font Color.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control53() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatBackgroundColorLbl");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Background Color"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the background color chooser, a second instance of the same user control type as
        /// the font color chooser with its own ID and field.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private moderncolorchooser_ascx __BuildControlExpressViewFormatBackgroundColor() {
            global::ASP.moderncolorchooser_ascx @__ctrl;
            @__ctrl = new global::ASP.moderncolorchooser_ascx();


            this.ExpressViewFormatBackgroundColor = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);




            @__ctrl.ID = "ExpressViewFormatBackgroundColor";
            return @__ctrl;
        }

        /// <summary>
        /// Builds the Weight label for the weight options that follow.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control54() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatFontWeightLbl");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Weight"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the first weight option. The value attribute "0" is what a select reports when
        /// this option is chosen, and "Normal" is its visible text.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control55() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("option");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("value", "0");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatUnderlineNormal");
            // The literal is the option's visible text, separate from its value.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Normal"));
            return @__ctrl;
        }

        /// <summary>
        /// Second weight option, with the string value "1" for "Bold". This and the next two
        /// options also set a class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control56() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("option");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("value", "1");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatUnderlineBold");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewFormatUnderlineBoldLbl");
            // For example, choosing this option gives the select the string "1", not a number.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Bold"));
            return @__ctrl;
        }

        /// <summary>
        /// Third weight option, with value "2" for "Italic".
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control57() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("option");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("value", "2");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatUnderlineItalic");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewFormatUnderlineItalicLbl");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Italic"));
            return @__ctrl;
        }

        /// <summary>
        /// Fourth weight option, with value "3" for "Bold Italic". Together with the previous
        /// three, the values run 0 to 3 in the same order the options are built.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control58() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("option");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("value", "3");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatUnderlineBoldItalic");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewFormatUnderlineBoldItalicLbl");
            // The visible text is "Bold Italic" while the value stays "3".
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Bold Italic"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the Decoration label, using the shared input label class.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control59() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatUnderlineLbl");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Decoration"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the Horizontal Align label. It is a text label only, and no alignment input is
        /// created in this method.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control60() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatHorizontalAlignLbl");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Horizontal Align"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the Vertical Align label, using the same pattern as Horizontal Align.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control61() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatVerticalAlignLbl");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Vertical Align"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the wrap text checkbox user control and sets its label through a language key
        /// instead of literal text.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private customcheckboxctrl_ascx __BuildControlExpressViewFormatStylingWrapText() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();


            this.ExpressViewFormatStylingWrapText = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);




            @__ctrl.ID = "ExpressViewFormatStylingWrapText";
            // LabelLanguageId passes a key to the checkbox control. This file gives the checkbox
            // no fixed label text.
            @__ctrl.LabelLanguageId = "ExpressViewFormatStylingWrapTextLbl";
            return @__ctrl;
        }

        /// <summary>
        /// Builds the Borders legend. Like the Font Attributes legend, it has only default text and
        /// no language key.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewFormatStylingBordersLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));


            this.ExpressViewFormatStylingBordersLbl = @__ctrl;

            @__ctrl.ID = "ExpressViewFormatStylingBordersLbl";
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Borders"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the uniform border checkbox, using the same user control type and
        /// LabelLanguageId pattern as the wrap text checkbox.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private customcheckboxctrl_ascx __BuildControlExpressViewFormatStylingUniformBorder() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();


            this.ExpressViewFormatStylingUniformBorder = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);




            @__ctrl.ID = "ExpressViewFormatStylingUniformBorder";
            // Language key for the uniform border checkbox label.
            @__ctrl.LabelLanguageId = "ExpressViewFormatStylingUniformBorderLbl";
            return @__ctrl;
        }

        /// <summary>
        /// Creates the top border image, stores it in its field and sets its ID and source.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlExpressViewFormatStylingTopBorderimg() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();


            this.ExpressViewFormatStylingTopBorderimg = @__ctrl;




            @__ctrl.ID = "ExpressViewFormatStylingTopBorderimg";
            // The source is a relative path, so the browser resolves it against the URL of the
            // page that renders it.
            @__ctrl.Src = "Images/EVBorderTop.png";
            return @__ctrl;
        }

        /// <summary>
        /// Builds the "Top" label for the top border color. Unlike the other input labels here, it
        /// has an ID and a field.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExpressViewFormatStylingTopBorderColorLbl() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));


            this.ExpressViewFormatStylingTopBorderColorLbl = @__ctrl;

            @__ctrl.ID = "ExpressViewFormatStylingTopBorderColorLbl";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Top"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the color chooser for the top border, a third instance of the color chooser
        /// type.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private moderncolorchooser_ascx __BuildControlExpressViewFormatStylingTopBorderColor() {
            global::ASP.moderncolorchooser_ascx @__ctrl;
            @__ctrl = new global::ASP.moderncolorchooser_ascx();


            this.ExpressViewFormatStylingTopBorderColor = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);




            @__ctrl.ID = "ExpressViewFormatStylingTopBorderColor";
            return @__ctrl;
        }

        /// <summary>
        /// Builds the Thickness label for the top border weight input.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control62() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");

            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));




            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-languageid", "ExpressViewFormatStylingTopBorderWeightLbl");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrExpressViewRightPaneAccordianItemInputLabel");
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Thickness"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the numeric edit control for top border weight. Its class and BlankWhenZero
        /// setting match the font size control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private numericeditctrl_ascx __BuildControlExpressViewFormatStylingTopBorderWeight() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();


            this.ExpressViewFormatStylingTopBorderWeight = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);




            @__ctrl.ID = "ExpressViewFormatStylingTopBorderWeight";
            @__ctrl.CssClass = "wrSelect1";
            @__ctrl.BlankWhenZero = false;
            return @__ctrl;
        }

        /// <summary>
        /// Creates the bottom border image, using the same pattern as the top border image with its
        /// own ID, field and image file.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlExpressViewFormatStylingBottomBorderimg() {
            System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlImage();


            this.ExpressViewFormatStylingBottomBorderimg = @__ctrl;




            @__ctrl.ID = "ExpressViewFormatStylingBottomBorderimg";
            // A relative path like the top border image, pointing to a different file in the same
            // Images folder.
            @__ctrl.Src = "Images/EVBorderBottom.png";
            return @__ctrl;
        }
    }
}
