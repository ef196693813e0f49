/*
 * Builds the report options dialog's control tree in code: one div holding three fieldsets, for
 * general, Excel and page options, filled with labels, select lists and checkboxes.
 * FrameworkInitialize calls __BuildControlTree. That method turns view state off and attaches the
 * div built by __BuildControlMainDiv. __BuildControlMainDiv calls one builder per control in
 * rendering order, with fixed markup and whitespace literals between them, and calls
 * __BuildControlsOfThisVersion to append eight more controls inside the Excel fieldset. Each
 * builder stores its control in a field inherited from ReportOptionsGeneralDialog before returning
 * it, so the field and the rendered element are the same object.
 */
#pragma warning disable 1591

namespace ASP {
    
    
    /// <summary>
    ///reportoptionsgeneraldialog_ascx 的控件包装器类
    ///</summary>
    public class reportoptionsgeneraldialog_ascx : global::WebReports.UI.Controls.ReportOptionsGeneralDialog {
        
        /// <summary>
        /// Shared by every instance and touched only by the constructor. Once the first instance
        /// sets it, it stays true for the life of the application domain.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        ///reportoptionsgeneraldialog_ascx 控件构造函数
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public reportoptionsgeneraldialog_ascx() {
            // ASP.NET treats this path as the control's own location, for example when resolving
            // relative and ~ URLs against it.
            this.AppRelativeVirtualPath = "~/ReportOptionsGeneralDialog.ascx";
            // Only the first instance finds the flag false. The branch does nothing but set it, so
            // the result is the same whichever instance reaches it first.
            if ((reportoptionsgeneraldialog_ascx.@__initialized == false)) {
                reportoptionsgeneraldialog_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        ///重写以设置 Profile 对象的强类型引用。
        ///</summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                // A null Context.Profile yields null here. A profile of another type throws
                // InvalidCastException when the property is read.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        ///ApplicationInstance 的强模型声明。
        ///</summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                // Reading this throws InvalidCastException unless the running HttpApplication is
                // an ASP.global_asax instance.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        ///__BuildControlGeneralOptionsLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlGeneralOptionsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // A legend element becomes the caption of the fieldset around it. Here that is
            // GeneralFieldSet, which the literal markup in __BuildControlMainDiv opens just before
            // this control is added.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            // The field and the returned control are one object. Anything later set through
            // GeneralOptionsLbl changes what this legend renders.
            this.GeneralOptionsLbl = @__ctrl;
            // With an ID set, the element renders an id attribute derived from it, which
            // stylesheets and client script can target.
            @__ctrl.ID = "GeneralOptionsLbl";
            // The class value is written out exactly as given, and wrLegend1 only has an effect if
            // a stylesheet defines it.
            @__ctrl.Attributes.Add("class", "wrLegend1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The caption is a fixed English literal, added as the legend's only child control.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("General Options"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlDefaultExportType 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDefaultExportType() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // This label is placed just before ExportTypeDD but has no for attribute. Clicking its
            // text does not move focus to the list.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.DefaultExportType = @__ctrl;
            @__ctrl.ID = "DefaultExportType";
            @__ctrl.Attributes.Add("class", "wrLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Label captions in this dialog are plain literals. Changing the wording means
            // changing these strings.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Default Export Type"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlExportTypeDD 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlExportTypeDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            // No options are added here. With view state off for the whole dialog, options added
            // in code are not carried from one request to the next.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ExportTypeDD = @__ctrl;
            // An HtmlSelect posts its chosen value under a name derived from this ID. Renaming it
            // changes which form field carries the selection.
            @__ctrl.ID = "ExportTypeDD";
            // The same two space-separated classes go on all seven lists built by the
            // __BuildControl methods, so a style change to either class affects every one of them.
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlIncludeSetupInfoLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlIncludeSetupInfoLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.IncludeSetupInfoLbl = @__ctrl;
            @__ctrl.ID = "IncludeSetupInfoLbl";
            // wrOptionsLeftMargin appears on three controls: this label, ShowExecuteFormCB and
            // PageOrientationLbl. Each follows another control on the same row with no line-break
            // div in between.
            @__ctrl.Attributes.Add("class", "wrLabel1 wrOptionsLeftMargin");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Include Setup Info"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlIncludeSetupInfoDD 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlIncludeSetupInfoDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            // Starts empty like ExportTypeDD. It sits on the same row, after IncludeSetupInfoLbl.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.IncludeSetupInfoDD = @__ctrl;
            @__ctrl.ID = "IncludeSetupInfoDD";
            // The class pair matches the other lists, so all selects render alike.
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlAllowExecutionInViewerLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAllowExecutionInViewerLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.AllowExecutionInViewerLbl = @__ctrl;
            // The field is set before the ID and attributes, as in every builder, so the field is
            // never left pointing at a half-configured control from another call.
            @__ctrl.ID = "AllowExecutionInViewerLbl";
            @__ctrl.Attributes.Add("class", "wrLabel1");
            // Only this label carries a data-languageid attribute. Its value,
            // OptionsAllowOutputInViewer, is written unchanged and is not derived from the label's
            // ID.
            @__ctrl.Attributes.Add("data-languageid", "OptionsAllowOutputInViewer");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Allow Execution in Viewer"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlAllowExecutionInViewer 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlAllowExecutionInViewer() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.AllowExecutionInViewer = @__ctrl;
            // This select's ID has no DD suffix, unlike the other lists. The field and the ID must
            // be referred to exactly as written.
            @__ctrl.ID = "AllowExecutionInViewer";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlAllowedExportTypesLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAllowedExportTypesLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.AllowedExportTypesLbl = @__ctrl;
            @__ctrl.ID = "AllowedExportTypesLbl";
            @__ctrl.Attributes.Add("class", "wrLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The colon is part of the literal. This caption heads the four checkbox and label
            // pairs that follow it on the same row.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Allowed Export Types:"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlAllowedExportType_ExcelCB 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlAllowedExportType_ExcelCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            // Four checkboxes, for Excel, PDF, RTF and CSV, are built the same way. Each is
            // followed in the output by its own label, this one by ExcelOutputLbl.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.AllowedExportType_ExcelCB = @__ctrl;
            @__ctrl.Attributes.Add("type", "checkbox");
            // The checked state posts back under a name derived from this ID. An unchecked box
            // sends no field at all, and HtmlInputCheckBox reads that as false.
            @__ctrl.ID = "AllowedExportType_ExcelCB";
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlExcelOutputLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExcelOutputLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ExcelOutputLbl = @__ctrl;
            // The attribute and the ID are independent, so the order of these two assignments does
            // not change the rendered label.
            @__ctrl.Attributes.Add("class", "wrLabel1");
            @__ctrl.ID = "ExcelOutputLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The label has no for attribute and does not wrap the checkbox, so clicking the word
            // Excel does not toggle AllowedExportType_ExcelCB.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Excel"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlAllowedExportType_PdfCB 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlAllowedExportType_PdfCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // Same shape as the Excel checkbox. Only the field, the ID and the label placed after
            // it differ.
            this.AllowedExportType_PdfCB = @__ctrl;
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.ID = "AllowedExportType_PdfCB";
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlPdfOutputLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlPdfOutputLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.PdfOutputLbl = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrLabel1");
            @__ctrl.ID = "PdfOutputLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Short format names such as PDF are the whole text of these labels. No language
            // attribute is set on them.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("PDF"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlAllowedExportType_RtfCB 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlAllowedExportType_RtfCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // RTF checkbox, third of the four. Its label RtfOutputLbl follows it directly in
            // MainDiv.
            this.AllowedExportType_RtfCB = @__ctrl;
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.ID = "AllowedExportType_RtfCB";
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlRtfOutputLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlRtfOutputLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.RtfOutputLbl = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrLabel1");
            @__ctrl.ID = "RtfOutputLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("RTF"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlAllowedExportType_CsvCB 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlAllowedExportType_CsvCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // CSV checkbox, last of the four. A line-break div comes after its label, closing the
            // row.
            this.AllowedExportType_CsvCB = @__ctrl;
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.ID = "AllowedExportType_CsvCB";
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlCsvOutputLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCsvOutputLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.CsvOutputLbl = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrLabel1");
            @__ctrl.ID = "CsvOutputLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Last caption on the allowed types row. The literal that follows it starts a new row.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("CSV"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlFilterExecutionWindowLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlFilterExecutionWindowLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            // Starts the filter row: this label, FilterExecutionWindowDD, then a checkbox and
            // label pair on the same line.
            this.FilterExecutionWindowLbl = @__ctrl;
            @__ctrl.ID = "FilterExecutionWindowLbl";
            @__ctrl.Attributes.Add("class", "wrLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Filter Execution Window"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlFilterExecutionWindowDD 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlFilterExecutionWindowDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            // Empty at creation, like every list in the dialog. Its choices come from code that
            // runs after this tree exists.
            this.FilterExecutionWindowDD = @__ctrl;
            @__ctrl.ID = "FilterExecutionWindowDD";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlShowExecuteFormCB 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlShowExecuteFormCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // Stored as ShowExecuteFormCB, yet the label placed right after it in MainDiv is
            // AlwaysShowFiltersLbl. The two render side by side.
            this.ShowExecuteFormCB = @__ctrl;
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.ID = "ShowExecuteFormCB";
            // Gets the left-margin class because it follows FilterExecutionWindowDD on the same
            // row.
            @__ctrl.Attributes.Add("class", "wrCheckbox wrOptionsLeftMargin");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlAlwaysShowFiltersLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAlwaysShowFiltersLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.AlwaysShowFiltersLbl = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrLabel1");
            @__ctrl.ID = "AlwaysShowFiltersLbl";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Always Show Filters on Execution"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlNoDataRenderTypeLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlNoDataRenderTypeLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            // Heads the last row of the general fieldset, followed by NoDataRenderTypeDD.
            this.NoDataRenderTypeLbl = @__ctrl;
            @__ctrl.ID = "NoDataRenderTypeLbl";
            @__ctrl.Attributes.Add("class", "wrLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("No Data Render Type"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlNoDataRenderTypeDD 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlNoDataRenderTypeDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            // Last control inside GeneralFieldSet. The literal after it closes that fieldset.
            this.NoDataRenderTypeDD = @__ctrl;
            @__ctrl.ID = "NoDataRenderTypeDD";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlExcelOptionsLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExcelOptionsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Second legend in the dialog, the caption of ExcelFieldSet.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ExcelOptionsLbl = @__ctrl;
            @__ctrl.ID = "ExcelOptionsLbl";
            @__ctrl.Attributes.Add("class", "wrLegend1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Excel Options"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlSuppressFormattingCB 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlSuppressFormattingCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // Here the ID is set before the type attribute, unlike the format checkboxes. The
            // output is the same either way.
            this.SuppressFormattingCB = @__ctrl;
            @__ctrl.ID = "SuppressFormattingCB";
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlSuppressFormattingLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSuppressFormattingLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            // The text after SuppressFormattingCB. The extra controls from
            // __BuildControlsOfThisVersion come right after this label.
            this.SuppressFormattingLbl = @__ctrl;
            @__ctrl.ID = "SuppressFormattingLbl";
            @__ctrl.Attributes.Add("class", "wrLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Suppress Formatting"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlPageOptionsLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlPageOptionsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Third legend, the caption of PageFieldSet.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.PageOptionsLbl = @__ctrl;
            @__ctrl.ID = "PageOptionsLbl";
            @__ctrl.Attributes.Add("class", "wrLegend1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Page Options"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlPageSizeLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlPageSizeLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.PageSizeLbl = @__ctrl;
            @__ctrl.ID = "PageSizeLbl";
            @__ctrl.Attributes.Add("class", "wrLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Page Size"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlPageSizeDD 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlPageSizeDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            // First list in the page fieldset. PageOrientationLbl and its list follow on the same
            // row.
            this.PageSizeDD = @__ctrl;
            @__ctrl.ID = "PageSizeDD";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlPageOrientationLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlPageOrientationLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.PageOrientationLbl = @__ctrl;
            @__ctrl.ID = "PageOrientationLbl";
            // Left-margin class again, since this label follows PageSizeDD without a row break.
            @__ctrl.Attributes.Add("class", "wrLabel1 wrOptionsLeftMargin");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Page Orientation"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlPageOrientationDD 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlSelect __BuildControlPageOrientationDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.PageOrientationDD = @__ctrl;
            @__ctrl.ID = "PageOrientationDD";
            @__ctrl.Attributes.Add("class", "wrSelect1 wrInputText");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlFitToPageWidthCB 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlFitToPageWidthCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // Checkbox first, then its label, in the same order as the format checkboxes and
            // SuppressFormattingCB.
            this.FitToPageWidthCB = @__ctrl;
            @__ctrl.ID = "FitToPageWidthCB";
            @__ctrl.Attributes.Add("type", "checkbox");
            @__ctrl.Attributes.Add("class", "wrCheckbox");
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlFitToPageWidthLbl 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlFitToPageWidthLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            // Last control in the dialog. Only closing markup follows it.
            this.FitToPageWidthLbl = @__ctrl;
            @__ctrl.ID = "FitToPageWidthLbl";
            @__ctrl.Attributes.Add("class", "wrLabel1");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Fit to Page Width"));
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlMainDiv 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // The single root of the dialog's markup. Every other control built in this class ends
            // up inside it.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.MainDiv = @__ctrl;
            @__ctrl.ID = "MainDiv";
            @__ctrl.Attributes.Add("class", "wrDialogMainDiv");
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The fieldset is raw markup inside a literal, not a server control. Server code
            // cannot find or change GeneralFieldSet; only the rendered HTML carries its id.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
	<fieldset id=""GeneralFieldSet"">
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            // Each builder fills its field and returns the control. The order of these calls is
            // the order of the rendered output, so moving a call moves the element.
            @__ctrl1 = this.__BuildControlGeneralOptionsLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            // Whitespace between inline elements renders as a space in the browser. Dropping these
            // literals would run neighbouring labels and inputs together.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlDefaultExportType();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl3;
            @__ctrl3 = this.__BuildControlExportTypeDD();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControlIncludeSetupInfoLbl();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl5;
            @__ctrl5 = this.__BuildControlIncludeSetupInfoDD();
            @__parser.AddParsedSubObject(@__ctrl5);
            // The wrLineBreak1 div ends the first row. The export type and setup info pairs sit
            // above it, and the viewer execution pair below.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		<div class=""wrLineBreak1""></div>
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
            @__ctrl6 = this.__BuildControlAllowExecutionInViewerLbl();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl7;
            @__ctrl7 = this.__BuildControlAllowExecutionInViewer();
            @__parser.AddParsedSubObject(@__ctrl7);
            // Another row break. The allowed export types caption and its four checkboxes form the
            // next row.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		<div class=""wrLineBreak1""></div>
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8;
            @__ctrl8 = this.__BuildControlAllowedExportTypesLbl();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl9;
            // Checkbox then label, repeated for Excel, PDF, RTF and CSV. Keep each pair adjacent
            // when reordering.
            @__ctrl9 = this.__BuildControlAllowedExportType_ExcelCB();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl10;
            @__ctrl10 = this.__BuildControlExcelOutputLbl();
            @__parser.AddParsedSubObject(@__ctrl10);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl11;
            @__ctrl11 = this.__BuildControlAllowedExportType_PdfCB();
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl12;
            @__ctrl12 = this.__BuildControlPdfOutputLbl();
            @__parser.AddParsedSubObject(@__ctrl12);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl13;
            @__ctrl13 = this.__BuildControlAllowedExportType_RtfCB();
            @__parser.AddParsedSubObject(@__ctrl13);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl14;
            @__ctrl14 = this.__BuildControlRtfOutputLbl();
            @__parser.AddParsedSubObject(@__ctrl14);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl15;
            @__ctrl15 = this.__BuildControlAllowedExportType_CsvCB();
            @__parser.AddParsedSubObject(@__ctrl15);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl16;
            @__ctrl16 = this.__BuildControlCsvOutputLbl();
            @__parser.AddParsedSubObject(@__ctrl16);
            // This literal mixes spaces and tabs for indentation. Only whitespace differs, and the
            // browser renders it the same.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
        <div class=""wrLineBreak1""></div>
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl17;
            @__ctrl17 = this.__BuildControlFilterExecutionWindowLbl();
            @__parser.AddParsedSubObject(@__ctrl17);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl18;
            @__ctrl18 = this.__BuildControlFilterExecutionWindowDD();
            @__parser.AddParsedSubObject(@__ctrl18);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            // Checkbox and label pair on the filter row, after the filter window list.
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl19;
            @__ctrl19 = this.__BuildControlShowExecuteFormCB();
            @__parser.AddParsedSubObject(@__ctrl19);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl20;
            @__ctrl20 = this.__BuildControlAlwaysShowFiltersLbl();
            @__parser.AddParsedSubObject(@__ctrl20);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
        <div class=""wrLineBreak1""></div>
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl21;
            @__ctrl21 = this.__BuildControlNoDataRenderTypeLbl();
            @__parser.AddParsedSubObject(@__ctrl21);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl22;
            @__ctrl22 = this.__BuildControlNoDataRenderTypeDD();
            @__parser.AddParsedSubObject(@__ctrl22);
            // One literal closes GeneralFieldSet, adds a row break and opens ExcelFieldSet, so
            // everything added next belongs to the Excel options.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
	</fieldset>
        <div class=""wrLineBreak1""></div>
	<fieldset id=""ExcelFieldSet"">
        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl23;
            @__ctrl23 = this.__BuildControlExcelOptionsLbl();
            @__parser.AddParsedSubObject(@__ctrl23);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
        "));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl24;
            @__ctrl24 = this.__BuildControlSuppressFormattingCB();
            @__parser.AddParsedSubObject(@__ctrl24);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl25;
            @__ctrl25 = this.__BuildControlSuppressFormattingLbl();
            @__parser.AddParsedSubObject(@__ctrl25);
            // Runs after SuppressFormattingLbl and before the literal that closes ExcelFieldSet.
            // All eight controls it adds, the report tree shortcut pair included, therefore render
            // inside the Excel fieldset, and moving this call moves them all together.
            this.__BuildControlsOfThisVersion(@__parser);
            // Closes the Excel fieldset, adds a row break and opens PageFieldSet, the last of the
            // three.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
	</fieldset>
        <div class=""wrLineBreak1""></div>
	<fieldset id=""PageFieldSet"">
        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl26;
            @__ctrl26 = this.__BuildControlPageOptionsLbl();
            @__parser.AddParsedSubObject(@__ctrl26);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl27;
            @__ctrl27 = this.__BuildControlPageSizeLbl();
            @__parser.AddParsedSubObject(@__ctrl27);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
        "));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl28;
            @__ctrl28 = this.__BuildControlPageSizeDD();
            @__parser.AddParsedSubObject(@__ctrl28);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
		"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl29;
            @__ctrl29 = this.__BuildControlPageOrientationLbl();
            @__parser.AddParsedSubObject(@__ctrl29);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
        "));
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl30;
            @__ctrl30 = this.__BuildControlPageOrientationDD();
            @__parser.AddParsedSubObject(@__ctrl30);
            // wrLineBreak2 differs from the wrLineBreak1 used elsewhere. It puts the fit-to-width
            // pair on its own row below size and orientation.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
        <div class=""wrLineBreak2""></div>
        "));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl31;
            @__ctrl31 = this.__BuildControlFitToPageWidthCB();
            @__parser.AddParsedSubObject(@__ctrl31);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl32;
            @__ctrl32 = this.__BuildControlFitToPageWidthLbl();
            @__parser.AddParsedSubObject(@__ctrl32);
            // Closes PageFieldSet, the last markup inside MainDiv.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
	</fieldset>
"));
            // The div is returned detached. __BuildControlTree is what attaches it to this
            // control.
            return @__ctrl;
        }
        
        /// <summary>
        ///__BuildControlTree 控件的生成的方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(reportoptionsgeneraldialog_ascx @__ctrl) {
            // With view state off, properties and list options set in code on this control and its
            // children are not restored on postback. Posted form values are still read.
            @__ctrl.EnableViewState = false;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            // The whole subtree under MainDiv exists once this call returns, so every field is set
            // before the div is attached.
            @__ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // MainDiv and a trailing newline literal are the control's only two children.
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl(@"
"));
        }
        
        /// <summary>
        ///FrameworkInitialize 方法
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        /// <summary>
        /// Controls the code-behind has that this compiled form (from another version) lacked: the report tree
        /// shortcut choice and the Excel grid line and freeze settings, added to the Excel fieldset.
        /// </summary>
        private void __BuildControlsOfThisVersion(global::System.Web.UI.IParserAccessor @__parser) {
            // These controls get only an ID. No class attribute or text is set here, unlike the
            // controls from the builders above, so both labels start with no content.
            this.ReportTreeShortcutLbl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label") { ID = "ReportTreeShortcutLbl" };
            this.ReportTreeShortcutDD = new global::System.Web.UI.HtmlControls.HtmlSelect { ID = "ReportTreeShortcutDD" };
            this.ExcelShowGridLinesCB = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox { ID = "ExcelShowGridLinesCB" };
            this.ExcelShowGridLinesLbl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label") { ID = "ExcelShowGridLinesLbl" };
            this.ExcelFreezeRowsLbl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label") { ID = "ExcelFreezeRowsLbl" };
            this.ExcelFreezeColumnsLbl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label") { ID = "ExcelFreezeColumnsLbl" };
            // A user control created with new. One instance is stored as ExcelFreezeRowsValue and
            // a second, built the same way, as ExcelFreezeColumnsValue.
            global::ASP.numericeditctrl_ascx rows = new global::ASP.numericeditctrl_ascx();
            this.ExcelFreezeRowsValue = rows;
            // InitializeAsUserControl builds a user control's own content when it is created with
            // new rather than from markup. It receives this control's Page.
            rows.InitializeAsUserControl(this.Page);
            // The ID is assigned after initialization, just before the control is placed in the
            // tree by the loop below.
            rows.ID = "ExcelFreezeRowsValue";
            global::ASP.numericeditctrl_ascx columns = new global::ASP.numericeditctrl_ascx();
            this.ExcelFreezeColumnsValue = columns;
            columns.InitializeAsUserControl(this.Page);
            columns.ID = "ExcelFreezeColumnsValue";
            // The array, not the creation order above, decides output order. Example: grid lines
            // checkbox, its label, rows label, rows editor, columns label, columns editor, then
            // the shortcut label and list.
            foreach (global::System.Web.UI.Control c in new global::System.Web.UI.Control[] { this.ExcelShowGridLinesCB, this.ExcelShowGridLinesLbl, this.ExcelFreezeRowsLbl, rows, this.ExcelFreezeColumnsLbl, columns, this.ReportTreeShortcutLbl, this.ReportTreeShortcutDD }) {
                // Each control is preceded by a newline and eight spaces, matching the indentation
                // of the surrounding literals. Eight controls add eight such literals.
                @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        "));
                @__parser.AddParsedSubObject(c);
            }
        }

        /// <summary>
        /// Building the tree in this hook means it exists while the control is still initializing,
        /// before Init and Load. Every field assigned by the builders is set by the time those
        /// events run.
        /// </summary>
        protected override void FrameworkInitialize() {
            // The base implementation runs first, and only then is the tree built onto this
            // instance.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}

#pragma warning restore 1591
