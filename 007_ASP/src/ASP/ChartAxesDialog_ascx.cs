/*
 * Builds the server-side control tree for a chart axes dialog. The tree holds a hidden var
 * element, then a main div with three fieldsets: the X axis title, per-series Y axis formatting,
 * and the assignment of series to Y axes. FrameworkInitialize calls __BuildControlTree, which
 * calls the var and main div builders. The main div builder calls each field builder in page order
 * and puts literal HTML between them. Each builder creates one HTML server control, stores it in
 * the matching base-class member, sets its ID and attributes, and returns it for the caller to add
 * as a child.
 */
namespace ASP {
    using System.Web;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    /// <summary>
    /// The class is not partial, so every control member assigned below, such as MainDiv or
    /// SeriesYAxisSelection, is declared by WebReports.UI.Controls.ChartAxesDialog. Code in that
    /// base type reaches these elements through those members once the tree is built.
    /// </summary>
    public class chartaxesdialog_ascx : WebReports.UI.Controls.ChartAxesDialog {
        
        /// <summary>
        /// Static, so one value is shared by every instance in the application domain. The
        /// constructor sets it on the first construction.
        /// </summary>
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public chartaxesdialog_ascx() {
            this.AppRelativeVirtualPath = "~/ChartAxesDialog.ascx";
            // Example: the first instance finds the flag false and sets it to true. The second and
            // later instances find it true and skip the assignment. Nothing else in this class
            // reads the flag.
            if ((global::ASP.chartaxesdialog_ascx.@__initialized == false)) {
                global::ASP.chartaxesdialog_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        /// Casts the current request's profile to DefaultProfile. If the configured profile object
        /// is some other type, the cast throws InvalidCastException when this property is read, not
        /// earlier.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Casts the request's HttpApplication to global_asax. A request served by a different
        /// application type makes this getter throw InvalidCastException.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControldialogChartAxes() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("var");
            this.dialogChartAxes = @__ctrl;
            
            #line 1 "..\..\ChartAxesDialog.ascx"
            this.dialogChartAxes.ID = "dialogChartAxes";
            
            #line default
            #line hidden
            
            #line 1 "..\..\ChartAxesDialog.ascx"
            // The inline style keeps the element and its text in the rendered markup but hides
            // them from view.
            this.dialogChartAxes.Attributes["style"] = "display:none";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The child goes in through IParserAccessor, as the other builders' children do, so it
            // joins the element's Controls collection.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("dialogChartAxes"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartAxesFormatLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ChartAxesFormatLbl = @__ctrl;
            
            #line 5 "..\..\ChartAxesDialog.ascx"
            this.ChartAxesFormatLbl.ID = "ChartAxesFormatLbl";
            
            #line default
            #line hidden
            
            #line 5 "..\..\ChartAxesDialog.ascx"
            this.ChartAxesFormatLbl.Attributes["class"] = "wrLegend2 wrDialogFormFieldSetLegend";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartXAxisTitleLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ChartXAxisTitleLbl = @__ctrl;
            
            #line 7 "..\..\ChartAxesDialog.ascx"
            this.ChartXAxisTitleLbl.ID = "ChartXAxisTitleLbl";
            
            #line default
            #line hidden
            
            #line 7 "..\..\ChartAxesDialog.ascx"
            // The for value has to equal the ID given to the text input below. Renaming either one
            // without the other breaks the link between label and input.
            this.ChartXAxisTitleLbl.Attributes["for"] = "ChartXAxisTitle";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlChartXAxisTitle() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.ChartXAxisTitle = @__ctrl;
            
            #line 9 "..\..\ChartAxesDialog.ascx"
            this.ChartXAxisTitle.ID = "ChartXAxisTitle";
            
            #line default
            #line hidden
            
            #line 9 "..\..\ChartAxesDialog.ascx"
            // Writes type=text into the attribute collection, so the rendered input is a plain
            // text box.
            this.ChartXAxisTitle.Attributes["type"] = "text";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartYAxisFormattingLegend() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ChartYAxisFormattingLegend = @__ctrl;
            
            #line 12 "..\..\ChartAxesDialog.ascx"
            this.ChartYAxisFormattingLegend.ID = "ChartYAxisFormattingLegend";
            
            #line default
            #line hidden
            
            #line 12 "..\..\ChartAxesDialog.ascx"
            this.ChartYAxisFormattingLegend.Attributes["class"] = "wrLegend2 wrDialogFormFieldSetLegend";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlYAxisFormatLabel() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.YAxisFormatLabel = @__ctrl;
            
            #line 15 "..\..\ChartAxesDialog.ascx"
            this.YAxisFormatLabel.ID = "YAxisFormatLabel";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlChartYAxisTitle() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.ChartYAxisTitle = @__ctrl;
            
            #line 17 "..\..\ChartAxesDialog.ascx"
            this.ChartYAxisTitle.ID = "ChartYAxisTitle";
            
            #line default
            #line hidden
            
            #line 17 "..\..\ChartAxesDialog.ascx"
            this.ChartYAxisTitle.Attributes["type"] = "text";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartNumberFormatDecimalPlaces() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ChartNumberFormatDecimalPlaces = @__ctrl;
            
            #line 19 "..\..\ChartAxesDialog.ascx"
            this.ChartNumberFormatDecimalPlaces.ID = "ChartNumberFormatDecimalPlaces";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlChartNumberFormatDecimalSymbol() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.ChartNumberFormatDecimalSymbol = @__ctrl;
            
            #line 21 "..\..\ChartAxesDialog.ascx"
            this.ChartNumberFormatDecimalSymbol.ID = "ChartNumberFormatDecimalSymbol";
            
            #line default
            #line hidden
            
            #line 21 "..\..\ChartAxesDialog.ascx"
            // The symbol class is set before the type attribute. Both go into the same attribute
            // collection, and their order only affects the order of attributes in the rendered
            // tag.
            this.ChartNumberFormatDecimalSymbol.Attributes["class"] = "wrDialogFormSymbolTextInput";
            
            #line default
            #line hidden
            
            #line 21 "..\..\ChartAxesDialog.ascx"
            this.ChartNumberFormatDecimalSymbol.Attributes["type"] = "text";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatSeparatorLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.DataFormatSeparatorLbl = @__ctrl;
            
            #line 26 "..\..\ChartAxesDialog.ascx"
            this.DataFormatSeparatorLbl.ID = "DataFormatSeparatorLbl";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlChartNumberFormatThousandsSeparator() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.ChartNumberFormatThousandsSeparator = @__ctrl;
            
            #line 28 "..\..\ChartAxesDialog.ascx"
            this.ChartNumberFormatThousandsSeparator.ID = "ChartNumberFormatThousandsSeparator";
            
            #line default
            #line hidden
            
            #line 28 "..\..\ChartAxesDialog.ascx"
            this.ChartNumberFormatThousandsSeparator.Attributes["class"] = "wrDialogFormSymbolTextInput";
            
            #line default
            #line hidden
            
            #line 28 "..\..\ChartAxesDialog.ascx"
            this.ChartNumberFormatThousandsSeparator.Attributes["type"] = "text";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatCurrencySymbolLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.DataFormatCurrencySymbolLbl = @__ctrl;
            
            #line 34 "..\..\ChartAxesDialog.ascx"
            this.DataFormatCurrencySymbolLbl.ID = "DataFormatCurrencySymbolLbl";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlChartNumberFormatCurrencySymbol() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.ChartNumberFormatCurrencySymbol = @__ctrl;
            
            #line 36 "..\..\ChartAxesDialog.ascx"
            this.ChartNumberFormatCurrencySymbol.ID = "ChartNumberFormatCurrencySymbol";
            
            #line default
            #line hidden
            
            #line 36 "..\..\ChartAxesDialog.ascx"
            this.ChartNumberFormatCurrencySymbol.Attributes["class"] = "wrDialogFormSymbolTextInput";
            
            #line default
            #line hidden
            
            #line 36 "..\..\ChartAxesDialog.ascx"
            this.ChartNumberFormatCurrencySymbol.Attributes["type"] = "text";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDataFormatPercentLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.DataFormatPercentLbl = @__ctrl;
            
            #line 42 "..\..\ChartAxesDialog.ascx"
            this.DataFormatPercentLbl.ID = "DataFormatPercentLbl";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAxesAssignmentLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.AxesAssignmentLbl = @__ctrl;
            
            #line 49 "..\..\ChartAxesDialog.ascx"
            this.AxesAssignmentLbl.ID = "AxesAssignmentLbl";
            
            #line default
            #line hidden
            
            #line 49 "..\..\ChartAxesDialog.ascx"
            this.AxesAssignmentLbl.Attributes["class"] = "wrLegend2 wrDialogFormFieldSetLegend";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSeriesNameLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.SeriesNameLbl = @__ctrl;
            
            #line 51 "..\..\ChartAxesDialog.ascx"
            this.SeriesNameLbl.ID = "SeriesNameLbl";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlYAxisAssignmentLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.YAxisAssignmentLbl = @__ctrl;
            
            #line 54 "..\..\ChartAxesDialog.ascx"
            this.YAxisAssignmentLbl.ID = "YAxisAssignmentLbl";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSeriesName() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.SeriesName = @__ctrl;
            
            #line 59 "..\..\ChartAxesDialog.ascx"
            this.SeriesName.ID = "SeriesName";
            
            #line default
            #line hidden
            
            #line 59 "..\..\ChartAxesDialog.ascx"
            // The for value has to match the select's ID. Changing the ID in the next builder
            // without changing this value breaks the label link.
            this.SeriesName.Attributes["for"] = "SeriesYAxisSelection";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlSeriesYAxisSelection() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.SeriesYAxisSelection = @__ctrl;
            
            #line 61 "..\..\ChartAxesDialog.ascx"
            this.SeriesYAxisSelection.ID = "SeriesYAxisSelection";
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            
            #line 4 "..\..\ChartAxesDialog.ascx"
            this.MainDiv.ID = "MainDiv";
            
            #line default
            #line hidden
            
            #line 4 "..\..\ChartAxesDialog.ascx"
            // These three class names are written to the div's class attribute together; they are
            // the only styling hook this builder gives the dialog body.
            this.MainDiv.Attributes["class"] = "wrDialogMainDiv wrDialogForm wrTabContentWizard";
            
            #line default
            #line hidden
            // All children of MainDiv go in through this one accessor, in sequence.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // This literal opens the inner content div and the first fieldset. Their closing tags
            // are in later literals, so editing one literal without the matching one leaves the
            // HTML unbalanced.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    <div class=\"wrLineBreak1\"></div>\r\n\r\n\t<div class=\"wrTabInnerContent2\">\r\n\t\t<fieldset c" +
                        "lass=\"wrDialogFormFieldSet\">\r\n\t\t\t"));
            
