/*
 * Fills the email part of a schedule editor: subject, body, delivery checkboxes, and the To, Cc,
 * Bcc and Reply-To fields. The results are exposed through read-only properties. LoadData runs
 * from Page_Load, takes defaults from setup data, and replaces them with the job's schedule info
 * when a SchedulerJob is set. A configured recipient window disables the address boxes, parses a
 * url, height and width, and makes LoadEmailList read each saved list as box text plus separate
 * recipient data. Without a recipient window, an active email address list supplies distribution
 * groups. PageInfo, and SchedulerJob if used, must be set before Page_Load.
 */
using System;
using System.Web.UI;
using System.Collections.Generic;
using System.Text;
using WebReports.Api;
using WebReports.Api.Scheduler;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public partial class ScheduleRecipientsCtrl : System.Web.UI.UserControl
    {
        #region member
        Api.Common.PageInfo pageInfo = null;
        Api.Scheduler.SchedulerJob schedulerJob = null;
        /// <summary>
        /// This stays null unless an active address list returns a delimited list that is not
        /// blank.
        /// </summary>
        private string[] emailDistributionGroups = null;
        /// <summary>
        /// The url, height and width are filled only when setup data has a recipient window;
        /// otherwise they stay null and zero.
        /// </summary>
        private string recipientUrl = null;
        private int recipientHeight = 0;
        private int recipientWidth = 0;
        /// <summary>
        /// The four recipient data fields are filled only in recipient window mode, from the second
        /// entry of a two-item saved list; otherwise they stay null.
        /// </summary>
        private string recipientToData;
        private string recipientCcData;
        private string recipientBccData;
        private string recipientReplyToData;
        /// <summary>
        /// SetEmailButtons sets this, in recipient window mode or when the address list is active.
        /// </summary>
        private bool isEmailWindowActive = false;
        #endregion

        #region events

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "ScheduleRecipientsCtrl"); 
            LoadData();
            this.AddHelpKey("tabScheduleRecipients");
        }
        #endregion

        #region methods

        #endregion

        #region properties

        public Api.Common.PageInfo PageInfo
        {
            set { pageInfo = value; }
        }

        public Api.Scheduler.SchedulerJob SchedulerJob
        {
            set { schedulerJob = value; }
        }

        public string[] EmailDistributionGroups
        {
            get { return emailDistributionGroups; }
        }
        public string RecipientUrl
        {
            get { return recipientUrl; }
        }
        public int RecipientHeight
        {
            get { return recipientHeight; }
        }

        public int RecipientWidth
        {
            get { return recipientWidth; }
        }

        public string RecipientToData
        {
            get { return recipientToData; }
        }

        public string RecipientCcData
        {
            get { return recipientCcData; }
        }

        public string RecipientBccData
        {
            get { return recipientBccData; }
        }

        public string RecipientReplyToData
        {
            get { return recipientReplyToData; }
        }

        public bool IsEmailWindowActive
        {
            get { return isEmailWindowActive; }
        }
        #endregion

        private void LoadData()
        {
            WebReports.Api.Common.SetupData setupDataEL = pageInfo.SetupData;

            // default values
            EmailSubject.Value = setupDataEL.Parameters.SetValues(setupDataEL.General.ReportScheduleEmailSubject);
            // SetValues is applied to the setup subject and body, and the results serve as
            // defaults that a saved job replaces further down.
            EmailBody.Value = setupDataEL.Parameters.SetValues(setupDataEL.General.ReportScheduleEmailBody);

            if (!pageInfo.SetupData.General.IsShowScheduleDeliveryTypeOptions)
            {
                // Both option blocks are hidden only by inline style, so their checkboxes still
                // render and keep the values set below.
                ScheduleEmailResultsDiv.Style["display"] = "none";
                ScheduleIncludeReportAttachmentDiv.Style["display"] = "none";
            }

            //set from setup data
            EmailCB.Checked = pageInfo.SetupData.General.IsEmailScheduledReports;
            // The label's for attribute must use ClientID, the rendered element id, so that it
            // points at the checkbox in the page.
            SchedulerEmailCBLbl.Attributes["for"] = EmailCB.ClientID;

            // Attachment inclusion defaults to on; only a saved job can turn it off.
            IncludeReportAttachmentCB.Checked = true;
            SchedulerIncludeReportAttachmentCBLbl.Attributes["for"] = IncludeReportAttachmentCB.ClientID;

            // When a recipient window is configured, the four address boxes are disabled and given
            // localized read-only tooltips instead of taking typed input.
            if (!string.IsNullOrEmpty(setupDataEL.General.SchedulerRecipientWindow))
            {
                EmailTo.Attributes["disabled"] = "disabled";
                EmailCc.Attributes["disabled"] = "disabled";
                EmailBcc.Attributes["disabled"] = "disabled";
                EmailReplyTo.Attributes["disabled"] = "disabled";
                EmailTo.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ScheduleRecipientsToReadOnlyTxt").Html;
                EmailCc.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ScheduleRecipientsCcReadOnlyTxt").Html;
                EmailBcc.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ScheduleRecipientsBccReadOnlyTxt").Html;
                EmailReplyTo.Attributes["title"] = pageInfo.LanguageDict.GetInfo("ScheduleRecipientsReplyToReadOnlyTxt").Html;

                SetEmailButtons();

                var parameterString = new ParameterString(setupDataEL.General.SchedulerRecipientWindow);
                recipientUrl = parameterString.GetParam("url", ';');
                // A missing or blank height or width becomes 0, while text that is not numeric
                // makes int.Parse throw FormatException.
                recipientHeight = string.IsNullOrWhiteSpace(parameterString.GetParam("height", ';')) ? 0 : int.Parse(parameterString.GetParam("height", ';'));
                recipientWidth = string.IsNullOrWhiteSpace(parameterString.GetParam("width", ';')) ? 0 : int.Parse(parameterString.GetParam("width", ';'));
            }
            else
            {
                var addressList = new EmailAddressList(pageInfo);
                if (addressList.IsActive == true)
                {
                    SetEmailButtons();
                    string emailList = addressList.GetEmailDistributionDelimitedList();
                    if (!string.IsNullOrWhiteSpace(emailList))
                    {
                        // The list is split on both semicolons and commas, and empty entries are
                        // kept. For example, "a;b,c" gives three groups and "a;;b" gives three
                        // with an empty middle entry.
                        emailDistributionGroups = emailList.Split(new[] { ';', ',' });
                    }
                }
            }
            if (!setupDataEL.General.IsSchedulerShowReplyTo)
            {
                // Only the label and input are hidden; the Reply-To value is still filled below.
                ScheduleRecipientsReplyToLbl.Attributes["style"] = "display:none";
                EmailReplyTo.Attributes["style"] = "display:none";
            }
            // default values
            if (schedulerJob == null)
            {
                // Without a job, Reply-To defaults to the userEmail setup parameter.
                string userEmail = pageInfo.SetupData.Parameters.GetValue("userEmail");
                EmailReplyTo.Value = userEmail;
            }
            else
            {
                ReportScheduleInfo scheduleInfo = schedulerJob.ScheduleInfo;
                // The saved job overrides the checkbox, subject and body defaults set earlier in
                // this method.
                EmailCB.Checked = scheduleInfo.IsResultsOptionEmail;
                EmailSubject.Value = scheduleInfo.EmailSubject;
                EmailBody.Value = scheduleInfo.EmailBody;
                LoadEmailList(EmailTo, ref recipientToData, scheduleInfo.EmailToList);
                LoadEmailList(EmailCc, ref recipientCcData, scheduleInfo.EmailCcList);
                LoadEmailList(EmailBcc, ref recipientBccData, scheduleInfo.EmailBccList);
                LoadEmailList(EmailReplyTo, ref recipientReplyToData, scheduleInfo.EmailReplyToList);

                IncludeReportAttachmentCB.Checked = scheduleInfo.IncludeReportAttachment;
            }
        }

        private void LoadEmailList(System.Web.UI.HtmlControls.HtmlInputControl tb, ref string recipientData, List<string> emailList)
        {
            // In recipient window mode, a list is used only if it has exactly two entries: the
            // first becomes the box text and the second the recipient data. Any other count leaves
            // both unchanged.
            if (!string.IsNullOrEmpty(pageInfo.SetupData.General.SchedulerRecipientWindow))
            {
                if (emailList.Count == 2)
                {
                    tb.Value = emailList[0];
                    recipientData = emailList[1];
                }
            }
            else
            {
                // Otherwise the addresses are joined with "; ", so ["a", "b"] becomes "a; b", and
                // an empty list leaves the box empty.
                StringBuilder emailListString = new StringBuilder("");

                foreach (string email in emailList)
                {
                    if (emailListString.Length > 0)
                    {
                        emailListString.Append("; ");
                    }
                    emailListString.Append(email);
                }

                tb.Value = emailListString.ToString();
            }
        }

        private void SetEmailButtons()
        {
            isEmailWindowActive = true;
            // The class is appended with a leading space so existing classes stay; the Reply-To
            // label is not changed.
            ScheduleRecipientsToLbl.Attributes["class"] += " wrButton1";
            ScheduleRecipientsCcLbl.Attributes["class"] += " wrButton1";
            ScheduleRecipientsBccLbl.Attributes["class"] += " wrButton1";
        }
    }
}
