/*
 * Builds the fixed set of child controls for a user control derived from
 * WebReports.UI.Controls.ChainedOptionsCtrl: a div holding a fieldset of export options with a
 * default-export-type select, four allowed-type checkboxes with captions, a no-data action select,
 * a collate checkbox and column select, and a page-break checkbox. FrameworkInitialize calls
 * __BuildControlTree, which calls __BuildControlMainDiv, which calls each single-control builder
 * in render order and places static HTML literals between the controls. Each builder creates one
 * control, stores it in the inherited member of the same name, sets its ID and attributes, and
 * returns it. Those inherited members are the state shared with the base class, so they are all
 * set before the control's Init stage.
 */
namespace ASP {
    
    
    /// <summary>
    /// chainedoptionsctrl_ascx class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public class chainedoptionsctrl_ascx : global::WebReports.UI.Controls.ChainedOptionsCtrl {
        
        /// <summary>
        /// Profile property.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            // Reads Context.Profile on every access and casts it to DefaultProfile. Nothing is
            // cached. A profile object of another type throws InvalidCastException here, and a
            // null profile comes back as null.
            get {
                // The explicit cast is the only conversion step. Callers get the strongly typed
                // profile without casting it themselves.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance property.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            // Reads Context.ApplicationInstance on every access and casts it to global_asax. An
            // application object of any other type makes this getter throw InvalidCastException
            // instead of returning null.
            get {
                // Same pattern as Profile: one cast, no null check and no caching. Each call
                // reflects the application instance serving the current request.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// __BuildControlGeneralExportOptionsLbl() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGeneralExportOptionsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            
            #line 4 "..\ChainedOptionsCtrl.ascx"
            // A generic control with tag "legend" renders as a legend element.
            // __BuildControlMainDiv places it directly after the literal that opens the fieldset,
            // so it becomes the fieldset's caption.
            @__ctrl = (global::System.Web.UI.HtmlControls.HtmlGenericControl)(new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend"));
            
            #line default
            #line hidden
            
            #line 4 "..\ChainedOptionsCtrl.ascx"
            // Publishes the instance through the inherited member so base-class code can reach the
            // legend after the tree is built. Without this assignment that member would stay null.
            this.GeneralExportOptionsLbl = @__ctrl;
            
            #line default
            #line hidden
            
            #line 4 "..\ChainedOptionsCtrl.ascx"
            // Server ID. The rendered client id is derived from it and the naming container.
            @__ctrl.ID = "GeneralExportOptionsLbl";
            
            #line default
            #line hidden
            
            #line 4 "..\ChainedOptionsCtrl.ascx"
            // Raw attribute written unchanged into the rendered tag. Appearance depends on the
            // stylesheet rule for wrLegend1.
            @__ctrl.Attributes.Add("class", "wrLegend1");
            
            #line default
            #line hidden
            // Casting to IParserAccessor exposes AddParsedSubObject, which appends a child to
            // Controls the same way the page parser does for markup content.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 4 "..\ChainedOptionsCtrl.ascx"
            // The caption is a LiteralControl child, so the legend renders with the text "General
            // Export Options" between its tags.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("General Export Options"));
            
            #line default
            #line hidden
            // Returns the configured legend to __BuildControlMainDiv, which attaches it. This
            // builder never adds it to a parent itself.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlDefaultExportType() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label __BuildControlDefaultExportType() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            
            #line 6 "..\ChainedOptionsCtrl.ascx"
            // A WebControls Label renders as a label element with a for attribute when
            // AssociatedControlID is set, and as a span otherwise. This one is set below, so it
            // renders as a label.
            @__ctrl = (global::System.Web.UI.WebControls.Label)(new global::System.Web.UI.WebControls.Label());
            
            #line default
            #line hidden
            
            #line 6 "..\ChainedOptionsCtrl.ascx"
            // Stores the label in the inherited DefaultExportType member before any property is
            // set. Base-class code sees the same instance this builder configures.
            this.DefaultExportType = @__ctrl;
            
            #line default
            #line hidden
            
            #line 6 "..\ChainedOptionsCtrl.ascx"
            // Applies the page's stylesheet theme skin first. The ID, class and
            // AssociatedControlID assigned afterwards therefore override any skin values. Only the
            // Label builders in this class make this call.
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            
            #line default
            #line hidden
            
            #line 6 "..\ChainedOptionsCtrl.ascx"
            // The ID must be unique among siblings inside this user control's naming container.
            @__ctrl.ID = "DefaultExportType";
            
            #line default
            #line hidden
            
            #line 6 "..\ChainedOptionsCtrl.ascx"
            // Adds class wrLabel1 through the raw attribute collection, not through CssClass. The
            // value is emitted as written.
            @__ctrl.Attributes.Add("class", "wrLabel1");
            
            #line default
            #line hidden
            
            #line 6 "..\ChainedOptionsCtrl.ascx"
            // Links the label to the select named "ExportTypeDD". The Label resolves this ID with
            // FindControl at render time, so it works even though the select is built after the
            // label. If no control with that ID exists when the label renders, Label throws an
            // HttpException.
            @__ctrl.AssociatedControlID = "ExportTypeDD";
            
            #line default
            #line hidden
            // Same IParserAccessor cast as the legend builder. It lets the caption text be added
            // as a child control.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 6 "..\ChainedOptionsCtrl.ascx"
            // The caption "Default Export Type" is a literal child of the label. Clicking it
            // focuses the associated select in the browser.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Default Export Type"));
            
            #line default
            #line hidden
            // Returned unattached. __BuildControlMainDiv inserts it right after the fieldset
            // legend.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlExportTypeDD() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlExportTypeDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            
            #line 7 "..\ChainedOptionsCtrl.ascx"
            // The HtmlSelect is created with no option items, and this builder adds none. Any
            // entries must be supplied by other code before rendering.
            @__ctrl = (global::System.Web.UI.HtmlControls.HtmlSelect)(new global::System.Web.UI.HtmlControls.HtmlSelect());
            
            #line default
            #line hidden
            
            #line 7 "..\ChainedOptionsCtrl.ascx"
            // The inherited ExportTypeDD member now refers to this select. Code that fills or
            // reads the options goes through that member.
            this.ExportTypeDD = @__ctrl;
            
            #line default
            #line hidden
            
            #line 7 "..\ChainedOptionsCtrl.ascx"
            // Two labels name this ID in their AssociatedControlID: DefaultExportType and
            // AllowedExportTypesLbl. Renaming it here without updating both makes those labels
            // throw at render time.
            @__ctrl.ID = "ExportTypeDD";
            
            #line default
            #line hidden
            
            #line 7 "..\ChainedOptionsCtrl.ascx"
            // Two space-separated classes in one attribute value. The browser applies both
            // wrSelect1 and wrInputText.
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            
            #line default
            #line hidden
            // No caption children are added, so an empty select is returned for MainDiv to place
            // after its label.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlAllowedExportTypesLbl() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label __BuildControlAllowedExportTypesLbl() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            
            #line 10 "..\ChainedOptionsCtrl.ascx"
            // Second Label built the same way as DefaultExportType. It renders as a label element
            // because AssociatedControlID is set below.
            @__ctrl = (global::System.Web.UI.WebControls.Label)(new global::System.Web.UI.WebControls.Label());
            
            #line default
            #line hidden
            
            #line 10 "..\ChainedOptionsCtrl.ascx"
            // Assigns the inherited AllowedExportTypesLbl member before configuration, matching
            // the pattern of every builder here.
            this.AllowedExportTypesLbl = @__ctrl;
            
            #line default
            #line hidden
            
            #line 10 "..\ChainedOptionsCtrl.ascx"
            // Skin first, explicit values after, so the explicit ID and class win over the theme.
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            
            #line default
            #line hidden
            
            #line 10 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ID = "AllowedExportTypesLbl";
            
            #line default
            #line hidden
            
            #line 10 "..\ChainedOptionsCtrl.ascx"
            // Same wrLabel1 class as the other captions, so all labels in the fieldset share one
            // style rule.
            @__ctrl.Attributes.Add("class", "wrLabel1");
            
            #line default
            #line hidden
            
            #line 10 "..\ChainedOptionsCtrl.ascx"
            // Targets the same select as DefaultExportType, "ExportTypeDD", not any of the
            // checkboxes that follow. Clicking "Allowed Export Types:" therefore focuses the
            // select.
            @__ctrl.AssociatedControlID = "ExportTypeDD";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 10 "..\ChainedOptionsCtrl.ascx"
            // The caption includes its trailing colon. It precedes the four checkbox groups that
            // MainDiv wraps in spans.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Allowed Export Types:"));
            
            #line default
            #line hidden
            // Returned to MainDiv, which follows it with the span that wraps the Excel checkbox.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlAllowedExportType_ExcelCB() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlAllowedExportType_ExcelCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            
            #line 12 "..\ChainedOptionsCtrl.ascx"
            // HtmlInputCheckBox renders an input element of type checkbox. On postback it reads
            // its checked state from the posted form data.
            @__ctrl = (global::System.Web.UI.HtmlControls.HtmlInputCheckBox)(new global::System.Web.UI.HtmlControls.HtmlInputCheckBox());
            
            #line default
            #line hidden
            
            #line 12 "..\ChainedOptionsCtrl.ascx"
            // The inherited AllowedExportType_ExcelCB member gives base-class code access to the
            // checked state.
            this.AllowedExportType_ExcelCB = @__ctrl;
            
            #line default
            #line hidden
            
            #line 12 "..\ChainedOptionsCtrl.ascx"
            // Writes "checkbox" into the raw attribute collection. This matches the input type
            // this control renders.
            @__ctrl.Attributes.Add("type", "checkbox");
            
            #line default
            #line hidden
            
            #line 12 "..\ChainedOptionsCtrl.ascx"
            // The ID that ExcelOutputLbl names in its AssociatedControlID. Changing one requires
            // changing the other.
            @__ctrl.ID = "AllowedExportType_ExcelCB";
            
            #line default
            #line hidden
            
            #line 12 "..\ChainedOptionsCtrl.ascx"
            // Every checkbox in this control uses the single class wrCheckbox.
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            
            #line default
            #line hidden
            // Returned unattached. MainDiv places it inside the span with id
            // AllowExcelOutputContainer.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlExcelOutputLbl() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label __BuildControlExcelOutputLbl() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            
            #line 13 "..\ChainedOptionsCtrl.ascx"
            // Caption label for the Excel checkbox. Here the class is added before the ID, which
            // changes nothing in the output.
            @__ctrl = (global::System.Web.UI.WebControls.Label)(new global::System.Web.UI.WebControls.Label());
            
            #line default
            #line hidden
            
            #line 13 "..\ChainedOptionsCtrl.ascx"
            // Stores the label in the inherited ExcelOutputLbl member.
            this.ExcelOutputLbl = @__ctrl;
            
            #line default
            #line hidden
            
            #line 13 "..\ChainedOptionsCtrl.ascx"
            // The theme skin is applied before the explicit attributes, as in the other Label
            // builders.
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            
            #line default
            #line hidden
            
            #line 13 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrLabel1");
            
            #line default
            #line hidden
            
            #line 13 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ID = "ExcelOutputLbl";
            
            #line default
            #line hidden
            
            #line 13 "..\ChainedOptionsCtrl.ascx"
            // Points the label's for attribute at the Excel checkbox. Clicking the caption toggles
            // that checkbox in the browser.
            @__ctrl.AssociatedControlID = "AllowedExportType_ExcelCB";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 13 "..\ChainedOptionsCtrl.ascx"
            // Caption text "Excel" appears right after its checkbox.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Excel"));
            
            #line default
            #line hidden
            // MainDiv adds it after the Excel checkbox and then closes the Excel span.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlAllowedExportType_PdfCB() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlAllowedExportType_PdfCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            
            #line 15 "..\ChainedOptionsCtrl.ascx"
            // PDF checkbox, configured exactly like the Excel one.
            @__ctrl = (global::System.Web.UI.HtmlControls.HtmlInputCheckBox)(new global::System.Web.UI.HtmlControls.HtmlInputCheckBox());
            
            #line default
            #line hidden
            
            #line 15 "..\ChainedOptionsCtrl.ascx"
            // Exposed through the inherited AllowedExportType_PdfCB member.
            this.AllowedExportType_PdfCB = @__ctrl;
            
            #line default
            #line hidden
            
            #line 15 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("type", "checkbox");
            
            #line default
            #line hidden
            
            #line 15 "..\ChainedOptionsCtrl.ascx"
            // Must match PdfOutputLbl's AssociatedControlID.
            @__ctrl.ID = "AllowedExportType_PdfCB";
            
            #line default
            #line hidden
            
            #line 15 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            
            #line default
            #line hidden
            // MainDiv places it inside the span with id AllowPdfOutputContainer.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlPdfOutputLbl() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label __BuildControlPdfOutputLbl() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            
            #line 16 "..\ChainedOptionsCtrl.ascx"
            // Caption label for the PDF checkbox.
            @__ctrl = (global::System.Web.UI.WebControls.Label)(new global::System.Web.UI.WebControls.Label());
            
            #line default
            #line hidden
            
            #line 16 "..\ChainedOptionsCtrl.ascx"
            this.PdfOutputLbl = @__ctrl;
            
            #line default
            #line hidden
            
            #line 16 "..\ChainedOptionsCtrl.ascx"
            // Skin applied before the explicit values that follow.
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            
            #line default
            #line hidden
            
            #line 16 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrLabel1");
            
            #line default
            #line hidden
            
            #line 16 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ID = "PdfOutputLbl";
            
            #line default
            #line hidden
            
            #line 16 "..\ChainedOptionsCtrl.ascx"
            // The for attribute targets the PDF checkbox, so clicking "PDF" toggles it.
            @__ctrl.AssociatedControlID = "AllowedExportType_PdfCB";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 16 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("PDF"));
            
            #line default
            #line hidden
            // Returned for placement after the PDF checkbox.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlAllowedExportType_RtfCB() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlAllowedExportType_RtfCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            
            #line 18 "..\ChainedOptionsCtrl.ascx"
            // RTF checkbox, configured exactly like the Excel and PDF ones.
            @__ctrl = (global::System.Web.UI.HtmlControls.HtmlInputCheckBox)(new global::System.Web.UI.HtmlControls.HtmlInputCheckBox());
            
            #line default
            #line hidden
            
            #line 18 "..\ChainedOptionsCtrl.ascx"
            // Exposed through the inherited AllowedExportType_RtfCB member.
            this.AllowedExportType_RtfCB = @__ctrl;
            
            #line default
            #line hidden
            
            #line 18 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("type", "checkbox");
            
            #line default
            #line hidden
            
            #line 18 "..\ChainedOptionsCtrl.ascx"
            // Must match RtfOutputLbl's AssociatedControlID.
            @__ctrl.ID = "AllowedExportType_RtfCB";
            
            #line default
            #line hidden
            
            #line 18 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            
            #line default
            #line hidden
            // MainDiv places it inside the span with id AllowRtfOutputContainer.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlRtfOutputLbl() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label __BuildControlRtfOutputLbl() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            
            #line 19 "..\ChainedOptionsCtrl.ascx"
            // Caption label for the RTF checkbox.
            @__ctrl = (global::System.Web.UI.WebControls.Label)(new global::System.Web.UI.WebControls.Label());
            
            #line default
            #line hidden
            
            #line 19 "..\ChainedOptionsCtrl.ascx"
            this.RtfOutputLbl = @__ctrl;
            
            #line default
            #line hidden
            
            #line 19 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            
            #line default
            #line hidden
            
            #line 19 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrLabel1");
            
            #line default
            #line hidden
            
            #line 19 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ID = "RtfOutputLbl";
            
            #line default
            #line hidden
            
            #line 19 "..\ChainedOptionsCtrl.ascx"
            // The for attribute targets the RTF checkbox.
            @__ctrl.AssociatedControlID = "AllowedExportType_RtfCB";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 19 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("RTF"));
            
            #line default
            #line hidden
            // Returned for placement after the RTF checkbox.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlAllowedExportType_CsvCB() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlAllowedExportType_CsvCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            
            #line 21 "..\ChainedOptionsCtrl.ascx"
            // CSV checkbox, the last of the four allowed-type inputs.
            @__ctrl = (global::System.Web.UI.HtmlControls.HtmlInputCheckBox)(new global::System.Web.UI.HtmlControls.HtmlInputCheckBox());
            
            #line default
            #line hidden
            
            #line 21 "..\ChainedOptionsCtrl.ascx"
            // Exposed through the inherited AllowedExportType_CsvCB member.
            this.AllowedExportType_CsvCB = @__ctrl;
            
            #line default
            #line hidden
            
            #line 21 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("type", "checkbox");
            
            #line default
            #line hidden
            
            #line 21 "..\ChainedOptionsCtrl.ascx"
            // Must match CsvOutputLbl's AssociatedControlID.
            @__ctrl.ID = "AllowedExportType_CsvCB";
            
            #line default
            #line hidden
            
            #line 21 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            
            #line default
            #line hidden
            // MainDiv places it inside the span with id AllowCsvOutputContainer.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlCsvOutputLbl() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label __BuildControlCsvOutputLbl() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            
            #line 22 "..\ChainedOptionsCtrl.ascx"
            // Caption label for the CSV checkbox.
            @__ctrl = (global::System.Web.UI.WebControls.Label)(new global::System.Web.UI.WebControls.Label());
            
            #line default
            #line hidden
            
            #line 22 "..\ChainedOptionsCtrl.ascx"
            this.CsvOutputLbl = @__ctrl;
            
            #line default
            #line hidden
            
            #line 22 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            
            #line default
            #line hidden
            
            #line 22 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrLabel1");
            
            #line default
            #line hidden
            
            #line 22 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ID = "CsvOutputLbl";
            
            #line default
            #line hidden
            
            #line 22 "..\ChainedOptionsCtrl.ascx"
            // The for attribute targets the CSV checkbox.
            @__ctrl.AssociatedControlID = "AllowedExportType_CsvCB";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 22 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("CSV"));
            
