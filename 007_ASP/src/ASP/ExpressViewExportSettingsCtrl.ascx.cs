/*
 * Builds the export-settings panel as a tree of server controls. It has three fieldsets for page
 * options, general options and other options, made of static HTML literals interleaved with select
 * lists, label elements and custom checkbox user controls. FrameworkInitialize calls
 * __BuildControlTree, which calls each small builder in rendered order and appends the result to
 * this control. Builders that create a named control also store it in a field inherited from the
 * base class, so the selects, checkboxes and containers can be reached through those fields once
 * the tree exists. Opening and closing tags of fieldsets and plain divs sit in separate literals,
 * so the order of additions is what keeps the rendered markup balanced.
 */
namespace ASP {
    using System;
    using System.Web.Security;
    using System.Web;
    using System.Web.Profile;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using WebReports.UI.Controls;
    
    
    /// <summary>
    /// Every field this class assigns but does not declare, such as PageSizeSelect or
    /// ExcelOutputCheckbox, must be declared on the
    /// WebReports.UI.Controls.ExpressViewExportSettingsCtrl base type.
    /// </summary>
    public class expressviewexportsettingsctrl_ascx : WebReports.UI.Controls.ExpressViewExportSettingsCtrl {
        
        /// <summary>
        /// Static, so it is shared by every instance in the application domain and turns true at
        /// the first construction only.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public expressviewexportsettingsctrl_ascx() {
            // Gives the control its application-relative path first, so later steps that resolve
            // relative paths against this control can use it.
            this.AppRelativeVirtualPath = "~/ExpressViewExportSettingsCtrl.ascx";
            // The check and the set are not locked, but since only true is ever written, two first
            // constructions racing just write the same value twice.
            if ((global::ASP.expressviewexportsettingsctrl_ascx.__initialized == false)) {
                global::ASP.expressviewexportsettingsctrl_ascx.__initialized = true;
            }
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                // Explicit cast: it throws InvalidCastException if the request's profile is some
                // other ProfileBase type.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::ASP.global_asax ApplicationInstance {
            get {
                // Exposes the running HttpApplication typed as global_asax; like Profile, a
                // mismatched type throws instead of yielding null.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control2() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // An HtmlGenericControl renders whatever tag name it is given, here a legend heading
            // the page options fieldset.
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            // The attribute is written into the rendered tag unchanged, so the key reaches the
            // browser next to the literal text that follows.
            @__ctrl.Attributes["data-languageid"] = "ExpressViewExportSettingsPageOptions";
            // Adding through IParserAccessor mirrors how parsed markup is added, which for this
            // control appends the child to its Controls.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Page Options"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control3() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Label for the page size select; it has no for attribute, so it is tied to the select
            // only by sitting in the same row.
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            @__ctrl.Attributes["data-languageid"] = "ExpressViewExportSettingsPageSize";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Size"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlPageSizeSelect() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            // The select is stored in the inherited field before it is returned, so the field is
            // set even though the caller only adds the returned object.
            this.PageSizeSelect = @__ctrl;
            // The select is created empty, with an ID and no options. Whatever fills it must do so
            // later through the field. Its rendered id comes from ClientID and may carry a prefix
            // from enclosing naming containers, depending on ClientIDMode.
            @__ctrl.ID = "PageSizeSelect";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control4() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            @__ctrl.Attributes["data-languageid"] = "ExpressViewExportSettingsPageOrientation";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Page Orientation"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlPageOrientationSelect() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            // Same pattern as the page size select: stored in the inherited field and left without
            // options.
            this.PageOrientationSelect = @__ctrl;
            @__ctrl.ID = "PageOrientationSelect";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.customcheckboxctrl_ascx __BuildControlFitToPageWidthCheckbox() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();
            this.FitToPageWidthCheckbox = @__ctrl;
            // Lets the checkbox user control initialize itself against this page, as a user
            // control created in code needs, before its ID and language key are set and it joins
            // the tree.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FitToPageWidthCheckbox";
            // Instead of a separate label element, the checkbox gets its language key through its
            // own LabelLanguageId property.
            @__ctrl.LabelLanguageId = "ExpressViewExportSettingsPageFitToPageWidth";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control5() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Legend that opens the general options fieldset.
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            @__ctrl.Attributes["data-languageid"] = "ExpressViewExportSettingsGeneralOptions";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("General Options"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control6() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            @__ctrl.Attributes["data-languageid"] = "ExpressViewExportSettingsDefaultExportType";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Default Export Type"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlExportTypeSelect() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            // Select for the default export type. It is not added directly to the tree but nested
            // inside DefaultExportTypeContainer by the next builder.
            this.ExportTypeSelect = @__ctrl;
            @__ctrl.ID = "ExportTypeSelect";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDefaultExportTypeContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // The other settings rows are plain divs written as literal text and cannot be reached
            // from code. This row is a server control stored in an inherited field, so its label
            // and select can be handled as one element.
            this.DefaultExportTypeContainer = @__ctrl;
            @__ctrl.ID = "DefaultExportTypeContainer";
            @__ctrl.Attributes["class"] = "wrExpressViewExportSettingsItem";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // These whitespace literals only reproduce the indentation of the surrounding markup;
            // dropping them changes whitespace, not structure.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            // The label builder is called here rather than from __BuildControlTree, so the label
            // becomes a child of this row, ahead of the select.
            __ctrl1 = this.__BuildControl__control6();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect __ctrl2;
            __ctrl2 = this.__BuildControlExportTypeSelect();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control7() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // A div rather than a label heads the list of format checkboxes, since it labels a
            // group and not a single input.
            @__ctrl.Attributes["data-languageid"] = "ExpressViewExportSettingsAllowedExportTypes";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Export Types Allowed:"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.customcheckboxctrl_ascx __BuildControlExcelOutputCheckbox() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();
            // The four format checkboxes share one pattern: stored in an inherited field,
            // initialized against the page, then given an ID and a language key.
            this.ExcelOutputCheckbox = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ExcelOutputCheckbox";
            @__ctrl.LabelLanguageId = "ExcelOutputLbl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.customcheckboxctrl_ascx __BuildControlPdfOutputCheckbox() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();
            this.PdfOutputCheckbox = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "PdfOutputCheckbox";
            @__ctrl.LabelLanguageId = "PdfOutputLbl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.customcheckboxctrl_ascx __BuildControlRtfOutputCheckbox() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();
            this.RtfOutputCheckbox = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "RtfOutputCheckbox";
            @__ctrl.LabelLanguageId = "RtfOutputLbl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.customcheckboxctrl_ascx __BuildControlCsvOutputCheckbox() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();
            this.CsvOutputCheckbox = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "CsvOutputCheckbox";
            @__ctrl.LabelLanguageId = "CsvOutputLbl";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAllowedExportTypesContainer() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Also exposed through an inherited field, so the heading and all four format
            // checkboxes can be addressed as one element.
            this.AllowedExportTypesContainer = @__ctrl;
            @__ctrl.ID = "AllowedExportTypesContainer";
            // Carries the shared row class plus one specific to this row.
            @__ctrl.Attributes["class"] = "wrExpressViewExportSettingsItem wrExpressViewExportSettingsAllowedExportTypesItem";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            // The heading div is built inside this method, so it belongs to this container rather
            // than to the fieldset directly.
            __ctrl1 = this.__BuildControl__control7();
            @__parser.AddParsedSubObject(__ctrl1);
            // Opens a plain inner div as literal text. Its closing tag comes only in the last
            // literal, so all four checkboxes must stay between these two additions.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div>\r\n\t\t\t"));
            global::ASP.customcheckboxctrl_ascx __ctrl2;
            // Checkboxes are added in the order Excel, PDF, RTF, CSV, which is also the order they
            // render.
            __ctrl2 = this.__BuildControlExcelOutputCheckbox();
            @__parser.AddParsedSubObject(__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::ASP.customcheckboxctrl_ascx __ctrl3;
            __ctrl3 = this.__BuildControlPdfOutputCheckbox();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::ASP.customcheckboxctrl_ascx __ctrl4;
            __ctrl4 = this.__BuildControlRtfOutputCheckbox();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::ASP.customcheckboxctrl_ascx __ctrl5;
            __ctrl5 = this.__BuildControlCsvOutputCheckbox();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control8() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            // Legend that opens the other options fieldset.
            @__ctrl.Attributes["data-languageid"] = "ExpressViewExportSettingsOtherOptions";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Other Options"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control9() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            @__ctrl.Attributes["data-languageid"] = "ExpressViewExportSettingsIncludeSetupInfo";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Include Setup Info"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlIncludeSetupInfoSelect() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            // Select for the setup-info choice, created without options like the other selects.
            this.IncludeSetupInfoSelect = @__ctrl;
            @__ctrl.ID = "IncludeSetupInfoSelect";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.customcheckboxctrl_ascx __BuildControlUseGroupColorsCheckbox() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();
            // Stored in its inherited field like the other checkboxes and placed in its own row by
            // __BuildControlTree.
            this.UseGroupColorsCheckbox = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "UseGroupColorsCheckbox";
            @__ctrl.LabelLanguageId = "ExpressViewExportSettingsUseGroupColors";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control10() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            @__ctrl.Attributes["data-languageid"] = "ExpressViewExportSettingsNoDataQualifiedMode";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The escaped quotes render as plain apostrophes around No Data Qualified.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\'No Data Qualified\' Mode"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlNoDataRenderTypeSelect() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            // Select for the no-data render choice; it pairs with the label built just before it
            // in the same row.
            this.NoDataRenderTypeSelect = @__ctrl;
            @__ctrl.ID = "NoDataRenderTypeSelect";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.customcheckboxctrl_ascx __BuildControlFlattenGroupsInExcelCheckbox() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();
            // Stored in its inherited field; the checkbox shows only its own label, keyed through
            // LabelLanguageId.
            this.FlattenGroupsInExcelCheckbox = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "FlattenGroupsInExcelCheckbox";
            @__ctrl.LabelLanguageId = "ExpressViewExportSettingsFlattenGroupsInExcelAndCsv";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.customcheckboxctrl_ascx __BuildControlStyleCellsInExcelCheckbox() {
            global::ASP.customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.customcheckboxctrl_ascx();
            // Last control built; __BuildControlTree adds it as the final row of the other options
            // fieldset.
            this.StyleCellsInExcelCheckbox = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "StyleCellsInExcelCheckbox";
            @__ctrl.LabelLanguageId = "ExpressViewExportSettingsKeepCellStylingInExcel";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.expressviewexportsettingsctrl_ascx __ctrl) {
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // Opens the first fieldset; it closes in the literal after the fit-to-page-width
            // checkbox.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<fieldset class=\"wrExpressViewSettingsMenuFieldset\">\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
            __ctrl1 = this.__BuildControl__control2();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrExpressViewExportSettingsItem\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2;
            __ctrl2 = this.__BuildControl__control3();
            @__parser.AddParsedSubObject(__ctrl2);
            // A single space literal separates the label from its select, as in the other label
            // and select rows of this fieldset.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(" "));
            System.Web.UI.HtmlControls.HtmlSelect __ctrl3;
            __ctrl3 = this.__BuildControlPageSizeSelect();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t<div class=\"wrExpressViewExportSettingsItem\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4;
            __ctrl4 = this.__BuildControl__control4();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl(" "));
            System.Web.UI.HtmlControls.HtmlSelect __ctrl5;
            __ctrl5 = this.__BuildControlPageOrientationSelect();
            @__parser.AddParsedSubObject(__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t<div class=\"wrExpressViewExportSettingsItem\">\r\n\t\t"));
            global::ASP.customcheckboxctrl_ascx __ctrl6;
            __ctrl6 = this.__BuildControlFitToPageWidthCheckbox();
            @__parser.AddParsedSubObject(__ctrl6);
            // One literal closes the page options fieldset and opens the general options fieldset.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n</fieldset>\r\n<fieldset class=\"wrExpressViewSettingsMenuFieldset\">\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7;
            __ctrl7 = this.__BuildControl__control5();
            @__parser.AddParsedSubObject(__ctrl7);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl8;
            // The default export type row and the allowed types row are built whole by their own
            // builders, so each is a single addition here.
            __ctrl8 = this.__BuildControlDefaultExportTypeContainer();
            @__parser.AddParsedSubObject(__ctrl8);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl9;
            __ctrl9 = this.__BuildControlAllowedExportTypesContainer();
            @__parser.AddParsedSubObject(__ctrl9);
            // The report tree shortcut choice, which the code-behind fills (it is newer than this compiled tree).
            this.ReportTreeShortcutSelect = new System.Web.UI.HtmlControls.HtmlSelect { ID = "ReportTreeShortcutSelect" };
            // Built inline rather than through a builder method, with the same outcome as the
            // builders: the select and container are stored in inherited fields, given IDs and
            // then appended.
            this.ReportTreeShortcutContainer = new System.Web.UI.HtmlControls.HtmlGenericControl("div") { ID = "ReportTreeShortcutContainer" };
            this.ReportTreeShortcutContainer.Attributes["class"] = "wrExpressViewExportSettingsItem";
            // The span carries only a data-languageid key and no text, unlike the other labels
            // here, which also hold literal text.
            this.ReportTreeShortcutContainer.Controls.Add(new System.Web.UI.LiteralControl("<span data-languageid=\"ReportTreeShortcutLbl\"></span> "));
            // Added after the span, so the select renders after its label inside the container.
            this.ReportTreeShortcutContainer.Controls.Add(this.ReportTreeShortcutSelect);
            // Appended after the allowed export types row and before the closing literal, so this
            // row renders as the last item of the general options fieldset.
            @__parser.AddParsedSubObject(this.ReportTreeShortcutContainer);
            // Closes general options and opens the other options fieldset.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</fieldset>\r\n<fieldset class=\"wrExpressViewSettingsMenuFieldset\">\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl10;
            __ctrl10 = this.__BuildControl__control8();
            @__parser.AddParsedSubObject(__ctrl10);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrExpressViewExportSettingsItem\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl11;
            __ctrl11 = this.__BuildControl__control9();
            @__parser.AddParsedSubObject(__ctrl11);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect __ctrl12;
            __ctrl12 = this.__BuildControlIncludeSetupInfoSelect();
            @__parser.AddParsedSubObject(__ctrl12);
            // The blank line in this literal only affects rendered whitespace.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\r\n\t<div class=\"wrExpressViewExportSettingsItem\">\r\n\t\t"));
            global::ASP.customcheckboxctrl_ascx __ctrl13;
            __ctrl13 = this.__BuildControlUseGroupColorsCheckbox();
            @__parser.AddParsedSubObject(__ctrl13);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t<div class=\"wrExpressViewExportSettingsItem\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl14;
            __ctrl14 = this.__BuildControl__control10();
            @__parser.AddParsedSubObject(__ctrl14);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect __ctrl15;
            __ctrl15 = this.__BuildControlNoDataRenderTypeSelect();
            @__parser.AddParsedSubObject(__ctrl15);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t<div class=\"wrExpressViewExportSettingsItem\">\r\n\t\t"));
            global::ASP.customcheckboxctrl_ascx __ctrl16;
            __ctrl16 = this.__BuildControlFlattenGroupsInExcelCheckbox();
            @__parser.AddParsedSubObject(__ctrl16);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t<div class=\"wrExpressViewExportSettingsItem\">\r\n\t\t"));
            global::ASP.customcheckboxctrl_ascx __ctrl17;
            __ctrl17 = this.__BuildControlStyleCellsInExcelCheckbox();
            @__parser.AddParsedSubObject(__ctrl17);
            // Closes the last fieldset; after this call the tree is complete.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n</fieldset>"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // The base initialization runs first and the tree is built after it. Because this
            // happens while the control is being initialized, the inherited fields are set before
            // lifecycle events such as Init run.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
