using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>
    /// The e-mail-now dialog, whose compiled class is missing: its MainDiv with the title and the address, subject and
    /// body inputs the client's script reads, the way the page compiler builds them.
    /// </summary>
    public class scheduleemailnowctrl_ascx : global::WebReports.UI.Controls.ScheduleEmailNowCtrl
    {
        public scheduleemailnowctrl_ascx() { AppRelativeVirtualPath = "~/ScheduleEmailNowCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            MainDiv = AdminMarkup.Tag("div", "MainDiv", null, "wrDialogMainDiv");
            AdminMarkup.Add(MainDiv, AdminMarkup.Tag("div", "ScheduleEmailNowLbl", null, "wrDialogTitle"), "<table class=\"wrScheduleEmailNowTable\">");
            foreach (string name in new[] { "To", "Cc", "Bcc", "Subject" })
                AdminMarkup.Add(MainDiv, "<tr><td>", AdminMarkup.Tag("span", "ScheduleEmailNow" + name + "Lbl"), "</td><td>",
                    new HtmlInputText { ID = "ScheduleEmailNow" + name + "Input" }, "</td></tr>");
            AdminMarkup.Add(MainDiv, "<tr><td>", AdminMarkup.Tag("span", "ScheduleEmailNowBodyLbl"), "</td><td>",
                new HtmlTextArea { ID = "ScheduleEmailNowBodyInput" }, "</td></tr></table>");
            ((IParserAccessor)this).AddParsedSubObject(MainDiv);
        }
    }

    /// <summary>The e-mail picker (addresses and distribution groups), whose compiled class is missing: its tree and add button.</summary>
    public class emailselectctrl_ascx : global::WebReports.UI.Controls.EmailSelectCtrl
    {
        public emailselectctrl_ascx() { AppRelativeVirtualPath = "~/EmailSelectCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            MainDiv = AdminMarkup.Tag("div", "MainDiv", null, "wrDialogMainDiv");
            EmailTree = AdminMarkup.Ctrl<treectrl_ascx>(this, "EmailTree");
            AddBtn = AdminMarkup.Ctrl<imagebtn_ascx>(this, "AddBtn");
            AdminMarkup.Add(MainDiv, EmailTree, AddBtn);
            ((IParserAccessor)this).AddParsedSubObject(MainDiv);
        }
    }
}
