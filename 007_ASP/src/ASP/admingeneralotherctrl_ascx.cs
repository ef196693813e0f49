/*
 * Builds the server-side control tree of an administration panel titled "Other Settings": a close
 * image, then an HTML table in which every setting row pairs a label span with an input control
 * (drop-down list, numeric editor, wrapped text input, wrapped password input or checkable text
 * input). FrameworkInitialize drives it: it runs the base setup, calls __BuildControlTree, then
 * calls AdminMarkup.Fields. __BuildControlTree calls one builder per control and places literal
 * HTML fragments between the results, so the table tags open and close around them. Every builder
 * stores its new control in an inherited field, and the order of the AddParsedSubObject calls is
 * the rendered order.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using WebReports.UI.Controls;

namespace ASP {
    /// <summary>
    /// Derives from WebReports.UI.Controls.AdminGeneralOtherCtrl and adds only layout. The fields
    /// the builders assign, such as CloseBtn, ExcelExportTarget, MaxTempFileAge and Password, are
    /// not declared in this class, so they are inherited. Their declared types must accept what the
    /// builders create: HtmlImage, HtmlGenericControl, HtmlSelect, numericeditctrl_ascx,
    /// admincheckabletextinputctrl_ascx, adminwrappedinputctrl_ascx and
    /// adminwrappedpasswordctrl_ascx.
    /// </summary>
    public class admingeneralotherctrl_ascx : WebReports.UI.Controls.AdminGeneralOtherCtrl {

        /// <summary>
        /// Static, so one flag is shared by every instance in the application domain rather than
        /// held per control. It starts false, and the constructor sets it to true the first time an
        /// instance is built.
        /// </summary>
        private static bool @__initialized;

        /// <summary>
        /// DebuggerNonUserCode makes the debugger treat this constructor and the builders marked
        /// the same way as non-user code, so stepping passes over them by default.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public admingeneralotherctrl_ascx() {
            // Binds the control to its markup file under the application root. ASP.NET derives the
            // control's template directory from this path, and relative URLs such as the close
            // image's "Images/CloseButtonSmall.png" resolve against that directory.
            this.AppRelativeVirtualPath = "~/AdminGeneralOtherCtrl.ascx";
            // Only the first construction in the application domain takes this branch; later
            // constructions find the flag already true and skip the assignment.
            if ((@__initialized == false)) {
                @__initialized = true;
            }
        }

        /// <summary>
        /// Typed view of the request's profile. The cast throws InvalidCastException if
        /// Context.Profile holds an object that is not a DefaultProfile, and a null Context.Profile
        /// passes through the cast as null.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Typed view of the HttpApplication serving the request, cast to the class built from
        /// Global.asax. If the running application object is of another type, the cast throws
        /// InvalidCastException the moment this property is read.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// Builds the close image that renders first, above the table. The field is assigned
        /// straight after construction, before any property is set, so the base class and the tree
        /// refer to the same instance that is returned and added.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlImage @__BuildControlCloseBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            this.CloseBtn = @__ctrl;
#line 2 "..\..\AdminGeneralOtherCtrl.ascx"
            // Alt and Src come from the attributes of the img tag in AdminGeneralOtherCtrl.ascx.
            // The #line directives around these assignments make diagnostics and the debugger
            // report positions in that markup file rather than in this one.
            @__ctrl.Alt = "";
#line default
#line hidden
#line 2 "..\..\AdminGeneralOtherCtrl.ascx"
            // A relative path, resolved against the control's template directory, which is set
            // from AppRelativeVirtualPath in the constructor, and not against the URL of the page
            // that hosts the control.
            @__ctrl.Src = "Images/CloseButtonSmall.png";
#line default
#line hidden
            // This is the server ID. The id written into the HTML can carry a prefix from
            // enclosing naming containers, so client script must not assume the bare "CloseBtn".
            @__ctrl.ID = "CloseBtn";
#line 2 "..\..\AdminGeneralOtherCtrl.ascx"
            // HtmlImage exposes no CssClass property, so the class is placed in the Attributes
            // collection and rendered unchanged as an HTML attribute on the img element.
            @__ctrl.Attributes.Add("class", "wrAdminItemCloseBtn");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Builds the title span that sits in the header cell. Unlike the label spans of the
        /// setting rows, it is given no data-issettingskey attribute; only an ID and its text are
        /// set.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralOtherSettings() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // The tag name passed here is rendered as given, so this control produces a <span>
            // element with the ID set below and its literal child between the opening and closing
            // tags.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralOtherSettings = @__ctrl;
            @__ctrl.ID = "AdminGeneralOtherSettings";
            // Text inside the markup tag is attached through IParserAccessor, the same path the
            // page parser uses, so it becomes a child control that renders between the span's
            // opening and closing tags.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // LiteralControl writes its text unchanged with no HTML encoding, so any markup
            // characters placed in this string would reach the browser as markup.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Other Settings"));
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the first setting row. The label builders that follow share this shape: a
        /// span with an ID, data-issettingskey set to "1", and a fixed text child.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralExcelExportTarget() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralExcelExportTarget = @__ctrl;
            @__ctrl.ID = "AdminGeneralExcelExportTarget";
#line 7 "..\..\AdminGeneralOtherCtrl.ascx"
            // A custom data attribute written verbatim into the span's HTML. All twenty-two label
            // spans in this panel carry it with the value "1"; the header span does not.
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            // Same text-child pattern as the header span: the literal becomes the span's only
            // child control.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Excel Export Target"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the drop-down for the Excel export target. This builder sets only the ID and the
        /// class; it adds no &lt;option&gt; items, so the list has no choices unless items are
        /// added to the ExcelExportTarget field after construction.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlExcelExportTarget() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.ExcelExportTarget = @__ctrl;
            @__ctrl.ID = "ExcelExportTarget";
#line 16 "..\..\AdminGeneralOtherCtrl.ascx"
            // The class pair "wrSelect1 wrAdminFullWidthDD" is used for every drop-down here and
            // also as CssClass on both numeric editors, so a change to these class names touches
            // all value cells.
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the external-interface row; same pattern as the other label builders,
        /// with the text "External Interface".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralExternalInterface() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralExternalInterface = @__ctrl;
            @__ctrl.ID = "AdminGeneralExternalInterface";
#line 21 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("External Interface"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds a nested user control instead of an HTML element. A user control created with new
        /// has no content yet, so InitializeAsUserControl runs before the ID is set and before
        /// insertion into the tree.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.admincheckabletextinputctrl_ascx @__BuildControlExternalInterface() {
            global::ASP.admincheckabletextinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admincheckabletextinputctrl_ascx();
            this.ExternalInterface = @__ctrl;
            // Attaches the child to the current page and runs its framework initialization, which
            // builds the child's own controls. Skipping this call would add the child to the tree
            // without its markup content.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ExternalInterface";
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the HTML paging row, with the text "Enable HTML Paging".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralHTMLPaging() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralHTMLPaging = @__ctrl;
            @__ctrl.ID = "AdminGeneralHTMLPaging";
#line 33 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Enable HTML Paging"));
            return @__ctrl;
        }

        /// <summary>
        /// Drop-down for HTML paging; like the other HtmlSelect builders it adds no options, and
        /// its items must come through the HtmlPaging field.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlHtmlPaging() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.HtmlPaging = @__ctrl;
            @__ctrl.ID = "HtmlPaging";
#line 42 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the automatic session renewal row, with the text "Renew Session
        /// Automatically".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralRenewSession() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralRenewSession = @__ctrl;
            @__ctrl.ID = "AdminGeneralRenewSession";
#line 47 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Renew Session Automatically"));
            return @__ctrl;
        }

        /// <summary>
        /// Drop-down stored in the RenewSession field, with the shared full-width class and no
        /// options of its own.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlRenewSession() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.RenewSession = @__ctrl;
            @__ctrl.ID = "RenewSession";
#line 56 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the log file row, with the text "Write Log File".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralWriteLog() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralWriteLog = @__ctrl;
            @__ctrl.ID = "AdminGeneralWriteLog";
#line 63 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Write Log File"));
            return @__ctrl;
        }

        /// <summary>
        /// Drop-down stored in the WriteLog field; ID and class are the only things set here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlWriteLog() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.WriteLog = @__ctrl;
            @__ctrl.ID = "WriteLog";
#line 72 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the debugging row, with the text "Enable Debugging".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralEnableDebugging() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralEnableDebugging = @__ctrl;
            @__ctrl.ID = "AdminGeneralEnableDebugging";
#line 77 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Enable Debugging"));
            return @__ctrl;
        }

        /// <summary>
        /// Drop-down stored in the EnableDebugging field, with the shared class pair and no
        /// options.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlEnableDebugging() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.EnableDebugging = @__ctrl;
            @__ctrl.ID = "EnableDebugging";
#line 86 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the execution-time row. Its text reads "Max Report Execution Time" while
        /// its ID and the editor's field use MaxJobExecutionMinutes, so a search for one wording
        /// will not find the other.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralMaxJobExecutionMinutes() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralMaxJobExecutionMinutes = @__ctrl;
            @__ctrl.ID = "AdminGeneralMaxJobExecutionMinutes";
#line 91 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Max Report Execution Time"));
            return @__ctrl;
        }

        /// <summary>
        /// Numeric editor for the execution-time limit. The order is initialize with the page, set
        /// the ID, then apply the markup's property values (Is10Pt, CssClass, MinValue), so those
        /// values are set on a child whose own controls already exist.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.numericeditctrl_ascx @__BuildControlMaxJobExecutionMinutes() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            this.MaxJobExecutionMinutes = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MaxJobExecutionMinutes";
#line 98 "..\..\AdminGeneralOtherCtrl.ascx"
            // Is10Pt and CssClass are properties of numericeditctrl_ascx, set from attributes on
            // its tag in the markup; this panel gives both numeric editors the same two values.
            @__ctrl.Is10Pt = false;
#line default
#line hidden
#line 98 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
#line default
#line hidden
#line 99 "..\..\AdminGeneralOtherCtrl.ascx"
            // Passes 1 as the editor's MinValue. The other numeric editor in this panel,
            // MaxTempFileAge, passes 30, so the two rows have different lower bounds.
            @__ctrl.MinValue = 1;
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the temporary-file age row, with the text "Maximum Age for Temp Files".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralMaxTempFileAge() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralMaxTempFileAge = @__ctrl;
            @__ctrl.ID = "AdminGeneralMaxTempFileAge";
#line 105 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Maximum Age for Temp Files"));
            return @__ctrl;
        }

        /// <summary>
        /// Second numeric editor. It is built exactly like MaxJobExecutionMinutes and differs only
        /// in its ID, the field it fills and its MinValue.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.numericeditctrl_ascx @__BuildControlMaxTempFileAge() {
            global::ASP.numericeditctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.numericeditctrl_ascx();
            this.MaxTempFileAge = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "MaxTempFileAge";
#line 112 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Is10Pt = false;
#line default
#line hidden
#line 112 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.CssClass = "wrSelect1 wrAdminFullWidthDD";
#line default
#line hidden
#line 113 "..\..\AdminGeneralOtherCtrl.ascx"
            // Passes 30 as MinValue for this editor, compared with 1 for the execution-time
            // editor, so a value such as 10 is below this editor's configured minimum but above
            // the other's.
            @__ctrl.MinValue = 30;
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the data mapping row. Its text is "Enable Web Service / Assembly Data
        /// Mapping", one of the longer labels in the panel.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralDataMapping() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralDataMapping = @__ctrl;
            @__ctrl.ID = "AdminGeneralDataMapping";
#line 119 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Enable Web Service / Assembly Data Mapping"));
            return @__ctrl;
        }

        /// <summary>
        /// Drop-down stored in the DataMapping field, with the same full-width class as every other
        /// select and no options.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlDataMapping() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.DataMapping = @__ctrl;
            @__ctrl.ID = "DataMapping";
#line 128 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the one-category limit row, with the text "Limit Report to One Category".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralOneCategoryLimit() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralOneCategoryLimit = @__ctrl;
            @__ctrl.ID = "AdminGeneralOneCategoryLimit";
#line 133 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Limit Report to One Category"));
            return @__ctrl;
        }

        /// <summary>
        /// Drop-down stored in the OneCategoryLimit field; no items are added here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlOneCategoryLimit() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.OneCategoryLimit = @__ctrl;
            @__ctrl.ID = "OneCategoryLimit";
#line 142 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the external-service caching row, with the text "Cache External
        /// Services".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralCacheServices() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralCacheServices = @__ctrl;
            @__ctrl.ID = "AdminGeneralCacheServices";
#line 147 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Cache External Services"));
            return @__ctrl;
        }

        /// <summary>
        /// Drop-down stored in the CacheServices field, with the shared class pair and no items.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlCacheServices() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.CacheServices = @__ctrl;
            @__ctrl.ID = "CacheServices";
#line 156 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the schema access row. Its ID is AdminSchemaAccessType, without the
        /// AdminGeneral prefix the other label IDs carry, so code that looks labels up by that
        /// prefix will not find it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminSchemaAccessType() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminSchemaAccessType = @__ctrl;
            @__ctrl.ID = "AdminSchemaAccessType";
#line 161 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Schema Access Type"));
            return @__ctrl;
        }

        /// <summary>
        /// Drop-down stored in SchemaAccessDD; its ID ends in DD where the other selects are named
        /// after their setting.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlSchemaAccessDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.SchemaAccessDD = @__ctrl;
            @__ctrl.ID = "SchemaAccessDD";
#line 170 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the multiple-sessions row, with the text "Allow Multiple Sessions".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralAllowMultipleSessions() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralAllowMultipleSessions = @__ctrl;
            @__ctrl.ID = "AdminGeneralAllowMultipleSessions";
#line 175 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Allow Multiple Sessions"));
            return @__ctrl;
        }

        /// <summary>
        /// Drop-down stored in the AllowMultipleSessions field; ID and class only.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlAllowMultipleSessions() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.AllowMultipleSessions = @__ctrl;
            @__ctrl.ID = "AllowMultipleSessions";
#line 184 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the MD5 row. Its text names MD5 hashing on a FIPS server; the choice
        /// itself is made in the AllowMD5OnFIPS drop-down built next.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralAllowMD5OnFIPS() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralAllowMD5OnFIPS = @__ctrl;
            @__ctrl.ID = "AdminGeneralAllowMD5OnFIPS";
#line 189 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Allow MD5 Hashing on FIPS server"));
            return @__ctrl;
        }

        /// <summary>
        /// Drop-down stored in AllowMD5OnFIPS, with no options added by this builder.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlAllowMD5OnFIPS() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.AllowMD5OnFIPS = @__ctrl;
            @__ctrl.ID = "AllowMD5OnFIPS";
#line 198 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the LoadImage parameter-prefix row. It uses the same span pattern as the
        /// other labels, with quoted text.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralLoadImageFuncParamPrefix() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralLoadImageFuncParamPrefix = @__ctrl;
            @__ctrl.ID = "AdminGeneralLoadImageFuncParamPrefix";
#line 203 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The \' sequences are C# escapes for plain apostrophes, so the label renders as
            // 'LoadImage' in quotes, followed by the rest of the text.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\'LoadImage\' Cell Function Parameter Prefix"));
            return @__ctrl;
        }

        /// <summary>
        /// Wrapped input user control for the prefix. Unlike the numeric editors, it receives no
        /// property values here; it gets only page initialization and an ID.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx @__BuildControlLoadImageFuncParamPrefix() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.LoadImageFuncParamPrefix = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "LoadImageFuncParamPrefix";
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the inaccessible-folder row, with the text "Ignore Inaccessible Report
        /// Folders".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralIgnoreInaccessibleReportFolders() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralIgnoreInaccessibleReportFolders = @__ctrl;
            @__ctrl.ID = "AdminGeneralIgnoreInaccessibleReportFolders";
#line 210 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Ignore Inaccessible Report Folders"));
            return @__ctrl;
        }

        /// <summary>
        /// Drop-down stored in IgnoreInaccessibleReportFolders, with the shared class and no
        /// options.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlSelect @__BuildControlIgnoreInaccessibleReportFolders() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            this.IgnoreInaccessibleReportFolders = @__ctrl;
            @__ctrl.ID = "IgnoreInaccessibleReportFolders";
#line 219 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("class", "wrSelect1 wrAdminFullWidthDD");
#line default
#line hidden
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the user ID row, with the text "User ID".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralUserId() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralUserId = @__ctrl;
            @__ctrl.ID = "AdminGeneralUserId";
#line 224 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("User ID"));
            return @__ctrl;
        }

        /// <summary>
        /// Wrapped text input stored in the UserId field; it is initialized with the page before
        /// its ID is set, like every nested user control here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx @__BuildControlUserId() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.UserId = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "UserId";
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the password row, with the text "Password".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralPassword() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralPassword = @__ctrl;
            @__ctrl.ID = "AdminGeneralPassword";
#line 230 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Password"));
            return @__ctrl;
        }

        /// <summary>
        /// Wrapped password input stored in the Password field. It has the same type as the
        /// confirmation and debug password inputs; only the ID and the field differ.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedpasswordctrl_ascx @__BuildControlPassword() {
            global::ASP.adminwrappedpasswordctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedpasswordctrl_ascx();
            this.Password = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "Password";
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the confirmation row, with the text "Confirm Password".
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralConfirmPassword() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralConfirmPassword = @__ctrl;
            @__ctrl.ID = "AdminGeneralConfirmPassword";
#line 236 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Confirm Password"));
            return @__ctrl;
        }

        /// <summary>
        /// Second adminwrappedpasswordctrl_ascx, stored in ConfirmPassword. This builder does not
        /// link it to the Password control in any way.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedpasswordctrl_ascx @__BuildControlConfirmPassword() {
            global::ASP.adminwrappedpasswordctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedpasswordctrl_ascx();
            this.ConfirmPassword = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ConfirmPassword";
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the debug password row. Its text is "Debug Password" while the ID and
        /// field say DebugExtractionPassword.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralDebugExtractionPassword() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralDebugExtractionPassword = @__ctrl;
            @__ctrl.ID = "AdminGeneralDebugExtractionPassword";
#line 242 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Debug Password"));
            return @__ctrl;
        }

        /// <summary>
        /// Third password input, stored in DebugExtractionPassword; built the same way as Password
        /// and ConfirmPassword.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedpasswordctrl_ascx @__BuildControlDebugExtractionPassword() {
            global::ASP.adminwrappedpasswordctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedpasswordctrl_ascx();
            this.DebugExtractionPassword = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DebugExtractionPassword";
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the expiration date row. The date is entered through the wrapped text
        /// input built next, not through a date-specific control.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralExpirationDate() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralExpirationDate = @__ctrl;
            @__ctrl.ID = "AdminGeneralExpirationDate";
#line 248 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("eWebReports Expiration Date"));
            return @__ctrl;
        }

        /// <summary>
        /// Plain wrapped text input stored in ExpirationDate; this builder attaches no format or
        /// range to it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx @__BuildControlExpirationDate() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.ExpirationDate = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ExpirationDate";
            return @__ctrl;
        }

        /// <summary>
        /// Label span for the custom code row, the last label in the table.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlAdminGeneralCustomCode() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.AdminGeneralCustomCode = @__ctrl;
            @__ctrl.ID = "AdminGeneralCustomCode";
#line 254 "..\..\AdminGeneralOtherCtrl.ascx"
            @__ctrl.Attributes.Add("data-issettingskey", "1");
#line default
#line hidden
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Custom Code Supplied by Lanvalin"));
            return @__ctrl;
        }

        /// <summary>
        /// Wrapped text input stored in CustomCode, the last control added before the closing table
        /// markup.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx @__BuildControlCustomCode() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            this.CustomCode = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "CustomCode";
            return @__ctrl;
        }

        /// <summary>
        /// Assembles the panel into the control passed in, which FrameworkInitialize passes as
        /// this. Each step builds a child, appends it, then appends the literal HTML that closes
        /// the current cell or row and opens the next. That gives one header row and twenty-two
        /// setting rows, using locals __ctrl1 to __ctrl46. Rendering follows the order of the
        /// appends, so moving or dropping a literal leaves the table tags unbalanced.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void @__BuildControlTree(global::ASP.admingeneralotherctrl_ascx @__ctrl) {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
            @__ctrl1 = this.@__BuildControlCloseBtn();
            // The control is used through IParserAccessor; for a Control this adds each child to
            // its Controls collection, in the order of the calls.
            System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));

            // The close image is appended before any table markup, so it renders outside and above
            // the table.
            @__parser.AddParsedSubObject(@__ctrl1);
#line 3 "..\..\AdminGeneralOtherCtrl.ascx"
            // Opens the table, the header row and a header cell with colspan="2", so the title
            // spans both the label column and the value column.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n<table class=\"wrAdminItemTable\">\r\n\t<tr class=\"wrAdminHeaderRow\">\r\n\t\t<td " +
                        "class=\"wrAdminHeaderCell\" colspan=\"2\">"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.@__BuildControlAdminGeneralOtherSettings();
            @__parser.AddParsedSubObject(@__ctrl2);
#line 6 "..\..\AdminGeneralOtherCtrl.ascx"
            // Row ids such as Tr18 sit inside literal text and are not server controls, so
            // FindControl cannot reach these rows and server code cannot hide or show them.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr id=\"Tr18\" class=\"wrAdminTableRow\">\r\n        <td cl" +
                        "ass=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.@__BuildControlAdminGeneralExcelExportTarget();
            @__parser.AddParsedSubObject(@__ctrl3);
#line 10 "..\..\AdminGeneralOtherCtrl.ascx"
            // This fragment closes the label cell and opens the value cell; the same text recurs
            // between every label and its input.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            // First value control: the Excel export drop-down sits in the second cell of the first
            // setting row.
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl4;
            @__ctrl4 = this.@__BuildControlExcelExportTarget();
            @__parser.AddParsedSubObject(@__ctrl4);
#line 17 "..\..\AdminGeneralOtherCtrl.ascx"
            // Closes row 1 and opens row 2 up to its label cell. Each closing fragment ends just
            // inside a new label cell, ready for the next label span.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td" +
                        " class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.@__BuildControlAdminGeneralExternalInterface();
            @__parser.AddParsedSubObject(@__ctrl5);
#line 20 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            // Row 2's value is the checkable text input, the only control of that type in the
            // panel.
            global::ASP.admincheckabletextinputctrl_ascx @__ctrl6;
            @__ctrl6 = this.@__BuildControlExternalInterface();
            @__parser.AddParsedSubObject(@__ctrl6);
#line 31 "..\..\AdminGeneralOtherCtrl.ascx"
            // Closes row 2 and opens row 3 (id Tr19), the first of six consecutive rows whose
            // value is a drop-down.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n    </tr>\r\n    <tr id=\"Tr19\" class=\"wrAdminTableRow\">\r\n     " +
                        "   <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 3 label: HTML paging.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7;
            @__ctrl7 = this.@__BuildControlAdminGeneralHTMLPaging();
            @__parser.AddParsedSubObject(@__ctrl7);
#line 35 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl8;
            @__ctrl8 = this.@__BuildControlHtmlPaging();
            @__parser.AddParsedSubObject(@__ctrl8);
#line 43 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr20\" class=\"wrAdminTableRow\">\r" +
                        "\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 4 label: session renewal, inside the row with id Tr20.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl9;
            @__ctrl9 = this.@__BuildControlAdminGeneralRenewSession();
            @__parser.AddParsedSubObject(@__ctrl9);
#line 49 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl10;
            @__ctrl10 = this.@__BuildControlRenewSession();
            @__parser.AddParsedSubObject(@__ctrl10);
#line 57 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr21\" class=\"wrAdminTableRow\">\r" +
                        "\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 5 label: write log, inside the row with id Tr21.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11;
            @__ctrl11 = this.@__BuildControlAdminGeneralWriteLog();
            @__parser.AddParsedSubObject(@__ctrl11);
#line 65 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl12;
            @__ctrl12 = this.@__BuildControlWriteLog();
            @__parser.AddParsedSubObject(@__ctrl12);
#line 73 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr22\" class=\"wrAdminTableRow\">\r" +
                        "\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 6 label: debugging, inside the row with id Tr22.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl13;
            @__ctrl13 = this.@__BuildControlAdminGeneralEnableDebugging();
            @__parser.AddParsedSubObject(@__ctrl13);
#line 79 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl14;
            @__ctrl14 = this.@__BuildControlEnableDebugging();
            @__parser.AddParsedSubObject(@__ctrl14);
#line 87 "..\..\AdminGeneralOtherCtrl.ascx"
            // Closes row 6 and opens row 7 with id Tr34; the ids are free text and are not in
            // sequence.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n\t<tr id=\"Tr34\" class=\"wrAdminTableRow\">" +
                        "\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl15;
            @__ctrl15 = this.@__BuildControlAdminGeneralMaxJobExecutionMinutes();
            @__parser.AddParsedSubObject(@__ctrl15);
#line 93 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            // Row 7 value: the numeric editor with MinValue 1.
            global::ASP.numericeditctrl_ascx @__ctrl16;
            @__ctrl16 = this.@__BuildControlMaxJobExecutionMinutes();
            @__parser.AddParsedSubObject(@__ctrl16);
#line 100 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\" >\r\n    " +
                        "    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl17;
            @__ctrl17 = this.@__BuildControlAdminGeneralMaxTempFileAge();
            @__parser.AddParsedSubObject(@__ctrl17);
#line 106 "..\..\AdminGeneralOtherCtrl.ascx"
            // This fragment keeps a trailing space inside the value cell and the next one starts
            // without a line break, so the whitespace around the second numeric editor differs
            // from the other rows.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t    <td class=\"wrAdminTableCell\"> "));
#line default
#line hidden
            // Row 8 value: the numeric editor with MinValue 30.
            global::ASP.numericeditctrl_ascx @__ctrl18;
            @__ctrl18 = this.@__BuildControlMaxTempFileAge();
            @__parser.AddParsedSubObject(@__ctrl18);
#line 114 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr id=\"Tr23\" class=\"wrAdminTableRow\">\r\n   " +
                        "     <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 9 label: data mapping, inside the row with id Tr23.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl19;
            @__ctrl19 = this.@__BuildControlAdminGeneralDataMapping();
            @__parser.AddParsedSubObject(@__ctrl19);
#line 120 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl20;
            @__ctrl20 = this.@__BuildControlDataMapping();
            @__parser.AddParsedSubObject(@__ctrl20);
#line 129 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr24\" class=\"wrAdminTableRow\">" +
                        "\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 10 label: one-category limit, inside the row with id Tr24.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl21;
            @__ctrl21 = this.@__BuildControlAdminGeneralOneCategoryLimit();
            @__parser.AddParsedSubObject(@__ctrl21);
#line 134 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl22;
            @__ctrl22 = this.@__BuildControlOneCategoryLimit();
            @__parser.AddParsedSubObject(@__ctrl22);
#line 143 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr25\" class=\"wrAdminTableRow\">" +
                        "\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 11 label: cache services, inside the row with id Tr25.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl23;
            @__ctrl23 = this.@__BuildControlAdminGeneralCacheServices();
            @__parser.AddParsedSubObject(@__ctrl23);
#line 148 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl24;
            @__ctrl24 = this.@__BuildControlCacheServices();
            @__parser.AddParsedSubObject(@__ctrl24);
#line 157 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr id=\"Tr1\" class=\"wrAdminTableRow\">" +
                        "\r\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 12 label: schema access type, inside the row with id Tr1.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl25;
            @__ctrl25 = this.@__BuildControlAdminSchemaAccessType();
            @__parser.AddParsedSubObject(@__ctrl25);
#line 162 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl26;
            @__ctrl26 = this.@__BuildControlSchemaAccessDD();
            @__parser.AddParsedSubObject(@__ctrl26);
#line 171 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r" +
                        "\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 13 label: multiple sessions; from here on the rows carry no id attribute.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl27;
            @__ctrl27 = this.@__BuildControlAdminGeneralAllowMultipleSessions();
            @__parser.AddParsedSubObject(@__ctrl27);
#line 176 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl28;
            @__ctrl28 = this.@__BuildControlAllowMultipleSessions();
            @__parser.AddParsedSubObject(@__ctrl28);
#line 185 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r" +
                        "\n        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 14 label: MD5 on FIPS.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl29;
            @__ctrl29 = this.@__BuildControlAdminGeneralAllowMD5OnFIPS();
            @__parser.AddParsedSubObject(@__ctrl29);
#line 190 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl30;
            @__ctrl30 = this.@__BuildControlAllowMD5OnFIPS();
            @__parser.AddParsedSubObject(@__ctrl30);
#line 199 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        </td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\" >\r\n    " +
                        "    <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 15 label: LoadImage prefix; its value is the first wrapped text input.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl31;
            @__ctrl31 = this.@__BuildControlAdminGeneralLoadImageFuncParamPrefix();
            @__parser.AddParsedSubObject(@__ctrl31);
#line 205 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
#line default
#line hidden
            global::ASP.adminwrappedinputctrl_ascx @__ctrl32;
            @__ctrl32 = this.@__BuildControlLoadImageFuncParamPrefix();
            @__parser.AddParsedSubObject(@__ctrl32);
#line 209 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n\t\t<td c" +
                        "lass=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 16 label: inaccessible report folders, the last row whose value is a drop-down.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl33;
            @__ctrl33 = this.@__BuildControlAdminGeneralIgnoreInaccessibleReportFolders();
            @__parser.AddParsedSubObject(@__ctrl33);
#line 212 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t"));
#line default
#line hidden
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl34;
            @__ctrl34 = this.@__BuildControlIgnoreInaccessibleReportFolders();
            @__parser.AddParsedSubObject(@__ctrl34);
#line 220 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</td>\r\n\t</tr>\r\n\t<tr class=\"wrAdminTableRow\">\r\n      " +
                        "  <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 17 label: user ID, followed by a wrapped text input.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl35;
            @__ctrl35 = this.@__BuildControlAdminGeneralUserId();
            @__parser.AddParsedSubObject(@__ctrl35);
#line 226 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
#line default
#line hidden
            global::ASP.adminwrappedinputctrl_ascx @__ctrl36;
            @__ctrl36 = this.@__BuildControlUserId();
            @__parser.AddParsedSubObject(@__ctrl36);
#line 229 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\" >\r\n        <td cl" +
                        "ass=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 18 label: password. Rows 18 to 20 each hold an adminwrappedpasswordctrl_ascx.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl37;
            @__ctrl37 = this.@__BuildControlAdminGeneralPassword();
            @__parser.AddParsedSubObject(@__ctrl37);
#line 232 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
#line default
#line hidden
            global::ASP.adminwrappedpasswordctrl_ascx @__ctrl38;
            @__ctrl38 = this.@__BuildControlPassword();
            @__parser.AddParsedSubObject(@__ctrl38);
#line 235 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\" >\r\n        <td c" +
                        "lass=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 19 label: confirm password.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl39;
            @__ctrl39 = this.@__BuildControlAdminGeneralConfirmPassword();
            @__parser.AddParsedSubObject(@__ctrl39);
#line 238 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
#line default
#line hidden
            global::ASP.adminwrappedpasswordctrl_ascx @__ctrl40;
            @__ctrl40 = this.@__BuildControlConfirmPassword();
            @__parser.AddParsedSubObject(@__ctrl40);
#line 241 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\" >\r\n        <td c" +
                        "lass=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 20 label: debug password.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl41;
            @__ctrl41 = this.@__BuildControlAdminGeneralDebugExtractionPassword();
            @__parser.AddParsedSubObject(@__ctrl41);
#line 244 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
#line default
#line hidden
            global::ASP.adminwrappedpasswordctrl_ascx @__ctrl42;
            @__ctrl42 = this.@__BuildControlDebugExtractionPassword();
            @__parser.AddParsedSubObject(@__ctrl42);
#line 247 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td c" +
                        "lass=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 21 label: expiration date, followed by a wrapped text input.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl43;
            @__ctrl43 = this.@__BuildControlAdminGeneralExpirationDate();
            @__parser.AddParsedSubObject(@__ctrl43);
#line 250 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
#line default
#line hidden
            global::ASP.adminwrappedinputctrl_ascx @__ctrl44;
            @__ctrl44 = this.@__BuildControlExpirationDate();
            @__parser.AddParsedSubObject(@__ctrl44);
#line 253 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n    <tr class=\"wrAdminTableRow\">\r\n        <td c" +
                        "lass=\"wrAdminTableCell wrAdminLabelCell\">"));
#line default
#line hidden
            // Row 22 label: custom code, the final setting row.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl45;
            @__ctrl45 = this.@__BuildControlAdminGeneralCustomCode();
            @__parser.AddParsedSubObject(@__ctrl45);
#line 256 "..\..\AdminGeneralOtherCtrl.ascx"
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n        <td class=\"wrAdminTableCell\">"));
#line default
#line hidden
            global::ASP.adminwrappedinputctrl_ascx @__ctrl46;
            @__ctrl46 = this.@__BuildControlCustomCode();
            @__parser.AddParsedSubObject(@__ctrl46);
#line 259 "..\..\AdminGeneralOtherCtrl.ascx"
            // Closes row 22 and the table. Without this fragment the rendered table would be left
            // open and later markup on the page would fall inside it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n    </tr>\r\n</table>\r\n"));
#line default
#line hidden
        }

        /// <summary>
        /// ASP.NET calls this while setting the control up, for example from
        /// InitializeAsUserControl or when the control is loaded from its markup. The order
        /// matters: the base setup runs first, then the tree is built, then AdminMarkup.Fields runs
        /// while every inherited field already holds its control.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // Runs the base initialization before any child is added, so the base class is set up
            // before the builders start filling its fields.
            base.FrameworkInitialize();
            // Builds the full child tree into this instance; after it returns, all forty-six
            // builder results and the literals are in Controls.
            this.@__BuildControlTree(this);
            // the controls of the code-behind that this compiled version does not build
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminGeneralOtherCtrl));
        }
    }
}
