namespace WebReports.UI.Controls
{
    public partial class ScheduleRecipientsCtrl
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleEmailOrArchiveDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleEmailResultsDiv;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox EmailCB;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SchedulerEmailCBLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleIncludeReportAttachmentDiv;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox IncludeReportAttachmentCB;
        protected System.Web.UI.HtmlControls.HtmlGenericControl SchedulerIncludeReportAttachmentCBLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleRecipientsLowerContainer;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleRecipientsToLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleRecipientsCcLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleRecipientsBccLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleRecipientsReplyToLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ScheduleRecipientsSubjectLbl;
        protected System.Web.UI.HtmlControls.HtmlInputText EmailTo;
        protected System.Web.UI.HtmlControls.HtmlInputText EmailCc;
        protected System.Web.UI.HtmlControls.HtmlInputText EmailBcc;
        protected System.Web.UI.HtmlControls.HtmlInputText EmailReplyTo;
        protected System.Web.UI.HtmlControls.HtmlInputText EmailSubject;
        protected System.Web.UI.HtmlControls.HtmlTextArea EmailBody;
    }
}