            #line default
            #line hidden
            // After this label MainDiv closes the last checkbox span and emits a line-break div.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlChainedNoDataRenderTypeLbl() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label __BuildControlChainedNoDataRenderTypeLbl() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            
            #line 26 "..\ChainedOptionsCtrl.ascx"
            // Caption for the no-data select. Its member name differs from its target's ID: the
            // label is ChainedNoDataRenderTypeLbl and the select is NoDataRenderTypeDD.
            @__ctrl = (global::System.Web.UI.WebControls.Label)(new global::System.Web.UI.WebControls.Label());
            
            #line default
            #line hidden
            
            #line 26 "..\ChainedOptionsCtrl.ascx"
            // Stored in the inherited ChainedNoDataRenderTypeLbl member.
            this.ChainedNoDataRenderTypeLbl = @__ctrl;
            
            #line default
            #line hidden
            
            #line 26 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            
            #line default
            #line hidden
            
            #line 26 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ID = "ChainedNoDataRenderTypeLbl";
            
            #line default
            #line hidden
            
            #line 26 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrLabel1");
            
            #line default
            #line hidden
            
            #line 26 "..\ChainedOptionsCtrl.ascx"
            // Resolved at render time to the select that MainDiv builds next. Renaming the
            // select's ID breaks this lookup.
            @__ctrl.AssociatedControlID = "NoDataRenderTypeDD";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 26 "..\ChainedOptionsCtrl.ascx"
            // The caption reads "No Data Qualified Action".
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("No Data Qualified Action"));
            
            #line default
            #line hidden
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlNoDataRenderTypeDD() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlNoDataRenderTypeDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            
            #line 27 "..\ChainedOptionsCtrl.ascx"
            // Second select of the control. Like ExportTypeDD, it receives no items in this
            // builder.
            @__ctrl = (global::System.Web.UI.HtmlControls.HtmlSelect)(new global::System.Web.UI.HtmlControls.HtmlSelect());
            
            #line default
            #line hidden
            
            #line 27 "..\ChainedOptionsCtrl.ascx"
            // Code that fills or reads the no-data options goes through the inherited
            // NoDataRenderTypeDD member.
            this.NoDataRenderTypeDD = @__ctrl;
            
            #line default
            #line hidden
            
            #line 27 "..\ChainedOptionsCtrl.ascx"
            // Matches ChainedNoDataRenderTypeLbl's AssociatedControlID.
            @__ctrl.ID = "NoDataRenderTypeDD";
            
            #line default
            #line hidden
            
            #line 27 "..\ChainedOptionsCtrl.ascx"
            // Same two classes as the other selects, so all three drop-downs share styling.
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            
            #line default
            #line hidden
            // Returned empty of options for MainDiv to place after its label.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlCollate_CB() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlCollate_CB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            
            #line 30 "..\ChainedOptionsCtrl.ascx"
            // Collate checkbox. MainDiv wraps it, its caption and CollateColumnDD in the span with
            // id collateOption.
            @__ctrl = (global::System.Web.UI.HtmlControls.HtmlInputCheckBox)(new global::System.Web.UI.HtmlControls.HtmlInputCheckBox());
            
            #line default
            #line hidden
            
            #line 30 "..\ChainedOptionsCtrl.ascx"
            // Exposed through the inherited Collate_CB member.
            this.Collate_CB = @__ctrl;
            
            #line default
            #line hidden
            
            #line 30 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("type", "checkbox");
            
            #line default
            #line hidden
            
            #line 30 "..\ChainedOptionsCtrl.ascx"
            // Matches CollateLbl's AssociatedControlID.
            @__ctrl.ID = "Collate_CB";
            
            #line default
            #line hidden
            
            #line 30 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            
            #line default
            #line hidden
            // Returned for placement at the start of the collateOption span.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlCollateLbl() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label __BuildControlCollateLbl() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            
            #line 31 "..\ChainedOptionsCtrl.ascx"
            // Caption label for the collate checkbox.
            @__ctrl = (global::System.Web.UI.WebControls.Label)(new global::System.Web.UI.WebControls.Label());
            
            #line default
            #line hidden
            
            #line 31 "..\ChainedOptionsCtrl.ascx"
            this.CollateLbl = @__ctrl;
            
            #line default
            #line hidden
            
            #line 31 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            
            #line default
            #line hidden
            
            #line 31 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrLabel1");
            
            #line default
            #line hidden
            
            #line 31 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ID = "CollateLbl";
            
            #line default
            #line hidden
            
            #line 31 "..\ChainedOptionsCtrl.ascx"
            // The for attribute targets Collate_CB, so clicking "Collate Reports" toggles that
            // checkbox, not the column select next to it.
            @__ctrl.AssociatedControlID = "Collate_CB";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 31 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Collate Reports"));
            
            #line default
            #line hidden
            // MainDiv follows this label with the collate column select in the same span.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlCollateColumnDD() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlCollateColumnDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            
            #line 32 "..\ChainedOptionsCtrl.ascx"
            // Third select. It sits in the same span as the collate checkbox and has no label of
            // its own.
            @__ctrl = (global::System.Web.UI.HtmlControls.HtmlSelect)(new global::System.Web.UI.HtmlControls.HtmlSelect());
            
            #line default
            #line hidden
            
            #line 32 "..\ChainedOptionsCtrl.ascx"
            // Exposed through the inherited CollateColumnDD member. No items are added here.
            this.CollateColumnDD = @__ctrl;
            
            #line default
            #line hidden
            
            #line 32 "..\ChainedOptionsCtrl.ascx"
            // No Label in this class names this ID.
            @__ctrl.ID = "CollateColumnDD";
            
            #line default
            #line hidden
            
            #line 32 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            
            #line default
            #line hidden
            // Returned as the last control of the collateOption span.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlPageBreak_CB() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlPageBreak_CB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            
            #line 34 "..\ChainedOptionsCtrl.ascx"
            // Page-break checkbox, placed after the collate span and a line-break div.
            @__ctrl = (global::System.Web.UI.HtmlControls.HtmlInputCheckBox)(new global::System.Web.UI.HtmlControls.HtmlInputCheckBox());
            
            #line default
            #line hidden
            
            #line 34 "..\ChainedOptionsCtrl.ascx"
            // Exposed through the inherited PageBreak_CB member.
            this.PageBreak_CB = @__ctrl;
            
            #line default
            #line hidden
            
            #line 34 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("type", "checkbox");
            
            #line default
            #line hidden
            
            #line 34 "..\ChainedOptionsCtrl.ascx"
            // Matches PageBreakLbl's AssociatedControlID.
            @__ctrl.ID = "PageBreak_CB";
            
            #line default
            #line hidden
            
            #line 34 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            
            #line default
            #line hidden
            // Returned for placement before its caption.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlPageBreakLbl() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.WebControls.Label __BuildControlPageBreakLbl() {
            global::System.Web.UI.WebControls.Label @__ctrl;
            
            #line 35 "..\ChainedOptionsCtrl.ascx"
            // Caption label for the page-break checkbox. It is the last control built inside the
            // fieldset.
            @__ctrl = (global::System.Web.UI.WebControls.Label)(new global::System.Web.UI.WebControls.Label());
            
            #line default
            #line hidden
            
            #line 35 "..\ChainedOptionsCtrl.ascx"
            this.PageBreakLbl = @__ctrl;
            
            #line default
            #line hidden
            
            #line 35 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ApplyStyleSheetSkin(this.Page);
            
            #line default
            #line hidden
            
            #line 35 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrLabel1");
            
            #line default
            #line hidden
            
            #line 35 "..\ChainedOptionsCtrl.ascx"
            @__ctrl.ID = "PageBreakLbl";
            
            #line default
            #line hidden
            
            #line 35 "..\ChainedOptionsCtrl.ascx"
            // The for attribute targets PageBreak_CB.
            @__ctrl.AssociatedControlID = "PageBreak_CB";
            
            #line default
            #line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 35 "..\ChainedOptionsCtrl.ascx"
            // The caption reads "Page break after each report".
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Page break after each report"));
            
            #line default
            #line hidden
            // After this label MainDiv emits the literal that closes the fieldset.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlMainDiv() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            
            #line 2 "..\ChainedOptionsCtrl.ascx"
            // The outer container renders as a div. Its own closing tag is produced by this
            // control when it renders, not by any literal below.
            @__ctrl = (global::System.Web.UI.HtmlControls.HtmlGenericControl)(new global::System.Web.UI.HtmlControls.HtmlGenericControl("div"));
            
            #line default
            #line hidden
            
            #line 2 "..\ChainedOptionsCtrl.ascx"
            // The inherited MainDiv member gives base-class code one handle on the whole options
            // block, for example to hide it as a unit.
            this.MainDiv = @__ctrl;
            
            #line default
            #line hidden
            
            #line 2 "..\ChainedOptionsCtrl.ascx"
            // Only this div and the controls built by the builders get server IDs. The fieldset
            // and spans in the literals are plain markup.
            @__ctrl.ID = "MainDiv";
            
            #line default
            #line hidden
            // All children below are appended through this one accessor, so their order in
            // Controls equals their render order.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            
            #line 2 "..\ChainedOptionsCtrl.ascx"
            // Opens a fieldset with the fixed id ExportGeneralFieldSet as raw text. Its closing
            // tag is in the final literal, so the markup is well formed only if all literals stay
            // in this order.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<fieldset id=\"ExportGeneralFieldSet\">\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 4 "..\ChainedOptionsCtrl.ascx"
            // Each builder call is immediately followed by AddParsedSubObject. The builder fills
            // its inherited member first, and the control is then attached under MainDiv.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlGeneralExportOptionsLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl1);
            
            #line 4 "..\ChainedOptionsCtrl.ascx"
            // Whitespace literals like this one only reproduce the markup's line breaks and tabs
            // in the rendered HTML.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 6 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.WebControls.Label @__ctrl2 = this.__BuildControlDefaultExportType();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl2);
            
            #line 6 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 7 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl3 = this.__BuildControlExportTypeDD();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl3);
            
            #line 7 "..\ChainedOptionsCtrl.ascx"
            // A static div with class wrLineBreak1 separates option groups. It is emitted as text,
            // not as a control.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 10 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.WebControls.Label @__ctrl4 = this.__BuildControlAllowedExportTypesLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl4);
            
            #line 10 "..\ChainedOptionsCtrl.ascx"
            // Opens the span AllowExcelOutputContainer, which is plain HTML and cannot be reached
            // as a server control. It wraps the Excel checkbox and its caption.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t<span id=\"AllowExcelOutputContainer\">\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 12 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl5 = this.__BuildControlAllowedExportType_ExcelCB();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl5);
            
            #line 12 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\t\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 13 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.WebControls.Label @__ctrl6 = this.__BuildControlExcelOutputLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl6);
            
            #line 13 "..\ChainedOptionsCtrl.ascx"
            // One literal both closes the Excel span and opens the PDF span. Removing a checkbox
            // pair means editing the neighbouring literals as well as dropping the builder calls.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</span>\r\n\t\t<span id=\"AllowPdfOutputContainer\">\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 15 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl7 = this.__BuildControlAllowedExportType_PdfCB();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl7);
            
            #line 15 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 16 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.WebControls.Label @__ctrl8 = this.__BuildControlPdfOutputLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl8);
            
            #line 16 "..\ChainedOptionsCtrl.ascx"
            // Closes the PDF span and opens the RTF span, following the same pattern.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</span>\r\n\t\t<span id=\"AllowRtfOutputContainer\">\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 18 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl9 = this.__BuildControlAllowedExportType_RtfCB();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl9);
            
            #line 18 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 19 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.WebControls.Label @__ctrl10 = this.__BuildControlRtfOutputLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl10);
            
            #line 19 "..\ChainedOptionsCtrl.ascx"
            // Closes the RTF span and opens the CSV span.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</span>\r\n\t\t<span id=\"AllowCsvOutputContainer\">\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 21 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl11 = this.__BuildControlAllowedExportType_CsvCB();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl11);
            
            #line 21 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 22 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.WebControls.Label @__ctrl12 = this.__BuildControlCsvOutputLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl12);
            
            #line 22 "..\ChainedOptionsCtrl.ascx"
            // Closes the CSV span and adds a line-break div before the no-data row.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</span>\r\n\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 26 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.WebControls.Label @__ctrl13 = this.__BuildControlChainedNoDataRenderTypeLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl13);
            
            #line 26 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 27 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl14 = this.__BuildControlNoDataRenderTypeDD();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl14);
            
            #line 27 "..\ChainedOptionsCtrl.ascx"
            // After a line break, opens the span collateOption, which groups Collate_CB,
            // CollateLbl and CollateColumnDD.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t<span id=\"collateOption\">\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 30 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl15 = this.__BuildControlCollate_CB();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl15);
            
            #line 30 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 31 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.WebControls.Label @__ctrl16 = this.__BuildControlCollateLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl16);
            
            #line 31 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            #line default
            #line hidden
            
            #line 32 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl17 = this.__BuildControlCollateColumnDD();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl17);
            
            #line 32 "..\ChainedOptionsCtrl.ascx"
            // Closes collateOption, then adds a line-break div before the page-break row.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</span>\r\n\t\t<div class=\"wrLineBreak1\"></div>\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 34 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl18 = this.__BuildControlPageBreak_CB();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl18);
            
            #line 34 "..\ChainedOptionsCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            
            #line default
            #line hidden
            
            #line 35 "..\ChainedOptionsCtrl.ascx"
            global::System.Web.UI.WebControls.Label @__ctrl19 = this.__BuildControlPageBreakLbl();
            
            #line default
            #line hidden
            @__parser.AddParsedSubObject(@__ctrl19);
            
            #line 35 "..\ChainedOptionsCtrl.ascx"
            // Closes only the fieldset. The last child is this literal: one opening literal plus
            // 19 control/literal pairs gives MainDiv 39 children.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t</fieldset>\r\n"));
            
            #line default
            #line hidden
            // Returns the fully populated div. Every inherited member except MainDiv has already
            // been assigned by the builders called above.
            return @__ctrl;
        }
        
        /// <summary>
        /// __BuildControlTree() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.chainedoptionsctrl_ascx __ctrl) {
            
            #line 1 "..\ChainedOptionsCtrl.ascx"
            // Disables view state on the user control itself. Its children then save no view
            // state, so server-set content such as select items must be set again on each request.
            // Posted checkbox and select values still arrive through form data.
            __ctrl.EnableViewState = false;
            
            #line default
            #line hidden
            // The whole subtree is built and all inherited members are assigned before anything is
            // attached to this control.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlMainDiv();
            // The accessor is taken on the user control passed in. FrameworkInitialize passes
            // this, so the tree is built on the current instance.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            
            #line 1 "..\ChainedOptionsCtrl.ascx"
            // MainDiv becomes the first child of the user control.
            @__parser.AddParsedSubObject(@__ctrl1);
            
            #line default
            #line hidden
            
            #line 1 "..\ChainedOptionsCtrl.ascx"
            // A trailing newline literal is the second and last child of the user control.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n"));
            
            #line default
            #line hidden
        }
        
        /// <summary>
        /// FrameworkInitialize() method.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            // The base initialization runs before the tree is built. FrameworkInitialize runs
            // before the control's Init stage, so base-class Init and Load handlers find every
            // inherited member already set.
            base.FrameworkInitialize();
            // Builds the tree on this instance. Calling it a second time would add a second
            // MainDiv with duplicate child IDs.
            this.__BuildControlTree(this);
        }
        
        /// <summary>
        /// Static, so one flag is shared by every instance of this class in the application domain.
        /// It starts false and is set once by the constructor, which is its only reader.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        /// chainedoptionsctrl_ascx constructor.
        /// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public chainedoptionsctrl_ascx() {

            #line 1 "..\ChainedOptionsCtrl.ascx"
            // Sets the control's app-relative path to "~/ChainedOptionsCtrl.ascx". Relative URLs
            // resolved by this control are based on that path's directory.
            this.AppRelativeVirtualPath = "~/ChainedOptionsCtrl.ascx";
            
            #line default
            #line hidden
            // Only the first construction sees false and sets the flag. If two threads both see
            // false at once, both write true, with the same result.
            if ((global::ASP.chainedoptionsctrl_ascx.@__initialized == false)) {
                global::ASP.chainedoptionsctrl_ascx.@__initialized = true;
            }
        }
    }
}
