/*
 * Builds the control tree of the schedule recipients dialog on top of ScheduleRecipientsCtrl.
 * FrameworkInitialize calls __BuildControlTree, which wraps two blocks in a literal dialog div.
 * The upper block holds the email checkbox, its label and a results div. The lower container holds
 * a hidden attachment checkbox block, a literal table of To, Cc, Bcc, Reply To and Subject rows,
 * and a body textarea. Each builder creates one control, stores it in a field not declared here,
 * sets its ID and attributes and returns it, leaving its nesting to the caller; the order of
 * AddParsedSubObject calls is the render order.
 */
namespace ASP {
    using System.Data.Linq;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.Caching;
    using System.Web.DynamicData;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using WebReports.UI.Controls;


    public class schedulerecipientsctrl_ascx : ScheduleRecipientsCtrl {

        /// <summary>
        /// Static flag that is set on first construction; no other work depends on it in this
        /// class.
        /// </summary>
        private static bool __initialized;

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public schedulerecipientsctrl_ascx() {
            // The virtual path is set on every instance; unlike the download page, no file
            // dependency set is built or attached.
            this.AppRelativeVirtualPath = "~/ScheduleRecipientsCtrl.ascx";
            if ((schedulerecipientsctrl_ascx.__initialized == false)) {
                schedulerecipientsctrl_ascx.__initialized = true;
            }
        }

