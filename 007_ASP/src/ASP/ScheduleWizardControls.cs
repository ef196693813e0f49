using System.Web.UI;
using WebReports.UI.Controls;

namespace ASP
{
    /// <summary>
    /// The schedule wizard, whose compiled class is missing: its title, then the wizard tab control with the recurrence,
    /// parameters, filters, recipients and batch steps (keys as the code-behind removes them), each holding its
    /// compiled control, the way the page compiler builds them.
    /// </summary>
    public class schedulereportctrl_ascx : ScheduleReportCtrl
    {
        public schedulereportctrl_ascx() { AppRelativeVirtualPath = "~/ScheduleReportCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            EnableViewState = false;
            ScheduleReportLbl = AdminMarkup.Tag("div", "ScheduleReportLbl", null, "wrDialogTitle");
            var tabs = AdminMarkup.Ctrl<tabctrl_ascx>(this, "ScheduleReportTabCtrl");
            tabs.IsWizard = true;
            ScheduleReportTabCtrl = tabs;
            tabs.TabItem = Tab("recurrence", "Recurrence", ScheduleRecurrenceCtrl = AdminMarkup.Ctrl<schedulerecurrencectrl_ascx>(this, "ScheduleRecurrenceCtrl"));
            tabs.TabItem = Tab("parameters", "Parameters", ScheduleParametersCtrl = AdminMarkup.Ctrl<scheduleparametersctrl_ascx>(this, "ScheduleParametersCtrl"));
            tabs.TabItem = Tab("filters", "Filters", ScheduleFiltersCtrl = AdminMarkup.Ctrl<schedulefiltersctrl_ascx>(this, "ScheduleFiltersCtrl"));
            tabs.TabItem = Tab("recipients", "Recipients", ScheduleRecipientsCtrl = AdminMarkup.Ctrl<schedulerecipientsctrl_ascx>(this, "ScheduleRecipientsCtrl"));
            tabs.TabItem = Tab("batch", "Batch", BatchReportCtrl = AdminMarkup.Ctrl<batchreportctrl_ascx>(this, "BatchReportCtrl"));
            AdminMarkup.Add(this, ScheduleReportLbl, tabs);
        }

        private static TabItem Tab(string key, string name, Control content)
        {
            string id = "Schedule" + char.ToUpperInvariant(key[0]) + key.Substring(1) + "Tab";
            var tab = new TabItem("TabItem") { ID = id, Name = name, Key = key };
            tab.Attributes["data-tabtitle"] = id;
            AdminMarkup.Add(tab, content);
            return tab;
        }
    }
}
