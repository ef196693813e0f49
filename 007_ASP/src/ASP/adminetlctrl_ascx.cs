/*
 * Builds the server-side control tree for an admin form that sets up a job turning a transform
 * report into a data object. The form holds a job name box, a target data source dropdown, a
 * read-only report field with a button, a data object name box and an execute button, then an
 * options area with two custom checkboxes and a schedule recurrence control. FrameworkInitialize
 * runs the base setup and then __BuildControlTree. That method calls each __BuildControl method in
 * the order the controls appear on screen and places literal HTML markup between them. Each
 * builder creates one control, stores it in the base-class member of the same name so AdminEtlCtrl
 * code can reach it, sets its ID and attributes, and returns it for the tree to add.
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
using WebReports;
using WebReports.UI;


namespace ASP {
    /// <summary>
    /// Holds no state of its own besides the static flag. Every control it builds is assigned to
    /// members inherited from AdminEtlCtrl, because this class is not partial and declares none of
    /// them.
    /// </summary>
    public class adminetlctrl_ascx : WebReports.UI.Controls.AdminEtlCtrl {


        /// <summary>
        /// Being static, the flag is shared by every instance in the application domain. The first
        /// constructor call sets it to true and later calls leave it unchanged.
        /// </summary>
        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCode()]
        public adminetlctrl_ascx() {
            // Links the instance to its markup path, which ASP.NET uses as the base when it
            // resolves relative URLs inside this control.
            this.AppRelativeVirtualPath = "~/AdminEtlCtrl.ascx";
            if ((adminetlctrl_ascx.__initialized == false)) {
                adminetlctrl_ascx.__initialized = true;
            }
        }

        /// <summary>
        /// Casts the request's profile to DefaultProfile. If the configured profile object is some
        /// other type, the cast throws InvalidCastException when this property is read.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// Casts the running HttpApplication to global_asax. Like Profile, it throws on read if the
        /// application object is of a different type.
        /// </summary>
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// Creates the label above the job name box. The builder has no side effects beyond
        /// creating this one label and assigning it to EtlNameInputLabel.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlNameInputLabel() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.EtlNameInputLabel = @__ctrl;
            @__ctrl.ID = "EtlNameInputLabel";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgInputLabel wrEtlNameInputLabel");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The literal becomes the label's only child, so "Job Name" is the exact text rendered
            // between the label tags.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Job Name"));
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlInputText __BuildControlEtlNameInput() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.EtlNameInput = @__ctrl;
            @__ctrl.ID = "EtlNameInput";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgInput wrEtlNameInput");
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the heading label for the data source row. __BuildControlTree places it before
        /// its description and the dropdown.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlDataSourceNameLabel() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.EtlDataSourceNameLabel = @__ctrl;
            @__ctrl.ID = "EtlDataSourceNameLabel";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgInputLabel");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Target Data Source"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates a second label element that acts as help text under the heading. It uses the
        /// xgInputDescription class instead of xgInputLabel.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlDataSourceNameDescription() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.EtlDataSourceNameDescription = @__ctrl;
            @__ctrl.ID = "EtlDataSourceNameDescription";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgInputDescription");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Choose the data source you wish to add a data object to."));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the data source dropdown with no options. It renders as an empty select unless
        /// items are added to DataSourceDD after the tree is built.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlDataSourceDD() {
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlSelect();
            this.DataSourceDD = @__ctrl;
            @__ctrl.ID = "DataSourceDD";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgInput wrEtlDataSourceDD");
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the heading label for the transform report row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlReportInputLabel() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.EtlReportInputLabel = @__ctrl;
            @__ctrl.ID = "EtlReportInputLabel";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgInputLabel");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Transform"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the help text label that tells the user to pick a transform report as the data's
        /// source.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlReportInputDescription() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.EtlReportInputDescription = @__ctrl;
            @__ctrl.ID = "EtlReportInputDescription";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgInputDescription");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Choose the transform report to use as the source of your data."));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the report field, which has no options of its own. It is a text input styled
        /// with xgSelect, not an HtmlSelect.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlInputText __BuildControlReportInput() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.ReportInput = @__ctrl;
            @__ctrl.ID = "ReportInput";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgSelect wrEtlReportInput");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("readonly", "readonly");
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the span that carries the visible "New Report" text for the button built by
        /// __BuildControlEtlReportEditButton.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlReportNewButtonLabel() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.EtlReportNewButtonLabel = @__ctrl;
            @__ctrl.ID = "EtlReportNewButtonLabel";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgButton__Label");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("New Report"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the button that follows the report field. It is placed outside the label group
        /// div, next to it within the same input row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlButton __BuildControlEtlReportEditButton() {
            System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlButton();
            this.EtlReportEditButton = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "button");
            @__ctrl.ID = "EtlReportEditButton";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgButton xgButton--Icon xgButton--Secondary wrEtlEditReportBtn");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The whitespace literals before and after the span only reproduce the markup's
            // indentation. The label span is the button's only element child.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlEtlReportNewButtonLabel();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the heading label for the data object name row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlDataObjectNameLabel() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.EtlDataObjectNameLabel = @__ctrl;
            @__ctrl.ID = "EtlDataObjectNameLabel";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgInputLabel");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Data Object Name"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the help text label asking for a name for the new data object.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlDataObjectNameDescription() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.EtlDataObjectNameDescription = @__ctrl;
            @__ctrl.ID = "EtlDataObjectNameDescription";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgInputDescription");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Create a name for the new data object."));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the data object name box. __BuildControlTree wraps it in a container div that
        /// also holds an empty alert div.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlInputText __BuildControlDataObjectInput() {
            System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlInputText();
            this.DataObjectInput = @__ctrl;
            @__ctrl.ID = "DataObjectInput";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "text");
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgInput wrEtlDataObjectInput");
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the span holding the "Execute Now" text inside EtlExecuteBtn.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlExecuteNowLabel() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.EtlExecuteNowLabel = @__ctrl;
            @__ctrl.ID = "EtlExecuteNowLabel";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgButton__Label");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Execute Now"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Builds the execute button, which sits alone in a centered row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlButton __BuildControlEtlExecuteBtn() {
            System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlButton();
            this.EtlExecuteBtn = @__ctrl;
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("type", "button");
            @__ctrl.ID = "EtlExecuteBtn";
            ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "xgButton xgButton--Secondary wrEtlExecuteBtn");
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The button's child list is a whitespace literal, then the label span, then another
            // whitespace literal.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlEtlExecuteNowLabel();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            return @__ctrl;
        }
        
        /// <summary>
        /// Creates the "Options" span shown in the separator between the main fields and the option
        /// controls. Unlike the other labels, it gets no class attribute.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlEtlOptionsLabel() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("span");
            this.EtlOptionsLabel = @__ctrl;
            @__ctrl.ID = "EtlOptionsLabel";
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Options"));
            return @__ctrl;
        }

        /// <summary>
        /// Builds the nested checkbox user control for the clear-existing-data option.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private customcheckboxctrl_ascx __BuildControlEtlClearExistingDataCB() {
            customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new customcheckboxctrl_ascx();
            this.EtlClearExistingDataCB = @__ctrl;
            // Binds the child user control to the host page and initializes it before any property
            // is set. The child is then ready before it joins the tree.
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "EtlClearExistingDataCB";
            // Passes a key string to the checkbox rather than literal label text. The checkbox
            // control decides what text that key yields.
            @__ctrl.LabelLanguageId = "EtlClearExistingDataLbl";
            return @__ctrl;
        }

        /// <summary>
        /// Builds the second checkbox, for turning the schedule on. It follows the same steps and
        /// order as EtlClearExistingDataCB.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private customcheckboxctrl_ascx __BuildControlScheduleEnabledCB() {
            customcheckboxctrl_ascx @__ctrl;
            @__ctrl = new customcheckboxctrl_ascx();
            this.ScheduleEnabledCB = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ScheduleEnabledCB";
            @__ctrl.LabelLanguageId = "EtlScheduleEnabledLbl";
            return @__ctrl;
        }

        /// <summary>
        /// Builds the nested schedule recurrence user control. It sets only its ID and adds no
        /// properties.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private schedulerecurrencectrl_ascx __BuildControlScheduleRecurrenceCtrl() {
            schedulerecurrencectrl_ascx @__ctrl;
            @__ctrl = new schedulerecurrencectrl_ascx();
            this.ScheduleRecurrenceCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "ScheduleRecurrenceCtrl";
            return @__ctrl;
        }
        
        /// <summary>
        /// Appends every child to the control passed in, in render order.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(adminetlctrl_ascx __ctrl) {
            // Each AddParsedSubObject call on the control appends to its Controls collection, so
            // the order of calls is the order things render on the page.
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // The literal chunks carry the wrapping div markup. Each chunk closes the previous row
            // and opens the next one, so moving or removing a control needs the chunks around it
            // changed too, or the divs lose their balance.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"xgInputRow\">\r\n\t<div class=\"xgInputLabelGroup\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControlEtlNameInputLabel();
            @__parser.AddParsedSubObject(__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlInputText __ctrl2 = this.__BuildControlEtlNameInput();
            @__parser.AddParsedSubObject(__ctrl2);
            // Closes the job name row and opens the data source row.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n</div>\r\n\r\n<div class=\"xgInputRow\">\r\n\t<div class=\"xgInputLabelGroup\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControlEtlDataSourceNameLabel();
            @__parser.AddParsedSubObject(__ctrl3);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4 = this.__BuildControlEtlDataSourceNameDescription();
            @__parser.AddParsedSubObject(__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect __ctrl5 = this.__BuildControlDataSourceDD();
            @__parser.AddParsedSubObject(__ctrl5);
            // Closes the data source row and opens the transform report row.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n</div>\r\n\r\n<div class=\"xgInputRow\">\r\n\t<div class=\"xgInputLabelGroup\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6 = this.__BuildControlEtlReportInputLabel();
            @__parser.AddParsedSubObject(__ctrl6);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7 = this.__BuildControlEtlReportInputDescription();
            @__parser.AddParsedSubObject(__ctrl7);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlInputText __ctrl8 = this.__BuildControlReportInput();
            @__parser.AddParsedSubObject(__ctrl8);
            // Closes only the label group. The edit button that follows still belongs to the same
            // xgInputRow.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\t"));
            System.Web.UI.HtmlControls.HtmlButton __ctrl9 = this.__BuildControlEtlReportEditButton();
            @__parser.AddParsedSubObject(__ctrl9);
            // Closes the report row and opens the data object row.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n\r\n<div class=\"xgInputRow\">\r\n\t<div class=\"xgInputLabelGroup\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl10 = this.__BuildControlEtlDataObjectNameLabel();
            @__parser.AddParsedSubObject(__ctrl10);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl11 = this.__BuildControlEtlDataObjectNameDescription();
            @__parser.AddParsedSubObject(__ctrl11);
            // Opens a container div so the data object box and its alert div sit together.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrEtlDataObjectInputContainer\">\r\n\t\t\t"));
            System.Web.UI.HtmlControls.HtmlInputText __ctrl12 = this.__BuildControlDataObjectInput();
            @__parser.AddParsedSubObject(__ctrl12);
            // Adds the empty alert div, closes the container and the row, and opens a row with the
            // xgInputRow--center modifier for the execute button.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrEtlDataObjectInput__InputAlert\"></div>\r\n\t\t</div>\r\n\t</div>\r\n</div>\r\n\r\n<div class=\"xgInputRow xgInputRow--center\">\r\n\t"));
            System.Web.UI.HtmlControls.HtmlButton __ctrl13 = this.__BuildControlEtlExecuteBtn();
            @__parser.AddParsedSubObject(__ctrl13);
            // Ends the button row and opens the options separator that holds the "Options" span.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n\r\n<div class=\"wrEtlOptionsSeparator\">\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl __ctrl14 = this.__BuildControlEtlOptionsLabel();
            @__parser.AddParsedSubObject(__ctrl14);
            // Opens the row for the clear-existing-data checkbox.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n\r\n<div class=\"xgInputRow\">\r\n\t"));
            customcheckboxctrl_ascx __ctrl15 = this.__BuildControlEtlClearExistingDataCB();
            @__parser.AddParsedSubObject(__ctrl15);
            // The schedule checkbox sits in a plain div with no class. Unlike the other option, it
            // does not get xgInputRow styling.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n\r\n<div>\r\n\t"));
            customcheckboxctrl_ascx __ctrl16 = this.__BuildControlScheduleEnabledCB();
            @__parser.AddParsedSubObject(__ctrl16);
            // The recurrence control sits in its own container div,
            // wrEtlScheduleRecurrenceContainer, directly after the schedule checkbox.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n\r\n<div class=\"wrEtlScheduleRecurrenceContainer\">\r\n\t"));
            schedulerecurrencectrl_ascx __ctrl17 = this.__BuildControlScheduleRecurrenceCtrl();
            @__parser.AddParsedSubObject(__ctrl17);
            // Closes the last container. With it, every opened div in the control's markup has a
            // matching close.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
