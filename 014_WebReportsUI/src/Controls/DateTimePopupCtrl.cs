/*
 * Fills the calendar popup's year and month selects, weekday header row and half-hour clock
 * drop-down from the current date and the page's culture and language dictionary. LoadCallback is
 * an Ajax entry point that takes PageInfo from the session and loads its language dictionary. It
 * then creates this control, assigns PageInfo before rendering, and returns the rendered content.
 * PopulateCalendar reads PageInfo, so the property must be set before Page_Load runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
  public partial class DateTimePopupCtrl : System.Web.UI.UserControl
  {
    public PageInfo PageInfo { get; set; }

    protected void Page_Load(object sender, EventArgs e)
    {
      PopulateCalendar();
    }

    private void PopulateCalendar()
    {
      DateTime dateTimeNow = DateTime.Now;

      // populate year ddl beginning 100 yrs prior to the present year and ending 100 years after
      for (int i = dateTimeNow.Year - 100; i <= dateTimeNow.Year + 100; ++i)
      {
        // The loop spans 201 years, from 100 before to 100 after the current year, and selects the
        // current year.
        CalYearSelect.Items.Add(i.ToString());
        if (i == dateTimeNow.Year)
        {
          CalYearSelect.Items[CalYearSelect.Items.Count - 1].Selected = true;
        } //if
      } // for
      for (int i = 1; i <= 12; ++i) // month 0 indexed in js date handling!
      {
        // Language keys run 1 to 12, but option values run 0 to 11 to match JavaScript months, so
        // CalendarShortMonth1 gets value "0".
        CalMonthSelect.Items.Add(new ListItem(PageInfo.LanguageDict.GetInfo(string.Format("CalendarShortMonth{0}", i), false).Html, (i - 1).ToString()));
        if (i == dateTimeNow.Month)
        {
          CalMonthSelect.Items[CalMonthSelect.Items.Count - 1].Selected = true;
        } // if
      } // for
      // populate days of the week
      for (int i = 1; i <= 7; ++i)
      {
        HtmlTableCell newCell = new HtmlTableCell("th");
        newCell.Attributes.Add("class", "wrCalTh");
        // Each of the seven headers shows the short day name and uses the full name, keyed 1 to 7,
        // as its title.
        newCell.InnerHtml = PageInfo.LanguageDict.GetInfo("CalendarShortDayOfWeek" + i.ToString(), false).Html;
        newCell.Attributes.Add("title", PageInfo.LanguageDict.GetInfo("CalendarDayOfWeek" + i.ToString(), false).Html);
        CalHeaderRow.Controls.Add(newCell);
      } // for
      // clock drop down
      DateTime startTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
      for (int i = 0; i < 48; ++i)
      {
        // Lists 48 half-hour times from 00:00 to 23:30 in the culture's short time format,
        // lowercased, with no separate value.
        ClockDD.Items.Add(new DropDownItem(startTime.ToString("t", PageInfo.CultureInfo.DateTimeFormat).ToLower(), null, null, null, DropDownItemTemplate.Default));
        startTime = startTime.Add(new TimeSpan(0, 30, 0));
      } // for
      // set tooltip of time drop down
      string formatString = PageInfo.CultureInfo.DateTimeFormat.ShortTimePattern;
      ClockDD.ToolTip = (string.Format(PageInfo.LanguageDict.GetInfo("DateTimeEditCtrl", false).Tooltip, formatString, DateTime.Now.ToString(formatString, System.Globalization.CultureInfo.InvariantCulture)));
    }
    [Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadWrite)]
    public static ResponseContent LoadCallback()
    {
      PageInfo pageInfo = SessionVar.GetPageInfo(true);
      pageInfo.LoadLanguageDict();
      ControlLoader loader = new ControlLoader(pageInfo);
      loader.LoadControl("DateTimePopupCtrl");
      ((DateTimePopupCtrl)loader.UserControl).PageInfo = pageInfo;
      return loader.Render(null);
    }
  }
}