            #line 6 "..\..\ChartAxesDialog.ascx"
            // The legend has to be added after the fieldset's opening literal and before the label
            // so that it renders as the fieldset's first element.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlChartAxesFormatLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line 6 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlChartXAxisTitleLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line 8 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl3 = this.__BuildControlChartXAxisTitle();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl3);
            // Closes the X axis fieldset, writes a spacer div, and opens the Y axis formatting
            // fieldset. Its legend is added next.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</fieldset>\r\n\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t<fieldset class=\"wrDialo" +
                        "gFormFieldSet\">\r\n\t\t\t"));
            
            #line 11 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4 = this.__BuildControlChartYAxisFormattingLegend();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl4);
            // Writes an empty ChartYAxisFormattingContainer and opens the hidden template marked
            // data-seriestemplate="1". Everything up to its closing tag belongs to that template,
            // which stays hidden by its inline display:none.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<div id=\"ChartYAxisFormattingContainer\"></div>\r\n\t\t\t<div data-seriestemp" +
                        "late=\"1\" style=\"display:none\" id=\"AxisFormatSeriesTemplate\">\r\n\t\t\t\t<div class=\"w" +
                        "rDialogFormSideBySideDiv\">\r\n\t\t\t\t\t"));
            
            #line 14 "..\..\ChartAxesDialog.ascx"
            // The label, the title input, the decimal-places div and the decimal-symbol input are
            // each wrapped in their own wrDialogFormSideBySideDiv by the literals between them.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5 = this.__BuildControlYAxisFormatLabel();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t"));
            
            #line 16 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl6 = this.__BuildControlChartYAxisTitle();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t"));
            
            #line 18 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7 = this.__BuildControlChartNumberFormatDecimalPlaces();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t"));
            
            #line 20 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl8 = this.__BuildControlChartNumberFormatDecimalSymbol();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl8);
            // The thousands separator checkbox is plain literal HTML, not a server control. No
            // member holds it, so server code in this class cannot read or set its state.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t<div>\r\n" +
                        "\t\t\t\t\t\t<input id=\"ChartNumberFormatUseThousandsSeparatorCB\" type=\"checkbox\" class" +
                        "=\"wrInlineCheckbox\" />\r\n\t\t\t\t\t\t"));
            
            #line 23 "..\..\ChartAxesDialog.ascx"
            // The separator label and its text input share the inner div opened by the previous
            // literal. The next literal closes that div.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl9 = this.__BuildControlDataFormatSeparatorLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            
            #line 27 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl10 = this.__BuildControlChartNumberFormatThousandsSeparator();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl10);
            // Opens the currency row with another plain HTML checkbox, which likewise has no
            // server member.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div>\r\n\t\t\t\t\t\t<input id=\"ChartNumberFormatUseCurrencySy" +
                        "mbolCB\" type=\"checkbox\" class=\"wrInlineCheckbox\" />\r\n\t\t\t\t\t\t"));
            
            #line 31 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11 = this.__BuildControlDataFormatCurrencySymbolLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t\t"));
            
            #line 35 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl12 = this.__BuildControlChartNumberFormatCurrencySymbol();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl12);
            // Opens the percent row. Its checkbox is again plain HTML with no server member.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div>\r\n\t\t\t\t\t\t<input id=\"ChartNumberFormatAppendPe" +
                        "rcentSignCB\" type=\"checkbox\" class=\"wrInlineCheckbox\" />\r\n\t\t\t\t\t\t"));
            
            #line 38 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl13 = this.__BuildControlDataFormatPercentLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl13);
            // Closes the percent row, the side-by-side div, the hidden formatting template and the
            // second fieldset. It then writes a spacer and opens the third fieldset.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t</div>\r\n\t\t</fieldset>\r\n\t\t<div class=\"wrLi" +
                        "neBreak1\"></div>\r\n\t\t<fieldset class=\"wrDialogFormFieldSet\">\r\n\t\t\t"));
            
            #line 48 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl14 = this.__BuildControlAxesAssignmentLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl14);
            // Opens the side-by-side div that holds the series name heading.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t"));
            
            #line 50 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl15 = this.__BuildControlSeriesNameLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl15);
            // Closes the series name heading's div and opens the one for the Y axis heading.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t"));
            
            #line 53 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl16 = this.__BuildControlYAxisAssignmentLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl16);
            // Writes an empty ChartYAxisSeriesAssignmentContainer and opens the hidden template
            // marked data-seriestemplate="2". Its first column gets an inline min-width of 60px.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t</div>\r\n\t\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t\t<div id=\"Chart" +
                        "YAxisSeriesAssignmentContainer\"></div>\r\n\t\t\t<div data-seriestemplate=\"2\" style=" +
                        "\"display:none\" id=\"AxisAssignSeriesTemplate\">\r\n\t\t\t\t<div class=\"wrDialogFormSideB" +
                        "ySideDiv\" style=\"min-width:60px\">\r\n\t\t\t\t\t"));
            
            #line 58 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl17 = this.__BuildControlSeriesName();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl17);
            // Closes the series name column of the template and opens the column for the dropdown.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t\t<div class=\"wrDialogFormSideBySideDiv\">\r\n\t\t\t\t\t"));
            
            #line 60 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl18 = this.__BuildControlSeriesYAxisSelection();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl18);
            // Closes the dropdown column, the assignment template, the third fieldset and the
            // inner content div. The closing tag of MainDiv itself comes from the
            // HtmlGenericControl when it renders, not from this literal.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t</div>\r\n\t\t</fieldset>\r\n\t</div>   \r\n\t\r\n"));
            // Hands the filled div back to __BuildControlTree, which adds it to this user control.
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.chartaxesdialog_ascx @__ctrl) {
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 1 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControldialogChartAxes();
            
            #line default
            #line hidden
            // The var element goes in first, so it renders ahead of the dialog body.
            @__parser.AddParsedSubObject(@__ctrl1);
            // A line break literal separates the two top-level elements in the output.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            
            #line 4 "..\..\ChartAxesDialog.ascx"
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlMainDiv();
            
            #line default
            #line hidden
            // After this call the control holds three children in order: the var element, the line
            // break literal and MainDiv.
            @__parser.AddParsedSubObject(@__ctrl2);
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // The base initialization runs first, and the tree is added to this control only after
            // it finishes.
            base.FrameworkInitialize();
            // Passes this instance so the builders add their output to this control's own Controls
            // collection.
            this.__BuildControlTree(this);
        }
    }
}
#pragma warning restore 1591