        /// <summary>
        /// Direct cast of Context.Profile; a profile object of another type throws
        /// InvalidCastException when this property is read.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Casts to ASP.global_asax, which only succeeds when the running application instance is
        /// of that type.
        /// </summary>
        protected ASP.global_asax ApplicationInstance {
            get {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlEmailCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.EmailCB = __ctrl;
            __ctrl.Attributes.Add("type", "checkbox");
            __ctrl.ID = "EmailCB";
            __ctrl.Attributes.Add("class", "wrInlineCheckbox");
            __ctrl.Value = "email";
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSchedulerEmailCBLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.SchedulerEmailCBLbl = __ctrl;
            __ctrl.ID = "SchedulerEmailCBLbl";
            __ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Email Results"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleEmailOrArchiveDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ScheduleEmailOrArchiveDiv = __ctrl;
            __ctrl.ID = "ScheduleEmailOrArchiveDiv";
            __ctrl.Attributes.Add("class", "wrScheduleEmailOrArchiveDiv");
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox EmailCB = this.__BuildControlEmailCB();
            
            __parser.AddParsedSubObject(EmailCB);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlGenericControl SchedulerEmailCBLbl = this.__BuildControlSchedulerEmailCBLbl();
            
            // The label is added before the results div, so ScheduleEmailResultsDiv renders after
            // it inside this same div rather than as a sibling block.
            __parser.AddParsedSubObject(SchedulerEmailCBLbl);
            // the delivery type options' box, which this compiled version lacked
            __parser.AddParsedSubObject(this.ScheduleEmailResultsDiv = AdminMarkup.Tag("div", "ScheduleEmailResultsDiv", null, "wrScheduleEmailResultsDiv"));
            // This closing whitespace literal makes the results div the last element child of
            // ScheduleEmailOrArchiveDiv.
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlIncludeReportAttachmentCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            this.IncludeReportAttachmentCB = __ctrl;
            __ctrl.Attributes.Add("type", "checkbox");
            __ctrl.ID = "IncludeReportAttachmentCB";
            __ctrl.Attributes.Add("class", "wrInlineCheckbox");
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlSchedulerIncludeReportAttachmentCBLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.SchedulerIncludeReportAttachmentCBLbl = __ctrl;
            __ctrl.ID = "SchedulerIncludeReportAttachmentCBLbl";
            __ctrl.Attributes.Add("class", "wrLabel2");
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleIncludeReportAttachmentDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ScheduleIncludeReportAttachmentDiv = __ctrl;
            __ctrl.ID = "ScheduleIncludeReportAttachmentDiv";
            __ctrl.Attributes.Add("class", "wrScheduleIncludeReportAttachmentDiv");
            // Added after the class, so both attributes are rendered; removing it makes the block
            // visible by default.
            __ctrl.Attributes.Add("style", "display:none");
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox IncludeReportAttachmentCB = this.__BuildControlIncludeReportAttachmentCB();
            
            __parser.AddParsedSubObject(IncludeReportAttachmentCB);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlGenericControl SchedulerIncludeReportAttachmentCBLbl = this.__BuildControlSchedulerIncludeReportAttachmentCBLbl();
            
            __parser.AddParsedSubObject(SchedulerIncludeReportAttachmentCBLbl);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecipientsToLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRecipientsToLbl = __ctrl;
            __ctrl.ID = "ScheduleRecipientsToLbl";
            __ctrl.Attributes.Add("class", "wrLabel2");
            __ctrl.Attributes.Add("data-type", "to");
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("To:"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlEmailTo() {
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.EmailTo = __ctrl;
            __ctrl.ID = "EmailTo";
            __ctrl.Attributes.Add("type", "text");
            __ctrl.Attributes.Add("class", "wrScheduleRecipientsInput wrInputText wrBorderBox");
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecipientsCcLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRecipientsCcLbl = __ctrl;
            __ctrl.ID = "ScheduleRecipientsCcLbl";
            __ctrl.Attributes.Add("class", "wrLabel2");
            __ctrl.Attributes.Add("data-type", "cc");
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Cc:"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlEmailCc() {
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.EmailCc = __ctrl;
            __ctrl.ID = "EmailCc";
            __ctrl.Attributes.Add("type", "text");
            __ctrl.Attributes.Add("class", "wrScheduleRecipientsInput wrInputText wrBorderBox");
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecipientsBccLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRecipientsBccLbl = __ctrl;
            __ctrl.ID = "ScheduleRecipientsBccLbl";
            __ctrl.Attributes.Add("class", "wrLabel2");
            __ctrl.Attributes.Add("data-type", "bcc");
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Bcc:"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlEmailBcc() {
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.EmailBcc = __ctrl;
            __ctrl.ID = "EmailBcc";
            __ctrl.Attributes.Add("type", "text");
            __ctrl.Attributes.Add("class", "wrScheduleRecipientsInput wrInputText wrBorderBox");
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecipientsSubjectLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleRecipientsSubjectLbl = __ctrl;
            __ctrl.ID = "ScheduleRecipientsSubjectLbl";
            __ctrl.Attributes.Add("class", "wrLabel2");
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Subject:"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlEmailSubject() {
            global::System.Web.UI.HtmlControls.HtmlInputText __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.EmailSubject = __ctrl;
            __ctrl.ID = "EmailSubject";
            __ctrl.Attributes.Add("type", "text");
            __ctrl.Attributes.Add("class", "wrScheduleRecipientsInput wrInputText wrBorderBox");
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlTextArea __BuildControlEmailBody() {
            global::System.Web.UI.HtmlControls.HtmlTextArea __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlTextArea();
            this.EmailBody = __ctrl;
            __ctrl.ID = "EmailBody";
            __ctrl.Attributes.Add("class", "wrScheduleRecipientsBodyInput wrInputText wrBorderBox");
            __ctrl.Cols = 1;
            __ctrl.Rows = 1;
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleRecipientsLowerContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            this.ScheduleRecipientsLowerContainer = __ctrl;
            __ctrl.ID = "ScheduleRecipientsLowerContainer";
            __ctrl.Attributes.Add("class", "wrScheduleRecipientsLowerContainer");
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlGenericControl ScheduleIncludeReportAttachmentDiv = this.__BuildControlScheduleIncludeReportAttachmentDiv();
            
            __parser.AddParsedSubObject(ScheduleIncludeReportAttachmentDiv);
            // The table's class includes the NoReportAttachmentCB variant, matching the body
            // wrapper's class further down, while the attachment block above is hidden.
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t<table id=\"ScheduleRecipientsTable\" class=\"wrScheduleRecipientsTable wrSche" +
                        "duleRecipientsTableNoReportAttachmentCB\">\r\n\t\t\t<tr>\r\n\t\t\t\t<td class=\"wrSchedul" +
                        "eRecipientsTableColumn\">\r\n\t\t\t\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlGenericControl ScheduleRecipientsToLbl = this.__BuildControlScheduleRecipientsToLbl();
            
            __parser.AddParsedSubObject(ScheduleRecipientsToLbl);
            // Closes the To label's cell and opens the cell that will hold EmailTo.
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t<td>\r\n\t\t\t\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlInputText EmailTo = this.__BuildControlEmailTo();
            
            __parser.AddParsedSubObject(EmailTo);
            // Ends the To row and opens the first cell of the Cc row; the Bcc, Reply To and
            // Subject rows repeat this pattern.
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr>\r\n\t\t\t\t<td>\r\n\t\t\t\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlGenericControl ScheduleRecipientsCcLbl = this.__BuildControlScheduleRecipientsCcLbl();
            
            __parser.AddParsedSubObject(ScheduleRecipientsCcLbl);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t<td>\r\n\t\t\t\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlInputText EmailCc = this.__BuildControlEmailCc();
            
            __parser.AddParsedSubObject(EmailCc);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr>\r\n\t\t\t\t<td>\r\n\t\t\t\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlGenericControl ScheduleRecipientsBccLbl = this.__BuildControlScheduleRecipientsBccLbl();
            
            __parser.AddParsedSubObject(ScheduleRecipientsBccLbl);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t<td>\r\n\t\t\t\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlInputText EmailBcc = this.__BuildControlEmailBcc();
            
            __parser.AddParsedSubObject(EmailBcc);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr>\r\n\t\t\t\t<td>\r\n\t\t\t\t\t"));
            // the reply-to row, which this compiled version lacked
            __parser.AddParsedSubObject(this.ScheduleRecipientsReplyToLbl = AdminMarkup.Tag("label", "ScheduleRecipientsReplyToLbl", "Reply To", "wrLabel2"));
            // Closes the Reply To label's cell and opens the cell for its input.
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t<td>\r\n\t\t\t\t\t"));
            // Only the ID is set in the initializer; HtmlInputText renders as type text by
            // default, so no explicit type attribute is added, unlike the other inputs.
            __parser.AddParsedSubObject(this.EmailReplyTo = new global::System.Web.UI.HtmlControls.HtmlInputText { ID = "EmailReplyTo" });
            // The class is added after the input is already parsed in, which still takes effect
            // because attributes are read when the control renders.
            this.EmailReplyTo.Attributes.Add("class", "wrScheduleRecipientsInput wrInputText wrBorderBox");
            // Ends the Reply To row so that Subject becomes the last row of the table.
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t</tr>\r\n\t\t\t<tr>\r\n\t\t\t\t<td>\r\n\t\t\t\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlGenericControl ScheduleRecipientsSubjectLbl = this.__BuildControlScheduleRecipientsSubjectLbl();
            
            __parser.AddParsedSubObject(ScheduleRecipientsSubjectLbl);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t\t<td>\r\n\t\t\t\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlInputText EmailSubject = this.__BuildControlEmailSubject();
            
            __parser.AddParsedSubObject(EmailSubject);
            // Closes the Subject row and the table, then opens the body wrapper div, whose
            // NoReportAttachmentCB class matches the table's.
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t</tr>\r\n\t\t</table>\r\n\t\t<div id=\"EmailBodyWrapper\" class=\"wrFullWidt" +
                        "h wrScheduleRecipientsBodyWrapper wrScheduleRecipientsBodyWrapperNoReportAttac" +
                        "hmentCB\">\r\n\t\t\t"));
            
            global::System.Web.UI.HtmlControls.HtmlTextArea EmailBody = this.__BuildControlEmailBody();
            
            __parser.AddParsedSubObject(EmailBody);
            // Closes the body wrapper; the trailing tab literal belongs to the lower container's
            // own indentation.
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t"));
            return __ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.schedulerecipientsctrl_ascx __ctrl) {
            __ctrl.EnableViewState = false;
            global::System.Web.UI.IParserAccessor __parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div class=\"wrDialogMainDiv wrScheduleRecipientsMainDiv\">\r\n\t"));
            
            global::System.Web.UI.HtmlControls.HtmlGenericControl ScheduleEmailOrArchiveDiv = this.__BuildControlScheduleEmailOrArchiveDiv();
            
            __parser.AddParsedSubObject(ScheduleEmailOrArchiveDiv);
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t"));
            
            global::System.Web.UI.HtmlControls.HtmlGenericControl ScheduleRecipientsLowerContainer = this.__BuildControlScheduleRecipientsLowerContainer();
            
            __parser.AddParsedSubObject(ScheduleRecipientsLowerContainer);
            // Closes the literal dialog div opened at the start of the tree, keeping the two
            // blocks inside it.
            __parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n</div>\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
